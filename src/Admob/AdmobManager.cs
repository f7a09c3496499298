/*
 * Acts as the single persistent bridge between game-wide ad signals and the Spil SDK instance.
 * Other code fires the static signals (banner, interstitial, rewarded video), which this component
 * turns into SDK calls, while SDK callbacks update video availability and fire the watched or
 * closed signals back. Awake keeps only the first instance across scenes and counts launches in
 * PlayerPrefs for banner gating. Start hooks up the SDK events and signals, requests the first
 * rewarded video and starts the interstitial timer. Interstitials are limited by a click counter
 * and a cooldown timer, and a failed video load is retried after five seconds.
 */
using SignalsFramework;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.Implementations.Tracking;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity;
using System.Collections;
using PlayerControl;
using RuntimeSettings;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Utility;

namespace Admob
{
    public class AdmobManager : MonoBehaviour
    {
        //события связанные с рекламой
        public static readonly Signal ShowBanner = new Signal();
        public static readonly Signal CancelBanner = new Signal();
        public static readonly Signal ShowInterestial = new Signal();
        public static readonly Signal ShowRewardedVideo = new Signal();
        public static readonly Signal CancelVideoRequest = new Signal();
        public static readonly Signal RewardedVideoWatched = new Signal();
        public static readonly Signal RewardedVideoClosed = new Signal();

        /// <summary>
        /// Fired only on real changes, because the IsVideoAvailable setter ignores writes that
        /// repeat the current value.
        /// </summary>
        public static readonly Signal<bool> VideoAvailabilitiyChanged = new Signal<bool>();

        private static bool _isVideoAvailable;

        public static bool IsVideoAvailable
        {
            get => _isVideoAvailable;
            private set
            {
                if (_isVideoAvailable == value) return;
                _isVideoAvailable = value;
                VideoAvailabilitiyChanged.Fire(value);
            }
        }

        /// <summary>
        /// Clicks counted by DoInterstitial; it is set back to 0 whenever an interstitial request
        /// is fired.
        /// </summary>
        public static int TotalClicks;

        private SpilUnityImplementationBase _spilInstance;
        private static AdmobManager _instance;
        private RuntimeSettings.SettingsTypes.MonetizationSettings _monetizationSettings;

        private const string GameSessionPrefKey = "admob_GameSession";
        private static int _gameSession;
        private bool _shouldShowBanner;
        /// <summary>
        /// InterstitialCoroutine sets this to 0 at Start, and it then accumulates seconds since the
        /// last shown interstitial.
        /// </summary>
        private float _interstitialTimer = float.MaxValue;

        public bool CanShowInterstitial
        {
            get
            {
                var timerDelay = _monetizationSettings.GetFloat("interstitialTimer");
                // Example: with interstitialTimer set to 60, this turns true once 60 seconds of
                // frame time have passed since the last reset.
                return _interstitialTimer >= timerDelay;
            }
        }

        /// <summary>
        /// Spil.Instance is fetched on first access and cached.
        /// </summary>
        public SpilUnityImplementationBase SpilInstance => _spilInstance ?? (_spilInstance = Spil.Instance);

        void Awake()
        {
            // A later copy destroys its own GameObject, so only the first instance handles SDK
            // events and signals.
            if (_instance != null) //глобальный спил - один на все игры
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            // The first launch stores 0 and every later launch increments it, so the third launch
            // gives a session value of 2.
            if (!PlayerPrefs.HasKey(GameSessionPrefKey))
            {
                PlayerPrefs.SetInt(GameSessionPrefKey, 0);
                PlayerPrefs.Save();
                _gameSession = 0;
            }
            else
            {
                _gameSession = PlayerPrefs.GetInt(GameSessionPrefKey) + 1;
                PlayerPrefs.SetInt(GameSessionPrefKey, _gameSession);
                PlayerPrefs.Save();
            }
        }

        private void Start()
        {
            _monetizationSettings = Settings.MonetizationSettings;
            // Removing before adding keeps each handler attached once to the shared SDK instance.
            SpilInstance.OnAdAvailable -= OnAdAvailable;
            SpilInstance.OnAdAvailable += OnAdAvailable;

            SpilInstance.OnAdNotAvailable -= OnAdNotAvailable;
            SpilInstance.OnAdNotAvailable += OnAdNotAvailable;

            SpilInstance.OnAdFinished -= OnAdFinished;
            SpilInstance.OnAdFinished += OnAdFinished;

            ShowBanner.Subscribe(x => OnBannerRequested()).AddTo(this);
            CancelBanner.Subscribe(x => OnBannerCancelled()).AddTo(this);
            ShowInterestial.Subscribe(x => OnShowInterestial()).AddTo(this);
            ShowRewardedVideo.Subscribe(x => OnShowRewardedVideo()).AddTo(this);
            SpilInstance.RequestRewardVideo();
            // Runs through MainThreadDispatcher and keeps counting while this.IsActive() holds.
            MainThreadDispatcher.StartCoroutine(InterstitialCoroutine());
        }

