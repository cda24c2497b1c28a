using UnityEngine;

namespace SolroVio {
    /// <summary>
    /// Base of the components reached from anywhere through a static GetInstance(): the game
    /// manager (kept across scenes), the scene managers and Core. Each registers itself with
    /// SetMonoInstance, and its OnDestroy calls RemoveInstance, so GetInstance() is null before
    /// the registration and after the component is gone.
    /// </summary>
    /// <typeparam name="T">The deriving class; only `class` is required, as GameSceneManager&lt;T&gt; passes its own T on.</typeparam>
    public abstract class MonoInstance<T> : MonoBehaviour where T : class {

        private static T instance;

        public static T GetInstance() {
            return instance;
        }

        /// <summary>
        /// True while a registered instance exists and has not been destroyed.
        /// </summary>
        public static bool isValid() {
            // Unity's null check also sees a destroyed component as null.
            Object obj = instance as Object;
            return obj != null;
        }

        protected void SetMonoInstance(T setInstance) {
            instance = setInstance;
        }

        public void RemoveInstance() {
            instance = null;
        }
    }
}
