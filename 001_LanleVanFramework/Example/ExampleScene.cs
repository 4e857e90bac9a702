/*
 * Sets up the framework's example host at load time. A static load hook creates a GameObject
 * carrying this component, and its Awake wires up logging, the sound manager, the console and
 * command bar visuals, their commands and menu items, and a heartbeat coroutine. Every frame,
 * Update and OnGUI pass detection and input to both visuals.
 */
using System.Collections;
using LanleVan.Framework.CommandBar;
using LanleVan.Framework.Concurrency;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.GameDebug;
using LanleVan.Framework.Log;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Sound;
using LanleVan.Framework.Utility;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The framework's example scene: a host that owns the debug console and the command bar,
    /// feeds them input each frame and routes the engine log into the console.
    /// Keys: ` (BackQuote) toggles the console, F1 the command bar.
    /// </summary>
    public class ExampleScene : MonoBehaviour
    {
        private static Notify Log = Notify.GetInstance(typeof(ExampleScene));

        /// <summary>
        /// Kept in a field so the redirector is referenced for as long as this component lives.
        /// </summary>
        private LogRedirector _logRedirector;
        /// <summary>
        /// Counts heartbeats. Heartbeat increments it every 10 seconds and publishes it in the
        /// "Example" debug info group.
        /// </summary>
        private int _beats;

        /// <summary>
        /// The engine calls this once at startup, so the host needs no scene object or prefab of
        /// its own.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void LoadScene()
        {
            new GameObject("ExampleScene").AddComponent<ExampleScene>();
        }

        #region MonoBehaviour Methods
        private void Awake()
        {
            NotifyDefaultLogHelpers.DefaultUnitySetup();
            _logRedirector = new LogRedirector();

            GlobalManager.Register<SoundManager>();

            ConsoleVisual.Create();
            CommandBarVisual.Create();

            // The casts give each method group a concrete delegate type. "volume" takes one float
            // argument and the other two take none.
            Console.RegisterCommand("volume", (System.Action<float>)SoundManager.Volume);
            Console.RegisterCommand("sounddebug", (System.Action)SoundDebugWindow.Toggle);
            Console.RegisterCommand("coroutines", (System.Action)TrackedCoroutineWindow.Toggle);

            CommandBar.AddSystemMenuItem("Console", (System.Action)ConsoleVisual.Toggle<ConsoleVisual>);
            CommandBar.AddSystemMenuItem("Coroutines", (System.Action)TrackedCoroutineWindow.Toggle);
            CommandBar.AddSystemMenuItem("Sound", (System.Action)SoundDebugWindow.Toggle);
            CommandBar.AddSystemMenuItem("FPS", (System.Action)FPSCounter.Toggle);
            CommandBar.AddSystemMenuItem("Info", (System.Action)ToggleInfo);

            // The loop runs as long as this component does. Starting it tracked lets the
            // "Coroutines" window list it.
            this.StartTrackedCoroutine(Heartbeat());
            Log.Info("Example ready: ` opens the console, F1 the command bar.");
        }

        private void Update()
        {
            // Update only checks for the toggle keys. Event-based input is handled in OnGUI below.
            ConsoleVisual.DetectUpdate();
            CommandBarVisual.DetectUpdate();
        }

        private void OnGUI()
        {
            ConsoleVisual.ProcessInput();
            CommandBarVisual.ProcessInput();
        }
        #endregion

        private static void ToggleInfo()
        {
            DebugInfoGroup group = DebugInfo.Instance.GetGroup("Example");
            group.enabled = !group.enabled;
        }

        private IEnumerator Heartbeat()
        {
            // Endless by design; it ends only when the coroutine is stopped or the object is
            // destroyed.
            while (true)
            {
                yield return new WaitForSeconds(10f);
                // The group is fetched on every beat. After 10 s "beats" reads 1, after 20 s it
                // reads 2, and so on.
                DebugInfo.Instance.GetGroup("Example").NamesToValues["beats"] = ++_beats;
            }
        }
    }
}
