/*
 * Holds the player's saved progress and merges each part of it with a cloud key-value store. Each
 * Sync method, while signed in, reads the cloud value, keeps the local or the better value, writes
 * the result back and calls Push. Push uploads the store and, when a merge took anything from the
 * cloud, saves the profile file through PlayerProfile.SyncLocalData. The _pulled flag is the state
 * shared between the merge steps and Push. DoFullCloudSync runs the balances and then every part
 * in a fixed order, and announces NewProfileLoaded last.
 */
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

namespace PlayerControl
{
    /// <summary>
    /// The saved profile. The Sync methods copy their part to the cloud key-value store while the
    /// player is signed in and then fire the profile's matching change signal (signed in or not).
    /// Their bool is overrideCloud: true writes the local value over the cloud's; false merges,
    /// keeping the better of the two (higher counts, the union of skins, bought if either bought)
    /// on both sides.
    /// </summary>
    [Serializable]
    public class PlayerProfileData
    {
        /// <summary>
        /// The named parts use these cloud keys. The achievement counters use their own field names
        /// as keys, through nameof.
        /// </summary>
        private const string HighScoreKey = "highScore";
        private const string CurrentLevelKey = "currentLevel";
        private const string SkinsKey = "unlockedSkins";
        private const string AbilitiesKey = "abilityLevels";
        private const string SubscriptionKey = "subscriptionPurchased";
        private const string NoAdsKey = "hideIntrusiveAds";
        private const string SoftCurrencyKey = "softCurrency";
        private const string HardCurrencyKey = "hardCurrency";

        public long HighScore;
        public long CurrentLevel;
        public string CurrentSkin;
        /// <summary>
        /// UnlockSkin and the cloud merge both check for the id before adding it, so each id
        /// appears only once.
        /// </summary>
        public List<string> UnlockedSkins = new List<string>();
        /// <summary>
        /// One entry per ability id. An entry is created on the first upgrade or when a higher
        /// cloud level is pulled; an id with no entry counts as level 0.
        /// </summary>
        public List<UnlockedAbilityData> UnlockedAbilitiesData = new List<UnlockedAbilityData>();
        public SubscriptionStatus SubscriptionStatus;
        public AdsDisplayStatus AdsDisplayStatus;
        public long SoftCurrency;
        public long HardCurrency;
        public long TotalSoftCurrency;
        public long TotalDistance;
        public bool SoundMute;
        public bool TutorialCompleted;
        public bool ShopTabHasAlreadyPressed;
        public long LaunchCount;
        public long TotalBounces;
        public long PerfectLaunchCount;
        public long DestroyedObjCount;
        public long TotalHighscoresCount;
        public long TotalChestOpenedCount;

        // Set when a merge took a value from the cloud, so the profile file is written again.
        [NonSerialized] private bool _pulled;

        /// <summary>
        /// Every cloud read and write depends on this. While signed out, the Sync methods only fire
        /// their signals.
        /// </summary>
        private static bool SignedIn => AutoLogin.IsLoggedIn;

        private static CloudServices Cloud => NPBinding.CloudServices;

        /// <summary>
        /// Returns 0 for an ability that has never been upgraded, and adds no entry for it.
        /// </summary>
        public int GetUpgradeLevel(string abilityId)
        {
            var data = FindAbility(abilityId);
            return data == null ? 0 : data.UpgradeLevel;
        }

        /// <summary>
        /// A missing entry is created at level 0, so the first upgrade leaves it at 1. The method
        /// itself neither saves nor syncs.
        /// </summary>
        public void UpgradeAbility(string abilityId)
        {
            var data = FindOrAddAbility(abilityId);
            data.UpgradeLevel++;
            PlayerProfile.AbilityDataChanged.Fire(data);
        }

        /// <summary>
        /// Fires no signal; announcing the unlock happens outside this method.
        /// </summary>
        public void UnlockSkin(string skinId)
        {
            if (!UnlockedSkins.Contains(skinId))
            {
                UnlockedSkins.Add(skinId);
            }
        }

        /// <summary>
        /// Called on every local save: the running balances go into the cloud store (uploaded with
        /// the next Synchronise) while signed in.
        /// </summary>
        public void SyncToStorage()
        {
            if (!SignedIn)
            {
                return;
            }

            Cloud.SetLong(SoftCurrencyKey, SoftCurrency);
            Cloud.SetLong(HardCurrencyKey, HardCurrency);
        }

        public void SyncScore(bool overrideCloud)
        {
            // Example: local 120, cloud 150; a merge keeps 150 and sets _pulled, while an override
            // writes 120 over the cloud's 150.
            if (SignedIn)
            {
                HighScore = SyncLong(HighScoreKey, HighScore, overrideCloud);
                Push();
            }

            // Fires whether or not the player is signed in, so LevelUnlocker checks the level
            // again after every score sync.
            PlayerProfile.HighScoreChanged.Fire(HighScore);
        }

