/*
 * Owns the player's persistent progress as one PlayerProfileData object, held by a single
 * long-lived instance and exposed through static getters, mutators and signals. Awake loads the
 * object from a binary file under the persistent data path. Most mutators change a field, call
 * SyncLocalData to push the data to its storage and rewrite the file, then ask the data object to
 * sync that field to the cloud. The profile is marked ready when login fails, when AutoLogin skips
 * login, or once the cloud key-value store reports initialisation; a failed initialisation is
 * retried on a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BombIt;
using DarkTonic.MasterAudio;
using SignalsFramework;
using Skins;
using SpilGames.Unity.Base.Implementations.Tracking;
using UnityEngine;
using UniRx;
using VoxelBusters.NativePlugins;
using Utility;


namespace PlayerControl
{
    public class PlayerProfile : MonoBehaviour
    {
        public const string DirName = "Persistence";
        public const string FileName = "LocalData.dat";

        public static readonly Signal<long> NewScore = new Signal<long>();
        public static readonly Signal<long> HighScoreChanged = new Signal<long>();
        public static readonly Signal<UnlockedAbilityData> AbilityDataChanged = new Signal<UnlockedAbilityData>();
        public static readonly Signal AbilitiesChanged = new Signal();
        public static readonly Signal NewProfileLoaded = new Signal();
        public static readonly Signal<SkinData> CurrentSkinChanged = new Signal<SkinData>();
        public static readonly Signal<SkinUnlockData> UnlockedSkinsChanged = new Signal<SkinUnlockData>();
        public static readonly Signal<SubscriptionStatus> SubscriptionStatusChanged = new Signal<SubscriptionStatus>();
        public static readonly Signal<AdsDisplayStatus> AdsDisplayStatusChanged = new Signal<AdsDisplayStatus>();
        public static readonly Signal<long> SoftCurrencyChanged = new Signal<long>();
        public static readonly Signal<long> HardCurrencyChanged = new Signal<long>();
        public static readonly Signal ProfileReady = new Signal();
        public static readonly Signal<long> CurrentLevelChanged = new Signal<long>();
        public static readonly Signal<long> TotalBounceChanged = new Signal<long>();
        public static readonly Signal<long> TotalLaunchesChanged = new Signal<long>();
        public static readonly Signal<long> DestroyedObjCountChanged = new Signal<long>();
        public static readonly Signal<long> PerfectLaunchCountChanged = new Signal<long>();
        public static readonly Signal<long> TotalHighscoresChanged = new Signal<long>();
        public static readonly Signal<long> ChestsOpenedCountChanged = new Signal<long>();
        public static readonly Signal<long> TotalDistanceChanged = new Signal<long>();
        public static readonly Signal<long> TotalSoftCurrencyChanged = new Signal<long>();
        public static readonly Signal<bool> ChestCollected = new Signal<bool>();

        /// <summary>
        /// Set by the first Awake; every static member reads the data through it.
        /// </summary>
        private static PlayerProfile _instance;

        /// <summary>
        /// Non-null only while the retry coroutine runs, which keeps that coroutine to one at a
        /// time.
        /// </summary>
        private Coroutine _cloudInitializationCoroutine;

        /// <summary>
        /// Starts as an empty profile, which stays in use when no file exists or the file fails to
        /// deserialize.
        /// </summary>
        private PlayerProfileData _profile = new PlayerProfileData();
        /// <summary>
        /// Seconds of scaled frame time between cloud initialisation retries.
        /// </summary>
        private const float ReinitializationTimer = 30;

        private readonly BinaryFormatter _bf = new BinaryFormatter();

        private bool _isProfileReady;
        public static bool IsChestCollected;

        //PROPERTIES
        public static long HighScore => Instance._profile.HighScore;
        public static string CurrentSkin => Instance._profile.CurrentSkin;
        public static int UnlockedSkinCount => Instance._profile.UnlockedSkins.Count;
        public static long CurrentLevel => Instance._profile.CurrentLevel;
        public static IEnumerable<string> UnlockedSkins => Instance._profile.UnlockedSkins;
        public static SubscriptionStatus SubscriptionStatus => Instance._profile.SubscriptionStatus;
        public static AdsDisplayStatus AdsDisplayStatus => Instance._profile.AdsDisplayStatus;
        public static bool HasSubscription => SubscriptionStatus == SubscriptionStatus.Purchased;
        public static bool HasNoAds => AdsDisplayStatus == AdsDisplayStatus.HideIntrusive;
        public static bool HasSkinAssigned => !string.IsNullOrEmpty(CurrentSkin);
        public static long HardCurrency => Instance._profile.HardCurrency;
        public static long SoftCurrency => Instance._profile.SoftCurrency;
        public static bool SoundMute => Instance._profile.SoundMute;
        public static long LaunchCount => Instance._profile.LaunchCount;
        public static bool TutorialCompleted => Instance._profile.TutorialCompleted;
        public static bool ShopTabHasAlreadyPressed => Instance._profile.ShopTabHasAlreadyPressed;
        public static int TotalUpgradeLevels
        {
            // Sums UpgradeLevel over every unlocked ability: levels 2, 3 and 0 give 5, and an
            // empty list gives 0.
            get
            {
                var profile = Instance._profile;
                var sum = 0;
                foreach (var data in profile.UnlockedAbilitiesData)
                {
                    sum += data.UpgradeLevel;
                }

                return sum;
            }
        }
        public static bool IsReady => Instance._isProfileReady;
        public static long TotalDistance => Instance._profile.TotalDistance;

        private static PlayerProfile Instance => _instance;
        public static string FullPath => Path.Combine(DirPath, FileName);
        public static string DirPath => Path.Combine(Application.persistentDataPath, DirName);


        //MONOBEHAVIOURS
        private void Awake()
        {
            // Duplicate copies destroy themselves before loading or subscribing.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            DontDestroyOnLoad(gameObject);

            // Loaded before any cloud work starts; the later full cloud sync runs on this loaded
            // object.
            LoadLocalData();
            InitializeListeners();

            // A static event, so the handler is removed again in OnDestroy.
            CloudServices.KeyValueStoreDidInitialiseEvent += OnKeyValueStoreDidInitialize;

            // Cloud services are initialised only after a successful login; the result arrives in
            // OnKeyValueStoreDidInitialize.
            AutoLogin.LoginSuccess.Subscribe(x => NPBinding.CloudServices.Initialise()).AddTo(this);

            // Without a login there is no cloud step, so the profile is marked ready on local data
            // alone.
            AutoLogin.LoginFailed.Subscribe(x => SetProfileReady()).AddTo(this);
        }

        private void InitializeListeners()
        {
            NewScore.Subscribe(OnNewScore).AddTo(this);
            // Each RedZone signal counts as one perfect launch.
            Character.RedZone.Subscribe(x => IncreasePerfectLaunchCount()).AddTo(this);
        }

        public static void SetProfileReady()
        {
            // Unlike OnKeyValueStoreDidInitialize, this sets the flag and fires ProfileReady
            // without checking whether the profile is already ready.
            Instance._isProfileReady = true;
            ProfileReady.Fire();
        }

        private void OnNewScore(long score)
        {
            // Every score adds to TotalDistance, high score or not. The file is written only in
            // the branch below, so otherwise the new total waits for the next save.
            _profile.TotalDistance += score;

            // Example: with HighScore 120, a score of 150 sets it to 150, adds one to the
            // high-score count, saves and syncs the score. A score of 100 only adds 100 to the
            // distance.
            if (_profile.HighScore < score)
            {
                _profile.HighScore = score;

                // This counter method does not save on its own; the SyncLocalData call below
                // writes it.
                IncreaseTotalHighscoreCount();

                SyncLocalData();

                _profile.SyncScore(false);
            }
        }

        public static void ShopTabPress()
        {
            // A one-time flag: only the first press is stored and saved.
            if (ShopTabHasAlreadyPressed)
            {
                return;
            }

            var profile = Instance._profile;

            profile.ShopTabHasAlreadyPressed = true;

            SyncLocalData();
        }

        public static void MuteSound(bool value)
        {
            var profile = Instance._profile;

            profile.SoundMute = value;

            // Applies the mute to the audio mixer and playlists at once, as well as storing it.
            MasterAudio.MixerMuted = value;

            if (value) { MasterAudio.MuteAllPlaylists(); }
            else { MasterAudio.UnmuteAllPlaylists(); }

            SyncLocalData();
        }

        public static void CompleteTutorial(bool value)
        {
            var profile = Instance._profile;

            profile.TutorialCompleted = value;

            SyncLocalData();
        }

        public static bool AddSoftCurrency(long currency, bool overrideCloud = true)
        {
            var profile = Instance._profile;

            // Rejects any change that would go below zero and leaves the balance untouched. With
            // 50 held, -80 returns false, while -50 leaves 0.
            if (profile.SoftCurrency + currency < 0)
            {
                return false;
            }

            profile.SoftCurrency += currency;

            // Only gains count toward the lifetime total; spending does not lower it.
            if (currency > 0)
            {
                profile.TotalSoftCurrency += currency;
            }

            SyncLocalData();

            SoftCurrencyChanged.Fire(profile.SoftCurrency);

            return true;
        }

        public static bool AddHardCurrency(long currency, bool overrideCloud = true)
        {
            var profile = Instance._profile;

            // The same floor as soft currency: this method never takes the balance below zero.
            if (profile.HardCurrency + currency < 0)
            {
                return false;
            }

            profile.HardCurrency += currency;

            SyncLocalData();

            HardCurrencyChanged.Fire(profile.HardCurrency);

            return true;
        }


        public static int GetUpgradeLevel(string abilityId) { return Instance._profile.GetUpgradeLevel(abilityId); }

        public static void ChangeSkinTo(string skinId, bool sendSignal = true)
        {
            var profile = Instance._profile;

            profile.CurrentSkin = skinId;

            if (sendSignal)
            {
                // The signal fires before the save, with the popup flag off.
                CurrentSkinChanged.Fire(new SkinData
                {
                    Id = skinId,
                    IsPopUpActive = false
                });
            }

            SyncLocalData();

            // Tracking happens only for ids found in the skin lookup.
            var newSkin = SkinLookup.GetSkinById(skinId);
            if (newSkin != null)
            {
                SpilTracking.CustomEvent("skinUse")
                         .AddCustomParameter("skinName", newSkin.SkinName)
                         .Track();
            }
        }

        public static bool HasUnlockedSkin(string skinId)
        {
            // A null or empty id is never considered unlocked.
            if (string.IsNullOrEmpty(skinId))
            {
                return false;
            }

            return Instance._profile.UnlockedSkins.Contains(skinId);
        }

        public static void UnlockSkin(string skinId)
        {
            if (string.IsNullOrEmpty(skinId))
            {
                return;
            }

            var profile = Instance._profile;

            profile.UnlockSkin(skinId);

            SyncLocalData();

            var newSkin = SkinLookup.GetSkinById(skinId);
            // Skins available from the start are not tracked as unlocks.
            if (newSkin != null && !newSkin.AvailableFromStart)
            {
                SpilTracking.CustomEvent("skinUnlock")
                         .AddCustomParameter("levelNumber",
                              Mathf.CeilToInt(CurrentLevel))
                         .AddCustomParameter("skinName", newSkin.SkinName)
                         .Track();
            }

            // The cloud sync and the signal follow the local save. The signal marks the change as
            // local rather than synced from the cloud.
            profile.SyncUnlockedSkins(false);

            UnlockedSkinsChanged.Fire(new SkinUnlockData
            {
                SkinId = skinId,
                SyncedFromCloud = false
            });
        }

        public static void ChangeCurrentLevelTo(long level, bool overrideCloudStatus)
        {
            var profile = Instance._profile;

            profile.CurrentLevel = level;

            SyncLocalData();

            profile.SyncCurrentLevel(overrideCloudStatus);
        }

        public static void SetSubscriptionStatus(SubscriptionStatus status, bool overrideCloudStatus)
        {
            var profile = Instance._profile;

            profile.SubscriptionStatus = status;

            SyncLocalData();

            // False syncs the status with the cloud; true calls the data object's override method
            // instead.
            if (!overrideCloudStatus)
            {
                profile.SyncSubscriptionStatus(false);
            }
            else
            {
                profile.OverrideSubscriptionStatus();
            }
        }

        public static void ChangeAdsStatus(AdsDisplayStatus status)
        {
            var profile = Instance._profile;

            profile.AdsDisplayStatus = status;

            SyncLocalData();

            profile.SyncAdsDisplayStatus(false);
        }

        public static void UpgradeAbility(string abilityId)
        {
            var profile = Instance._profile;

            profile.UpgradeAbility(abilityId);

            SyncLocalData();

            profile.SyncAbilityUpgrades(false);
        }

        public static void IncreaseBounceCount()
        {
            var profile = Instance._profile;

            profile.TotalBounces++;

            SyncLocalData();

            profile.SyncAchievementData(false);
        }

        public static void IncreaseLaunchCount()
        {
            var profile = Instance._profile;

            profile.LaunchCount++;

            SyncLocalData();

            profile.SyncAchievementData(false);
        }

        public static void IncreasePerfectLaunchCount()
        {
            var profile = Instance._profile;

            profile.PerfectLaunchCount++;

            SyncLocalData();

            profile.SyncAchievementData(false);
        }

        public static void IncreaseDestroyedObjCount()
        {
            var profile = Instance._profile;

            profile.DestroyedObjCount++;

            SyncLocalData();

            profile.SyncAchievementData(false);
        }

        public static void IncreaseTotalHighscoreCount()
        {
            var profile = Instance._profile;

            profile.TotalHighscoresCount++;

            // No SyncLocalData call here; OnNewScore saves right after calling this.
            profile.SyncAchievementData(false);
        }

        public static void IncreaseChestOpened()
        {
            var profile = Instance._profile;

            profile.TotalChestOpenedCount++;

            SyncLocalData();
            profile.SyncAchievementData(false);
        }

        public static void ClearProfile()
        {
            PlayerProfile instance = Instance;
            PlayerProfileData newProfile = new PlayerProfileData();
            // Replaces the data with a fresh object, writes it to the file, then runs a full cloud
            // sync with true on it. No change signals are fired here.
            instance._profile = newProfile;
            instance.SaveLocalData();
            newProfile.DoFullCloudSync(true);
        }

        public static void SyncLocalData()
        {
            var manager = Instance;

            // The data object is synced to its storage before the file is rewritten.
            manager._profile.SyncToStorage();

            manager.SaveLocalData();
        }

        //PERSISTENCY
        private void LoadLocalData()
        {
            // Without a file, the default empty profile stays.
            if (!File.Exists(FullPath))
            {
                return;
            }

            FileStream fs = null;
            try
            {
                fs = new FileStream(FullPath, FileMode.Open);

                // The profile is replaced only if deserialization succeeds. A
                // SerializationException is swallowed and the current object is kept, while other
                // exceptions, such as IO errors, propagate after the stream is closed.
                _profile = (PlayerProfileData) _bf.Deserialize(fs);
            }
            catch (SerializationException)
            {
            }
            finally { fs?.Close(); }
        }

        private void SaveLocalData()
        {
            // Creates the folder if it is missing and does nothing if it exists.
            Directory.CreateDirectory(DirPath);

            FileStream fs = null;
            try
            {
                // FileMode.Create overwrites any existing file.
                fs = new FileStream(FullPath, FileMode.Create);

                _bf.Serialize(fs, _profile);
            }
            catch (SerializationException)
            {
            }
            finally { fs?.Close(); }
        }

        private void OnKeyValueStoreDidInitialize(bool success)
        {
            // Treated as failure only when the callback reports failure and the services also say
            // they are not initialised.
            if (!success && !NPBinding.CloudServices.IsInitialised())
            {
                // The game carries on with local data instead of waiting for the cloud.
                if (!_isProfileReady)
                {
                    _isProfileReady = true;
                    ProfileReady.Fire();
                }

                // Started only when no retry is already running.
                if (_cloudInitializationCoroutine == null)
                {
                    _cloudInitializationCoroutine = StartCoroutine(CloudReInitializationCoroutine());
                }

                return;
            }

            // On success the whole profile is synced with the cloud before readiness is announced.
            _profile.DoFullCloudSync(false);

            // Fires ProfileReady only if nothing has marked the profile ready yet.
            if (!_isProfileReady)
            {
                _isProfileReady = true;
                ProfileReady.Fire();
            }
        }

        private IEnumerator CloudReInitializationCoroutine()
        {
            // Loops while this component is active and the cloud is still not initialised: wait 30
            // seconds of scaled time, call Initialise, wait one frame, then check again.
            while (UnityExt.IsActive(this) && !NPBinding.CloudServices.IsInitialised())
            {
                var timer = ReinitializationTimer;

                while (timer > 0)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }

                NPBinding.CloudServices.Initialise();

                yield return null;
            }

            // Cleared on exit so that a later failure can start a new retry.
            _cloudInitializationCoroutine = null;
        }

        /// <summary>
        /// Removing the handler is harmless for a duplicate that never added it.
        /// </summary>
        private void OnDestroy() { CloudServices.KeyValueStoreDidInitialiseEvent -= OnKeyValueStoreDidInitialize; }

        #region DEBUGGING

        /// <summary>
        /// When DEBUG is not defined, calls to this method are removed at compile time.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ValidateInstance()
        {
            if (_instance == null) { UnityEngine.Debug.LogError("Player Profile behaviour is missing. Make sure to attach one"); }
        }

        #endregion
    }
}
