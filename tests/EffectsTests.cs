/*
 * Exercises the effects framework end to end: each test builds inactive prefabs through Prefab,
 * registers an EffectsManager over an EffectsData resource with Manager, then steps frames and
 * time through StandIn and checks pooling, parenting, callbacks and teardown. Timed wraps Prefab
 * to attach an AutoDestruct with a pool size, an optional max time and load persistence. Clip
 * makes an animation clip whose length comes from one linear curve and which carries the given
 * events. The test that raises a Notify severity override and hooks the Unity log removes both
 * before it returns.
 */
using System.Collections.Generic;
using System.Linq;
using LanleVan.Framework.Effects;
using LanleVan.Framework.Log;
using LanleVan.Framework.Managers;
using LanleVan.Librariana.Characters.Curiosos;
using UnityEngine;
using Xunit;
using Msg = LanleVan.Framework.Messenger.Messenger;

namespace LanleVan.Tests
{
    public class EffectsTests : EngineTest
    {
        /// <summary>A prefab built off the scene: the build step adds its components.</summary>
        internal static GameObject Prefab(string name, System.Action<GameObject> build)
        {
            // The object is made inactive before build runs, so components the step adds get no
            // Awake or OnEnable while it is still a scene object.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            build(go);
            return StandIn.MakePrefab(go);
        }

        /// <summary>
        /// A maxTime of zero or less turns useMaxTime off, so the effect has to end some other way.
        /// keep sets dontDestroyOnLoad, which decides whether the pool survives
        /// ClearEffectsPool(false).
        /// </summary>
        private static GameObject Timed(string name, int poolSize, float maxTime, bool keep = false)
        {
            return Prefab(name, go =>
            {
                AutoDestruct ad = go.AddComponent<AutoDestruct>();
                ad.poolSize = poolSize; ad.useMaxTime = maxTime > 0f; ad.maxTime = maxTime; ad.dontDestroyOnLoad = keep;
            });
        }

        private static EffectsManager Manager(params GameObject[] effects)
        {
            // The resource is added before Register, so the data is in place when the manager is
            // registered. With no arguments the effect list is empty.
            EffectsData data = ScriptableObject.CreateInstance<EffectsData>();
            data.Effects = effects;
            StandIn.AddResource("Effects/EffectsData", data);
            EffectsManager m = GlobalManager.Register<EffectsManager>();
            GlobalManager.CheckStatus();
            return m;
        }