        public void SyncCurrentLevel(bool overrideCloud)
        {
            if (SignedIn)
            {
                CurrentLevel = SyncLong(CurrentLevelKey, CurrentLevel, overrideCloud);
                Push();
            }

            PlayerProfile.CurrentLevelChanged.Fire(CurrentLevel);
        }

        /// <summary>
        /// Skins that come from the cloud are announced with SyncedFromCloud set, so no new-skin
        /// popup opens for them.
        /// </summary>
        public void SyncUnlockedSkins(bool overrideCloud)
        {
            // Unlike the other Sync methods, this one returns early when signed out and fires
            // nothing.
            if (!SignedIn)
            {
                return;
            }

            // Collects only the ids that are new to this device, so they can be announced after
            // the upload.
            var pulled = new List<string>();
            if (!overrideCloud)
            {
                // The cloud holds a comma-joined list of ids. Split drops empty entries, so an
                // empty or missing value adds nothing.
                foreach (var skinId in Split(Cloud.GetString(SkinsKey)))
                {
                    if (!UnlockedSkins.Contains(skinId))
                    {
                        UnlockedSkins.Add(skinId);
                        pulled.Add(skinId);
                        _pulled = true;
                    }
                }
            }

            // The merged list is written back, so the cloud also gains skins that were only local.
            // With an override, the cloud list becomes exactly the local one.
            Cloud.SetString(SkinsKey, string.Join(",", UnlockedSkins));
            Push();

            // Announced after Push, so the profile file has already been saved when listeners run.
            foreach (var skinId in pulled)
            {
                PlayerProfile.UnlockedSkinsChanged.Fire(new SkinUnlockData { SkinId = skinId, SyncedFromCloud = true });
            }
        }

        /// <summary>
        /// The cloud keeps "id:level" pairs; an ability raised from the cloud fires
        /// AbilityDataChanged, and AbilitiesChanged closes every sync.
        /// </summary>
        public void SyncAbilityUpgrades(bool overrideCloud)
        {
            if (SignedIn)
            {
                if (!overrideCloud)
                {
                    // Example entry "x:3": the ability x has its level raised to 3 if it is lower
                    // than 3 locally.
                    foreach (var pair in Split(Cloud.GetString(AbilitiesKey)))
                    {
                        var parts = pair.Split(':');
                        var level = int.Parse(parts[1]);
                        var data = FindOrAddAbility(parts[0]);
                        // A merge only ever raises a level; a lower cloud level never lowers the
                        // local one.
                        if (level > data.UpgradeLevel)
                        {
                            data.UpgradeLevel = level;
                            _pulled = true;
                            PlayerProfile.AbilityDataChanged.Fire(data);
                        }
                    }
                }

                Cloud.SetString(AbilitiesKey, string.Join(",", UnlockedAbilitiesData.ConvertAll(a => a.Id + ":" + a.UpgradeLevel)));
                Push();
            }

            // Fires even when signed out, after any AbilityDataChanged signals from the merge.
            PlayerProfile.AbilitiesChanged.Fire();
        }

        public void SyncSubscriptionStatus(bool overrideCloud)
        {
            if (SignedIn)
            {
                // SyncFlag only ever turns the flag on. A purchase recorded on either side wins,
                // so a local NotPurchased against a cloud true becomes Purchased.
                var purchased = SyncFlag(SubscriptionKey, SubscriptionStatus == SubscriptionStatus.Purchased, overrideCloud);
                SubscriptionStatus = purchased ? SubscriptionStatus.Purchased : SubscriptionStatus.NotPurchased;
                Push();
            }

            PlayerProfile.SubscriptionStatusChanged.Fire(SubscriptionStatus);
        }

        /// <summary>
        /// The local status replaces the cloud's, so an ended subscription ends on every device.
        /// </summary>
        public void OverrideSubscriptionStatus()
        {
            SyncSubscriptionStatus(true);
        }

        public void SyncAdsDisplayStatus(bool overrideCloud)
        {
            if (SignedIn)
            {
                // Same rule as the subscription: hiding ads on either side makes both sides hide
                // them.
                var hide = SyncFlag(NoAdsKey, AdsDisplayStatus == AdsDisplayStatus.HideIntrusive, overrideCloud);
                AdsDisplayStatus = hide ? AdsDisplayStatus.HideIntrusive : AdsDisplayStatus.ShowAll;
                Push();
            }

            PlayerProfile.AdsDisplayStatusChanged.Fire(AdsDisplayStatus);
        }

