/*
 * Runs the daily mini-game reward timer: it stores the Unix-millisecond time of the last use as
 * one Int64 in a file, counts down against a configurable period, and pays rewards. Each claim,
 * launch and completion first attaches a one-shot handler to _serverResponseReceived and then asks
 * Spil for the server time. That handler runs when the request succeeds, when it fails, or at once
 * when offline, and a failure falls back to the local clock. A per-frame coroutine adds the last
 * known server offset to the local clock and fires IsAvailable and TimeLeft. The pop-ups here
 * reach it only through the static signals and actions.
 */
using Admob;
using InternetConnection;
using Pooling;
using RuntimeSettings;
using RuntimeSettings.SettingsTypes;
using SignalsFramework;
using System;
using System.Collections;
using System.IO;
using UniRx;
using UnityEngine;
using Utility;
using Rewarding;
using PlayerControl;

namespace DailyReward
{
    public class DailyRewardManager : MonoBehaviour
    {
        /// <summary>
        /// The save lives at persistentDataPath/Persistence/DData.dat.
        /// </summary>
        public const string DirName   = "Persistence";
        public const string FileName  = "DData.dat";

        /// <summary>
        /// Fired every frame by DoTimeLogic; true once the period has run out.
        /// </summary>
        public static readonly Signal<bool> IsAvailable = new Signal<bool>();
        public static readonly Signal ClaimReward = new Signal();
        public static readonly Signal ClaimRewardWithAds = new Signal();
        public static readonly Signal GetAnotherGameTry = new Signal();
        /// <summary>
        /// Remaining time as HH:MM:SS, or 00:00:00 once the reward is available.
        /// </summary>
        public static readonly Signal<string> TimeLeft = new Signal<string>();
        public static readonly Signal LaunchMiniGame = new Signal();

        private const string ZeroText  = "00:00:00";

        /// <summary>
        /// Raised with the reward amount; this manager stores it as CurrentReward and the reward
        /// pop-up shows itself.
        /// </summary>
        public static Action<long> NewRewardAvailable;
        /// <summary>
        /// Invoked with the remaining milliseconds when a launch is refused because the timer is
        /// still running.
        /// </summary>
        public static Action<long> DailyRewardTimePopUp;
        public static Action DailyRewardTimePopUpClose;

        private          DailyRewardContainer                _container = new DailyRewardContainer();
        private          SpilGames.Unity.Base.Implementations.SpilUnityImplementationBase _spilInstance;
        /// <summary>
        /// Fired once per server-time answer, success or failure; the claim and launch paths hang
        /// Take(1) handlers on it.
        /// </summary>
        private readonly Signal                              _serverResponseReceived = new Signal();
        /// <summary>
        /// Fired after a rewarded video is watched or closed, with _adsWatched set first so
        /// handlers can read it.
        /// </summary>
        private readonly Signal                              _adsResponseReceived = new Signal();
        private                  bool                        _adsWatched;
        /// <summary>
        /// Server Unix time in ms from the latest answer, or the local time after a failure; claims
        /// stamp it into LastTimeUsed.
        /// </summary>
        private                  long                        _lastReceivedTime;
        /// <summary>
        /// Server clock minus local clock in ms, zero after a failure; a server 2,000 ms ahead
        /// gives 2000, which is added to local time each frame.
        /// </summary>
        private                  long                        _lastServerTimeDifference;
        private                  GameSettings                _gameSettings;

        public long CurrentReward { get; private set; }

        public long CurrentRewardWithAds 
        { 
            get 
            { 
                // The multiplier is read fresh on each get and the product rounded to whole units:
                // 1.5 × 333 = 499.5 becomes 500 under Math.Round's default round-half-to-even.
                float multiplier = RewardSystem.GetNextAdsMultiplier();
                return (long)Math.Round(multiplier * CurrentReward);
            } 
        }

        public static string FullPath  => Path.Combine(DirPath, FileName);
        public static string DirPath => Path.Combine(Application.persistentDataPath, DirName);

