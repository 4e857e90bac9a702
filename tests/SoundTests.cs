using System;
using System.IO;
using System.Linq;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Sound;
using UnityEngine;
using Xunit;

namespace LanleVan.Tests
{
    /// <summary>Area 4: one-shots, music and ambient, volumes, sound events, culling, the debug window.</summary>
    public class SoundTests : EngineTest
    {
        /// <summary>
        /// Mono clips at 1000 samples per second, so the sample count is seconds times 1000; 0.5
        /// seconds gives 500.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }

        private static SoundManager Sound()
        {
            GameObject app = new GameObject("App");
            SoundManager sm = GlobalManager.Register<SoundManager>(app);
            GlobalManager.Register<AudioClipSettingsManager>(app);
            return sm;
        }

        /// <summary>The 30 pooled one-shot sources, in pool order.</summary>
        private static AudioSource[] Pool(SoundManager sm)
        {
            // Children are found by the names AudioSource0 to AudioSource29.
            return Enumerable.Range(0, 30).Select(i => sm.transform.Find("AudioSource" + i).GetComponent<AudioSource>()).ToArray();
        }

        private static AudioSource[] Playing(SoundManager sm, AudioClip clip) { return Pool(sm).Where(s => s.clip == clip && s.isPlaying).ToArray(); }