        internal static AnimationClip Clip(float length, params AnimationEvent[] events)
        {
            AnimationClip clip = new AnimationClip();
            // A single curve on localPosition.x running from 0 to 1 over length seconds gives the
            // clip its duration, so events up to that time can fire; Clip(2f) lasts two seconds.
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, length, 1f));
            foreach (AnimationEvent e in events) clip.AddEvent(e);
            return clip;
        }

        [Fact]
        public void EffectsManager_RunsOneShotsPoolsAndContinuousEffects()
        {
            // Pool size 2 and a 0.5 second max time: the one-shots below must still be running at
            // 0.4 seconds and must have finished by 0.7.
            GameObject spark = Timed("Spark", 2, 0.5f);
            EffectsManager m = Manager(spark);
            List<string> logs = new List<string>();
            // Log text is captured so the pool listing can be matched. The Debug override on
            // EffectsManager is set before the listing is printed.
            Application.LogCallback log = (text, trace, type) => logs.Add(text);
            Application.logMessageReceived += log;
            NotifyDefaultLogHelpers.DefaultUnitySetup();
            Notify.SetSeverityOverride("EffectsManager", MessageTypes.Debug);

            // An unknown name gives null from both GetEffect and OneShot rather than an instance.
            Assert.Same(spark, m.GetEffect("Spark"));
            Assert.Null(m.GetEffect("Nope"));
            Assert.Null(m.OneShot("Nope", Vector3.zero));

            GameObject holder = new GameObject("Holder");
            holder.transform.position = new Vector3(5f, 0f, 0f);
            int done = 0;
            // Three ways to fire: at a world position, at a transform's position with a completion
            // callback, and from the prefab with a parent. Each instance sits under a Spark_parent
            // object, and for c that object hangs under holder.
            GameObject a = m.OneShot("Spark", new Vector3(1f, 2f, 3f));
            GameObject b = m.OneShot("Spark", holder.transform, () => done++);
            GameObject c = m.OneShot(spark, "", () => done++, true, holder.transform);
            Assert.Equal("Spark", a.name);
            Assert.Equal(new Vector3(1f, 2f, 3f), a.transform.position);
            Assert.Equal("Spark_parent", a.transform.parent.name);
            Assert.Equal(new Vector3(5f, 0f, 0f), b.transform.position);
            Assert.Same(holder.transform, c.transform.parent.parent);
            m.PrintEffectsPool();
            // With all three one-shots out, the listing reports a current pool size of 0.
            Assert.Contains("EffectsManager:Pooled effect key: Spark current pool size: 0", logs);

            // 0.4 seconds is under the 0.5 max time, so no callback has run yet. After 0.3 more
            // seconds b and c have each counted once; a has no callback.
            StandIn.Run(0.4f);
            Assert.Equal(0, done);
            StandIn.Run(0.3f);
            Assert.Equal(2, done);
            // Past the 21 fresh pooled arguments, the finished one-shots' arguments come back.
            Assert.All(Enumerable.Range(0, 21).Select(i => m.OneShot("Nope", Vector3.zero)), x => Assert.Null(x));
            // Finished one-shots go back to the pool: the Spark_parent object is gone, and a sits
            // under EffectPool_Spark with IsInPool set, so the next pop returns one of the three.
            Assert.Null(GameObject.Find("Spark_parent"));
            Assert.True(a.GetComponent<AutoDestruct>().IsInPool);
            Assert.Equal("EffectPool_Spark", a.transform.parent.name);
            GameObject again = m.CreatePooledEffect(spark);
            Assert.Contains(again, new[] { a, b, c });

            // With false as the last argument, the instance is parented straight to holder and
            // left inactive.
            GameObject glow = m.CreateContinuousEffect(null, "Spark", holder, false);
            Assert.Same(holder.transform, glow.transform.parent);
            Assert.False(glow.activeSelf);

            // After a frame the pool root is gone and two of the three instances are destroyed.
            // again, which was taken out of the pool, is still alive.
            m.ClearEffectsPool(true);
            StandIn.Frame();
            Assert.Null(GameObject.Find("EffectPool_Spark"));
            Assert.Equal(2, new[] { a, b, c }.Count(x => x == null));
            Assert.True(again != null);
            // Both global changes are undone so that later tests see the default logging.
            Notify.SeverityOverrides.Remove("EffectsManager");
            Application.logMessageReceived -= log;
        }

        [Fact]
        public void EffectPools_GrowReuseAndClearAsConfigured()
        {
            GameObject spark = Timed("Spark", 1, 0.2f);
            GameObject kept = Timed("Kept", 1, 0.2f, true);
            GameObject plain = Prefab("Plain", go => go.AddComponent<Flag>());
            EffectsManager m = Manager(spark, kept);

            // Popping past the pool's size makes new instances, all pushed back when done.
            GameObject first = m.CreatePooledEffect(spark), second = m.CreatePooledEffect(spark);
            // The second pop from a size-one pool makes a fresh instance. After 0.3 seconds both
            // are back in the pool, and the next pop returns second.
            Assert.NotSame(first, second);
            StandIn.Run(0.3f);
            Assert.Same(second, m.CreatePooledEffect(spark));

            // A prefab without AutoDestruct: the returned copy gets one and seeds a pool.
            GameObject p = m.CreatePooledEffect(plain, 1, false, 0.2f);
            Assert.Equal("Plain", p.name);
            Assert.Equal(1, p.GetComponent<AutoDestruct>().poolSize);
            StandIn.Run(0.3f);
            Assert.Equal("EffectPool_Plain", p.transform.parent.name);
            // Once p has finished, the pool root holds two children, p and one other instance, and
            // the next pop returns p.
            Assert.Equal(2, p.transform.parent.childCount);
            Assert.Same(p, m.CreatePooledEffect(plain));

            // Pooling off: plain copies, and a finished pooled-name effect is destroyed.
            m.SetPoolingEnabled(false);
            // With pooling off, the result is a plain clone named Spark(Clone), and it is
            // destroyed rather than pooled when its 0.2 second max time runs out.
            GameObject copy = m.CreatePooledEffect(spark);
            Assert.Equal("Spark(Clone)", copy.name);
            StandIn.Run(0.3f);
            Assert.True(copy == null);
            m.SetPoolingEnabled(true);
            // pooledKept is taken while pooling is on and returned after pooling is switched off;
            // one frame later it has been destroyed.
            GameObject pooledKept = m.CreatePooledEffect(kept);
            m.SetPoolingEnabled(false);
            m.ReturnToPool(pooledKept.GetComponent<AutoDestruct>());
            StandIn.Frame();
            Assert.True(pooledKept == null);
            m.SetPoolingEnabled(true);

            // Only pools kept across loads survive a plain clear.
            m.ClearEffectsPool(false);
            StandIn.Frame();
            Assert.Null(GameObject.Find("EffectPool_Spark"));
            Assert.NotNull(GameObject.Find("EffectPool_Kept"));
            Assert.True(second == null);
        }

        [Fact]
        public void AutoDestruct_FinishesOnAnimationParticlesAudioTimeOrMessage()
        {
            // There are no registered effects here; every prefab goes straight to
            // CreatePooledEffect.
            EffectsManager m = Manager();
            GameObject fx = Prefab("Fx", go =>
            {
                go.AddComponent<Animation>().AddClip(Clip(0.5f), "burst");
                ParticleSystem ps = go.AddComponent<ParticleSystem>();
                ps.loop = false; ps.duration = 1f;
                AudioSource src = go.AddComponent<AudioSource>();
                // 44100 * 3 / 2 samples at 44100 per second make a 1.5 second clip, longer than
                // the 0.5 second animation and the 1 second particle run.
                src.clip = AudioClip.Create("boom", 44100 * 3 / 2, 1, 44100, false);
                go.AddComponent<AutoDestruct>();
            });
            GameObject one = m.CreatePooledEffect(fx);
            int finished = 0;
            one.GetComponent<AutoDestruct>().onFinishedCB = ad => finished++;
            one.GetComponent<Animation>().Play("burst");
            // At 1.2 seconds the animation and the particle run are over but the effect is still
            // alive. By 1.7 it is destroyed and onFinishedCB has run once.
            StandIn.Run(1.2f);
            Assert.True(one != null);
            StandIn.Run(0.5f);
            Assert.True(one == null);
            Assert.Equal(1, finished);

            // A system that has never played holds the effect; the max time does not wait for it.
            GameObject idle = Prefab("Idle", go => { go.AddComponent<ParticleSystem>().playOnAwake = false; go.AddComponent<AutoDestruct>(); });
            GameObject waiting = m.CreatePooledEffect(idle);
            // Bare has no AutoDestruct, so the 0.3 second max time passed here is what ends it;
            // Idle has no max time and is still there.
            GameObject timed = m.CreatePooledEffect(Prefab("Bare", go => go.AddComponent<ParticleSystem>().playOnAwake = false), 0, false, 0.3f);
            StandIn.Run(0.5f);
            Assert.True(waiting != null);
            Assert.True(timed == null);

            // A pooled effect also ends on its cleanup message, once.
            GameObject looping = Prefab("Loop", go =>
            {
                go.AddComponent<ParticleSystem>();
                AutoDestruct ad = go.AddComponent<AutoDestruct>();
                // The system keeps its default looping setting, so only the named Messenger
                // message finishes l.
                ad.poolSize = 1; ad.forceCleanupOnEvent = "cleanup";
            });
            GameObject l = m.CreatePooledEffect(looping);
            int ended = 0;
            l.GetComponent<AutoDestruct>().onFinishedCB = ad => ended++;
            StandIn.Run(0.5f);
            Assert.True(l.activeSelf);
            // With a pool size of 1, l is deactivated rather than destroyed. The second send
            // leaves ended at 1.
            Msg.Send("cleanup");
            Msg.Send("cleanup");
            Assert.False(l.activeSelf);
            Assert.Equal(1, ended);
        }

        [Fact]
        public void EventListeners_ActOnAnimationEvents()
        {
            EffectsManager m = Manager();
            GameObject spark = Timed("Spark", 1, 5f);
            GameObject actor = new GameObject("Actor");
            GameObject socket = new GameObject("Socket");
            socket.transform.SetParent(actor.transform);
            // Deep is two levels below the actor and starts inactive, so ActivateChild has to find
            // it by name beneath Socket.
            GameObject deep = new GameObject("Deep");
            deep.transform.SetParent(socket.transform);
            deep.SetActive(false);
            ParticleEmitter emitter = deep.AddComponent<ParticleEmitter>();
            // Seven particles are emitted before activation. After ActivateChild with intParameter
            // 1, the count is expected to be 0.
            emitter.Emit(7);
            actor.AddComponent<GameObjectEventListener>();
            actor.AddComponent<EffectEventListener>();
            // Events at 0.1, 0.2, 0.5 and 0.7 seconds of a 2 second clip. The Missing name matches
            // no child and must not stop the later events.
            actor.AddComponent<Animation>().AddClip(Clip(2f,
                new AnimationEvent { time = 0.1f, functionName = "ActivateChild", stringParameter = "Deep", intParameter = 1 },
                new AnimationEvent { time = 0.2f, functionName = "ActivateChild", stringParameter = "Missing" },
                new AnimationEvent { time = 0.5f, functionName = "PlayEffectAdvanced", objectReferenceParameter = spark, stringParameter = "Socket", intParameter = 1, floatParameter = 1f },
                new AnimationEvent { time = 0.7f, functionName = "DeactivateChild", stringParameter = "Deep" }), "act");

            actor.GetComponent<Animation>().Play("act");
            // By 0.3 seconds both ActivateChild events have fired, by 0.6 the effect has been
            // spawned under Socket, and by 0.8 DeactivateChild has hidden Deep again.
            StandIn.Run(0.3f);
            Assert.True(deep.activeSelf);
            Assert.Equal(0, emitter.particleCount);
            StandIn.Run(0.3f);
            AutoDestruct fx = socket.GetComponentInChildren<AutoDestruct>();
            Assert.Equal("Spark_parent", fx.transform.parent.name);
            // The event's parameters, not the prefab's 5 seconds, set the max time; the assertion
            // allows the range 1.45 to 1.5.
            Assert.InRange(fx.maxTime, 1.45f, 1.5f);
            StandIn.Run(0.2f);
            Assert.False(deep.activeSelf);

            // PlayEffect sent as a message parents the new Puff instance directly to the actor,
            // with no wrapper object in between.
            actor.SendMessage("PlayEffect", Timed("Puff", 0, 1f));
            Assert.Same(actor.transform, GameObject.Find("Puff").transform.parent);
        }

        [Fact]
        public void MaterialEffects_AnimateTextureFadeAndKeyframeParticles()
        {
            GameObject sheet = new GameObject("Sheet");
            sheet.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            AnimatedTextureSheet ats = sheet.AddComponent<AnimatedTextureSheet>();
            // With a 2 by 2 sheet each tile covers half the texture on each axis, which gives a
            // scale of 0.5 by 0.5.
            ats.XTile = 2; ats.YTile = 2; ats.TotalTime = 1f;
            StandIn.Frame();
            Material mat = sheet.GetComponent<MeshRenderer>().material;
            Assert.Equal(new Vector2(0.5f, 0.5f), mat.GetTextureScale("_MainTex"));
            List<Vector2> seen = new List<Vector2>();
            // Thirty frames collect the distinct offsets in the order they appear: the tiles step
            // along x first, then move up one row in y.
            for (int i = 0; i < 30; i++) { StandIn.Frame(); Vector2 o = mat.GetTextureOffset("_MainTex"); if (!seen.Contains(o)) seen.Add(o); }
            Assert.Equal(new[] { Vector2.zero, new Vector2(0.5f, 0f), new Vector2(0f, 0.5f), new Vector2(0.5f, 0.5f) }, seen);
            // Fewer tiles while on a later frame: the sheet goes on from a frame that still exists.
            ats.XTile = 1; ats.YTile = 1;
            StandIn.Run(0.2f);
            // No error is logged when the tiles shrink to one, and the only offset left is zero.
            Assert.Empty(StandIn.Errors);
            Assert.Equal(Vector2.zero, mat.GetTextureOffset("_MainTex"));

            Material a = new Material(mat), b = new Material(mat);
            a.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
            b.SetColor("_Color", new Color(0f, 0f, 1f, 1f));
            List<float> alphas = new List<float>();
            // Stepped by hand, this fade lowers alpha by 0.25 on each step, so the reads are 1,
            // 0.75, 0.5 and 0.25. The final step sets both materials to 0 and leaves their RGB
            // unchanged.
            System.Collections.IEnumerator fade = new EffectCouroutines().Fade(new[] { a, b }, 1f, 0.25f, 1f, 0f, "_Color");
            while (fade.MoveNext()) alphas.Add(a.GetColor("_Color").a);
            Assert.Equal(new[] { 1f, 0.75f, 0.5f, 0.25f }, alphas);
            Assert.Equal(new Color(1f, 0f, 0f, 0f), a.GetColor("_Color"));
            Assert.Equal(new Color(0f, 0f, 1f, 0f), b.GetColor("_Color"));
            // Run as a coroutine on Flag, the single-material fade sets alpha 0 at once, reaches
            // 0.5 after 0.6 seconds and 1 after 1.2 seconds.
            sheet.AddComponent<Flag>().StartCoroutine(new EffectCouroutines().Fade(a, 1f, 0.5f, 0f, 1f, "_Color"));
            Assert.Equal(0f, a.GetColor("_Color").a);
            StandIn.Run(0.6f);
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), a.GetColor("_Color"));
            StandIn.Run(0.6f);
            Assert.Equal(new Color(1f, 0f, 0f, 1f), a.GetColor("_Color"));
            // Without a property name both fades move the main colour to the destination alpha.
            Material c = new Material(mat);
            c.SetColor("_Color", Color.green);
            sheet.GetComponent<Flag>().StartCoroutine(new EffectCouroutines().Fade(b, 1f, 0.25f, 0f, 1f));
            sheet.GetComponent<Flag>().StartCoroutine(new EffectCouroutines().Fade(new[] { c }, 1f, 0.25f, 1f, 0f));
            StandIn.Run(1.2f);
            // b reaches alpha 1 and c drops from green's alpha of 1 to 0; in both, the colour
            // channels stay as they were.
            Assert.Equal(new Color(0f, 0f, 1f, 1f), b.GetColor("_Color"));
            Assert.Equal(new Color(0f, 1f, 0f, 0f), c.GetColor("_Color"));

            GameObject ember = new GameObject("Ember");
            ParticleSystem ps = ember.AddComponent<ParticleSystem>();
            ParticleKeyframer pk = ember.AddComponent<ParticleKeyframer>();
            pk.UpdateEmmisionRate = true; pk.EmmisionRate = 42f; pk.StartColor = Color.red;
            StandIn.Run(0.1f);
            // After 0.1 seconds the 42 emission rate has been applied because UpdateEmmisionRate
            // is on, while the start colour is still white even though StartColor is red.
            Assert.Equal(42f, ps.emissionRate);
            Assert.Equal(Color.white, ps.startColor);
        }
    }

    /// <summary>
    /// An empty MonoBehaviour that gives a prefab a component with no behaviour of its own and
    /// hosts coroutines.
    /// </summary>
    public class Flag : MonoBehaviour { }
}