        private bool IsMinigameAvailable
        {
            get
            {
                if (TimeDiffLeft > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Remaining ms as of the last server answer, not the current frame; a positive value means
        /// the player still has to wait.
        /// </summary>
        private long TimeDiffLeft => DailyTimer - (_lastReceivedTime - _container.LastTimeUsed);
        /// <summary>
        /// Needs _gameSettings, which is only set in Start, so it can't be read before then.
        /// </summary>
        public long DailyTimer => _gameSettings.GetLong("dailyTimer");

        private static DailyRewardManager _instance;

        private void Awake()
        {
            // A second copy is destroyed before it loads the save, so only the first instance
            // reads and writes the file.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            // A missing or unreadable file leaves LastTimeUsed at 0, so the reward counts as
            // available at once.
            LoadLastTimeUsed();
        }

        private void Start()
        {
            _gameSettings = Settings.GameSettings;

            ClaimReward.Subscribe(x => OnClaimReward()).AddTo(this);
            ClaimRewardWithAds.Subscribe(x => OnClaimRewardWithAds()).AddTo(this);
            GetAnotherGameTry.Subscribe(x => OnGetAnotherGameTry()).AddTo(this);
            NewRewardAvailable += DailyRewardManager_NewRewardAvailable;

            _spilInstance = SpilGames.Unity.Spil.Instance;
            _spilInstance.OnServerTimeRequestSuccess += OnServerTimeSuccess;
            _spilInstance.OnServerTimeRequestFailed += OnServerTimeFailed;

            AdmobManager.RewardedVideoWatched.Subscribe(x => OnRewardedVideoWatched()).AddTo(this);
            AdmobManager.RewardedVideoClosed.Subscribe(x => OnRewardedVideoClosed()).AddTo(this);

            LaunchMiniGame.Subscribe(x =>
            {
                OnLaunchMiniGame();
            }).AddTo(this);

            // Start attaches no handler before this request; it fills the server offset the
            // countdown uses.
            _spilInstance.RequestServerTime();
            MainThreadDispatcher.StartUpdateMicroCoroutine(UpdateCoroutine());
        }

        private void DailyRewardManager_NewRewardAvailable(long reward)
        {
            CurrentReward = reward;
        }

        private IEnumerator UpdateCoroutine()
        {
            // Read once, so a later change to dailyTimer does not reach the running countdown.
            long dailyTimer = DailyTimer;

            while (this.IsActive())
            {
                DoTimeLogic(dailyTimer);
                yield return null;
            }
        }

        private void DoTimeLogic(long dailyTimer)
        {
            var now = DateTime.UtcNow;
            long totalMilliseconds = ((DateTimeOffset)now).ToUnixTimeMilliseconds();

            // Example: dailyTimer 86,400,000, last use T, local time plus offset T + 3,600,000
            // gives diff 82,800,000, shown as 23:00:00.
            var diff = dailyTimer - (totalMilliseconds + _lastServerTimeDifference - _container.LastTimeUsed);
            if (diff < 0)
            { 
                IsAvailable.Fire(true);
                TimeLeft.Fire(ZeroText);
                return;
            }

            IsAvailable.Fire(false);

            var totalSpan = TimeSpan.FromMilliseconds(diff);
            // Only the hour, minute and second parts are formatted, so whole days are not shown.
            TimeLeft.Fire(string.Format("{0:D2}:{1:D2}:{2:D2}", totalSpan.Hours, totalSpan.Minutes, totalSpan.Seconds));
        }

        private void OnServerTimeSuccess(long serverTimestamp)
        {
            var now = DateTime.UtcNow;
            long totalMilliseconds = ((DateTimeOffset)now).ToUnixTimeMilliseconds();

            _lastReceivedTime = serverTimestamp;
            _lastServerTimeDifference = _lastReceivedTime - totalMilliseconds;

            _serverResponseReceived.Fire();
        }

        private void OnServerTimeFailed(SpilGames.Unity.Base.SDK.SpilErrorMessage message)
        {
            // Falls back to the local clock with zero offset so waiting handlers still run.
            SetLocalTime();
            _serverResponseReceived.Fire();
        }

        private void SetLocalTime()
        {
            var now = DateTime.UtcNow;
            _lastServerTimeDifference = 0;
            _lastReceivedTime = ((DateTimeOffset)now).ToUnixTimeMilliseconds();
        }

        private void OnRewardedVideoWatched()
        {
            _adsWatched = true;
            _adsResponseReceived.Fire();
        }
        private void OnRewardedVideoClosed()
        {
            _adsWatched = false;
            _adsResponseReceived.Fire();
        }

        public void OnClaimReward()
        {
            // Subscribe before requesting: offline, RequestServerTime fires the signal
            // synchronously, and a handler attached afterwards would miss it and wait for a later
            // answer.
            _serverResponseReceived.Take(1).Subscribe(x => ClaimAfterTimeResponse()).AddTo(this);
            RequestServerTime();
        }

        public void OnClaimRewardWithAds()
        {
            _serverResponseReceived.Take(1).Subscribe(x => ClaimAdsAfterTimeResponse()).AddTo(this);
            RequestServerTime();
        }

        private void OnAdsResponse()
        {
            // Pays only after an actual watch; clearing the flag keeps one watch from paying
            // twice.
            if (!_adsWatched)
            {
                return;
            }

            _adsWatched = false;
            _serverResponseReceived.Take(1).Subscribe(x => ClaimAdsAfterTimeResponse()).AddTo(this);
            RequestServerTime();
        }

        private void RequestServerTime()
        {
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                // Goes through the failure path with no message, so the signal fires within this
                // call.
                OnServerTimeFailed(null);
                return;
            }
            _spilInstance.RequestServerTime();
        }

        private void ClaimAfterTimeResponse()
        {
            // Pays the base reward, stamps the last answer's time as the last use and saves it
            // before leaving the mini-game; the countdown restarts from that stamp.
            RewardSystem.IncrementRewardedVideoWatches(false);
            PlayerProfile.AddSoftCurrency(CurrentReward, true);
            _container.LastTimeUsed = _lastReceivedTime;
            SaveLastTimeUsed();
            MiniGameMg1.Instance.QuitTheGame();
        }

        private void ClaimAdsAfterTimeResponse()
        {
            PlayerProfile.AddSoftCurrency(CurrentRewardWithAds, true);
            RewardSystem.IncrementRewardedVideoWatches(true);
            _container.LastTimeUsed = _lastReceivedTime;
            SaveLastTimeUsed();
            MiniGameMg1.Instance.QuitTheGame();
        }

        private void OnGetAnotherGameTry()
        {
            // One-shot: the next watched or closed event decides whether the extra try happens.
            _adsResponseReceived.Take(1).Subscribe(x => DoAnotherTry()).AddTo(this);
            AdmobManager.ShowRewardedVideo.Fire();
        }

        private void DoAnotherTry()
        {
            if (!_adsWatched)
            {
                return;
            }

            _adsWatched               = false;
            // With zero as the last use, the elapsed time spans the whole Unix epoch, far past any
            // dailyTimer, so the launch check passes.
            _container.LastTimeUsed   = 0;

            SaveLastTimeUsed();

            SpilGames.Unity.Base.Implementations.Tracking.SpilTracking
                .CustomEvent("miniGameTimerSkip").Track();
            // The launch still waits for a fresh server-time answer before checking availability.
            OnLaunchMiniGame();
        }

        public void OnLaunchMiniGame()
        {
            _serverResponseReceived.Take(1).Subscribe(x => OnLaunchReceived()).AddTo(this);
            RequestServerTime();
        }

        private void OnLaunchReceived()
        {
            if (!IsMinigameAvailable)
            {
                // A refused launch opens the time pop-up and passes the milliseconds still left.
                MiniGameMg1.Instance.ClickOnPlayTimePopUp();
                DailyRewardTimePopUp?.Invoke(TimeDiffLeft);
                return;
            }

            SpilGames.Unity.Base.Implementations.Tracking.SpilTracking
                .CustomEvent("miniGameStart").Track();

            MiniGameMg1.Instance.ClickOnPlay();
        }
        public void OnCompletedMiniGame()
        {
            // Completing the mini-game only restarts the timer; nothing is paid here.
            _serverResponseReceived.Take(1).Subscribe(x => SetTimeToNow()).AddTo(this);
            RequestServerTime();
        }

        private void SetTimeToNow()
        {
            _container.LastTimeUsed = _lastReceivedTime;
            SaveLastTimeUsed();
        }

        private void LoadLastTimeUsed()
        {
            if (!File.Exists(FullPath))
            {
                return;
            }

            FileStream fs = null;
            try
            {
                fs = new FileStream(FullPath, FileMode.Open);
                var reader = new BinaryReader(fs);
                // Reads the 8 bytes SaveLastTimeUsed writes; a short or locked file throws, and
                // the catch keeps the previous value.
                _container = new DailyRewardContainer { LastTimeUsed = reader.ReadInt64() };
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                fs?.Close();
            }
        }

        private void SaveLastTimeUsed()
        {
            // Creating a directory that already exists does nothing, so this is done on every
            // save.
            Directory.CreateDirectory(DirPath);

            FileStream fs = null;
            try
            {
                // FileMode.Create truncates, so the file holds only the new 8 bytes.
                fs = new FileStream(FullPath, FileMode.Create);
                var writer = new BinaryWriter(fs);
                writer.Write(_container.LastTimeUsed);
                writer.Flush();
            }
            catch (Exception)
            {
                // Write errors are swallowed; the value in memory still stands until the next
                // save.
                return;
            }
            finally
            {
                fs?.Close();
            }
        }

        private void OnDestroy()
        {
            // The action is static and outlives this object, so the handler is removed to stop
            // calls on a destroyed instance.
            NewRewardAvailable -= DailyRewardManager_NewRewardAvailable;
            if (_spilInstance != null)
            {
                _spilInstance.OnServerTimeRequestSuccess -= OnServerTimeSuccess;
                _spilInstance.OnServerTimeRequestFailed -= OnServerTimeFailed;

            }

            // Saved again on teardown in case the last write failed silently; a duplicate never
            // loaded the save, so only the instance that did writes it.
            if (_instance == this)
            {
                SaveLastTimeUsed();
            }
        }
    }
}