        private IEnumerator VideoReloadCoroutine()
        {
            //если приходит пустая реклама, то реквест следующей будет посылать через 5 сек
            //потому что в противном случае - нас реквестят коллбэком, что приводит к бесконечному циклу
            var reloadTimer = 5f;
            // Counts down scaled frame time, so the 5-second wait stretches or shrinks with
            // Time.timeScale.
            while (reloadTimer > 0f)
            {
                reloadTimer -= Time.deltaTime;
                yield return null;
            }

            SpilInstance.RequestRewardVideo();
        }

        //проверяем время последнего интерстишл и в случае просрочки - показываем
        private void OnShowInterestial()
        {
            // Requests that arrive inside the cooldown are dropped rather than queued.
            if (!CanShowInterstitial) return;
            // Sends a PlayerDies tracking event labelled "interstitial" and then restarts the
            // cooldown from 0.
            SpilTracking.PlayerDies("interstitial").Track();
            _interstitialTimer = 0;
        }

        private void OnBannerCancelled()
        {
            _shouldShowBanner = false;
            SpilInstance.HideBannerAd();
        }

        private void OnShowRewardedVideo()
        {
            if (!IsVideoAvailable)
            {
                UI.NoVideoAvailablePopUp.Show.Fire();
                return;
            }

            // Availability is cleared before playing, so further requests get the no-video popup
            // until the SDK reports a new video.
            IsVideoAvailable = false;
            SpilInstance.PlayVideo();
        }

        public static void DoInterstitial()
        {
            // Subscribers and players who chose to hide intrusive ads never advance the click
            // counter.
            if (PlayerProfile.HasSubscription || PlayerProfile.AdsDisplayStatus == AdsDisplayStatus.HideIntrusive) return;
            TotalClicks++;
            // Example: with clicksForInterstitial = 3, clicks one to three return here, the fourth
            // fires the request and resets the count; the cooldown check still applies afterwards.
            if (TotalClicks <= Settings.MonetizationSettings.GetInt("clicksForInterstitial"))
            {
                return;
            }
            ShowInterestial.Fire();
            TotalClicks = 0;
        }

        private IEnumerator InterstitialCoroutine()
        {
            _interstitialTimer = 0f;
            while (this.IsActive())
            {
                _interstitialTimer += Time.deltaTime;
                yield return null;
            }
        }

        private void OnAdAvailable(enumAdType adType)
        {
            switch (adType)
            {
                case enumAdType.RewardVideo:
                    IsVideoAvailable = true;
                    break;
                case enumAdType.Banner:
                    // A banner that loads is shown only if OnBannerRequested allowed it and no
                    // cancel has arrived since.
                    if (_shouldShowBanner)
                    {
                        SpilInstance.ShowBannerAd();
                    }

                    break;
            }
        }

        private void OnAdNotAvailable(enumAdType adType)
        {
            switch (adType)
            {
                case enumAdType.RewardVideo:
                    IsVideoAvailable = false;
                    // Any pending retry is stopped first, so at most one reload timer runs at a
                    // time.
                    _reloadVideoCoroutine.Stop(this);
                    _reloadVideoCoroutine = StartCoroutine(VideoReloadCoroutine());
                    break;
            }
        }

        private void OnAdFinished(SpilAdFinishedResponse response)
        {
            var adType = response.GetTypeAsEnum();
            switch (adType)
            {
                case enumAdType.RewardVideo:
                    var reason = response.reason;
                    // "close" is treated as a completed view and "dismiss" as an early exit; any
                    // other reason fires neither signal.
                    if (reason.Equals("close"))
                    {
                        RewardedVideoWatched.Fire();
                    }
                    else if (reason.Equals("dismiss"))
                    {
                        RewardedVideoClosed.Fire();
                    }

                    // A new rewarded video is requested after every rewarded-video finish,
                    // whatever the reason.
                    SpilInstance.RequestRewardVideo();
                    break;
            }
        }

        private void OnBannerRequested()
        {
            // The checks run in order: enabled flag, then launch count, then the player's ad
            // choice, then subscription.
            if (!_monetizationSettings.GetBool("admobBannerEnabled")) return;

            var minSession = _monetizationSettings.GetInt("admobBannerAfterXLaunch");
            if (_gameSession < minSession) return; //баннер запрещен до nного запуска игры

            if (PlayerProfile.AdsDisplayStatus == AdsDisplayStatus.HideIntrusive) //баннер запрещен если юзер выбрал
            {
                _shouldShowBanner = false;
                return;
            }

            if (PlayerProfile.HasSubscription) //баннер запрещен если пользователь с подпиской
            {
                _shouldShowBanner = false;
                return;
            }

            _shouldShowBanner = true;
            SpilInstance.RequestBannerAd();
        }

        /// <summary>
        /// Handle of the running video retry, kept so a new failure can cancel it.
        /// </summary>
        private Coroutine _reloadVideoCoroutine;
    }
}
