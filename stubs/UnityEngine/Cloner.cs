// Plain stand-in for Unity's Object.Instantiate, written for this project: copies a GameObject hierarchy with its
// components. Game-script fields are copied as Unity's serializer would (public or [SerializeField], not
// [NonSerialized]); stand-in components copy all their fields except [NonSerialized] ones. References to objects
// inside the copied hierarchy point at the copies; arrays, lists, UnityEvents and [Serializable] classes are copied deeply.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

#pragma warning disable SYSLIB0050 // reads the [NonSerialized]/[Serializable] flags, no formatter is used

namespace Stubs {
    internal static class Cloner {
        static readonly Assembly stubs = typeof(UnityEngine.Object).Assembly;

        internal static T Instantiate<T>(T original, Transform parent) where T : UnityEngine.Object {
            if (UnityEngine.Object.IsNull(original)) throw new System.ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = ReferenceEquals(comp, null) ? original as GameObject : comp.go;
            if (ReferenceEquals(src, null)) return (T)original.CloneAsset();

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.Defer(1);
            try {
                root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
                    Component from = pair.Key as Component;
                    if (!ReferenceEquals(from, null) && !(from is Transform)) CopyFields(from, pair.Value, map, true);
                }
                if (!UnityEngine.Object.IsNull(parent)) root.transform.SetParent(parent, false);
            } finally {
                Engine.Defer(-1);
            }
            Engine.Activate(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map) {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.AutoBuild = src.AutoBuild;
            dst.active = src.active;
            dst.tag = src.tag;
            dst.transform.CopyFrom(src.transform);
            map[src.transform] = dst.transform;
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)System.Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) {
                if (child.go.destroyed) continue;
                GameObject c = CloneTree(child.go, map);
                c.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        // Copies the fields declared below the engine's own base classes.
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool component) {
            for (System.Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType) {
                if (component && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component))) break;
                bool own = t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!own) {
                        if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                        if (!Serializable(f.FieldType)) continue;
                    }
                    f.SetValue(to, Copy(f.GetValue(from), map, own));
                }
            }
        }

        static bool Serializable(System.Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (typeof(System.Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return IsUnityEvent(t) || (t.IsClass && IsSerializableClass(t) && t.Assembly != typeof(object).Assembly);
        }

        static bool IsSerializableClass(System.Type t) {
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool IsUnityEvent(System.Type t) {
            for (; t != null; t = t.BaseType) {
                if (t.Namespace == "UnityEngine.Events") return true;
            }
            return false;
        }

        static object Copy(object value, Dictionary<object, object> map, bool own) {
            if (value == null) return null;
            UnityEngine.Object o = value as UnityEngine.Object;
            if (!ReferenceEquals(o, null)) {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            System.Type t = value.GetType();
            if (t.IsValueType || value is string || value is System.Delegate) return value;
            object done;
            if (map.TryGetValue(value, out done)) return done;
            System.Array array = value as System.Array;
            if (array != null && array.Rank == 1) {
                System.Array a = System.Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < array.Length; i++) a.SetValue(Copy(array.GetValue(i), map, own), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)System.Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(Copy(item, map, own));
                return list;
            }
            if (IsUnityEvent(t) || (IsSerializableClass(t) && t.Assembly != typeof(object).Assembly)) {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null
                    ? System.Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                CopyFields(value, copy, map, false);
                return copy;
            }
            return value;   // anything else is shared (stand-in internals such as an AnimatorController)
        }
    }
}
