// Stand-in for Unity's UnityEngine.SceneManagement (the engine is not on these machines): a scene is built by the
// builder the host registered under its name (StandIn.Engine.RegisterScene); loading happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            StandIn.Runtime.RequestSceneLoad(sceneName);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            StandIn.Runtime.RequestSceneLoad(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            StandIn.Runtime.RequestSceneLoad(StandIn.Runtime.SceneNameAt(sceneBuildIndex));
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = StandIn.Runtime.ActiveScene, buildIndex = StandIn.Runtime.SceneIndexOf(StandIn.Runtime.ActiveScene) };
        }
    }
}
