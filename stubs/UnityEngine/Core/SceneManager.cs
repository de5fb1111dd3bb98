// Part of the Unity engine stand-in: SceneManager over the scenes registered with PlayerLoop.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName ?? string.Empty; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(PlayerLoop.activeSceneName);
        }

        // Loads at the start of the next frame; the operation is done once the scene's builder ran.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return PlayerLoop.LoadScene(sceneName);
        }
    }
}
