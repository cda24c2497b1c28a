// Plain stand-in for Unity's platform services: Time, Input, KeyCode, Screen, Application, NetworkReachability,
// RuntimePlatform and Debug. Written for this project. The values come from Stubs.Engine (the host sets them);
// Application.OpenURL/Quit and Debug.Log are reported through Stubs.Engine.Log.

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get { return Stubs.Engine.deltaTime; } }
    }

    public enum KeyCode {
        None = 0,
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
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application {
        static int frameRate = -1;

        public static void OpenURL(string url) {
            Stubs.Engine.Write("open url: " + url);
        }

        public static void Quit() {
            Stubs.Engine.RequestQuit();
        }

        public static NetworkReachability internetReachability { get { return Stubs.Engine.Reachability; } }

        public static RuntimePlatform platform { get { return Stubs.Engine.Platform; } }

        public static int targetFrameRate {
            get { return frameRate; }
            set { frameRate = value; }
        }

        public static string version { get { return Stubs.Engine.Version; } }

        public static string persistentDataPath {
            get {
                string dir = Stubs.Engine.SaveFolder;
                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Stubs.Engine.Write(message == null ? "Null" : message.ToString());
        }
    }
}
