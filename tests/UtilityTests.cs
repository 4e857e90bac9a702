using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using LanleVan.Framework;
using LanleVan.Framework.DataFilters;
using LanleVan.Framework.Editor;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.ScriptableObjectHelper;
using LanleVan.Framework.Utility;
using UnityEngine;
using Xunit;

namespace LanleVan.Tests
{
    public class UtilityTests : EngineTest
    {
        private static float Angle(float a) { return Mathf.Abs(Mathf.DeltaAngle(0f, a)); }

        private static void Invariant(Action body)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { body(); } finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void DataFilters_AverageOverTheirWindow()
        {
            FloatAverageFilter f = new FloatAverageFilter(3);
            Assert.Equal(new[] { 1f, 1.5f, 2f, 3f }, new[] { 1f, 2f, 3f, 4f }.Select(f.Filter));
            f.Clear();
            Assert.Equal(10f, f.Filter(10f));
            Assert.Equal(15f, f.Filter(20f));

            Vector3AverageFilter v = new Vector3AverageFilter(2);
            v.Filter(Vector3.zero);
            Assert.Equal(new Vector3(1f, 2f, 3f), v.Filter(new Vector3(2f, 4f, 6f)));
            Assert.Equal(new Vector3(3f, 4f, 5f), v.Filter(new Vector3(4f, 4f, 4f)));

            Vector3WeightedAverageFilter w = new Vector3WeightedAverageFilter(3);
            w.Filter(Vector3.zero); w.Filter(Vector3.zero);
            Assert.Equal(3f, w.Filter(new Vector3(6f, 0f, 0f)).x);
            w.CurrentMaxLength = Vector3.one;
            Assert.Equal(6f, w.GetAverage().x);

            Vector3AverageFilter lerped = new Vector3AverageFilter(10);
            lerped.LerpMaxLength(2f, new Vector3(4f, 4f, 4f));
            StandIn.Run(0.9f);
            lerped.Update();
            Assert.Equal(new Vector3(7f, 7f, 7f), lerped.CurrentMaxLength);
            StandIn.Run(1.2f);
            lerped.Update();
            Assert.Equal(new Vector3(4f, 4f, 4f), lerped.CurrentMaxLength);
        }

        [Fact]
        public void DataFilters_AverageAnglesAcrossTheWrap()
        {
            FloatAverageFilter f = new FloatAverageFilter(2, true);
            Assert.Equal(350f, f.Filter(350f));
            Assert.InRange(Angle(f.Filter(10f)), 0f, 1e-3f);

            Vector3AverageFilter v = new Vector3AverageFilter(2, true);
            v.Filter(new Vector3(350f, 170f, 0f));
            Vector3 mean = v.Filter(new Vector3(10f, 190f, 90f));
            Assert.InRange(Angle(mean.x), 0f, 1e-3f);
            Assert.InRange(Angle(mean.y), 180f - 1e-3f, 180f);
            Assert.Equal(45f, mean.z, 3);

            Vector3WeightedAverageFilter w = new Vector3WeightedAverageFilter(2, true);
            w.Filter(Vector3.zero);
            Assert.Equal(Mathf.Atan2(2f, 1f) * Mathf.Rad2Deg, w.Filter(new Vector3(90f, 0f, 0f)).x, 3);
        }

        [Fact]
        public void Billboards_FaceTheMainCamera()
        {
            GameObject cam = new GameObject("Cam");
            cam.AddComponent<Camera>();
            cam.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
            GameObject align = new GameObject("Align"), bill = new GameObject("Bill"), axial = new GameObject("Axial");
            bill.transform.rotation = Quaternion.Euler(0f, 0f, 15f);
            axial.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
            align.AddComponent<AlignWithCamera>(); bill.AddComponent<Billboard>(); axial.AddComponent<AxialBillboard>();
            StandIn.Frame();
            Assert.Equal(Quaternion.identity, align.transform.rotation);

            cam.tag = "MainCamera";
            StandIn.Frame();
            Assert.True((align.transform.forward - cam.transform.forward).magnitude < 1e-4f);
            Assert.InRange(Quaternion.Angle(bill.transform.rotation, Quaternion.Euler(30f, 90f, 15f)), 0f, 0.1f);
            Assert.InRange(Quaternion.Angle(axial.transform.rotation, Quaternion.Euler(10f, 90f, 0f)), 0f, 0.1f);
        }

