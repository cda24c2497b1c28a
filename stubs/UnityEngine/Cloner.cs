// Plain stand-in for Unity's Object.Instantiate, written for this project: copies a GameObject hierarchy with its
// components. The prefabs and templates the game copies hold stand-in components only (Image, Animator, EventSystem):
// their fields are copied, except [NonSerialized] ones; references to objects inside the copied hierarchy point at
// the copies, anything else (an AnimatorController) is shared.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

#pragma warning disable SYSLIB0050 // reads the [NonSerialized] flag, no formatter is used

namespace Stubs {
    internal static class Cloner {
        internal static T Instantiate<T>(T original, Transform parent) where T : UnityEngine.Object {
            if (UnityEngine.Object.IsNull(original)) throw new System.ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = ReferenceEquals(comp, null) ? original as GameObject : comp.go;
            // Unity also instantiates other Objects, such as ScriptableObjects, but here anything
            // that is neither a GameObject nor a component throws.
            if (ReferenceEquals(src, null)) throw new System.ArgumentException("Only GameObjects and components are instantiated here.");

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.Defer(1);
            try {
                root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
                    Component from = pair.Key as Component;
                    if (!ReferenceEquals(from, null) && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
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

        // Copies the component's fields declared below the engine's base classes, except [NonSerialized] ones.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
            for (System.Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                // Every field not marked [NonSerialized] is copied, private fields without
                // [SerializeField] included; Unity copies only serialized fields and leaves the
                // rest at the new instance's defaults.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    object value = f.GetValue(from);
                    object mapped;
                    if (value is UnityEngine.Object && map.TryGetValue(value, out mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }
    }
}
