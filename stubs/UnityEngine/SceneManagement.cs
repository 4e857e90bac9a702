// Stand-in for UnityEngine.SceneManagement and Application.LoadLevel: no scenes are loaded; the
// scene asked for is recorded.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> Requested = new List<string>();
        private static Scene _active = new Scene { name = "Main", buildIndex = 0 };

        public static Scene GetActiveScene() { return _active; }
        /// <summary>
        /// Only records the name and makes it active at once; Unity loads the scene in the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Requested.Add(sceneName); _active = new Scene { name = sceneName }; }
        public static void LoadScene(int sceneBuildIndex) { Requested.Add(sceneBuildIndex.ToString()); _active = new Scene { name = sceneBuildIndex.ToString(), buildIndex = sceneBuildIndex }; }
    }
}