        [Fact]
        public void PrefabInstancePools_PopPushAndClear()
        {
            GameObject crate = EffectsTests.Prefab("Crate", go => go.AddComponent<Flag>());
            var game = new LanleVan.Framework.Game.PrefabInstancePool<Flag>("GamePool", crate, false, 2, true);
            GameObject gameRoot = GameObject.Find("GamePool");
            Flag a = game.PopInstance();
            Assert.True(a.gameObject.activeSelf && a.transform.parent == null && game.Count == 1);
            game.PushInstance(a);
            Assert.False(a.gameObject.activeSelf);
            Assert.Same(gameRoot.transform, a.transform.parent);
            Assert.Same(a, game.PopInstance());
            game.PopInstance();
            Flag grown = game.PopInstance();
            game.PushInstance(grown);
            game.Clear();
            StandIn.Frame();
            Assert.True(grown == null && a != null && gameRoot != null);
            Assert.Throws<Exception>(() => new LanleVan.Framework.Game.PrefabInstancePool<Flag>("Bad", new GameObject(), false));
            Assert.Throws<Exception>(() => new LanleVan.Framework.Game.PrefabInstancePool<Flag>("Bad", crate, false, -1, false));

            GameObject owner = new GameObject("Owner");
            var util = new PrefabInstancePool<Flag>("UtilPool", crate, true, 2, owner, true);
            Assert.True(util.DontDestroyOnLoad);
            List<Flag> pooled = new List<Flag>();
            foreach (Flag f in util) pooled.Add(f);
            UnityEngine.Object.DestroyImmediate(pooled[1].gameObject);
            Assert.Same(pooled[0], util.PopInstance());
            Assert.Equal(0, util.Count);
            Assert.NotSame(pooled[0], util.PopInstance());
            util.DestroyAll();
            StandIn.Frame();
            Assert.Null(owner.transform.Find("UtilPool"));
        }

