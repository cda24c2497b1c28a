using System.Collections.Generic;
using UnityEngine;

namespace SolroVio {
    /// <summary>
    /// Reuses instances of the customer prefabs, reached through Singleton&lt;ObjectPooler&gt;.Instance.
    /// An instance is free again once it has been deactivated (a leaving customer is), and
    /// instances destroyed with their scene are dropped from the pool.
    /// </summary>
    public class ObjectPooler {

        private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// Adds a pool for the prefab. Registering again keeps the instances already pooled.
        /// </summary>
        public void Register(GameObject prefab, int preloadCount) {
            GetPool(prefab);
        }

        /// <summary>
        /// Returns an active instance of the prefab: a free one from the pool, or a new one when
        /// none is free. The caller sets its parent and position.
        /// </summary>
        public GameObject GetObjectFromPool(GameObject prefab) {
            List<GameObject> pool = GetPool(prefab);
            pool.RemoveAll(x => x == null);

            for (int i = 0; i < pool.Count; i++) {
                if (!pool[i].activeSelf) {
                    pool[i].SetActive(true);
                    return pool[i];
                }
            }

            GameObject newObj = Object.Instantiate(prefab);
            newObj.SetActive(true);
            pool.Add(newObj);
            return newObj;
        }

        private List<GameObject> GetPool(GameObject prefab) {
            List<GameObject> pool;
            if (!pools.TryGetValue(prefab, out pool)) {
                pool = new List<GameObject>();
                pools.Add(prefab, pool);
            }
            return pool;
        }
    }
}
