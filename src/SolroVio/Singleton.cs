namespace SolroVio {
    /// <summary>
    /// One shared instance of a plain class (AudioController, ObjectPooler), made on first use.
    /// It is a static, so it is kept across scene loads.
    /// </summary>
    public class Singleton<T> where T : class, new() {

        private static T instance;

        public static T Instance {
            get {
                if (instance == null) {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}

// Tutorial Core, Customer and CustomerPKSystem import this namespace. The shared utility classes
// live in SolroVio itself, because files without that import use them too.
namespace SolroVio.Utility {
}
