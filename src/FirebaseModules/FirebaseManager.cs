/*
 * Keeps one persistent object that requests Firebase remote config through Spil at start and then
 * every FetchEachXMinutes, passing the cache expiration as ticks. Spil's update event is forwarded
 * as NewRemoteConfigFetched. FirebaseInitialized(true) and NewRemoteConfigFetched are also fired
 * right after the first request is sent, without waiting for its answer.
 */
using SignalsFramework;
using SpilGames.Unity;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Utility;

namespace FirebaseModules
{
    public class FirebaseManager : MonoBehaviour
    {
        public static readonly Signal<bool> FirebaseInitialized = new Signal<bool>();
        public static readonly Signal NewRemoteConfigFetched = new Signal();

        public static FirebaseManager  Instance { get; private set; }
        
        [SerializeField] private FirebaseSettings  _firebaseSettings;

        private SpilGames.Unity.Base.Implementations.SpilUnityImplementationBase _spil;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            _spil = Spil.Instance;

            // Forwards every Spil remote-config update to the static signal.
            _spil.OnFirebaseRemoteConfigUpdated += () => NewRemoteConfigFetched.Fire();

            MainThreadDispatcher.StartUpdateMicroCoroutine(FetchingCoroutine());

            FetchRemoteConfig();

            FirebaseInitialized.Fire(true);
            NewRemoteConfigFetched.Fire();
        }

        private IEnumerator FetchingCoroutine()
        {
            while (this.IsActive())
            {
                float startTime = Time.realtimeSinceStartup;
                // Example: 15 minutes gives 900 seconds; realtimeSinceStartup keeps the wait
                // independent of time scale.
                float timer = (float)_firebaseSettings.FetchEachXMinutes * 60;

                while (timer > Time.realtimeSinceStartup - startTime)
                {
                    yield return null;
                }

                FetchRemoteConfig();
                yield return null;
            }
        }

        private void FetchRemoteConfig()
        {
            // The hours, minutes and seconds make one cache-expiration span in 100-ns ticks: 12
            // hours is 432,000,000,000 ticks.
            _spil.RequestFirebaseRemoteConfig(new TimeSpan(_firebaseSettings.RefreshHours, _firebaseSettings.RefreshMinutes, _firebaseSettings.RefreshSeconds).Ticks);
        }
    }
}
