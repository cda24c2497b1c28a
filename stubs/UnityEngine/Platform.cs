// Plain stand-in for Unity's platform services: Time, Input, KeyCode, Screen, Application, NetworkReachability,
// RuntimePlatform and Debug. Written for this project. The values come from Stubs.Engine (time and input as the host
// feeds them; a reachable network, Android and version 1.0.0); Application.OpenURL/Quit and Debug.Log are reported
// through Stubs.Engine.Log.

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get { return Stubs.Engine.deltaTime; } }
    }

    public enum KeyCode {
        Escape = 27,
    }

    public static class Input {
        public static bool GetMouseButtonDown(int button) { return button == 0 && Stubs.Engine.mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && Stubs.Engine.mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Stubs.Engine.mouseUp; }
        public static bool GetKeyDown(KeyCode key) { return Stubs.Engine.keysDown.Contains(key); }

        /// <summary>Position of the object under the host's pointer.</summary>
        public static Vector3 mousePosition { get { return Stubs.Engine.mousePosition; } }
    }

    public static class Screen {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum NetworkReachability {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum RuntimePlatform {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application {
        public static void OpenURL(string url) {
            Stubs.Engine.Write("open url: " + url);
        }

        public static void Quit() {
            Stubs.Engine.RequestQuit();
        }

        public static NetworkReachability internetReachability { get { return Stubs.Engine.Reachability; } }

        public static RuntimePlatform platform { get { return Stubs.Engine.Platform; } }

        /// <summary>Nothing is rendered, so the frame rate is the host's frame step.</summary>
        public static int targetFrameRate {
            set { }
        }

        public static string version { get { return Stubs.Engine.Version; } }
    }

    public static class Debug {
        public static void Log(object message) {
            Stubs.Engine.Write(message == null ? "Null" : message.ToString());
        }
    }
}
