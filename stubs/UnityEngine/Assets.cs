// Plain stand-in for Unity's assets and Resources: Sprite, Texture2D, AudioClip, TextAsset and Resources.Load.
// Written for this project. Text assets are <path>.json under <AppContext.BaseDirectory>/Resources; missing art is a
// blank placeholder named after its path; prefabs (and Load(path) without a type) come from Stubs.Engine.RegisterPrefab.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public sealed class Sprite : Object {
        Rect r;

        internal Sprite() { }

        public Rect rect { get { return r; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            Sprite s = new Sprite();
            s.r = rect;
            s.objName = Object.IsNull(texture) ? "" : texture.name;
            return s;
        }
    }

    public sealed class Texture2D : Object {
        readonly int w;
        readonly int h;

        internal Texture2D(int width, int height) {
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

        internal TextAsset(string text) {
            content = text ?? "";
        }

        public string text { get { return content; } }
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

        /// <summary>
        /// Does nothing here, unlike Unity, which unloads the assets that nothing references and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() {
        }

        static Object Load(string path, System.Type type) {
            if (path == null) return null;
            if (type == typeof(Object) || type == typeof(GameObject)) return Stubs.Engine.LoadPrefab(path);
            if (type == typeof(TextAsset)) {
                string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".json");
                // Only a .json file is looked for, while Unity also loads text assets saved as
                // .txt, .xml, .bytes, .csv and other text formats.
                if (!File.Exists(file)) return null;
                TextAsset t = new TextAsset(File.ReadAllText(file));
                t.objName = Path.GetFileName(path);
                return t;
            }
            // Sprite, Texture2D or AudioClip: the same placeholder each time.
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
    }
}
