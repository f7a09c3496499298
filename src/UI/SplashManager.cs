/*
 * Waits for the Spil SDK's privacy policy status. Once the player accepts, it loads the configured
 * scene asynchronously, hides the splash image while loading and tracks a preloader-complete event
 * after the load finishes. The handler is removed in OnDestroy if the SDK instance still exists.
 */
using EditorExtensions.Attributes;
using SpilGames.Unity.Base.Implementations.Tracking;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class SplashManager : MonoBehaviour
    {
        [SerializeField] private GameObject _spilImage;
        [SerializeField] private int _loadSceneIndex = 1;

        private void Start()
        {
            SpilGames.Unity.Spil.Instance.OnPrivacyPolicyStatus += OnPrivacyStatusConfirmed;
        }

        private void OnPrivacyStatusConfirmed(bool accepted)
        {
            // A declined status starts no load, so the splash scene stays.
            if (accepted)
            {
                StartCoroutine(LoadSceneAsync());
            }
        }

        private IEnumerator LoadSceneAsync()
        {
            var asyncOperation = SceneManager.LoadSceneAsync(_loadSceneIndex);
            while (!asyncOperation.isDone)
            {
                _spilImage.SetActive(false);
                yield return null;
            }

            // Tracked only after the operation reports isDone.
            SpilTracking.CustomEvent(RuntimeConsts.SpilConst.PreloaderComplete).Track();
        }

        private void OnDestroy()
        {
            var instance = SpilGames.Unity.Spil.Instance;
            if (instance != null)
            {
                instance.OnPrivacyPolicyStatus -= OnPrivacyStatusConfirmed;
            }
        }
    }
}
