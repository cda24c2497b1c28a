// Plain stand-in for Unity's assets and Resources: Sprite, Texture2D, AudioClip, TextAsset and Resources.Load.
// Written for this project. Text assets are read from <AppContext.BaseDirectory>/Resources; missing art is a blank
// placeholder named after its path; prefabs come from Stubs.Engine.RegisterPrefab.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public sealed class Sprite : Object {
        Texture2D tex;
        Rect r;

        internal Sprite() { }

        public Texture2D texture { get { return tex; } }

        public Rect rect { get { return r; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            Sprite s = new Sprite();
            s.tex = texture;
            s.r = rect;
            s.objName = Object.IsNull(texture) ? "" : texture.name;
            return s;
        }
    }

    public sealed class Texture2D : Object {
        readonly int w;
        readonly int h;

        public Texture2D(int width, int height) {
            w = width;
            h = height;
        }

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public sealed class AudioClip : Object {
        internal AudioClip() { }
    }

    public sealed class TextAsset : Object {
        readonly string content;

        public TextAsset(string text) {
            content = text ?? "";
        }

        public string text { get { return content; } }

        public override string ToString() { return content; }
    }

    public static class Resources {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        internal static void Clear() { placeholders.Clear(); }

        public static T Load<T>(string path) where T : Object {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path) {
            return Load(path, typeof(Object));
        }

        public static void UnloadUnusedAssets() {
        }

        static Object Load(string path, System.Type type) {
            if (path == null) return null;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
                GameObject prefab = Stubs.Engine.LoadPrefab(path);
                if (!Object.IsNull(prefab)) {
                    if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
                    return prefab.Peek(type);
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(Object) || type == typeof(TextAsset)) {
                string file = FindFile(path);
                if (file != null) {
                    TextAsset t = new TextAsset(File.ReadAllText(file));
                    t.objName = Path.GetFileNameWithoutExtension(file);
                    return t;
                }
                return null;
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(AudioClip)) {
                string key = type.Name + ":" + path;
                Object o;
                if (placeholders.TryGetValue(key, out o) && !Object.IsNull(o)) return o;
                if (type == typeof(Texture2D)) o = new Texture2D(64, 64);
                else if (type == typeof(AudioClip)) o = new AudioClip();
                else o = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
                o.objName = path;
                placeholders[key] = o;
                return o;
            }
            return null;
        }

        // Resources/<path>.<any extension> under the program folder.
        static string FindFile(string path) {
            string full = Path.Combine(System.AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string ext in new[] { ".json", ".txt", ".bytes", ".csv", ".xml" }) {
                if (File.Exists(full + ext)) return full + ext;
            }
            foreach (string f in Directory.GetFiles(dir)) {
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
            }
            return null;
        }
    }
}
