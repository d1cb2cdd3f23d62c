// Stand-in for PathologicalGames' PoolManager: named pools that reuse despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            Transform t = despawned.Find(d => prefabOf[d] == prefab);
            if (t == null)
            {
                t = Instantiate(prefab.gameObject, transform).transform;
                prefabOf[t] = prefab;
            }
            despawned.Remove(t);
            t.position = position;
            t.rotation = rotation;
            t.gameObject.SetActive(true);
            return t;
        }

        public void Despawn(Transform t)
        {
            t.gameObject.SetActive(false);
            despawned.Add(t);
        }
    }
}
