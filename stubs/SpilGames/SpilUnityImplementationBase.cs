// Stand-in for the ad, analytics and backend SDK (SpilGames): rewarded videos and banners as
// state (banners printed), tracked events kept and printed, server time from the machine's clock,
// remote config holding the key/value pairs of the save folder's remote-config.json (read at each
// request) and what a test put in it, the privacy-policy answer from the host, a kept user id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SpilGames.Unity.Base.SDK;
using UnityEngine;

namespace SpilGames.Unity.Base.Implementations
{
    public class SpilUnityImplementationBase
    {
        private const string UserIdKey = "SpilUserId";

        // The remote config's values on this device: a JSON object of keys and values in the save folder.
        private const string RemoteConfigFile = "remote-config.json";

        private readonly Dictionary<string, string> _remoteConfig = new Dictionary<string, string>();
        private bool _videoLoaded;
        private bool _videoAvailable = true;

        public event Action<enumAdType> OnAdAvailable;
        public event Action<enumAdType> OnAdNotAvailable;
        public event Action<SpilAdFinishedResponse> OnAdFinished;
        public event Action<long> OnServerTimeRequestSuccess;
        public event Action<SpilErrorMessage> OnServerTimeRequestFailed;
        public event Action OnFirebaseRemoteConfigUpdated;
        public event Action<bool> OnPrivacyPolicyStatus;

        // Host/test-facing: every event sent through Track (its name; the parameters are printed).
        public List<TrackedEvent> TrackedEvents { get; } = new List<TrackedEvent>();

        // Host/test-facing: the reason a played video ends with, "close" (watched) or "dismiss".
        public string VideoFinishReason { get; set; } = "close";

        // Host/test-facing: whether the ad network has videos; switching it off drops a loaded one.
        public bool VideoAvailable
        {
            get => _videoAvailable;
            set
            {
                _videoAvailable = value;
                if (!value && _videoLoaded)
                {
                    _videoLoaded = false;
                    OnAdNotAvailable?.Invoke(enumAdType.RewardVideo);
                }
            }
        }

        // Host/test-facing state.
        public bool BannerRequested { get; private set; }
        public bool BannerShown { get; private set; }
        public bool PrivacyPolicySettingsShown { get; private set; }

        private bool _policyAccepted;
        public int FirebaseRemoteConfigRequests { get; private set; }

        public void RequestRewardVideo()
        {
            _videoLoaded = _videoAvailable;
            if (_videoLoaded)
            {
                OnAdAvailable?.Invoke(enumAdType.RewardVideo);
            }
            else
            {
                OnAdNotAvailable?.Invoke(enumAdType.RewardVideo);
            }
        }

        public void PlayVideo()
        {
            if (!_videoLoaded)
            {
                OnAdNotAvailable?.Invoke(enumAdType.RewardVideo);
                return;
            }
            _videoLoaded = false;
            Debug.Log("[Spil] rewarded video played: " + VideoFinishReason);
            OnAdFinished?.Invoke(new SpilAdFinishedResponse { type = "rewardVideo", reason = VideoFinishReason });
        }

        public void RequestBannerAd()
        {
            BannerRequested = true;
            Debug.Log("[Spil] banner requested");
            OnAdAvailable?.Invoke(enumAdType.Banner);
        }

        public void ShowBannerAd()
        {
            BannerShown = true;
            Debug.Log("[Spil] banner shown");
        }

        public void HideBannerAd()
        {
            BannerShown = false;
            Debug.Log("[Spil] banner hidden");
        }

        public void RequestServerTime()
        {
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                OnServerTimeRequestFailed?.Invoke(new SpilErrorMessage());
                return;
            }
            OnServerTimeRequestSuccess?.Invoke(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }

        public void RequestFirebaseRemoteConfig(long cacheExpiration)
        {
            FirebaseRemoteConfigRequests++;
            var file = Path.Combine(Application.persistentDataPath, RemoteConfigFile);
            if (File.Exists(file))
            {
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)))
                {
                    _remoteConfig[pair.Key] = pair.Value;
                }
            }
            OnFirebaseRemoteConfigUpdated?.Invoke();
        }

        public string GetFirebaseRemoteConfigValue(string key)
        {
            return _remoteConfig.TryGetValue(key, out var value) ? value : null;
        }

        // Test-facing: puts a value into the remote config.
        public void SetFirebaseRemoteConfigValue(string key, string value)
        {
            _remoteConfig[key] = value;
        }

        public void ShowPrivacyPolicySettings()
        {
            PrivacyPolicySettingsShown = true;
            Debug.Log("[Spil] privacy policy settings shown");
        }

        // Host/test-facing: the player's answer to the privacy policy, taken while the policy is
        // asked: at the start until it is accepted, or from its settings.
        public void AnswerPrivacyPolicy(bool accepted)
        {
            if (_policyAccepted && !PrivacyPolicySettingsShown) return;
            _policyAccepted |= accepted;
            PrivacyPolicySettingsShown = false;
            OnPrivacyPolicyStatus?.Invoke(accepted);
        }

        public string GetSpilUserId()
        {
            if (!PlayerPrefs.HasKey(UserIdKey))
            {
                PlayerPrefs.SetString(UserIdKey, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(UserIdKey);
        }

        public void SendCustomEvent(string eventName, Dictionary<string, object> parameters)
        {
            TrackedEvents.Add(new TrackedEvent(eventName));
            Debug.Log("[Spil] track " + eventName + (parameters.Count == 0 ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        public class TrackedEvent
        {
            public TrackedEvent(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}
