/*
 * Keeps a single loader across scenes and spawns the Spil SDK prefab as its child, so the SDK
 * object lasts as long as the loader. Duplicates are destroyed before they instantiate, so the
 * prefab is spawned once.
 */
using UnityEngine;

namespace Integration
{
    public class SpilSDKLoader : MonoBehaviour
    {
        [SerializeField]
        private GameObject _spilSDKPrefab;

        private static SpilSDKLoader _instance;

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            _instance = this;
            Instantiate(_spilSDKPrefab, transform);
        }
    }
}
