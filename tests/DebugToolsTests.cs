/*
 * Tests the debug tools through the test host: console command registration, parsing and history;
 * the command bar; engine-log redirection into the console and crash log; Notify's handler,
 * formatter and filter pipeline; coroutine tracking; on-screen overlays; and the screen fader.
 * xUnit builds a new instance for each test, so the constructor's reset gives every test the same
 * static state. The constructor then subscribes _logged to the console, so assertions can read
 * each message's text and colour in arrival order. Screen tests drive the example scene through
 * StandIn actions and read back the rendered text returned by Do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleVan.Framework.CommandBar;
using LanleVan.Framework.Concurrency;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.GameDebug;
using LanleVan.Framework.Log;
using LanleVan.Framework.OnGUI;
using LanleVan.Framework.Sound;
using LanleVan.Framework.Utility;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using GameConsole = LanleVan.Framework.DebugConsole.Console;

namespace LanleVan.Tests
{
    /// <summary>Area 3: console, command bar, engine log, Notify, debug overlays and the example.</summary>
    public class DebugToolsTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Used to check enum arguments: "pear" and "APPLE" convert regardless of case, and an
        /// unknown name lists "[Apple,Pear]".
        /// </summary>
        public enum Fruit { Apple, Pear }

        /// <summary>
        /// Registered as "join". Its params array gathers all remaining words and joins them with
        /// "|". For "join apple a  b" the double space yields an empty word, giving "Apple:a||b".
        /// </summary>
        public static string Join(Fruit f, params string[] rest) { return f + ":" + string.Join("|", rest); }
        /// <summary>
        /// Registered as "Pair" with two typed parameters, to test int and bool conversion, arity
        /// errors, and help echoing the name as typed.
        /// </summary>
        public static string Pair(int n, bool b) { return n + "/" + b; }
        /// <summary>
        /// Returns null, which the console prints as "null". It also replaces the built-in Clear in
        /// the registration test.
        /// </summary>
        public static object Nothing() { return null; }
        /// <summary>
        /// Delegate shape with an out parameter; both the console and the command bar refuse to
        /// register it.
        /// </summary>
        public delegate void OutHandler(out int x);
        public static void WithOut(out int x) { x = 1; }
        /// <summary>
        /// Empty no-argument method, used as a duplicate command-bar item and as a Messenger
        /// listener.
        /// </summary>
        public static void Listener() { }

        /// <summary>
        /// Every console message in arrival order. The theory test clears it after registering, so
        /// only the output of the executed line is compared.
        /// </summary>
        private readonly List<ConsoleMessage> _logged = new List<ConsoleMessage>();

        public DebugToolsTests()
        {
            // Runs before each test, so commands, handlers or coroutines left by an earlier test
            // cannot leak in.
            ResetStatics();
            GameConsole.LogUpdated += _logged.Add;
        }

        /// <summary>
        /// Hides the base Dispose with new. It removes the same method-group handler first, so
        /// later tests do not append to this instance's list, then resets and disposes the base.
        /// </summary>
        public new void Dispose()
        {
            GameConsole.LogUpdated -= _logged.Add;
            ResetStatics();
            base.Dispose();
        }

        /// <summary>
        /// Restores global severity to Debug and volume to 1, which later assertions on severity
        /// and on the volume command rely on.
        /// </summary>
        private static void ResetStatics()
        {
            GameConsole.ClearAllData();
            CommandBar.ClearAll();
            TrackedCoroutine.routines.Clear();
            Notify.ClearLogProcesses();
            Notify.SeverityOverrides.Clear();
            Notify.GlobalSeverity = MessageTypes.Debug;
            AudioListener.volume = 1f;
        }

        /// <summary>
        /// Lazy projection, re-evaluated on each enumeration, so it reflects messages logged after
        /// it is read.
        /// </summary>
        private IEnumerable<string> Texts { get { return _logged.Select(m => m.Text); } }

        /// <summary>
        /// True when lines appear as one contiguous run anywhere in the log. With log [x, "Logged
        /// Message:", "plain"], the run ("Logged Message:", "plain") matches at i = 1. An empty
        /// lines array always matches.
        /// </summary>
        private bool LoggedInOrder(params string[] lines)
        {
            List<string> all = Texts.ToList();
            for (int i = 0; i + lines.Length <= all.Count; i++)
                if (all.Skip(i).Take(lines.Length).SequenceEqual(lines)) return true;
            return false;
        }

        /// <summary>The console's history, read back through its "dump" command.</summary>
        private static string Dump()
        {
            string dump = null;
            // Keeps only the condition of the most recent engine log message; null if "dump" logs
            // nothing.
            Application.LogCallback grab = (condition, trace, type) => dump = condition;
            Application.logMessageReceived += grab;
            // The dump command writes the console history to the engine log, which is why the
            // callback is attached around it and removed straight after.
            GameConsole.ExecuteCommand("dump");
            Application.logMessageReceived -= grab;
            return dump;
        }

        private static string Do(params string[] actions)
        {
            // Each action is also the failure message, so a rejected step names itself. The screen
            // text is read once, after all actions.
            foreach (string action in actions) Assert.True(StandIn.Do(action), action);
            return StandIn.Screen();
        }

        private static void StartExample()
        {
            StandIn.Start(typeof(Example.ExampleScene).Assembly);
            // One simulated second lets the example finish starting before keys or clicks are
            // sent.
            StandIn.Run(1f);
        }

        /// <summary>
        /// OnGUI calls Draw every GUI pass, so tests can inject layout calls. Idle is private and
        /// never ends, so starting it by name keeps it listed as running.
        /// </summary>
        public class GuiHost : MonoBehaviour
        {
            public Action Draw;
            private void OnGUI() { if (Draw != null) Draw(); }
            private IEnumerator Idle() { while (true) yield return null; }
        }

        #region Jobs
        /// <summary>
        /// Command lookup ignores case both when executing ("JOIN") and when unregistering
        /// ("Join"). Quoted arguments keep their spaces and \" escapes, and a returned value is
        /// logged in green.
        /// </summary>
        [Fact]
        public void ConsoleRegistersAndRunsCommandsWithBuiltIns()
        {
            GameConsole.RegisterCommand("join", (Func<Fruit, string[], string>)Join);
            GameConsole.ExecuteCommand("JOIN pear \"a b\" \"say \\\"hi\\\"\" c");
            Assert.Equal("Pear:a b|say \"hi\"|c", _logged.Last().Text);
            Assert.Equal(Color.green, _logged.Last().Color);

            GameConsole.ExecuteCommand("help");
            Assert.Contains(Texts, t => t.StartsWith("help    - Provides information about available console commands."));
            Assert.Contains("join    - ", Texts);

            Assert.True(GameConsole.UnRegisterCommand("Join"));
            GameConsole.ExecuteCommand("join apple");
            Assert.Equal("Bad Input: Specified command was not registered!", _logged.Last().Text);

            // History still holds the earlier output with a trailing newline after unregistering.
            // Clear raises LogCleared and leaves Dump returning "".
            Assert.Contains("Pear:a b|say \"hi\"|c\n", Dump());
            bool cleared = false;
            Action onClear = () => cleared = true;
            GameConsole.LogCleared += onClear;
            GameConsole.ExecuteCommand("clear");
            GameConsole.LogCleared -= onClear;
            Assert.True(cleared);
            Assert.Equal(string.Empty, Dump());
        }

        /// <summary>
        /// Return runs the typed line, empties the field and saves it as ConsoleHistory0. Up walks
        /// from newest to older entries and Down walks back. PageUp moves the slider 0 to 2 to 4;
        /// PageDown goes back to 0, and Home returns to 0.
        /// </summary>
        [Fact]
        public void ConsoleScreenTogglesRunsTypedLinesAndCyclesHistory()
        {
            StartExample();
            Assert.Contains("field: help", Do("key BackQuote", "type help"));
            Assert.True(ConsoleVisual.IsVisible);
            string screen = Do("key Return");
            Assert.Contains("help       - Provides information about available console commands.", screen);
            Assert.Contains("field: \n", screen);
            Assert.Equal("help", PlayerPrefs.GetString("ConsoleHistory0"));

            Assert.Contains("Bad Input: Specified command was not registered!", Do("type bogus", "key Return"));
            Assert.Contains("field: bogus", Do("key Up"));
            Assert.Contains("field: help", Do("key Up"));
            Assert.Contains("field: bogus", Do("key Down"));

            Assert.Contains("slider: 2 (", Do("key PageUp"));
            Assert.Contains("slider: 0 (", Do("key PageDown"));
            Assert.Contains("slider: 4 (", Do("key PageUp", "key PageUp"));
            Assert.Contains("slider: 0 (", Do("key Home"));

            ConsoleVisual.Destroy();
            // A recreated console starts hidden but reloads history from PlayerPrefs, so Up shows
            // "bogus" again. A second BackQuote hides the field.
            ConsoleVisual.Create();
            Assert.False(ConsoleVisual.IsVisible);
            Assert.Contains("field: bogus", Do("key BackQuote", "key Up"));
            Assert.DoesNotContain("field:", Do("key BackQuote"));

            Assert.NotNull(DebugAccessUI.Instance);
            // After 0.1 s the access UI shows a "[]" entry, and clicking an empty label opens the
            // console.
            Assert.Contains("[]", Do("wait 0.1"));
            Assert.Contains("field:", Do("click "));
            Assert.True(ConsoleVisual.IsVisible);

            // Four three-finger taps show a hidden console, and create one that is not there.
            Do("key BackQuote");
            ThreeFingerTaps();
            Assert.True(ConsoleVisual.IsVisible);
            ConsoleVisual.Destroy();
            ThreeFingerTaps();
            Assert.True(ConsoleVisual.IsVisible);

            // On a phone the typed line runs when the on-screen keyboard closes.
            StandIn.Platform = RuntimePlatform.Android;
            // While the on-screen keyboard is up the line only fills the field. Hiding the
            // keyboard submits it, and "dumped" appears after a short wait.
            StandIn.KeyboardVisible = true;
            Do("type dump");
            StandIn.KeyboardVisible = false;
            Assert.Contains("dumped", Do("wait 0.1"));
        }

        /// <summary>
        /// Each of the four taps sets three touches in one frame and ends them in the next. An
        /// extra empty frame separates taps, making 12 frames in all.
        /// </summary>
        private static void ThreeFingerTaps()
        {
            for (int tap = 0; tap < 4; tap++)
            {
                for (int finger = 0; finger < 3; finger++) StandIn.SetTouch(finger, new Vector2(10f * finger, 10f));
                StandIn.Frame();
                for (int finger = 0; finger < 3; finger++) StandIn.EndTouch(finger);
                StandIn.Frame();
                StandIn.Frame();
            }
        }

        /// <summary>
        /// F1 shows items in the order Console, Coroutines, Sound, FPS, Info. Removal ignores case
        /// ("fps" removes FPS, leaving 4). Pressing F1 twice rebuilds the bar without FPS.
        /// ExecuteCommand("INFO") also ignores case, and its overlay shows the "&lt;Example&gt;"
        /// group within a second.
        /// </summary>
        [Fact]
        public void CommandBarTogglesWithF1AndRunsClickedItems()
        {
            StartExample();
            Assert.DoesNotContain("[FPS]", StandIn.Screen());
            string screen = Do("key F1");
            Assert.True(CommandBarVisual.IsVisible);
            Assert.Contains("[Console]\n[Coroutines]\n[Sound]\n[FPS]\n[Info]", screen);

            // "FPS: 30.00" matches the host's simulated frame rate, which other tests also rely
            // on.
            Assert.Contains("FPS: 30.00", Do("click FPS"));
            Do("click Console");
            Assert.True(ConsoleVisual.IsVisible);

            Assert.True(CommandBar.RemoveSystemMenuItem("fps"));
            Assert.Equal(4, CommandBar.Items.Count);
            Assert.DoesNotContain("[FPS]", Do("key F1", "key F1"));
            CommandBar.ExecuteCommand("INFO");
            Assert.Contains("<Example>", Do("wait 1"));
            Assert.DoesNotContain("[Console]", Do("key F1"));
            Assert.False(CommandBarVisual.IsVisible);
        }

        [Fact]
        public void EngineLogReachesConsoleAndCrashLog()
        {
            // The recorder is created before any logging so it captures all four messages. The
            // redirector is not kept; building it is enough to route engine logs at Warning
            // verbosity.
            CrashLogRecorder recorder = new CrashLogRecorder();
            new LogRedirector { Verbosity = MessageTypes.Warning };
            List<LogEventArgs> exceptions = new List<LogEventArgs>();
            LogCallbackManager.AddUnhandledExceptionHandler(exceptions.Add);

            Debug.Log("plain");
            Debug.LogWarning("careful");
            Debug.LogError("broken");
            Debug.LogException(new InvalidOperationException("boom"));
            LogCallbackManager.RemoveUnhandledExceptionHandler(exceptions.Add);

            Assert.Contains("plain", Texts);
            // Below the Warning verbosity, a plain Log reaches the console as bare text without
            // the "Logged Message:" header. Warnings get the header, an empty line and "Stack
            // Trace:", coloured yellow.
            Assert.False(LoggedInOrder("Logged Message:", "plain"));
            Assert.True(LoggedInOrder("Logged Message:", "careful", "", "Stack Trace:"));
            Assert.Equal(Color.yellow, _logged.First(m => m.Text == "careful").Color);
            Assert.True(LoggedInOrder("Logged Message:", "broken"));
            // LogException reaches the unhandled-exception handler with the condition
            // "ExceptionType: message".
            Assert.Equal("InvalidOperationException: boom", exceptions.Single().Condition);

            JObject json = JObject.Parse(recorder.GetCrashLog(7, "crashed", "1.0.2", "http://127.0.0.1:1/", "http://127.0.0.1:2/").ToJson());
            Assert.Equal("crashed", (string)json["Header"]["ErrorInfo"]["Message"]);
            Assert.Equal(7, (int)json["Header"]["ErrorInfo"]["ID"]);
            Assert.Equal("1.0.2", (string)json["Header"]["GameInfo"]["Version"]);
            Assert.Equal("WindowsPlayer", (string)json["Header"]["SystemInfo"]["UnityPlatform"]);
            // The runtime trace keeps every engine message type in order, with the warning's
            // condition at index 1.
            Assert.Equal(new[] { "Log", "Warning", "Error", "Exception" }, json["RuntimeTrace"].Select(e => (string)e["Type"]).ToArray());
            Assert.Equal("careful", (string)json["RuntimeTrace"][1]["Condition"]);

            // The true argument starts timing at once. After Stop, Elapsed is frozen, so the extra
            // 10 ms sleep leaves it unchanged. The 25 ms floor leaves room for timer granularity
            // on a 30 ms sleep.
            StopWatch watch = new StopWatch(true);
            System.Threading.Thread.Sleep(30);
            watch.Stop();
            TimeSpan elapsed = watch.Elapsed;
            Assert.True(elapsed.TotalMilliseconds >= 25);
            System.Threading.Thread.Sleep(10);
            Assert.Equal(elapsed, watch.Elapsed);
        }

        [Fact]
        public void NotifyDefaultSetupLogsThroughTheEngine()
        {
            // The default setup sends Notify output to the engine log in the form "Class:message"
            // and drops Debug messages, so three of the four calls arrive.
            NotifyDefaultLogHelpers.DefaultUnitySetup();
            List<string> unity = new List<string>();
            Application.LogCallback grab = (condition, trace, type) => unity.Add(type + " " + condition);
            Application.logMessageReceived += grab;

            Notify log = Notify.GetInstance(typeof(GuiHost));
            // Instances are cached per type, so repeated lookups return the same object.
            Assert.Same(log, Notify.GetInstance(typeof(GuiHost)));
            log.Debug("hidden");
            log.Info("hello {0}", 2);
            log.WarningTrace("careful");
            log.ErrorNoTrace("bad");
            Application.logMessageReceived -= grab;

            Assert.Equal(3, unity.Count);
            Assert.Equal("Log GuiHost:hello 2", unity[0]);
            // WarningTrace appends a stack trace after a newline, which contains this test's name;
            // ErrorNoTrace adds none.
            Assert.StartsWith("Warning GuiHost:careful\n", unity[1]);
            Assert.Contains("NotifyDefaultSetupLogsThroughTheEngine", unity[1]);
            Assert.Equal("Error GuiHost:bad", unity[2]);

            Notify.AddLogHandler("out", new ConsoleOutput());
            Notify.AddLogProcess(new[] { "out" }, "Standard", new string[0], MessageTypes.Error);
            // Stdout is swapped so ConsoleOutput's line can be captured, and restored in finally
            // even if logging throws.
            TextWriter stdout = System.Console.Out;
            StringWriter captured = new StringWriter();
            System.Console.SetOut(captured);
            try { log.ErrorNoTrace("to stdout"); }
            finally { System.Console.SetOut(stdout); }
            Assert.Equal("GuiHost:to stdout", captured.ToString().Trim());
        }

        [Fact]
        public void TrackedCoroutinesShowInTheirWindowAndLoopsRun()
        {
            GameObject root = new GameObject("Root");
            GameObject hostObject = new GameObject("Host");
            hostObject.transform.SetParent(root.transform, false);
            GuiHost host = hostObject.AddComponent<GuiHost>();
            // A coroutine started by name and one started from an enumerator are both tracked.
            host.StartTrackedCoroutine("Idle");
            host.StartTrackedCoroutine(Wait(100f));
            int early = 0, lateFixed = 0;
            host.EnableEarlyUpdate(() => early++);
            host.EnableLateFixedUpdate(() => lateFixed++);
            // Enabling the early update calls it once at once. Over one second the asserted ranges
            // assume about 30 frames and 50 fixed steps.
            Assert.Equal(1, early);

            TrackedCoroutineWindow.Toggle();
            StandIn.Run(1f);
            Assert.InRange(early, 30, 32);
            Assert.InRange(lateFixed, 49, 51);
            string screen = StandIn.Screen();
            // Entries show the owner's hierarchy path Root/Host; the name-started one adds "string
            // Idle".
            Assert.Contains("== Coroutines ==\n[-]\n[x]\nMonoBehaviour : Root/Host\nstring Idle\nMonoBehaviour : Root/Host\n", screen);

            UnityEngine.Object.DestroyImmediate(hostObject);
            StandIn.Frame();
            // Once the host is destroyed, both entries remain and are marked orphaned with only
            // the object's name.
            Assert.Equal(2, StandIn.Screen().Split('\n').Count(l => l == "MonoBehaviour [orphaned] : Host"));

            // "-" collapses the list to "[+]" and hides the entries; "x" closes the window
            // entirely.
            Assert.True(StandIn.Click("-"));
            StandIn.Frame();
            Assert.Contains("== Coroutines ==\n[+]\n[x]\n", StandIn.Screen());
            Assert.DoesNotContain("orphaned", StandIn.Screen());
            Assert.True(StandIn.Click("x"));
            StandIn.Frame();
            Assert.DoesNotContain("Coroutines", StandIn.Screen());
        }

        /// <summary>
        /// 100 s is far longer than any run here, so the coroutine is still waiting when the window
        /// is read.
        /// </summary>
        private static IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); }

        [Fact]
        public void OverlaysShowWarningsFramesInfoAndProgress()
        {
            GameObject level = new GameObject("Level");
            GameObject old = new GameObject("Old");
            old.transform.SetParent(level.transform, false);
            old.AddComponent<DeprecatedObject>().Message = "replace me";
            FPSCounter.Activate();
            // The true argument makes the group drawn. "Hidden" is fetched without it and never
            // appears.
            DebugInfo.Instance.GetGroup("Stats", true).NamesToValues["hp"] = 3;
            DebugInfo.Instance.GetGroup("Hidden").NamesToValues["x"] = 1;
            new GameObject("Gui").AddComponent<GuiHost>().Draw = () =>
            {
                OnGUILayoutUtils.Progress(0.999f);
                OnGUILayoutUtils.Splitter();
            };
            StandIn.Run(1.5f);

            string screen = StandIn.Screen();
            Assert.Contains("Found Deprecated Object: Level/Old\nreplace me\n", screen);
            Assert.Contains("FPS: 30.00", screen);
            Assert.Contains("<Stats>\nhp: 3", screen);
            Assert.DoesNotContain("<Hidden>", screen);
            // A progress of 0.999 shows "99%", so the percentage is not rounded up to 100.
            Assert.Contains("99%", screen);

            // Toggle only hides the FPS display; the counter stays active.
            FPSCounter.Toggle();
            StandIn.Frame();
            Assert.True(FPSCounter.IsActive);
            Assert.DoesNotContain("FPS:", StandIn.Screen());
        }

        [Fact]
        public void ScreenFaderDrawsItsOpacity()
        {
            // GUI.color mirrors the fader's colour and opacity. Halfway through a 1 s fade-out the
            // opacity is near 0.5, and at the end the colour is fully the red target.
            ScreenFader fader = ScreenFader.Instance;
            fader.SetTargetColor(Color.red);
            fader.StartCoroutine(fader.FadeOut(1f));
            StandIn.Run(0.5f);
            Assert.InRange(fader.opacity, 0.45f, 0.55f);
            Assert.Equal(fader.opacity, GUI.color.a, 3);
            StandIn.Run(1f);
            Assert.False(fader.IsCoroutineActive);
            Assert.Equal(Color.red, GUI.color);

            // Setting colour and opacity directly shows on the next frame as blue at alpha 0.25.
            fader.SetCurrentColor(Color.blue);
            fader.SetOpacity(0.25f);
            StandIn.Frame();
            Assert.Equal(new Color(0f, 0f, 1f, 0.25f), GUI.color);

            // A zero-length fade after a fade-in ends in the target colour at full opacity.
            fader.StartCoroutine(fader.FadeIn(0.5f));
            StandIn.Run(1f);
            // The target is changed before the zero-length FadeTo, so the fade ends in green
            // rather than red.
            fader.SetTargetColor(Color.green);
            fader.StartCoroutine(fader.FadeTo(1f, 0f));
            StandIn.Run(0.1f);
            Assert.Equal(Color.green, GUI.color);
        }

        [Fact]
        public void ExampleRegistersTheMarkedCommandsAndRoutesTheLog()
        {
            StartExample();
            string screen = Do("key BackQuote");
            // The example's startup message is logged through Notify, hence the "ExampleScene:"
            // prefix.
            Assert.Contains("ExampleScene:Example ready: ` opens the console, F1 the command bar.", screen);
            Do("type volume 0.25", "key Return");
            // The example's volume command sets SoundManager's volume; sounddebug and coroutines
            // open their windows.
            Assert.Equal(0.25f, SoundManager.GetVolume());
            Assert.Contains("== Audio ==", Do("type sounddebug", "key Return"));
            screen = Do("type coroutines", "key Return");
            Assert.Contains("== Coroutines ==", screen);
            Assert.Contains("MonoBehaviour : ExampleScene", screen);
            Debug.LogError("routed");
            // Engine errors raised by the example are routed into the console with the header.
            Assert.True(LoggedInOrder("Logged Message:", "routed"));
        }
        #endregion

        #region Rules
        /// <summary>
        /// A leading space leaves the command name empty. An unclosed quote takes the rest of the
        /// line as one argument. "maxsize" with no arguments gives a different error from a wrong
        /// count. Help echoes the name as typed.
        /// </summary>
        [Theory]
        [InlineData(" join pear", "Bad Input: No Command Specified!")]
        [InlineData("ghost", "Bad Input: Specified command was not registered!")]
        [InlineData("join", "Bad Input: Invalid number of paramaters!\nCommand Usage: join <Fruit>f <params String[]>rest")]
        [InlineData("join kiwi", "Bad Input: Enum type does not contain an value named \"kiwi\". \nAcceptable values are: [Apple,Pear]\nCommand Usage: join <Fruit>f <params String[]>rest")]
        [InlineData("join APPLE \"open quote rest", "Apple:open quote rest")]
        [InlineData("join apple a  b", "Apple:a||b")]
        [InlineData("pair 3 true", "3/True")]
        [InlineData("pair x true", "Bad Input: The specified parameters are not the correct data types.\nCommand Usage: pair <Int32>n <Boolean>b")]
        [InlineData("pair 3", "Bad Input: Invalid number of paramaters!\nCommand Usage: pair <Int32>n <Boolean>b")]
        [InlineData("maxsize", "Bad Input: Command expected paramaters to be specified!\nCommand Usage: maxsize <Int32>size")]
        [InlineData("nothing", "null")]
        [InlineData("help Pair", "Command: Pair\n\nNo documentation available.\n\nusage: Pair <Int32>n <Boolean>b")]
        [InlineData("help pair", "Command: pair\n\nNo documentation available.\n\nusage: pair <Int32>n <Boolean>b")]
        public void ConsoleParsesAndConvertsCommandLines(string input, string expected)
        {
            GameConsole.RegisterCommand("join", (Func<Fruit, string[], string>)Join);
            GameConsole.RegisterCommand("Pair", (Func<int, bool, string>)Pair);
            GameConsole.RegisterCommand("nothing", (Func<object>)Nothing);
            // Registration messages are cleared, and the expected text is split on "\n" because
            // multi-line output arrives as separate messages.
            _logged.Clear();
            GameConsole.ExecuteCommand(input);
            Assert.True(LoggedInOrder(expected.Split('\n')), string.Join("\n", Texts));
        }

        [Fact]
        public void ConsoleRejectsBadRegistrations()
        {
            // An out parameter is rejected with a magenta message.
            GameConsole.RegisterCommand("bad", (OutHandler)WithOut);
            Assert.Equal("Attempt to register command named 'bad' was invalid.", _logged.Last().Text);
            Assert.Equal(Color.magenta, _logged.Last().Color);
            // Registering "Clear" overwrites the built-in "clear" regardless of case, so "clear"
            // now prints null.
            GameConsole.RegisterCommand("Clear", (Func<object>)Nothing);
            Assert.Equal("Registering duplicate command: Clear. Overwrite old value for the key.", _logged.Last().Text);
            GameConsole.ExecuteCommand("clear");
            Assert.Equal("null", _logged.Last().Text);
            Assert.False(GameConsole.UnRegisterCommand(""));
            Assert.Equal("Attempt to unregister command named '' was invalid.", _logged.Last().Text);

            // The command bar keeps the first of two names that differ only in case and skips the
            // out-parameter item. Only "Save" remains, so removing "Bad" fails.
            CommandBar.AddSystemMenuItem("Save", (Func<object>)Nothing);
            CommandBar.AddSystemMenuItem("save", (Action)Listener);
            CommandBar.AddSystemMenuItem("Bad", (OutHandler)WithOut);
            Assert.Equal(new[] { "Save" }, CommandBar.Items.Select(i => i.label).ToArray());
            Assert.False(CommandBar.RemoveSystemMenuItem("Bad"));
        }

        private class Recorder : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void Log(string msg) { Lines.Add(msg); }
        }

        private class DropSecrets : ILogFilter
        {
            /// <summary>
            /// Returning true drops the message. Otherwise the message is upper-cased and its
            /// severity raised to Error through the ref parameters.
            /// </summary>
            public bool FilterMessage(ref string msg, ref string className, ref MessageTypes severity, ref bool generateTrace)
            {
                if (msg.Contains("secret")) return true;
                msg = msg.ToUpper();
                severity = MessageTypes.Error;
                return false;
            }
        }

        [Fact]
        public void NotifyFiltersAndPropagatesBySeverity()
        {
            Recorder all = new Recorder(), warn = new Recorder();
            Notify.AddLogHandler("all", all);
            Notify.AddLogHandler("warn", warn);
            Notify.AddLogFormatter("default", new DefaultFormat());
            Notify.AddLogFormatter("raw", new RawFormat());
            Notify.AddLogFilter("drop", new DropSecrets());
            // The "all" process takes Info and above in the default "Severity:Class|Class:msg"
            // form, so Debug "d" is dropped.
            Notify.AddLogProcess(new[] { "all" }, "default", new string[0], MessageTypes.Info);
            Notify.AddLogProcess(new[] { "warn" }, "raw", new[] { "drop" }, MessageTypes.Warning, false);
            // An unknown handler name throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => Notify.AddLogProcess(new[] { "none" }, "raw", new string[0], MessageTypes.Info));

            Notify log = Notify.GetInstance(typeof(Recorder));
            log.Debug("d");
            log.Info("i {0}", 1);
            log.Warning("w");
            log.Warning("secret");
            log.ErrorNoTrace("e {0}");
            log.Error("t");
            // ErrorNoTrace with "{0}" and no arguments leaves the text unformatted. Error adds a
            // trace after a newline.
            Assert.Equal(new[] { "Info:Recorder|Recorder:i 1", "Warning:Recorder|Recorder:w", "Warning:Recorder|Recorder:secret", "Error:Recorder|Recorder:e {0}" }, all.Lines.Take(4).ToArray());
            Assert.StartsWith("Error:Recorder|Recorder:t\n", all.Lines[4]);
            // On "warn" only "w" arrives: "secret" is dropped by the filter, and the errors do not
            // reach it.
            Assert.Equal(new[] { "RECORDER:W" }, warn.Lines.ToArray());

            // The override lets Recorder's Info pass despite global Error; Notify's own Warning is
            // blocked. Raising the override to Error blocks "quieter", so the count is 5 + 1 = 6.
            Notify.GlobalSeverity = MessageTypes.Error;
            Notify.SetSeverityOverride("Recorder", MessageTypes.Info);
            Notify.GetInstance(typeof(Notify)).Warning("global");
            log.Info("louder");
            Notify.SetSeverityOverride("Recorder", MessageTypes.Error);
            log.Warning("quieter");
            Assert.Equal("Info:Recorder|Recorder:louder", all.Lines.Last());
            Assert.Equal(6, all.Lines.Count);

            // Parsing trims and ignores case; empty or unknown names are not severities.
            Assert.Equal(MessageTypes.Warning, Notify.String2Severity(" wARNING "));
            Assert.True(Notify.IsStringTypeSeverity("error"));
            Assert.False(Notify.IsStringTypeSeverity(""));
            Assert.False(Notify.IsStringTypeSeverity("loud"));
        }

        [Fact]
        public void HistoriesKeepTheirCaps()
        {
            // maxsize 2 keeps the newest two lines; "a\nb\nc\nd" becomes four entries, leaving c
            // and d.
            GameConsole.ExecuteCommand("maxsize 2");
            GameConsole.Log("a\nb\nc\nd");
            Assert.Equal("c\nd\n", Dump());

            CrashLogRecorder recorder = new CrashLogRecorder { MaximumEntries = 3 };
            for (int i = 0; i < 6; i++) Debug.Log("entry " + i);
            // MaximumEntries 3 keeps the newest three of the six entries.
            Assert.Equal(new[] { "entry 3", "entry 4", "entry 5" }, recorder.GetCrashLog(0, "", "", "", "").RuntimeTrace.Select(e => e.Condition).ToArray());

            StartExample();
            StandIn.Press(KeyCode.BackQuote);
            // Saved history holds ten lines. Twelve commands keep "maxsize 2" to "maxsize 11",
            // oldest at index 0, with no index 10.
            for (int i = 0; i < 12; i++)
            {
                StandIn.Type("maxsize " + i);
                StandIn.Press(KeyCode.Return);
            }
            Assert.Equal("maxsize 2", PlayerPrefs.GetString("ConsoleHistory0"));
            Assert.Equal("maxsize 11", PlayerPrefs.GetString("ConsoleHistory9"));
            Assert.False(PlayerPrefs.HasKey("ConsoleHistory10"));
        }

        [Fact]
        public void MessengerPrintsStaticListeners()
        {
            LanleVan.Framework.Messenger.Messenger.Accept("ping", (Action)Listener);
            // Print lists the event, argument count, listener count and each listener as
            // Type.Method().
            Assert.Contains("ping (Args: 0, Listeners:1)\n   - DebugToolsTests.Listener()", LanleVan.Framework.Messenger.Messenger.Print());
        }
        #endregion
    }
}
