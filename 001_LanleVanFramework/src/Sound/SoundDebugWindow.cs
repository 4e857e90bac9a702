/*
 * Debug overlay for the sound manager, created and destroyed by the console command Toggle. Toggle
 * uses a fixed GameObject name to tell whether the window exists. It either destroys that object
 * or creates a new one, whose Awake attaches a GUIWindow with the volume-slider drawer.
 * Separately, OnGUI draws a column for each queued music and ambient audio state along the bottom
 * of the screen, showing fade level, playback progress, clip name and volume.
 */
using UnityEngine;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Managers;
using LanleVan.Framework.OnGUI;

namespace LanleVan.Framework.Sound
{
    public class SoundDebugWindow : MonoBehaviour
    {
        /// <summary>
        /// Multiplies every size and offset in DrawAudioState and the column spacing in OnGUI.
        /// </summary>
        private float scaleFactor = 3;

        private GUIStyle labelStyle = null;

        private const string gameObjectName = "SoundDebugWindow";

        private OnGUI.GUIWindow guiWindow;

        public void Awake()
        {
            // Toggle is also handed to the window as a callback; run while this object exists, it
            // destroys it.
            guiWindow = gameObject.AddComponent<GUIWindow>();
            guiWindow.Init("Audio",
                                new Rect(4, 150, 300, 400),
                                DrawDebugWindow,
                                null,
                                Toggle);
        }

        [CommandDescription("Toggles a debug window for viewing and editing sound manager track and volume data.")]
        public static void Toggle()
        {
            // The name lookup is the only existence check, so any other object named
            // SoundDebugWindow would be destroyed instead.
            if (GameObject.Find(gameObjectName) != null)
            {
                Destroy(GameObject.Find(gameObjectName));
                return;
            }

            var go = new GameObject(gameObjectName);
            go.AddComponent<SoundDebugWindow>();
        }

        private void DrawDebugWindow(bool expanded, Rect innerRect)
        {
            if (expanded)
            {
                GUILayout.Space(20);
                //Draw Playlist Types
                foreach (AudioTypes at in System.Enum.GetValues(typeof(AudioTypes)))
                {
                    // NONE has no slider of its own; its row controls the global volume instead.
                    if (at == AudioTypes.NONE)
                    {
                        GUILayout.Label("Global Volume");
                        float currState = SoundManager.GetVolume();
                        float newState = GUILayout.HorizontalSlider(currState, 0, 1);
                        // Writes only when the slider moved, so the manager is not set on every
                        // GUI event.
                        if (!(newState == currState))
                            SoundManager.Volume(newState);
                    }
                    else
                    {
                        GUILayout.Label(string.Format("{0} Volume", at));
                        float currState = SoundManager.GetVolume(at);
                        float newState = GUILayout.HorizontalSlider(currState, 0, 1);
                        if (!(newState == currState))
                            SoundManager.Volume(at, newState);
                    }
                }

            }
        }

        void DrawAudioState(AudioState s, bool isHead, float x){
            // The style is created on first draw and reused afterwards.
            if (labelStyle == null)
            {
                labelStyle = new GUIStyle();
                labelStyle.fontSize = 20;
            }

            // Bar height scales with Percent; Percent 0.5 at scale 3 gives 0.5 * 100 * 3 = 150
            // pixels, rising from 90 pixels above the bottom edge.
            float h = s.Percent * 100 * scaleFactor;
            string name = s.Clip == null ? "<none>" : s.Clip.name.Replace("music_", "");
            float vol = s.Clip == null ? 0 : s.Source.volume;
            OnGUIUtils.DrawBox(new Rect(x + 10 * scaleFactor, Screen.height - 30 * scaleFactor - h, 30 * scaleFactor, h), "", isHead ? Color.white : Color.gray, Color.black);

            // Fraction of the clip already played; the white strip is 50 * tprog * 3 wide, so
            // halfway through gives 75 of 150 pixels.
            float tprog = s.Clip == null ? 0 : s.Source.time / s.Clip.length;
            OnGUIUtils.DrawBox(new Rect(x, Screen.height - 30 * scaleFactor, 50 * scaleFactor, 5 * scaleFactor), "", Color.gray, Color.black);
            OnGUIUtils.DrawBox(new Rect(x, Screen.height - 30 * scaleFactor, 50 * tprog * scaleFactor, 5 * scaleFactor), "", Color.white, Color.black);

            // Two stacked cells 20 units high hold the name and then the volume.
            OnGUIUtils.DrawBox(new Rect(x, Screen.height - 30 * scaleFactor, 50 * scaleFactor, 20 * scaleFactor), "", Color.white, Color.black);
            OnGUIUtils.DrawBox(new Rect(x, Screen.height - 20 * scaleFactor, 50 * scaleFactor, 20 * scaleFactor), "", Color.white, Color.black);
            GUI.Label(new Rect(x, Screen.height - 30 * scaleFactor, 50 * scaleFactor, 20 * scaleFactor), name, labelStyle);
            GUI.Label(new Rect(x, Screen.height - 20 * scaleFactor, 50 * scaleFactor, 20 * scaleFactor), "" + vol, labelStyle);
        }

        /// <summary>
        /// Each state takes a 180-pixel column (60 * 3) starting at x = 10, and the ambient group
        /// begins 60 pixels after the last music column. The head element of each queue gets a
        /// white bar; the rest are grey.
        /// </summary>
        void OnGUI()
        {
            float x = 10;

            AudioState head = BaseSingletonManager<SoundManager>.Instance.musicStateQueue.GetHeadElement();

            for (int i = 0; i < BaseSingletonManager<SoundManager>.Instance.musicStateQueue.Count; i++)
            {
                var item = BaseSingletonManager<SoundManager>.Instance.musicStateQueue.Get(i);
                DrawAudioState(item, item == head, x);
                x += 60 * (int)scaleFactor;
            }

            x += 20 * (int)scaleFactor;
            head = BaseSingletonManager<SoundManager>.Instance.ambientStateQueue.GetHeadElement();
            for (int i = 0; i < BaseSingletonManager<SoundManager>.Instance.ambientStateQueue.Count; i++)
            {
                var item = BaseSingletonManager<SoundManager>.Instance.ambientStateQueue.Get(i);
                DrawAudioState(item, item == head, x);
                x += 60 * (int)scaleFactor;
            }
        }
    }
}