        [Fact]
        public void SceneUtilities_SwitchFlipSlowTimeAndOffsetAnimations()
        {
            GameObject sw = new GameObject("Switch");
            foreach (string n in new[] { "B", "A", "C" }) new GameObject(n).transform.SetParent(sw.transform);
            ChildSwitcher switcher = sw.AddComponent<ChildSwitcher>();
            Func<string> active = () => string.Concat(sw.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            StandIn.Frame();
            Assert.Equal("A", active());
            switcher.SetPreviousChildActive();
            Assert.Equal("C", active());
            switcher.SetNextChildActive();
            Assert.Equal("A", switcher.ActiveChild.name);
            switcher.SetActiveChild(-1);
            Assert.True(switcher.ActiveChild == null && active() == "");

            GameObject[] frames = Enumerable.Range(0, 3).Select(i => { GameObject g = new GameObject("F" + i); g.AddComponent<MeshRenderer>(); return g; }).ToArray();
            Flipbook book = new GameObject("Book").AddComponent<Flipbook>();
            book.frames = frames; book.frameRate = 10f; book.playOnStart = true;
            Func<string> shown = () => string.Concat(frames.Where(g => g.renderer.enabled).Select(g => g.name));
            StandIn.Frame();
            Assert.Equal("F0", shown());
            StandIn.Run(0.12f);
            Assert.Equal("F1", shown());
            book.Pause();
            StandIn.Run(0.5f);
            book.Resume();
            Assert.Equal("F1", shown());
            StandIn.Run(0.12f);
            Assert.Equal("F2", shown());
            book.Stop();
            Assert.True(shown() == "" && !book.Running);

            TimeManipulator clock = new GameObject("Clock").AddComponent<TimeManipulator>();
            clock.SetTimeScale(0.5f);
            Assert.True(Time.timeScale == 0.5f && Time.fixedDeltaTime == 0.01f && clock.IsSlow);
            clock.SlowTime(1f, 0.2f);
            StandIn.Run(0.3f);
            Assert.Equal(0.2f, Time.timeScale, 4);
            StandIn.Run(1f);
            Assert.True(Time.timeScale == 1f && Time.fixedDeltaTime == 0.02f);
            Time.timeScale = 0f;
            Assert.Equal(9f, TimeManipulator.DivideByTimeScale(1f, 9f));
            Time.timeScale = 1f;

            GameObject dancer = new GameObject("Dancer");
            dancer.SetActive(false);
            Animation anim = dancer.AddComponent<Animation>();
            anim.AddClip(EffectsTests.Clip(2f), "idle");
            AnimationStartupUtility start = dancer.AddComponent<AnimationStartupUtility>();
            start.animationName = "idle"; start.time = new Vector2(0.5f, 1.5f);
            dancer.SetActive(true);
            Assert.True(anim.IsPlaying("idle"));
            Assert.InRange(anim["idle"].time, 0.5f, 1.5f);
        }

        [Fact]
        public void Helpers_QueueMatchFormatConvertAndDescribe()
        {
            Invariant(() =>
            {
                CircularQueue<string> q = new CircularQueue<string>(new[] { "a", "b", "c" });
                Assert.Equal("a", q.GetHeadElement());
                Assert.Equal(new[] { "b", "c", "a" }, Enumerable.Range(0, 3).Select(i => q.GetNextElement()));
                Assert.Throws<ArgumentNullException>(() => new CircularQueue<int>(null));
                Assert.Throws<ArgumentException>(() => new CircularQueue<int>(new int[0]));
                LRUList<string> lru = new LRUList<string>(3);
                lru.Add("A"); lru.Add("B");
                Assert.Equal("AB", string.Concat(Enumerable.Range(0, lru.Length).Select(lru.Get)));
                lru.Add("C"); lru.Add("D");
                Assert.Equal("BCD", string.Concat(Enumerable.Range(0, lru.Length).Select(lru.Get)));
                lru.Clear();
                Assert.Equal(0, lru.Length);

                Assert.True(StringUtil.MatchWildcardString("ab*", "abc") && StringUtil.MatchWildcardString("*c", "abc") && StringUtil.MatchWildcardString("*", ""));
                Assert.False(StringUtil.MatchWildcardString("a*d", "abc"));
                Assert.Equal("1h 5s", StringUtil.PrettyPrint(new TimeSpan(0, 1, 0, 5, 700)));
                Assert.Equal("less than a second", StringUtil.PrettyPrint(TimeSpan.FromMilliseconds(500)));
                Assert.Equal(new[] { "512 bytes", "1.5 KB", "1.5 MB", "3.0 GB" }, new[] { 512L, 1536L, 1572864L, 3221225472L }.Select(DataSizeFormatter.FormatBytes));

                SerializableLong id = new SerializableLong(-1, 1);
                Assert.Equal(0x1FFFFFFFFUL, (ulong)id);
                Assert.Equal("0x1FFFFFFFF", id.ToString());
                Assert.Equal(ulong.MaxValue, new SerializableLong(ulong.MaxValue).raw);
                Assert.True(new SerializableLong(5UL) == new SerializableLong(5, 0) && new SerializableLong(5UL) != null);
                IntRange range = new IntRange { Minimum = 2, Maximum = 4 };
                Assert.True(range.Contains(2) && range.Contains(4) && !range.Contains(5));

                Assert.Equal(42, LanleVan.Framework.Utility.Utility.ConvertByTypeName("42", "int"));
                Assert.Equal(typeof(float), LanleVan.Framework.Utility.Utility.GetType("float"));
                Assert.Equal("a  \"//k\" " + Environment.NewLine + "b", LanleVan.Framework.Utility.Utility.StripOutComments("a /*x*/ \"//k\" // c\nb"));

#if DEBUG
                Assert.Equal("debug", AssemblyAttributes.GetBuildTypeName(typeof(MathHelper).Assembly));
#endif
                Assert.Throws<NullReferenceException>(() => AssemblyAttributes.IsDebugBuild(null));
                Assert.False(EditorHelpers.IsEditMode);
                ResolutionWrapper res = new ResolutionWrapper(640, 480);
                res.width = 800;
                Assert.Equal(800, res.ScreenResolution.width);
                Assert.True(new ScriptableObjectInfo { Path = "Config/A" }.HasPath && !new ScriptableObjectInfo().HasPath);
            });
        }

        [Fact]
        public void Extensions_CloneSliceFillFormatAndCheckComponents()
        {
            Invariant(() =>
            {
                List<ToggleVector3> original = new List<ToggleVector3> { new ToggleVector3 { enabled = true, value = new Vector3(1f, 2f, 3f) } };
                List<ToggleVector3> clone = original.DeepClone();
                Assert.NotSame(original[0], clone[0]);
                Assert.Equal(new Vector3(1f, 2f, 3f), clone[0].value);
                Assert.Throws<SerializationException>(() => new GameObject("G").DeepClone());

                int[] ten = Enumerable.Range(0, 10).ToArray();
                Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, ten.Slice(2, -2));
                Assert.Equal(new[] { 0, 1 }, ten.Slice(0, 2));
                Assert.True(ten.IsIndexInBounds(9) && !ten.IsIndexInBounds(10) && !ten.IsIndexInBounds(-1));

                Texture2D tex = new Texture2D(2, 3);
                tex.Fill(1f, 0f, 0f, 1f);
                Assert.All(tex.GetPixels(), p => Assert.Equal(Color.red, p));
                Assert.Throws<NullReferenceException>(() => ((Texture2D)null).Fill(Color.red));

                Assert.Equal("( 1.500, -2.000 )", new Vector2(1.5f, -2f).ToFormatString());
                Assert.Equal("1.000, 2.000, 3.000", new Vector3(1f, 2f, 3f).ToFormatString());
                Assert.Equal("0.5, 1.0, 1,234.0, 0.0", new Vector4(0.5f, 1f, 1234f, 0f).ToFormatString("N1"));

                GameObject go = new GameObject("Holder");
                int hits = 0;
                go.HasComponent<Flag>(f => hits++);
                new GameObject("Child").AddComponent<Flag>().transform.SetParent(go.transform);
                go.transform.HasComponent<Flag>(f => hits++);
                Assert.Equal(0, hits);
                go.AddComponent<Flag>();
                go.HasComponent<Flag>(f => hits++);
                go.transform.HasComponent<Flag>(f => hits++);
                Assert.Equal(2, hits);
            });
        }
    }
}
