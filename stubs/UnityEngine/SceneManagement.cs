// Plain stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene). Written for this project.
// Scenes are built in code by the host through Stubs.Engine.RegisterScene; LoadScene runs on the next frame.

namespace UnityEngine.SceneManagement {
    public struct Scene {
        readonly string sceneName;

        internal Scene(string name) {
            sceneName = name ?? "";
        }

        public string name { get { return sceneName; } }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() {
            return new Scene(Stubs.Engine.ActiveScene);
        }

        public static void LoadScene(string sceneName) {
            Stubs.Engine.QueueScene(sceneName);
        }
    }
}
