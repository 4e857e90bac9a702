/*
 * Gives an on-screen way to open the debug console: the Instance getter adds this component to a
 * new GameObject on first use, and each OnGUI pass lays out the button.
 */
using UnityEngine;

namespace LanleVan.Framework.DebugConsole
{
    /// <summary>
    /// Singleton MonoBehaviour that draws a 20×20 button with an empty style; clicking it toggles
    /// the console.
    /// </summary>
    public class DebugAccessUI : MonoBehaviour {

        private static DebugAccessUI instance;
        private GUIStyle buttonStyle;

        public static DebugAccessUI Instance {
            get {
                // Creation happens only on first access, so later reads return the same component.
                if (instance == null) {
                    GameObject obj = new GameObject("DebugAccessGUI");
                    instance = obj.AddComponent<DebugAccessUI>();
                }
                return instance;
            }
        }

        private DebugAccessUI() {
            buttonStyle = new GUIStyle();
        }

        void OnGUI() {
            if (GUILayout.Button("", buttonStyle, GUILayout.Width(20), GUILayout.Height(20))) {
                // Toggle creates the console when none exists, so the first click shows it.
                ConsoleVisual.Toggle<ConsoleVisual>();
            }
        }
    }
}
