// Plain stand-in for Unity's math types: Vector2, Vector3, Quaternion, Color, Rect, Mathf and Random
// (System.Random inside). Written for this project.

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Magnitude(Vector3 v) {
            return (float)System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            Vector3 d = target - current;
            float dist = Magnitude(d);
            if (dist <= maxDistanceDelta || dist == 0f) return target;
            return current + d * (maxDistanceDelta / dist);
        }
    }

    /// <summary>A rotation. Nothing here reads one (positions ignore rotation), so it carries no value.</summary>
    public struct Quaternion {
        public static Quaternion identity { get { return new Quaternion(); } }

        /// <summary>
        /// Euler ignores its three angles and gives the same empty value as identity, while Unity
        /// builds the rotation they describe.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) {
            return new Quaternion();
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    }

    /// <summary>Only the size is kept (Sprite.rect is read for it).</summary>
    public struct Rect {
        public float width;
        public float height;

        /// <summary>
        /// x and y are dropped, so this Rect has no position, unlike Unity's Rect, which keeps
        /// both.
        /// </summary>
        public Rect(float x, float y, float width, float height) {
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf {
        public static int Clamp(int value, int min, int max) {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static float Clamp01(float value) {
            if (value < 0f) return 0f;
            if (value > 1f) return 1f;
            return value;
        }

        public static int CeilToInt(float f) {
            return (int)System.Math.Ceiling(f);
        }
    }

    public static class Random {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) {
            // The seed drives System.Random, so a given seed yields a different sequence from the
            // one Unity's own generator gives for it.
            rng = new System.Random(seed);
        }

        /// <summary>min inclusive, max exclusive; min when max &lt;= min.</summary>
        public static int Range(int min, int max) {
            if (max <= min) return min;
            return rng.Next(min, max);
        }

        /// <summary>min inclusive, max exclusive (System.Random.NextDouble is below 1).</summary>
        public static float Range(float min, float max) {
            // Unlike this stub, Unity's float Range includes max, so max itself can come back
            // there.
            return min + (float)rng.NextDouble() * (max - min);
        }
    }
}
