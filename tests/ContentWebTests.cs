using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanleVan.Framework.AssetBundles;
using LanleVan.Framework.AssetBundles.Download;
using LanleVan.Framework.ContentTester;
using LanleVan.Framework.IO;
using LanleVan.Framework.Level;
using LanleVan.Framework.Managers;
using LanleVan.Framework.OnGUI;
using LanleVan.Framework.Tests;
using LanleVan.Framework.Version;
using LanleVan.Framework.Web;
using LanleVan.Framework.Web.Request;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: GameVersion("2.5.1")]

namespace LanleVan.Tests
{
    /// <summary>A small HTTP server on 127.0.0.1: records each request and answers with the handler's reply.</summary>
    public sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Path is the URL's absolute path, so lookups use a leading slash ("/motd"), while Url
        /// takes the path without one.
        /// </summary>
        public class Hit { public string Method, Path, ContentType, Body; }
        /// <summary>
        /// Delay is in milliseconds and is slept before the status is written; Cookie, when set, is
        /// sent as a Set-Cookie header.
        /// </summary>
        public class Reply { public int Status = 200; public string Body = string.Empty, Cookie; public int Delay; }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, int, Reply> _handler;
        /// <summary>
        /// Written from thread-pool threads and read from the test thread, so every access takes a
        /// lock on the list itself.
        /// </summary>
        private readonly List<Hit> _hits = new List<Hit>();

