// Plain stand-in for Unity's player loop, written for this project: Stubs.Engine is what the host drives.
// It keeps the scene's objects, runs frames (scene loads, clicks, Start/Update, coroutines, Frame, destroys),
// feeds input and reports log lines. Game code never uses this namespace; the host and the tests do.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Stubs {
    public static class Engine {
        // ---------------------------------------------------------------- state
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();         // MonoBehaviours and Animators, in creation order
        static readonly List<UnityEngine.Object> destroyQueue = new List<UnityEngine.Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static readonly Dictionary<string, System.Func<GameObject>> prefabMakers = new Dictionary<string, System.Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<System.ValueTuple<System.Type, string, int>, MethodInfo> messages = new Dictionary<System.ValueTuple<System.Type, string, int>, MethodInfo>();

        static int deferDepth;     // > 0: Awake/OnEnable wait (scene build, Instantiate)
        static int sceneDepth;     // > 0: a scene builder runs
        static int assetDepth;     // > 0: a prefab make() runs
        static string pendingScene;
        static string activeScene = "";
        static double time;
        static int frameCount;
        static bool quitRequested;

        internal static float deltaTime;

        // input
        static bool pendingDown, pendingUp;
        internal static bool mouseDown, mouseHeld, mouseUp;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector3 lastMouse;
        static UnityEngine.UI.Selectable pressed;

        // ---------------------------------------------------------------- setup
        /// <summary>The folder Easy Save writes in (the host sets it).</summary>
        public static string SaveFolder { get; set; }
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string Version { get; set; } = "1.0.0";

        public static event System.Action<string> Log;

        internal static void Write(string line) {
            System.Action<string> log = Log;
            if (log != null) log(line);
        }

        public static bool QuitRequested { get { return quitRequested; } }

        internal static void RequestQuit() {
            quitRequested = true;
            Write("quit");
        }

        /// <summary>Destroys every object (kept ones too, OnDestroy runs) and clears queues, frame handlers, input, scenes, prefabs and time.</summary>
        public static void Reset() {
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            foreach (GameObject p in prefabs.Values) {
                if (!UnityEngine.Object.IsNull(p)) MarkDestroyed(p.transform);
            }
            roots.Clear();
            live.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            prefabMakers.Clear();
            prefabs.Clear();
            Resources.Clear();
            deferDepth = sceneDepth = assetDepth = 0;
            pendingScene = null;
            activeScene = "";
            time = 0;
            deltaTime = 0f;
            frameCount = 0;
            quitRequested = false;
            pendingDown = pendingUp = mouseDown = mouseHeld = mouseUp = false;
            pendingKeys.Clear();
            keysDown.Clear();
            lastMouse = Vector3.zero;
            pressed = null;
            Pointer = null;
            Frame = null;
            DG.Tweening.TweenRunner.Reset();
            MEC.Timing.Reset();
        }

        public static void RegisterScene(string name, System.Action build) {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string path, System.Func<GameObject> make) {
            prefabMakers[path] = make;
            prefabs.Remove(path);
        }

        internal static bool BuildingAsset { get { return assetDepth > 0; } }

        internal static bool AutoBuildNow { get { return sceneDepth > 0 || assetDepth > 0; } }

        internal static string ActiveScene { get { return activeScene; } }

        internal static GameObject LoadPrefab(string path) {
            GameObject p;
            if (prefabs.TryGetValue(path, out p) && !UnityEngine.Object.IsNull(p)) return p;
            System.Func<GameObject> make;
            if (!prefabMakers.TryGetValue(path, out make)) return null;
            assetDepth++;
            try {
                p = make();
            } finally {
                assetDepth--;
            }
            if (UnityEngine.Object.IsNull(p)) return null;
            p = p.Root;
            p.asset = true;
            roots.Remove(p);
            prefabs[path] = p;
            return p;
        }

        // ---------------------------------------------------------------- running
        internal static event System.Action<float> Frame;

        public static void LoadFirstScene(string name) {
            QueueScene(name);
            Step(0f);
        }

        internal static void QueueScene(string name) {
            pendingScene = name;
        }

        public static void Advance(float seconds, float frame = 1f / 30f) {
            if (frame <= 0f) frame = 1f / 30f;
            double left = seconds;
            while (left > 1e-6) {
                float dt = left < frame ? (float)left : frame;
                Step(dt);
                left -= dt;
            }
        }

        /// <summary>One frame: scene load, click, Start, Update, coroutines, Frame (animators first), destroys, input reset.</summary>
        public static void Step(float dt) {
            // The frame's length comes from the caller and not from a clock, as it would in Unity.
            frameCount++;
            deltaTime = dt;
            time += dt;

            mouseDown = pendingDown;
            mouseUp = pendingUp;
            if (mouseDown) mouseHeld = true;
            if (mouseUp) mouseHeld = false;
            pendingDown = pendingUp = false;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            if (!UnityEngine.Object.IsNull(Pointer)) lastMouse = Pointer.transform.position;
            if (mouseDown) pressed = SelectableAt(Pointer);

            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }

            if (mouseUp) {
                DispatchClick();
                pressed = null;
            }

            // Start, before the first Update of each active MonoBehaviour (ones made during Start get theirs too).
            for (int i = 0; i < live.Count; i++) {
                MonoBehaviour mb = live[i] as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.destroyed || mb.started || !mb.enabledCalled) continue;
                mb.started = true;
                Send(mb, "Start");
            }

            // Only Update is sent each frame: FixedUpdate and LateUpdate are never called here,
            // unlike Unity, so a script's LateUpdate does not run.
            int count = live.Count;
            for (int i = 0; i < count && i < live.Count; i++) {
                MonoBehaviour mb = live[i] as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.destroyed || !mb.started || !mb.enabledCalled) continue;
                Send(mb, "Update");
            }

            RunCoroutines();

            foreach (Component c in live.ToArray()) {
                Animator a = c as Animator;
                if (!ReferenceEquals(a, null) && !a.destroyed && a.enabledCalled) a.Advance(dt);
            }
            System.Action<float> frameEvent = Frame;
            if (frameEvent != null) {
                foreach (System.Delegate d in frameEvent.GetInvocationList()) {
                    try {
                        ((System.Action<float>)d)(dt);
                    } catch (System.Exception e) {
                        Write("Exception in frame handler: " + e);
                    }
                }
            }

            for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
            destroyQueue.Clear();
            live.RemoveAll(c => c.destroyed);

            mouseDown = mouseUp = false;
            keysDown.Clear();
        }

        static void LoadSceneNow(string name) {
            System.Action build;
            if (!scenes.TryGetValue(name, out build)) {
                Write("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in roots.ToArray()) {
                if (!g.kept) DestroyNow(g);
            }
            activeScene = name;
            sceneDepth++;
            deferDepth++;
            try {
                build();
            } finally {
                sceneDepth--;
                deferDepth--;
            }
            foreach (GameObject g in roots.ToArray()) Activate(g);
        }

        // ---------------------------------------------------------------- input
        internal static GameObject Pointer { get; set; }

        internal static Vector3 mousePosition {
            get { return UnityEngine.Object.IsNull(Pointer) ? lastMouse : Pointer.transform.position; }
        }

        internal static void PointerDown(GameObject target) {
            Pointer = target;
            pendingDown = true;
        }

        internal static void PointerUp() {
            pendingUp = true;
        }

        public static void Tap(GameObject target) {
            PointerDown(target);
            Step(1f / 30f);
            PointerUp();
            Step(1f / 30f);
        }

        public static void PressKey(KeyCode key) {
            pendingKeys.Add(key);
        }

        public static void Pause(bool paused) {
            foreach (Component c in live.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && !mb.destroyed && mb.enabledCalled) Send(mb, "OnApplicationPause", paused);
            }
        }

        public static void Quit() {
            foreach (Component c in live.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && !mb.destroyed && mb.awoken) Send(mb, "OnApplicationQuit");
            }
        }

        static UnityEngine.UI.Selectable SelectableAt(GameObject target) {
            if (UnityEngine.Object.IsNull(target)) return null;
            for (Transform t = target.transform; !ReferenceEquals(t, null); t = t.parentT) {
                Component s = t.go.Peek(typeof(UnityEngine.UI.Selectable));
                if (!ReferenceEquals(s, null)) return (UnityEngine.UI.Selectable)s;
            }
            return null;
        }

        // Unity's click: released on the Selectable it was pressed on, which is active, interactable, and no
        // CanvasGroup above the pointer stops raycasts and none above the Selectable is non-interactable.
        static void DispatchClick() {
            // No raycast is made. The hit object is whatever PointerDown was given, with no check
            // of screen position, raycast targets or sort order, which Unity's EventSystem does.
            GameObject target = Pointer;
            if (UnityEngine.Object.IsNull(target) || !target.activeInHierarchy) return;
            UnityEngine.UI.Selectable sel = SelectableAt(target);
            if (UnityEngine.Object.IsNull(sel) || !ReferenceEquals(sel, pressed) || !sel.interactable) return;
            // Both walks go all the way to the root, because the stub CanvasGroup has no
            // ignoreParentGroups. In Unity that property stops such a walk at the group that sets
            // it.
            for (Transform t = target.transform; !ReferenceEquals(t, null); t = t.parentT) {
                foreach (Component c in t.go.components) {
                    CanvasGroup g = c as CanvasGroup;
                    if (ReferenceEquals(g, null) || g.destroyed) continue;
                    if (!g.blocksRaycasts) return;
                }
            }
            for (Transform t = sel.transform; !ReferenceEquals(t, null); t = t.parentT) {
                foreach (Component c in t.go.components) {
                    CanvasGroup g = c as CanvasGroup;
                    if (ReferenceEquals(g, null) || g.destroyed) continue;
                    if (!g.interactable) return;
                }
            }
            try {
                sel.Press();
            } catch (System.Exception e) {
                Write("Exception in click on " + sel.name + ": " + e);
            }
        }

        // ---------------------------------------------------------------- reading
        public static IReadOnlyList<GameObject> Roots {
            get { return roots.FindAll(g => !g.destroyed); }
        }

        public static GameObject FindExisting(string path) {
            return FindPath(path, true, false);
        }

        // GameObject.Find (active only, makes missing children of AutoBuild objects) and FindExisting.
        internal static GameObject FindPath(string path, bool includeInactive, bool build) {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.TrimStart('/').Split('/');
            if (parts.Length == 1) {
                foreach (GameObject r in roots) {
                    GameObject hit = Search(r.transform, parts[0], includeInactive);
                    if (hit != null) return hit;
                }
                return null;
            }
            foreach (GameObject r in roots) {
                if (r.destroyed || r.name != parts[0] || (!includeInactive && !r.activeSelf)) continue;
                Transform t = Transform.FindExisting(r.transform, parts, 1);
                if (!ReferenceEquals(t, null) && (includeInactive || t.go.activeInHierarchy)) return t.go;
            }
            // Unity's GameObject.Find never creates anything and would return null at this point.
            if (!build) return null;
            foreach (GameObject r in roots) {
                if (r.destroyed || r.name != parts[0] || !r.activeSelf || !r.AutoBuild) continue;
                Transform t = r.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (!ReferenceEquals(t, null) && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }

        static GameObject Search(Transform t, string name, bool includeInactive) {
            if (t.go.destroyed || (!includeInactive && !t.go.activeSelf)) return null;
            if (t.go.name == name) return t.go;
            foreach (Transform c in t.children) {
                GameObject hit = Search(c, name, includeInactive);
                if (hit != null) return hit;
            }
            return null;
        }

        // ---------------------------------------------------------------- object bookkeeping
        internal static void AddRoot(GameObject g) {
            if (!roots.Contains(g)) roots.Add(g);
        }

        internal static void RemoveRoot(GameObject g) {
            roots.Remove(g);
        }

        internal static void Defer(int delta) {
            deferDepth += delta;
        }

        internal static void Register(Component c) {
            if (c is MonoBehaviour || c is Animator) live.Add(c);
        }

        internal static void Keep(UnityEngine.Object target) {
            Component c = target as Component;
            GameObject g = ReferenceEquals(c, null) ? target as GameObject : c.go;
            if (UnityEngine.Object.IsNull(g)) return;
            g.Root.kept = true;
        }

        // Awake + OnEnable of every component under g that is active in the hierarchy (not while deferred).
        internal static void Activate(GameObject g) {
            if (deferDepth > 0 || assetDepth > 0 || g.destroyed || g.IsAsset || !g.activeInHierarchy) return;
            List<Component> comps = new List<Component>();
            CollectActive(g.transform, comps);
            foreach (Component c in comps) Wake(c);
        }

        internal static void ActivateComponent(Component c) {
            if (deferDepth > 0 || assetDepth > 0 || c.go.IsAsset || !c.go.activeInHierarchy) return;
            Wake(c);
        }

        /// <summary>
        /// The stub Behaviour has no enabled flag, so every component of an object active in the
        /// hierarchy gets OnEnable and later Update. In Unity a disabled Behaviour gets Awake but
        /// neither of those.
        /// </summary>
        static void Wake(Component c) {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awoken) {
                c.awoken = true;
                c.EngineAwake();
            }
            if (!c.destroyed && !c.enabledCalled && c.go.activeInHierarchy) {
                c.enabledCalled = true;
                c.EngineEnable();
            }
        }

        static void CollectActive(Transform t, List<Component> into) {
            if (!t.go.active) return;
            into.AddRange(t.go.components);
            foreach (Transform c in t.children) CollectActive(c, into);
        }

        static void CollectAll(Transform t, List<Component> into) {
            into.AddRange(t.go.components);
            foreach (Transform c in t.children) CollectAll(c, into);
        }

        // OnDisable of everything under g that was enabled; its coroutines stop.
        internal static void Deactivate(GameObject g) {
            List<Component> comps = new List<Component>();
            CollectAll(g.transform, comps);
            foreach (Component c in comps) {
                if (!c.enabledCalled) continue;
                c.enabledCalled = false;
                StopCoroutines(c);
                c.EngineDisable();
            }
        }

        internal static void MarkDestroy(UnityEngine.Object obj) {
            // A Transform is ignored silently, while Unity logs an error saying a Transform can't
            // be destroyed.
            if (UnityEngine.Object.IsNull(obj) || obj is Transform) return;
            Component c = obj as Component;
            GameObject g = ReferenceEquals(c, null) ? obj as GameObject : c.go;
            if (!ReferenceEquals(g, null) && g.IsAsset) return;   // Unity refuses to destroy assets
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void DestroyNow(UnityEngine.Object obj) {
            if (UnityEngine.Object.IsNull(obj)) return;
            GameObject g = obj as GameObject;
            Component comp = obj as Component;
            if (!ReferenceEquals(g, null)) {
                List<Component> comps = new List<Component>();
                CollectAll(g.transform, comps);
                foreach (Component c in comps) Unwake(c);
                MarkDestroyed(g.transform);
                Transform p = g.transform.parentT;
                if (ReferenceEquals(p, null)) roots.Remove(g);
                else p.children.Remove(g.transform);
            } else if (!ReferenceEquals(comp, null)) {
                if (comp is Transform) return;
                Unwake(comp);
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            } else {
                obj.destroyed = true;
            }
        }

        static void Unwake(Component c) {
            if (c.destroyed) return;
            if (c.enabledCalled) {
                c.enabledCalled = false;
                StopCoroutines(c);
                c.EngineDisable();
            }
            StopCoroutines(c);
            if (c.awoken) c.EngineDestroy();
        }

        static void MarkDestroyed(Transform t) {
            t.go.destroyed = true;
            foreach (Component c in t.go.components) c.destroyed = true;
            foreach (Transform c in t.children) MarkDestroyed(c);
        }

        // ---------------------------------------------------------------- messages
        /// <summary>Calls the named message on a MonoBehaviour if its class (or a base class) declares it, any access.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args) {
            System.Type type = mb.GetType();
            System.ValueTuple<System.Type, string, int> key = System.ValueTuple.Create(type, message, args.Length);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m)) {
                m = null;
                for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (candidate.Name == message && candidate.GetParameters().Length == args.Length && !candidate.IsGenericMethodDefinition) {
                            m = candidate;
                            break;
                        }
                    }
                    if (m != null) break;
                }
                messages[key] = m;
            }
            if (m == null) return;
            try {
                m.Invoke(mb, args.Length == 0 ? null : args);
            } catch (TargetInvocationException e) {
                Write("Exception in " + type.Name + "." + message + ": " + e.InnerException);
            }
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy) {
                Write("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.lastFrame = frameCount;
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co) {
            bool more;
            try {
                more = co.routine.MoveNext();
            } catch (System.Exception e) {
                Write("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
                more = false;
            }
            if (!more) {
                co.done = true;
                return;
            }
            // Only WaitForSeconds delays the routine. Any other yielded value, a nested Coroutine
            // or IEnumerator included, resumes next frame. Unity instead waits for a yielded
            // coroutine to finish, and for the end of the frame or the fixed update when those are
            // yielded.
            WaitForSeconds w = co.routine.Current as WaitForSeconds;
            co.resumeAt = w == null ? 0 : time + w.seconds;
        }

        static void RunCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) {
                    co.done = true;
                    continue;
                }
                if (co.lastFrame == frameCount) continue;
                if (time + 1e-5 < co.resumeAt) continue;
                co.lastFrame = frameCount;
                Resume(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void StopCoroutines(Component owner) {
            foreach (Coroutine co in coroutines) {
                if (ReferenceEquals(co.owner, owner)) co.done = true;
            }
        }
    }
}