        public void SyncAchievementData(bool overrideCloud)
        {
            if (SignedIn)
            {
                // Each counter is merged on its own by taking the larger value. Renaming one of
                // these fields changes its cloud key.
                TotalBounces = SyncLong(nameof(TotalBounces), TotalBounces, overrideCloud);
                LaunchCount = SyncLong(nameof(LaunchCount), LaunchCount, overrideCloud);
                PerfectLaunchCount = SyncLong(nameof(PerfectLaunchCount), PerfectLaunchCount, overrideCloud);
                DestroyedObjCount = SyncLong(nameof(DestroyedObjCount), DestroyedObjCount, overrideCloud);
                TotalHighscoresCount = SyncLong(nameof(TotalHighscoresCount), TotalHighscoresCount, overrideCloud);
                TotalChestOpenedCount = SyncLong(nameof(TotalChestOpenedCount), TotalChestOpenedCount, overrideCloud);
                TotalDistance = SyncLong(nameof(TotalDistance), TotalDistance, overrideCloud);
                TotalSoftCurrency = SyncLong(nameof(TotalSoftCurrency), TotalSoftCurrency, overrideCloud);
                Push();
            }

            // All eight signals fire whether or not the player is signed in.
            PlayerProfile.TotalBounceChanged.Fire(TotalBounces);
            PlayerProfile.TotalLaunchesChanged.Fire(LaunchCount);
            PlayerProfile.PerfectLaunchCountChanged.Fire(PerfectLaunchCount);
            PlayerProfile.DestroyedObjCountChanged.Fire(DestroyedObjCount);
            PlayerProfile.TotalHighscoresChanged.Fire(TotalHighscoresCount);
            PlayerProfile.ChestsOpenedCountChanged.Fire(TotalChestOpenedCount);
            PlayerProfile.TotalDistanceChanged.Fire(TotalDistance);
            PlayerProfile.TotalSoftCurrencyChanged.Fire(TotalSoftCurrency);
        }

        /// <summary>
        /// Syncs every part, balances included, then announces the profile as newly loaded (after a
        /// cloud merge, or a cleared profile written over the cloud).
        /// </summary>
        public void DoFullCloudSync(bool overrideCloud)
        {
            if (SignedIn)
            {
                // The balances are merged only here. They are not pushed in this step; SyncScore's
                // Push uploads them with the score.
                SoftCurrency = SyncLong(SoftCurrencyKey, SoftCurrency, overrideCloud);
                HardCurrency = SyncLong(HardCurrencyKey, HardCurrency, overrideCloud);
            }

            // Each of these calls pushes on its own, so the store is uploaded once per part.
            SyncScore(overrideCloud);
            SyncCurrentLevel(overrideCloud);
            SyncUnlockedSkins(overrideCloud);
            SyncAbilityUpgrades(overrideCloud);
            SyncSubscriptionStatus(overrideCloud);
            SyncAdsDisplayStatus(overrideCloud);
            SyncAchievementData(overrideCloud);

            // NewProfileLoaded fires last, so its listeners see every merged value and both
            // balances.
            PlayerProfile.SoftCurrencyChanged.Fire(SoftCurrency);
            PlayerProfile.HardCurrencyChanged.Fire(HardCurrency);
            PlayerProfile.NewProfileLoaded.Fire();
        }

        /// <summary>
        /// Example: local 10, cloud 7 writes 10 to the cloud. Local 10, cloud 12 returns 12 on a
        /// merge, but writes 10 on an override.
        /// </summary>
        private long SyncLong(string key, long local, bool overrideCloud)
        {
            // The cloud value is always written back afterwards, so the cloud ends up equal to the
            // returned value.
            var cloud = Cloud.GetLong(key);
            if (!overrideCloud && cloud > local)
            {
                local = cloud;
                _pulled = true;
            }

            Cloud.SetLong(key, local);
            return local;
        }

        private bool SyncFlag(string key, bool local, bool overrideCloud)
        {
            // A cloud false never clears a local true; only a cloud true can fill a local false.
            if (!overrideCloud && !local && Cloud.GetBool(key))
            {
                local = true;
                _pulled = true;
            }

            Cloud.SetBool(key, local);
            return local;
        }

        /// <summary>
        /// Uploads the store; what a merge took from the cloud is saved to the profile file too.
        /// </summary>
        private void Push()
        {
            // The store is uploaded first, then the profile is saved locally if the merge pulled
            // anything.
            Cloud.Synchronise();
            if (_pulled)
            {
                // Cleared before saving, so a later Push saves again only if another merge pulls
                // something.
                _pulled = false;
                PlayerProfile.SyncLocalData();
            }
        }

        private static string[] Split(string value)
        {
            // A null value is treated as an empty list.
            return (value ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        }

        private UnlockedAbilityData FindAbility(string abilityId)
        {
            // Returns the first entry with this id, or null if there is none.
            return UnlockedAbilitiesData.Find(a => a.Id == abilityId);
        }

        private UnlockedAbilityData FindOrAddAbility(string abilityId)
        {
            var data = FindAbility(abilityId);
            if (data == null)
            {
                // A new entry starts at UpgradeLevel 0.
                data = new UnlockedAbilityData { Id = abilityId };
                UnlockedAbilitiesData.Add(data);
            }

            return data;
        }
    }
}
