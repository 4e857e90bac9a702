// Stand-in for Unity 4's Application.LoadLevel and LoadLevelAsync: no scene is loaded; the scene
// asked for is recorded as SceneManager.LoadScene records it (SceneManagement.cs).
namespace UnityEngine
{
    public static partial class Application
    {
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            SceneManagement.SceneManager.LoadScene(levelName);
            return new AsyncOperation();
        }
    }
}
