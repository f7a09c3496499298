// Stand-in for the PoolManager asset's SpawnPool (PathologicalGames): Spawn reuses a despawned
// copy of the prefab or instantiates one under the pool; Despawn deactivates and parks a copy.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        // Per-copy state; a copied pool starts empty.
        [System.NonSerialized] private Dictionary<Transform, GameObject> _prefabOf;
        [System.NonSerialized] private List<Transform> _spawned;
        [System.NonSerialized] private List<Transform> _despawned;

        private void Init()
        {
            if (_prefabOf != null)
            {
                return;
            }
            _prefabOf = new Dictionary<Transform, GameObject>();
            _spawned = new List<Transform>();
            _despawned = new List<Transform>();
        }

        /// <summary>
        /// Unlike PoolManager, which sends OnSpawned to a spawned copy and OnDespawned to a
        /// despawned one, this stub sends no message to either.
        /// </summary>
        public Transform Spawn(GameObject prefab)
        {
            Init();
            var instance = _despawned.Find(t => t != null && _prefabOf[t] == prefab);
            if (instance != null)
            {
                _despawned.Remove(instance);
                instance.SetParent(transform, false);
            }
            else
            {
                instance = Instantiate(prefab, transform).transform;
                _prefabOf[instance] = prefab;
            }
            instance.gameObject.SetActive(true);
            _spawned.Add(instance);
            return instance;
        }

        public void Despawn(Transform instance, Transform parent)
        {
            Init();
            if (!_spawned.Remove(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            instance.SetParent(parent, false);
            _despawned.Add(instance);
        }

        public void DespawnAll()
        {
            Init();
            foreach (var instance in _spawned.ToArray())
            {
                Despawn(instance, transform);
            }
        }
    }
}