        public LocalServer(Func<string, int, Reply> handler)
        {
            _handler = handler;
            // Binding to port 0 makes the OS choose a free port; the listener is stopped at once
            // so that its number can be handed to HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            // Each request is served on the thread pool, so a delayed reply holds up no other
            // request; GetContext throws once Dispose closes the listener, and that exception ends
            // the loop silently; as a background thread it cannot keep the process alive.
            new Thread(() => { try { while (true) { HttpListenerContext c = _listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }
        public string Url(string path) { return "http://127.0.0.1:" + Port + "/" + path; }
        public int Count(string path) { lock (_hits) return _hits.Count(h => h.Path == path); }
        /// <summary>
        /// Enumerable.Last with a predicate throws InvalidOperationException when no request to
        /// that path was recorded.
        /// </summary>
        public Hit Last(string path) { lock (_hits) return _hits.Last(h => h.Path == path); }

        private void Serve(HttpListenerContext c)
        {
            try
            {
                Hit hit = new Hit { Method = c.Request.HttpMethod, Path = c.Request.Url.AbsolutePath, ContentType = c.Request.ContentType,
                                    Body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd() };
                int n;
                // n counts this request as well, so the first hit on a path gives 1; calling Count
                // inside the lock works because the monitor is re-entrant. With the /flaky
                // handler, n = 1 and 2 get a 500 and n = 3 gets "ok".
                lock (_hits) { _hits.Add(hit); n = Count(hit.Path); }
                Reply r = _handler(hit.Path, n);
                Thread.Sleep(r.Delay);
                c.Response.StatusCode = r.Status;
                if (r.Cookie != null) c.Response.AddHeader("Set-Cookie", r.Cookie);
                byte[] body = Encoding.UTF8.GetBytes(r.Body);
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
                // Any failure, such as a client that hung up during a Delay, is swallowed so the
                // server keeps running.
                c.Response.Close();
            }
            catch (Exception) { }
        }

        public void Dispose() { _listener.Close(); }
    }

    /// <summary>
    /// Named by its full type name in ShipBundle, where its Speed is set to 7; Awoken shows whether
    /// Awake ran on the copy that a container instantiates.
    /// </summary>
    public class ShipProbe : MonoBehaviour
    {
        public int Speed;
        public bool Awoken;
        void Awake() { Awoken = true; }
    }

    public class ContentWebTests : EngineTest, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this list holds only the current test's
        /// folders.
        /// </summary>
        private readonly List<string> _dirs = new List<string>();

        void IDisposable.Dispose()
        {
            // Calls the class's other Dispose first, then removes every folder from TempDir with
            // its contents.
            Dispose();
            foreach (string dir in _dirs) Directory.Delete(dir, true);
        }

        #region Helpers
        private static LocalServer.Reply R(string body, int status = 200) { return new LocalServer.Reply { Body = body, Status = status }; }

        /// <summary>
        /// Single quotes become double quotes, so JSON can be written in verbatim strings without
        /// escapes; no value may therefore contain an apostrophe.
        /// </summary>
        private static string Json(string singleQuoted) { return singleQuoted.Replace('\'', '"'); }

        /// <summary>A bundle in the stand-in's format: a prefab and a text, with a header naming them.</summary>
        private static readonly string ShipBundle = Json(@"{'assets': {
            'header': {'$class': 'LanleVan.Framework.AssetBundles.BundleHeaderTable', 'Assets': [
                {'AssetGuid': 'g-ship', 'AssetHint': 'Ship.prefab', 'AssetType': 'UnityEngine.GameObject, UnityEngine'},
                {'AssetGuid': 'g-notes', 'AssetHint': 'Notes.txt', 'AssetType': 'UnityEngine.TextAsset, UnityEngine'}]},
            'g-ship': {'$class': 'UnityEngine.GameObject', 'name': 'Ship', 'components': [{'$class': 'LanleVan.Tests.ShipProbe', 'Speed': 7}]},
            'g-notes': {'$class': 'UnityEngine.TextAsset', 'name': 'Notes', 'text': 'hello'}}}");

        private string TempDir()
        {
            // A GUID name keeps folders from different tests and runs apart.
            string dir = Path.Combine(Path.GetTempPath(), "lanlevan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            _dirs.Add(dir);
            return dir;
        }

        private static void Write(string dir, string file, string text)
        {
            string path = Path.Combine(dir, file);
            // Creates the missing parent folders, so nested names such as "Scenes/level1.unity3d"
            // can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>Runs frames until the condition holds (5 s of real time at most).</summary>
        private static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before any frame, so one that already holds returns without
            // running a frame.
            while (!condition())
            {
                // Fails the test once 5000 ms have passed since the first check.
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                StandIn.Frame();
                // The short sleep gives background work (WWW fetch threads, server threads) time
                // to progress between frames.
                Thread.Sleep(2);
            }
        }

        /// <summary>Executes a request on a host behaviour and runs frames until its coroutine ends.</summary>
        private static void Await(Func<MonoBehaviour, Coroutine> execute)
        {
            bool done = false;
            // A throwaway object with a bare MonoBehaviour hosts the coroutines that execute
            // starts.
            MonoBehaviour host = new GameObject("host").AddComponent<MonoBehaviour>();
            // execute runs here, before the wrapper starts, so the request begins sending at once;
            // Then only waits for its coroutine to end and then sets done.
            host.StartCoroutine(Then(execute(host), () => done = true));
            Until(() => done);
        }

        private static IEnumerator Then(Coroutine routine, Action then)
        {
            // Yielding a Coroutine suspends this routine until that coroutine has finished.
            yield return routine;
            then();
        }
        #endregion

        #region J6.1 Asset bundles
        [Fact]
        public void GlobalDownloadManager_downloads_a_bundle_whose_container_loads_and_instantiates_assets()
        {
            // Only /ships.unity3d gets the bundle; every other path, including /missing.unity3d
            // below, gets a 404.
            using (LocalServer server = new LocalServer((path, n) => path == "/ships.unity3d" ? R(ShipBundle) : R("no", 404)))
            {
                // The download manager is registered before anything is queued on it.
                GlobalManager.Register<GlobalDownloadManager>();
                string url = server.Url("ships.unity3d");
                List<string> events = new List<string>();
                AssetBundleContainer done = null, failed = null;
                AssetBundleContainer c = AssetBundleDatabase.CreateInstance(url);
                c.AddDownloadStartedHandler(x => events.Add("started"));
                c.AddProgressUpdateddHandler(x => events.Add("progress " + x.DownloadProgress));
                GlobalDownloadManager.QueueAssetBundle(x => done = x, x => failed = x, c);
                // Downloading is reported right after queueing, before any frame has run.
                Assert.True(GlobalDownloadManager.IsDownloading);
                Until(() => done != null);

                Assert.Same(c, done);
                Assert.Null(failed);
                Assert.Equal("started", events.First());
                // Progress events end at exactly 1 once the download completes.
                Assert.Equal("progress 1", events.Last());
                Assert.Equal(new[] { "Ship.prefab", "Notes.txt" }, c.GetFileNames());
                Assert.Equal(typeof(GameObject), c.GetAssetType("Ship.prefab"));
                Assert.Equal("g-notes", c.GetGuid("Notes.txt"));
                Assert.Equal("hello", c.LoadAsset<TextAsset>("Notes.txt").text);
                Assert.Same(c.LoadAsset("Ship.prefab"), c.LoadAssetAsync("Ship.prefab").asset);
                // Loading the prefab asset does not place it in the scene; only the instantiation
                // calls below do that.
                Assert.Null(GameObject.Find("Ship"));
                ShipProbe ship = c.LoadAndInstantiate<ShipProbe>("Ship.prefab", false);
                Assert.Equal(7, ship.Speed);
                Assert.True(ship.Awoken);
                Assert.Equal("Ship(Clone)", c.CreateInstance("Ship.prefab").name);
                // An asset name that the header does not list throws FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => c.LoadAsset("Missing.prefab"));

                // Another request for the URL shares the container and is answered at once.
                AssetBundleContainer again = null;
                // Queueing by the same URL returns the existing container and calls the completion
                // handler before returning, with no new request, as the count of 1 shows.
                Assert.Same(c, GlobalDownloadManager.QueueAssetBundle(x => again = x, x => { }, url));
                Assert.Same(c, again);
                Assert.Equal(1, server.Count("/ships.unity3d"));
                // After this first release the assets still load; after UnloadBundle(true),
                // LoadAsset throws InvalidOperationException.
                c.UnloadBundle();
                Assert.Equal("hello", c.LoadAsset<TextAsset>("Notes.txt").text);
                c.UnloadBundle(true);
                Assert.Throws<InvalidOperationException>(() => c.LoadAsset("Notes.txt"));

                // A failed download reports the status; asking again fails at once without a download.
                string missing = server.Url("missing.unity3d");
                GlobalDownloadManager.QueueAssetBundle(x => { }, x => failed = x, missing);
                Until(() => failed != null);
                // The error text is the status from the 404 reply, "404 Not Found".
                Assert.Equal("404 Not Found", failed.ErrorMessage);
                AssetBundleContainer failedAgain = null;
                GlobalDownloadManager.QueueAssetBundle(x => { }, x => failedAgain = x, missing);
                // The failed container is kept and handed to the failure handler at once; the hit
                // count stays at 1.
                Assert.Same(failed, failedAgain);
                Assert.Equal(1, server.Count("/missing.unity3d"));

                // Once both users release the failed container, asking again downloads anew.
                failed.UnloadBundle();
                failed.UnloadBundle();
                AssetBundleContainer retried = null;
                GlobalDownloadManager.QueueAssetBundle(x => { }, x => retried = x, missing);
                Until(() => retried != null);
                // Once released, the failed container is not reused: a new one is made and the
                // server sees a second request.
                Assert.NotSame(failed, retried);
                Assert.Equal(2, server.Count("/missing.unity3d"));
            }
        }

        [Fact]
        public void Relative_urls_resolve_under_the_data_root_and_one_worker_downloads_in_turn()
        {
            string dir = TempDir();
            // Relative asset URLs are resolved under this temporary folder from here on.
            AssetURL.SetBasePath(dir);
            Assert.Equal("http://host/a.unity3d", new AssetURL("http://host/a.unity3d").ResolvedAddress);
            Assert.Equal("file://" + dir + "/Scenes/level1.unity3d", new AssetURL(@"Scenes\level1.unity3d").ResolvedAddress);
            Assert.Equal("level1", new AssetURL("Scenes/level1.unity3d").FileNameWithoutExtension);

            // A bundle with an empty assets table; the assertions below treat it as a scene
            // bundle.
            Write(dir, "Scenes/level1.unity3d", "{\"assets\": {}}");
            // The second argument gives one worker, so the two bundles download one after the
            // other.
            DownloadQueue queue = DownloadQueue.Create(false, 1);
            List<string> log = new List<string>();
            AssetBundleContainer scene = AssetBundleDatabase.CreateInstance("Scenes/level1.unity3d");
            AssetBundleContainer missing = AssetBundleDatabase.CreateInstance("Scenes/missing.unity3d");
            foreach (AssetBundleContainer c in new[] { scene, missing })
            {
                c.AddDownloadStartedHandler(x => log.Add("start " + x.Location.FileNameWithoutExtension));
                c.AddDownloadCompletedHandler(x => log.Add("done " + x.Location.FileNameWithoutExtension));
                c.AddDownloadFailedHandler(x => log.Add("failed " + x.Location.FileNameWithoutExtension));
                // Handlers are attached before queueing, so the start event of the first download
                // is logged too.
                queue.QueueAssetBundle(c);
            }
            Until(() => !queue.IsDownloading);

            // level1 is done before missing starts, which shows that the single worker downloads
            // in turn.
            Assert.Equal(new[] { "start level1", "done level1", "start missing", "failed missing" }, log);
            // The missing file is read from disk and fails, and the file-read error names the
            // path, so the message contains the file name.
            Assert.Contains("missing.unity3d", missing.ErrorMessage);
            Assert.True(scene.IsSceneBundle);
            // A scene bundle refuses asset loads.
            Assert.Throws<InvalidOperationException>(() => scene.LoadAsset("x"));
            scene.LoadScene();
            // Loading the scene makes the active scene's name match the bundle's file name without
            // extension.
            Assert.Equal("level1", SceneManager.GetActiveScene().name);
            Assert.True(scene.LoadSceneAsync().isDone);
            scene.UnloadBundle();
        }

        [Fact]
        public void Reference_counts_share_one_container_until_the_last_release()
        {
            // A fresh random URL keeps this entry apart from anything that other tests left in the
            // shared database.
            string url = "http://127.0.0.1/" + Guid.NewGuid().ToString("N") + ".unity3d";
            AssetBundleContainer first = AssetBundleDatabase.CreateInstance(url);
            Assert.Same(first, AssetBundleDatabase.CreateInstance(url));
            // Both calls count as references to the one container.
            Assert.Equal(2, AssetBundleDatabase.GetReferenceCount(url));
            Assert.Contains(AssetBundleDatabase.GetLoadedBundles(), e => e.AssetBundle == first);

            // UnloadInstance returns true only for the release that takes the count to 0; a
            // further call returns false and leaves it at 0.
            Assert.False(AssetBundleDatabase.UnloadInstance(first));
            Assert.Equal(1, AssetBundleDatabase.GetReferenceCount(url));
            Assert.True(AssetBundleDatabase.UnloadInstance(first));
            Assert.Equal(0, AssetBundleDatabase.GetReferenceCount(url));
            Assert.False(AssetBundleDatabase.UnloadInstance(first));
            AssetBundleContainer pending = AssetBundleDatabase.CreateInstance(url);
            // After the count reaches 0, the same URL gives a new container.
            Assert.NotSame(first, pending);

            // A container released before its download ends drops its reference; releasing it
            // again leaves the next container's count alone.
            pending.UnloadBundle();
            Assert.Equal(0, AssetBundleDatabase.GetReferenceCount(url));
            AssetBundleContainer next = AssetBundleDatabase.CreateInstance(url);
            Assert.NotSame(pending, next);
            pending.UnloadBundle();
            // Worked through: pending holds 1 and its release takes the count to 0; next brings it
            // back to 1, and releasing pending a second time leaves next's count at 1.
            Assert.Equal(1, AssetBundleDatabase.GetReferenceCount(url));
        }

        [Fact]
        public void Preview_window_refresh_loads_the_bundle_and_choosing_an_asset_previews_it()
        {
            string dir = TempDir();
            AssetURL.SetBasePath(dir);
            // The bundle is written at the path the preview loads from under the base path, and
            // that path later serves as the bundle's ToString.
            Write(dir, "Content/whitebox/WhiteboxingAssets.unity3d", ShipBundle);
            // The preview's layer must be kept out of the camera tagged MainCamera, which is
            // checked through main.cullingMask below.
            GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
            Camera main = mainCamera.AddComponent<Camera>();

            AssetBundlePreview.Toggle();
            // One frame draws the GUI, so Screen shows the window.
            StandIn.Frame();
            Assert.Contains("== Asset Bundle Preview ==", StandIn.Screen());
            Assert.True(StandIn.Click("refresh"));
            // The list shows the prefab unchecked once the refresh has loaded the bundle.
            Until(() => StandIn.Screen().Contains("[ ] Ship.prefab"));
            GameObject prefab = AssetBundleDatabase.GetLoadedBundles().Single(e => e.AssetBundle.ToString() == "Content/whitebox/WhiteboxingAssets.unity3d").AssetBundle.LoadAsset<GameObject>("Ship.prefab");
            // A child added to the loaded prefab must show up in the preview copy, as the
            // hierarchy check below expects.
            new GameObject("Hull").transform.parent = prefab.transform;
            Assert.True(StandIn.Click("Ship.prefab"));

            Assert.Contains("[x] Ship.prefab", StandIn.Screen());
            ShipProbe shown = GameObject.Find("_AssetBundlePreview/PreviewRoot").GetComponentInChildren<ShipProbe>();
            Assert.Equal(7, shown.Speed);
            // Hierarchy order: the clone first, then its copied Hull child.
            Assert.Equal(new[] { "Ship(Clone)", "Hull" }, shown.GetComponentsInChildren<Transform>(true).Select(t => t.name));
            Assert.All(shown.GetComponentsInChildren<Transform>(true), t => Assert.Equal(30, t.gameObject.layer));
            Camera cam = GameObject.Find("_AssetBundlePreview/PreviewRoot/previewCam").GetComponent<Camera>();
            Assert.Equal(256, cam.targetTexture.width);
            // 1 << 30 is 1073741824: the preview camera sees only layer 30, which every preview
            // object is moved to.
            Assert.Equal(1 << 30, cam.cullingMask);
            // The main camera's mask has no layer 30 bit, so it never renders the preview objects.
            Assert.Equal(0, main.cullingMask & (1 << 30));

            AssetBundlePreview.Toggle();
            StandIn.Frame();
            // A second Toggle followed by a frame removes the preview root from the scene.
            Assert.Null(GameObject.Find("_AssetBundlePreview"));
        }
        #endregion

        #region J6.2 Web
        [Fact]
        public void TextWebRequest_gets_text_headers_and_cookies_and_posts_a_form_with_its_content_type()
        {
            // Every path gets "Welcome " plus its path, together with a session cookie.
            using (LocalServer server = new LocalServer((path, n) => new LocalServer.Reply { Body = "Welcome " + path, Cookie = "session=abc123; Path=/" }))
            {
                TextWebRequest get = new TextWebRequest(server.Url("motd"));
                Await(get.Execute);
                Assert.Null(get.Error);
                Assert.Equal("Welcome /motd", get.Text);
                Assert.Equal("session=abc123; Path=/", get.ResponseHeaders["Set-Cookie"]);
                // GetCookie takes the value after "session=" up to the semicolon; a cookie that is
                // not set gives null.
                Assert.Equal("abc123", get.GetCookie("session"));
                Assert.Null(get.GetCookie("user"));
                Assert.Equal("GET", server.Last("/motd").Method);

                WWWForm form = new WWWForm();
                form.AddField("name", "Ann");
                // Binary data makes the form multipart; the bytes 65 and 66 are ASCII "AB", as the
                // body check expects.
                form.AddBinaryData("save", new byte[] { 65, 66 }, "save.bin", "application/octet-stream");
                TextWebRequest post = new TextWebRequest(server.Url("upload"), form);
                Await(post.Execute);
                LocalServer.Hit hit = server.Last("/upload");
                Assert.Equal("POST", hit.Method);
                Assert.StartsWith("multipart/form-data; boundary=", hit.ContentType);
                Assert.Contains("name=\"name\"\r\n\r\nAnn\r\n", hit.Body);
                // The checks cover the field part and the file part with its file name and content
                // type; the random boundary is checked only by prefix.
                Assert.Contains("filename=\"save.bin\"\r\nContent-Type: application/octet-stream\r\n\r\nAB\r\n", hit.Body);
            }
        }

        [Fact]
        public void TextWebRequest_retries_three_times_and_an_abort_ends_it_at_once()
        {
            using (LocalServer server = new LocalServer((path, n) =>
                path == "/flaky" ? (n < 3 ? R("busy", 500) : R("ok")) :
                path == "/slow" ? new LocalServer.Reply { Body = "late", Delay = 2000 } : R("down", 503)))
            {
                TextWebRequest flaky = new TextWebRequest(server.Url("flaky"));
                Await(flaky.Execute);
                Assert.Null(flaky.Error);
                Assert.Equal("ok", flaky.Text);
                // Three hits: two failures and the success that ends the retries.
                Assert.Equal(3, server.Count("/flaky"));

                TextWebRequest down = new TextWebRequest(server.Url("down"));
                Await(down.Execute);
                Assert.Equal("503 Service Unavailable", down.Error);
                // Four hits, the first try and three retries, after which the last status text
                // becomes Error.
                Assert.Equal(4, server.Count("/down"));

                TextWebRequest slow = new TextWebRequest(server.Url("slow"));
                MonoBehaviour host = new GameObject("host").AddComponent<MonoBehaviour>();
                // Started without waiting, so the request can be aborted while it is still open.
                slow.Execute(host);
                // Frames run until the server has received the request, so the abort happens while
                // the server is still sleeping through its 2 s delay.
                Until(() => server.Count("/slow") == 1);
                slow.Abort();
                // Abort ends the request at once with Error "aborted" and no Text.
                Assert.True(slow.IsDone);
                Assert.Equal("aborted", slow.Error);
                Assert.Null(slow.Text);
                StandIn.Frame();
                // After another frame the count is still 1, so the aborted request was not
                // retried.
                Assert.Equal(1, server.Count("/slow"));
            }
        }

        /// <summary>
        /// Wraps a TextWebRequest and checks the raw reply in OnVerifySuccess; setting _error and
        /// _errorString there turns a transport success into a failure.
        /// </summary>
        private class ScoreRequest : Request
        {
            public int Score;
            public ScoreRequest(string url) : base(new TextWebRequest(url)) { }

            protected override void OnVerifySuccess()
            {
                // TryParse leaves Score at 0 when it fails.
                if (!int.TryParse(RawData, out Score))
                {
                    _error = true;
                    _errorString = "not a score";
                }
            }
        }

        [Fact]
        public void Requests_verify_their_response_and_run_in_sequence_or_together()
        {
            // "/score/" is 7 characters, so Substring(7) + "0" turns "/score/1" into "10" and
            // "/score/4" into "40"; /score/bad answers "oops" and /score/slow answers "9" after 1
            // s.
            using (LocalServer server = new LocalServer((path, n) => path == "/score/slow" ? new LocalServer.Reply { Body = "9", Delay = 1000 } :
                R(path == "/score/bad" ? "oops" : path.Substring(7) + "0")))
            {
                List<string> events = new List<string>();
                ScoreRequest one = new ScoreRequest(server.Url("score/1")), bad = new ScoreRequest(server.Url("score/bad")), three = new ScoreRequest(server.Url("score/3"));
                bad.AddStartedHandler((s, e) => events.Add("bad started"));
                bad.AddFailedHandler((s, e) => events.Add("bad failed"));
                SequentialRequest sequence = new SequentialRequest(one, bad, three);
                sequence.AddFailedHandler((s, e) => events.Add("sequence failed"));
                Await(sequence.Execute);

                // The sequence stops at bad: its failure comes first, then the sequence's, and
                // three never starts.
                Assert.Equal(new[] { "bad started", "bad failed", "sequence failed" }, events);
                Assert.True(sequence.IsDone);
                Assert.False(sequence.IsSuccess);
                // The sequence takes its ErrorString from the request that failed.
                Assert.Equal("not a score", sequence.ErrorString);
                Assert.Equal(10, one.Score);
                Assert.False(three.IsDone);
                Assert.Equal(0, server.Count("/score/3"));
                // ToString of a failed request holds the error and the raw reply between markers.
                Assert.Contains("Request Failed: not a score\n\n*** Raw Data Begin ***\noops*** Raw Data End ***\n", bad.ToString());

                ScoreRequest two = new ScoreRequest(server.Url("score/2")), four = new ScoreRequest(server.Url("score/4"));
                SimultaneousRequests together = new SimultaneousRequests(two, four);
                // Started fires before any member request is done; Succeeded fires only after all
                // of them are, so four is done by then.
                together.AddStartedHandler((s, e) => events.Add("together started " + two.IsDone));
                together.AddSucceededHandler((s, e) => events.Add("together succeeded " + four.IsDone));
                Await(together.Execute);
                // Skip(3) passes over the three events logged by the sequence above.
                Assert.Equal(new[] { "together started False", "together succeeded True" }, events.Skip(3));
                Assert.Equal(20, two.Score);
                Assert.Equal(40, four.Score);
                Assert.Null(together.ErrorString);

                // An aborted request ends done, unverified, and raises neither event.
                ScoreRequest gone = new ScoreRequest(server.Url("score/5"));
                gone.AddFailedHandler((s, e) => events.Add("gone ended"));
                gone.AddSucceededHandler((s, e) => events.Add("gone ended"));
                // Abort is called in the same call that starts the request, before any frame has
                // run.
                Await(host => { Coroutine routine = gone.Execute(host); gone.Abort(); return routine; });
                Assert.True(gone.IsDone);
                // Verification never ran, so Score keeps its default of 0.
                Assert.Equal(0, gone.Score);
                Assert.DoesNotContain("gone ended", events);

                // A group aborted while its requests are on the wire raises no Failed; a sequence sends no more.
                SequentialRequest halted = new SequentialRequest(new ScoreRequest(server.Url("score/slow")), new ScoreRequest(server.Url("score/6")));
                // halted would send /score/6 only after its slow first request; dropped sends both
                // slow requests at once.
                SimultaneousRequests dropped = new SimultaneousRequests(new ScoreRequest(server.Url("score/slow")), new ScoreRequest(server.Url("score/slow")));
                foreach (IRequest group in new IRequest[] { halted, dropped })
                {
                    group.AddFailedHandler((s, e) => events.Add("group failed"));
                    // A sequence has one request on the wire and the simultaneous group has two;
                    // with no earlier slow hits, halted waits for 1 and then dropped for 1 + 2 =
                    // 3.
                    int wanted = server.Count("/score/slow") + (group == halted ? 1 : 2);
                    // The group is started, frames run until its requests reach the server, and
                    // then it is aborted; the coroutine is returned so Await still waits for it to
                    // end.
                    Await(host => { Coroutine routine = group.Execute(host); Until(() => server.Count("/score/slow") == wanted); group.Abort(); return routine; });
                }
                Assert.DoesNotContain("group failed", events);
                // The halted sequence never sent its second request.
                Assert.Equal(0, server.Count("/score/6"));
            }
        }

        [Fact]
        public void ServerRequestHelper_posts_a_form_and_json_to_its_host()
        {
            using (LocalServer server = new LocalServer((path, n) => R("thanks")))
            {
                ServerRequestHelper.Host = "127.0.0.1";
                ServerRequestHelper.Port = server.Port;
                // The team value tests escaping: space, ampersand and equals sign become %20, %26
                // and %3D in the body.
                ServerRequestHelper.SendPostTo(new Dictionary<string, string> { { "a", "1" }, { "b", "2" }, { "team", "Red & Blue=1" } }, "api", "score");
                ServerRequestHelper.SendPostAsJson("{\"x\":1}", "api", "log");
                // Both sends are started without waiting, so the test polls until the server has
                // recorded both.
                Until(() => server.Count("/api/score") + server.Count("/api/log") == 2);

                LocalServer.Hit form = server.Last("/api/score"), json = server.Last("/api/log");
                Assert.Equal("POST", form.Method);
                Assert.Equal("application/x-www-form-urlencoded", form.ContentType);
                Assert.Equal("a=1&b=2&team=Red%20%26%20Blue%3D1", form.Body);
                Assert.Equal("application/json", json.ContentType);
                Assert.Equal("{\"x\":1}", json.Body);
            }
        }
        #endregion

        #region J6.3 Content tester, levels, version, JSON, localization
        [Fact]
        public void ContentTestSettings_load_from_their_asset_and_build_the_server_urls()
        {
            string dir = TempDir();
            StandIn.AddResourceFolder(dir);
            // The resource folder has no settings asset yet, so initialization fails and nothing
            // is loaded.
            Assert.False(ContentTestSettingsManager.Initialize());
            Assert.False(ContentTestSettingsManager.IsLoaded);
            Write(dir, "ContentTestServerSettings.asset", Json("{'$class': 'LanleVan.Framework.ContentTester.ContentTestServerSettings', 'IPAddess': '127.0.0.1', 'Port': 8123}"));

            Assert.True(ContentTestSettingsManager.Initialize());
            // The expected URLs put /assets/ between the server address and the path; a bundle
            // name gets ".unity3d" appended.
            Assert.Equal("http://127.0.0.1:8123/assets/maps/a.png", ContentTestSettingsManager.CreateBaseURL("maps/a.png").ToString());
            Assert.Equal("http://127.0.0.1:8123/assets/level1.unity3d", ContentTestSettingsManager.CreateAssetBundleURL("level1").ToString());
        }

        [Fact]
        public void LevelListing_lists_enabled_levels_filters_them_by_wildcards_and_picks_their_loader()
        {
            string dir = TempDir();
            StandIn.AddResourceFolder(dir);
            Write(dir, "Levels.asset", Json(@"{'$class': 'LanleVan.Framework.Level.LevelListing',
                'Levels': [{'Path': 'Levels/Forest/Forest1.unity', 'LevelID': 'Forest1', 'Enabled': true, 'BuildMode': 'Local'},
                           {'Path': 'Levels/Forest/Forest2.unity', 'LevelID': 'Forest2', 'Enabled': false, 'BuildMode': 'Local'},
                           {'Path': 'Levels/Cave/Cave1.unity', 'LevelID': 'Cave1', 'Enabled': true, 'BuildMode': 'AssetBundle'},
                           {'Path': 'Levels/Test/Empty.unity', 'LevelID': 'Empty', 'Enabled': true, 'BuildMode': 'None'}],
                'PathIgnorePatterns': ['*/Test/*'],
                'CategoryFilters': [{'Name': 'Forest', 'Patterns': ['Levels/Forest/*']}, {'Name': 'Odd', 'Patterns': ['*Cave*', '*/Test/*', '*.unity']}]}"));

            LevelListing listing = LevelListing.Instance;
            Assert.Equal(new[] { "Forest1", "Cave1" }, listing.LevelNames);
            // Category filters also list disabled levels: Forest2 appears under Forest.
            Assert.Equal(new[] { "Forest1", "Forest2" }, listing.GetFilteredNames(0));
            // '*.unity' matches every level, so the Odd filter lists all four in file order.
            Assert.Equal(new[] { "Forest1", "Forest2", "Cave1", "Empty" }, listing.GetFilteredNames(1));
            Assert.Same(listing.LevelNames, listing.GetFilteredNames(-1));
            // An index outside the filters returns the LevelNames list object itself.
            Assert.Same(listing.LevelNames, listing.GetFilteredNames(2));
            Assert.False(listing.ValidPath("Levels/Test/Empty.unity"));
            Assert.True(listing.ValidPath("Levels/Cave/Cave1.unity"));
            // A disabled level is not found by its id.
            Assert.Null(listing.GetLevel("Forest2"));

            Assert.IsType<LocalLevelLoader>(LevelLoader.GetLevelLoader(listing.GetLevel("Forest1")));
            LevelLoader loader = LevelLoader.GetLevelLoader(listing.GetLevel("Cave1"));
            Assert.IsType<AssetBundleLevelLoader>(loader);
            Assert.Same(listing.GetLevel("Cave1"), loader.Level);
            // The BuildMode None level is taken from Levels directly, and asking for its loader
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => LevelLoader.GetLevelLoader(listing.Levels[3]));

            // A local level loads by its id; a bundle's scene loads once its bundle is downloaded.
            LevelLoader.GetLevelLoader(listing.GetLevel("Forest1")).BeginLoad();
            // A local level's scene loads under its LevelID at once, with no frames run.
            Assert.Equal("Forest1", SceneManager.GetActiveScene().name);
            AssetURL.SetBasePath(dir);
            // The Cave1 bundle is written at the level's path, which resolves under the base path
            // set just before.
            Write(dir, "Levels/Cave/Cave1.unity", "{\"assets\": {}}");
            GlobalManager.Register<GlobalDownloadManager>();
            loader.Synchronization = LevelLoader.LoadSynchronization.Asynchronous;
            loader.BeginLoad();
            // The asynchronous load finishes only after the bundle has downloaded over the frames
            // that Until runs.
            Until(() => SceneManager.GetActiveScene().name == "Cave1");
        }

        [Fact]
        public void VersionManager_reads_the_calling_assemblys_GameVersion()
        {
            VersionManager version = new VersionManager();
            // The version comes from the GameVersion attribute on this test assembly, "2.5.1".
            Assert.Equal("2.5.1", version.ToString());
            Assert.Equal(GetType().Assembly.FullName, version.AssemblyName);
        }

        public class SaveData
        {
            public string Name;
            public JsonVector3 Spawn;
            public JsonBounds Area;
        }

        [Fact]
        public void JSONSerializationHelper_saves_opens_and_converts_vectors_and_bounds()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "saves/slot1.json");
            // The bounds have center (0, 1, 0) and size (2, 4, 6); the Json wrapper types carry
            // the vector and the bounds through serialization.
            SaveData data = new SaveData { Name = "Ann", Spawn = new JsonVector3(new Vector3(1, 2, 3)), Area = new JsonBounds(new Bounds(new Vector3(0, 1, 0), new Vector3(2, 4, 6))) };
            JSONSerializationHelper.Save(file, data);
            // Save writes indented JSON, so the file contains line breaks.
            Assert.Contains("\n", File.ReadAllText(file));

            SaveData back = JSONSerializationHelper.Open<SaveData>(file);
            Assert.Equal("Ann", back.Name);
            Assert.Equal(new Vector3(1, 2, 3), back.Spawn.ToUnityVector3());
            Assert.Equal(new Bounds(new Vector3(0, 1, 0), new Vector3(2, 4, 6)), back.Area.ToUnityBounds());

            string compact = JSONSerializationHelper.ToJson(data);
            Assert.DoesNotContain("\n", compact);
            // Pretty JSON read back and written compactly must match the compact form of the
            // original.
            Assert.Equal(compact, JSONSerializationHelper.ToJson(JSONSerializationHelper.Deserialize<SaveData>(JSONSerializationHelper.ToJsonPretty(data))));
            // With true, opening a missing file returns a default object (Name null) and creates
            // the file, together with its missing folder.
            Assert.Null(JSONSerializationHelper.Open<SaveData>(Path.Combine(dir, "new/default.json"), true).Name);
            Assert.True(File.Exists(Path.Combine(dir, "new/default.json")));

            // A bare file name saves into the working directory.
            string cwd = Environment.CurrentDirectory;
            // The working directory is changed for the bare-name save and restored in finally, so
            // later tests see the old one.
            Environment.CurrentDirectory = dir;
            try { JSONSerializationHelper.Save("bare.json", data); }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.Equal("Ann", JSONSerializationHelper.Open<SaveData>(Path.Combine(dir, "bare.json")).Name);
        }

        [Fact]
        public void LocalizationLoader_merges_a_folders_json_text_assets_and_reports_faults()
        {
            string dir = TempDir();
            StandIn.AddResourceFolder(dir);
            Write(dir, "TestLoc/a.json", "{ // greetings\n  \"hello\": \"Hello\",\n  /* parting */ \"bye\": \"Bye\"\n}\n");
            // b.json repeats hello with the same value and bye with another, and adds new.
            Write(dir, "TestLoc/b.json", "{\"hello\": \"Hello\", \"new\": \"New\", \"bye\": \"Goodbye\"}");
            Write(dir, "TestBroken/c.json", "{\n  \"broken\": \n}");
            // The loader is found by its full name in the framework assembly, so its members are
            // reached by reflection.
            Type type = typeof(JSONSerializationHelper).Assembly.GetType("LanleVan.Framework.Localization.LocalizationLoader");
            Component loader = new GameObject("loc").AddComponent(type);
            Func<string, object> read = name => type.GetProperty(name).GetValue(loader, null);
            int calls = 0;
            // StartDownload takes the folder and a callback; calls counts how often the callback
            // has run.
            Action<string> load = folder => type.GetMethod("StartDownload").Invoke(loader, new object[] { folder, (Action)(() => calls++) });

            load("TestLoc");
            IDictionary<string, object> table = (IDictionary<string, object>)read("Data");
            // The callback has already run although no frame was run, so loading a folder finishes
            // within StartDownload.
            Assert.Equal(1, calls);
            Assert.True((bool)read("IsReady"));
            // The duplicate bye keeps "Bye", not "Goodbye", and new is merged in from b.json.
            Assert.Equal(new[] { "Hello", "Bye", "New" }, new[] { "hello", "bye", "new" }.Select(k => table[k]));
            Assert.True((bool)read("ErrorDetected"));
            // Duplicate keys are reported as an error, but the merged table is still filled.
            Assert.StartsWith("Duplicate localization keys", (string)read("ErrorMessage"));

            load("TestBroken");
            Assert.Equal(2, calls);
            // Broken JSON still runs the callback, and the error message names the deserialization
            // exception.
            Assert.Contains("JsonDeserializationException", (string)read("ErrorMessage"));
            load("TestNothing");
            // A folder with no files gives its own message.
            Assert.StartsWith("Could not locate any files!", (string)read("ErrorMessage"));
        }
        #endregion
    }
}
