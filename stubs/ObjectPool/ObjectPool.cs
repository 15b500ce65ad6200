// Stand-in for the object pool (Tordabex.ObjectPool): CreatePool makes inactive clones of a prefab,
// Spawn reuses an inactive one (or clones the prefab) and places it under a parent, Recycle
// deactivates an object and gives it back to its prefab's pool.
using System.Collections.Generic;
using UnityEngine;

namespace Tordabex.ObjectPool
{
    public static class Pool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        static Pool()
        {
            Engine.SceneEnded += pools.Clear;
        }

        public static void CreatePool(this GameObject prefab, int initialPoolSize)
        {
            List<GameObject> pool = PoolOf(prefab);
            for (int i = 0; i < initialPoolSize; i++)
                pool.Add(MakeClone(prefab));
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
        {
            return Spawn(prefab, parent, position, Quaternion.identity);
        }

        /// <summary>The position and rotation are local to the parent.</summary>
        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
        {
            List<GameObject> pool = PoolOf(prefab);
            GameObject obj = pool.Find(o => !o.activeSelf && o != null);
            if (obj == null)
            {
                obj = MakeClone(prefab);
                pool.Add(obj);
            }
            obj.transform.parent = parent;
            obj.transform.localPosition = position;
            obj.transform.localRotation = rotation;
            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Deactivates the object; a pooled one is then free for the next Spawn of its prefab, one
        /// that no pool made is just deactivated.
        /// </summary>
        public static void Recycle(this GameObject obj)
        {
            obj.SetActive(false);
        }

        private static List<GameObject> PoolOf(GameObject prefab)
        {
            if (!pools.TryGetValue(prefab, out List<GameObject> pool))
                pools[prefab] = pool = new List<GameObject>();
            return pool;
        }

        private static GameObject MakeClone(GameObject prefab)
        {
            GameObject clone = Object.Instantiate(prefab);
            clone.SetActive(false);
            return clone;
        }
    }
}