        [Fact]
        public void J41_OneShotsUseTheSettingsAssetPoolFollowCallbackAndStop()
        {
            // A unique temporary folder keeps runs apart; the finally block deletes it even when
            // an assert fails.
            string root = Path.Combine(Path.GetTempPath(), "soundtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Audio"));
            // The asset limits beep to 2 at once, with follow on and pitch 0.5, and makes hum
            // loop.
            File.WriteAllText(Path.Combine(root, "Audio", "AudioClipSettings.asset"),
                "{ \"$class\": \"LanleVan.Framework.Sound.AudioClipSettingsObject\", \"settings\": [" +
                " { \"audioClipName\": \"beep\", \"maxSimultaneous\": 2, \"follow\": true, \"pitch\": 0.5 }," +
                " { \"audioClipName\": \"hum\", \"loop\": true } ] }");
            StandIn.AddResourceFolder(root);
            try
            {
                SoundManager sm = Sound();
                AudioClip beep = Clip("beep", 1f), hum = Clip("hum", 0.5f);
                GameObject ship = new GameObject("Ship");
                ship.transform.position = new Vector3(5, 0, 0);
                int done = 0;

                SoundManager.PlayClipAt(beep, ship, c => done++, 0.6f);
                SoundManager.PlayClipAt(beep, ship.transform, c => done++);
                SoundManager.PlayClipAt(beep, ship, c => done++);   // over the asset's limit of 2: refused, called back at once
                // Only the refused third call has called back so far.
                Assert.Equal(1, done);
                AudioSource[] pool = Pool(sm);
                // The two accepted beeps take the first two pool sources in order.
                Assert.Equal(new[] { pool[0], pool[1] }, Playing(sm, beep));
                Assert.Equal(0.6f, pool[0].volume);
                Assert.Equal(0.5f, pool[1].pitch);
                // The source is placed at the ship's position when the clip starts.
                Assert.Equal(new Vector3(5, 0, 0), pool[0].transform.position);

                ship.transform.position = new Vector3(7, 1, 0);
                StandIn.Frame();
                // After one frame, the following source has moved to the ship's new position.
                Assert.Equal(new Vector3(7, 1, 0), pool[1].transform.position);

                UnityEngine.Object.Destroy(ship);   // a followed object's end stops its clip
                StandIn.Run(0.1f);
                // The two stopped beeps call back, bringing the count from 1 to 3.
                Assert.Equal(3, done);
                Assert.Empty(Playing(sm, beep));

                SoundManager.Play2DClip(hum);
                // Hum is only 0.5 seconds long, but the asset's loop keeps it playing after 2
                // seconds; it took the next source in turn, pool[2].
                StandIn.Run(2f);
                Assert.True(pool[2].isPlaying && pool[2].loop);
                SoundManager.StopClip(hum);
                Assert.False(pool[2].isPlaying);

                // A source that followed a target, reused for a clip that does not follow, stays put
                // and keeps playing when that target dies.
                GameObject probe = new GameObject("Probe");
                // This beep takes pool[3] and follows the probe; the 1.1-second run lets the
                // 1-second clip finish.
                SoundManager.PlayClipAt(beep, probe);
                StandIn.Run(1.1f);
                AudioClip tick = Clip("tick", 10f);
                // Thirty ticks fill every source, and pool[3] is among them.
                for (int i = 0; i < 30; i++) SoundManager.Play2DClip(tick);
                Assert.Equal(tick, pool[3].clip);
                probe.transform.position = new Vector3(0, 9, 0);
                StandIn.Frame();
                Assert.Equal(Vector3.zero, pool[3].transform.position);
                UnityEngine.Object.Destroy(probe);
                StandIn.Run(0.1f);
                // All 30 sources still play tick after the probe that pool[3] once followed is
                // destroyed.
                Assert.Equal(30, Playing(sm, tick).Length);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void J42_MusicFadesThroughASequenceAndStops_AmbientLikewise()
        {
            SoundManager sm = Sound();
            AudioClip menu = Clip("music_menu", 10f), opening = Clip("music_open", 1f), loop = Clip("music_loop", 2f), wind = Clip("wind", 3f);

            // With no volume given, music aims at 0.75 and reaches it within half a second.
            sm.PlayMusic(menu);
            StandIn.Run(0.5f);
            Assert.Equal(menu, sm.GetCurrentMusic());
            Assert.Equal(0.75f, sm.GetCurrentMusicTargetVolume());
            Assert.Equal(0.75f, sm.musicStateQueue.GetHeadElement().Source.volume, 3);
            Assert.InRange(sm.GetCurrentMusicTime(), 0.4f, 0.5f);

            sm.FadeToMusic(new MusicSequence(opening, loop), 0.5f, 1f);
            // Picks whichever of the two queue entries is not the head, which is the music being
            // faded out.
            AudioState old = sm.musicStateQueue.Get(0) == sm.musicStateQueue.GetHeadElement() ? sm.musicStateQueue.Get(1) : sm.musicStateQueue.Get(0);
            StandIn.Run(0.25f);
            Assert.Equal(opening, sm.GetCurrentMusic());
            // A quarter second into a 0.5-second fade from 0.75, the outgoing volume is near half,
            // about 0.375.
            Assert.InRange(old.Source.volume, 0.3f, 0.45f);
            StandIn.Run(1.25f);
            Assert.False(old.Source.isPlaying);
            Assert.Equal(loop, sm.GetCurrentMusic());
            Assert.InRange(sm.GetCurrentMusicTime(), 1.4f, 1.6f);

            sm.StopMusic(0.5f);
            StandIn.Run(0.6f);
            Assert.Null(sm.GetCurrentMusic());
            // After the 0.5-second stop fade, neither music source plays.
            Assert.False(sm.musicStateQueue.Get(0).Source.isPlaying || sm.musicStateQueue.Get(1).Source.isPlaying);

            int complete = 0;
            sm.FadeToMusic(opening, 0f, 1f, false);
            // The callback is set on the head element after the fade has started.
            sm.musicStateQueue.GetHeadElement().CompleteCallback = () => complete++;
            StandIn.Run(1.2f);
            // The one-time play of the 1-second opening ends within 1.2 seconds, calls back once
            // and leaves no current music.
            Assert.Equal(1, complete);
            Assert.Null(sm.GetCurrentMusic());

            // A start inside the opening goes on to the loop when the opening ends; a start past
            // the opening, or a return to the song while it fades out of its loop, plays the loop
            // where it was.
            MusicSequence song = new MusicSequence(opening, loop);
            sm.FadeToMusic(song, 0.5f, 0f, 1f);
            StandIn.Run(0.6f);
            Assert.Equal(loop, sm.GetCurrentMusic());
            Assert.True(sm.musicStateQueue.GetHeadElement().Source.isPlaying);
            sm.StopMusic();
            sm.FadeToMusic(song, 1.5f, 0f, 1f);
            Assert.Equal(loop, sm.GetCurrentMusic());
            Assert.InRange(sm.GetCurrentMusicTime(), 1.45f, 1.55f);
            StandIn.Run(0.2f);
            sm.FadeToMusic(menu, 1f, 1f);
            StandIn.Run(0.4f);
            sm.FadeToMusic(song, 1f, 1f);
            Assert.Equal(loop, sm.GetCurrentMusic());
            Assert.InRange(sm.GetCurrentMusicTime(), 2.05f, 2.15f);
            sm.StopMusic();

            sm.PlayAmbient(wind);
            StandIn.Run(1f);
            Assert.Equal(wind, sm.GetCurrentAmbient());
            Assert.InRange(sm.GetCurrentAmbientTime(), 0.9f, 1.05f);
            sm.StopAmbient(0.5f);
            // The current ambient is cleared at once, though its source keeps fading until the run
            // below.
            Assert.Null(sm.GetCurrentAmbient());
            StandIn.Run(0.6f);
            Assert.False(sm.ambientStateQueue.Get(0).Source.isPlaying || sm.ambientStateQueue.Get(1).Source.isPlaying);
        }

        [Fact]
        public void J43_VolumesAreSavedAndFadeOutSfxStopsTheEffects()
        {
            SoundManager sm = Sound();
            AudioClip laser = Clip("laser", 5f);
            // The global volume goes straight to AudioListener.volume.
            SoundManager.Volume(0.4f);
            SoundManager.Volume(AudioTypes.Effect, 0.5f);
            Assert.Equal(0.4f, SoundManager.GetVolume());
            Assert.Equal(0.4f, AudioListener.volume);
            // The effect volume is stored in PlayerPrefs under its own key.
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundManager_EffectVolume"));

            SoundManager.Play2DClip(laser);
            bool faded = false;
            // FadeOutSFX is a coroutine and must be started on the manager.
            sm.StartCoroutine(sm.FadeOutSFX(1f, () => faded = true));
            StandIn.Run(0.5f);
            Assert.True(sm.IsFadingSFX);
            // Halfway through the 1-second fade, the effect volume is near half of 0.5.
            Assert.InRange(SoundManager.GetVolume(AudioTypes.Effect), 0.2f, 0.3f);
            StandIn.Run(0.6f);
            Assert.True(faded);
            Assert.False(sm.IsFadingSFX);
            Assert.Empty(Playing(sm, laser));
            // Once the fade ends, the effects have stopped and the effect volume is back at 0.5.
            Assert.Equal(0.5f, SoundManager.GetVolume(AudioTypes.Effect));

            SoundManager.Play2DClip(laser);
            // Scene cleanup stops the effects that are playing.
            SoundManager.OnSceneCleanup();
            Assert.Empty(Playing(sm, laser));
            PlayerPrefs.SetFloat("SoundManager_MusicVolume", 0.3f);
            // Scene load reads the music volume back from PlayerPrefs.
            SoundManager.OnSceneLoaded();
            Assert.Equal(0.3f, SoundManager.GetVolume(AudioTypes.Music));

            // Shutting down and registering again shows the saved volumes outlast the manager.
            GlobalManager.ShutdownAll();
            Sound();
            Assert.Equal(0.4f, SoundManager.GetVolume());
            Assert.Equal(0.5f, SoundManager.GetVolume(AudioTypes.Effect));
        }

        [Fact]
        public void J44_SoundEventsCollectionsCullingAndTheDebugWindow()
        {
            SoundManager sm = Sound();
            AudioClip step = Clip("step", 0.5f), a = Clip("a", 1f), b = Clip("b", 1f);
            SoundCollection steps = ScriptableObject.CreateInstance<SoundCollection>();
            steps.Sounds = new[] { a, b };

            GameObject hero = new GameObject("Hero");
            AudioSource local = hero.AddComponent<AudioSource>();
            hero.AddComponent<SoundEventListener>();
            AnimationClip walk = new AnimationClip();
            // The curve gives the clip a 0.5-second length, so both events fall inside it.
            walk.SetCurve("", typeof(Transform), "localScale.z", AnimationCurve.Linear(0f, 1f, 0.5f, 1f));
            walk.AddEvent(new AnimationEvent { time = 0.1f, functionName = "PlaySound", objectReferenceParameter = step });
            // This event plays a clip from the collection on the manager at volume 0.3; the style
            // is passed as an int.
            walk.AddEvent(new AnimationEvent { time = 0.2f, functionName = "PlaySoundAdvanced", objectReferenceParameter = steps, floatParameter = 0.3f, intParameter = (int)SoundEventPlayStyle.PlayOnSoundManager });
            Animation anim = hero.AddComponent<Animation>();
            anim.AddClip(walk, "walk");
            anim.Play("walk");
            StandIn.Run(0.3f);
            Assert.True(local.isPlaying);
            Assert.Single(Playing(sm, b));
            Assert.Equal(0.3f, Playing(sm, b)[0].volume);
            // The event used up one pick, b, so the sequential collection gives a next.
            Assert.Equal(a, steps.GetNextSound());
            steps.Random = true;
            // Twenty random picks come out as both clips.
            Assert.Equal(new[] { a, b }, Enumerable.Range(0, 20).Select(i => steps.GetNextSound()).Distinct().OrderBy(c => c.name));

            SoundEventListener.PlaySoundIfStopped(hero, local, a, 1f);
            StandIn.Run(0.5f);
            SoundEventListener.PlaySoundIfStopped(hero, local, a, 1f);
            // The second call does not restart a, so its time is the 0.5 seconds that have passed.
            Assert.InRange(local.time, 0.45f, 0.55f);
            steps.Random = false;   // a collection asked again keeps the clip of its own that plays
            SoundEventListener.PlaySoundIfStopped(hero, local, steps, 1f);
            StandIn.Run(0.2f);
            SoundEventListener.PlaySoundIfStopped(hero, local, steps, 1f);
            Assert.Equal(a, local.clip);
            // a started at time 0 and has run 0.5 plus 0.2 seconds, about 0.7, so neither
            // collection call restarted it.
            Assert.InRange(local.time, 0.65f, 0.75f);

            new GameObject("Ears").AddComponent<AudioListener>();
            GameObject engine = new GameObject("Engine");
            engine.transform.position = new Vector3(30, 0, 0);
            AudioSource hum = engine.AddComponent<AudioSource>();
            hum.clip = Clip("hum", 1f);
            hum.loop = true;
            hum.maxDistance = 20f;
            hum.Play();
            // Registering the culling manager and loading the scene lets it collect the sources to
            // cull.
            GlobalManager.Register<AudioSourceDistanceCullingManager>().OnSceneLoaded();
            StandIn.Frame();
            // The engine is 30 away with a maximum distance of 20, so it is stopped; moved to 10,
            // it plays again.
            Assert.False(hum.isPlaying);
            engine.transform.position = new Vector3(10, 0, 0);
            StandIn.Frame();
            Assert.True(hum.isPlaying);

            sm.PlayMusic(Clip("music_theme", 30f));
            SoundManager.Volume(AudioTypes.Ambient, 0.5f);
            SoundDebugWindow.Toggle();
            StandIn.Run(0.5f);
            // The window lists music_theme as theme, with target volume 0.75 and the ambient
            // slider at 0.5.
            Assert.Equal(new[] { "<none>", "0", "theme", "0.75", "<none>", "0", "<none>", "0", "== Audio ==", "[-]", "[x]",
                                 "Global Volume", "slider: 1 (0-1)", "Music Volume", "slider: 1 (0-1)", "Effect Volume", "slider: 1 (0-1)", "Ambient Volume", "slider: 0.5 (0-1)" },
                         StandIn.Screen().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            // Clicking x closes the window, leaving the screen empty.
            Assert.True(StandIn.Click("x"));
            StandIn.Frame();
            Assert.Equal("", StandIn.Screen());
        }

        [Fact]
        public void SoundEventsWithoutASourceTheManagerOrAClipPlayNothing()
        {
            GameObject go = new GameObject("Quiet");
            AudioClip c = Clip("c", 1f);
            // Neither a null local source nor a missing manager makes the call throw.
            SoundEventListener.PlaySound(go, null, c, 1f, (int)SoundEventPlayStyle.PlayOnLocalSource);
            SoundEventListener.PlaySound(go, null, c, 1f, (int)SoundEventPlayStyle.PlayOnSoundManager);
            AudioSource s = go.AddComponent<AudioSource>();
            // A GameObject in place of a clip plays nothing.
            SoundEventListener.PlaySound(go, s, go, 1f, SoundEventPlayStyle.PlayOnLocalSource);
            Assert.False(s.isPlaying);
            // An int style of 7 still plays on the local source.
            SoundEventListener.PlaySound(go, s, c, 1f, 7);
            Assert.True(s.isPlaying);
        }

        [Fact]
        public void MaxSimultaneousFollowsSettingsAddedAndRemovedAtRunTime()
        {
            SoundManager sm = Sound();
            AudioClip zap = Clip("zap", 1f);
            // A limit of 1 added at run time applies to the next play.
            AudioClipSettingsManager.Instance.Add("zap", new AudioClipSettings("zap", 1f) { maxSimultaneous = 1 });
            SoundManager.Play2DClip(zap);
            SoundManager.Play2DClip(zap);
            Assert.Single(Playing(sm, zap));
            AudioClipSettingsManager.Instance.Remove("zap");
            SoundManager.Play2DClip(zap);
            SoundManager.Play2DClip(zap);
            // Removing the settings lifts the limit: one earlier play plus two new ones make 3.
            Assert.Equal(3, Playing(sm, zap).Length);
        }

        [Fact]
        public void TheRoundRobinSkipsBusySourcesAndStealsTheNextWhenAllAreBusy()
        {
            SoundManager sm = Sound();
            // Clip 5 lasts 0.1 seconds and all the others 10, so after 0.2 seconds only pool[5] is
            // free.
            AudioClip[] clips = Enumerable.Range(0, 30).Select(i => Clip("c" + i, i == 5 ? 0.1f : 10f)).ToArray();
            foreach (AudioClip c in clips) SoundManager.Play2DClip(c);
            StandIn.Run(0.2f);
            AudioClip x = Clip("x", 10f), y = Clip("y", 10f);
            SoundManager.Play2DClip(x);
            SoundManager.Play2DClip(y);
            AudioSource[] pool = Pool(sm);
            // x skips busy sources to take free pool[5]. With none free, y takes pool[6], stopping
            // clips[6] while clips[7] plays on.
            Assert.Equal(new[] { pool[5] }, Playing(sm, x));
            Assert.Equal(new[] { pool[6] }, Playing(sm, y));
            Assert.Empty(Playing(sm, clips[6]));
            Assert.Single(Playing(sm, clips[7]));
        }

        [Fact]
        public void FadesStartFromTheCurrentVolumeUnderTheMusicVolume()
        {
            SoundManager sm = Sound();
            SoundManager.Volume(AudioTypes.Music, 0.5f);
            sm.PlayMusic(Clip("one", 10f), 0.8f);
            StandIn.Frame();
            AudioSource one = sm.musicStateQueue.GetHeadElement().Source;
            // Music volume 0.5 times the track's 0.8 gives 0.4.
            Assert.Equal(0.4f, one.volume, 3);

            sm.FadeToMusic(Clip("two", 10f), 1f, 0.6f);
            AudioSource two = sm.musicStateQueue.GetHeadElement().Source;
            StandIn.Run(0.5f);
            Assert.Equal(0.2f, one.volume, 1);
            // Halfway through the 1-second fade, one falls from 0.4 toward 0.2, and two rises
            // toward 0.15, half of 0.6 times 0.5.
            Assert.Equal(0.15f, two.volume, 1);
            StandIn.Run(0.6f);
            Assert.False(one.isPlaying);
            Assert.Equal(0.3f, two.volume, 3);
        }

        [Fact]
        public void AFinishedOneTimeTrackPlaysAgain()
        {
            SoundManager sm = Sound();
            AudioClip jingle = Clip("jingle", 0.5f);
            // With false, the 0.5-second jingle plays once and is over after 1 second.
            sm.PlayMusic(jingle, false);
            StandIn.Run(1f);
            Assert.Null(sm.GetCurrentMusic());
            sm.PlayMusic(jingle, false);
            Assert.Equal(jingle, sm.GetCurrentMusic());
        }

        [Fact]
        public void CullingKeepsSourcesAtTheLimitAndLeavesInactiveOnesStopped()
        {
            new GameObject("Ears").AddComponent<AudioListener>();
            // Starts a looping 1-second clip with a maximum distance of 20 at the given position.
            AudioSource Looping(string name, Vector3 at)
            {
                GameObject go = new GameObject(name);
                go.transform.position = at;
                AudioSource s = go.AddComponent<AudioSource>();
                s.clip = Clip(name, 1f);
                s.loop = true;
                s.maxDistance = 20f;
                s.playOnAwake = false;
                s.Play();
                return s;
            }
            // edge is exactly 20 away, at the limit; far is 21 away. handle sits at 50 yet keeps
            // playing, as the asserts show.
            AudioSource edge = Looping("edge", new Vector3(12, 16, 0)), far = Looping("far", new Vector3(0, 0, 21)), handle = Looping("_levelHandle", new Vector3(50, 0, 0));
            AudioSourceDistanceCullingManager culling = GlobalManager.Register<AudioSourceDistanceCullingManager>();
            culling.OnSceneLoaded();
            StandIn.Frame();
            Assert.True(edge.isPlaying);
            Assert.True(handle.isPlaying);
            Assert.False(far.isPlaying);
            far.gameObject.SetActive(false);
            far.transform.position = Vector3.zero;
            StandIn.Frame();
            // An inactive source moved within range stays stopped and plays again only once
            // reactivated.
            Assert.False(far.isPlaying);
            far.gameObject.SetActive(true);
            StandIn.Frame();
            Assert.True(far.isPlaying);
        }
    }
}
