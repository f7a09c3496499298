/*
 * Forwards player profile counters to the platform's game services as achievement progress. The
 * first instance persists across scenes and subscribes to login, sign-out and counter signals. A
 * login fetches the achievement list into a dictionary keyed by global identifier, a sign-out
 * empties it, and a failed fetch is retried after a short delay. Each counter change calls the
 * static ReportAchievement, which skips achievements already completed, turns the step into a
 * percentage and reports it, then raises ReportSuccess or ReportFailed when the service answers.
 */
using System.Collections;
using System.Collections.Generic;
using BombIt;
using SignalsFramework;
using UnityEngine;
using UniRx;
using Utility;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using System;


namespace PlayerControl
{
    public class AchievementReporter : MonoBehaviour
    {
        public static readonly Signal ReportSuccess = new Signal();
        public static readonly Signal<string> ReportFailed = new Signal<string>();

        public static bool IsReady = false;

        private static AchievementReporter _instance;
        /// <summary>
        /// Built on the first report and reused for every later one, so all reports share one
        /// callback.
        /// </summary>
        private static Achievement.ReportProgressCompletion _reportProgressCompletion;

        private readonly Signal _achievementFetchingFailed = new Signal();

        /// <summary>
        /// Holds the last fetched list, keyed by global identifier. ReportAchievement reads it only
        /// to skip completed entries, so an id missing from it is still reported.
        /// </summary>
        private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();


        /// <summary>
        /// Seconds of scaled frame time to wait before fetching again after a failure.
        /// </summary>
        private const float RefetchDelay = 5;

        private static bool IsLoggedIn => NPBinding.GameServices.LocalUser.IsAuthenticated;


        private void Awake()
        {
            // A later copy destroys itself before subscribing anything, so each listener below is
            // registered once.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            DontDestroyOnLoad(gameObject);

            // AddTo ties each subscription to this component, so it is disposed along with it.
            _achievementFetchingFailed.Subscribe(x => OnAchievementFetchFailed()).AddTo(this);

            AutoLogin.LoginSuccess.Subscribe(x => FetchAchievements()).AddTo(this);

            AutoLogin.SignoutSuccess.Subscribe(x => WipeOutAchievementData()).AddTo(this);

            // Each profile counter feeds the achievement named after it, one step per count.
            ReportOn(PlayerProfile.TotalBounceChanged, nameof(PlayerProfileData.TotalBounces));
            ReportOn(PlayerProfile.TotalLaunchesChanged, nameof(PlayerProfileData.LaunchCount));
            ReportOn(PlayerProfile.PerfectLaunchCountChanged, nameof(PlayerProfileData.PerfectLaunchCount));
            ReportOn(PlayerProfile.DestroyedObjCountChanged, nameof(PlayerProfileData.DestroyedObjCount));
            ReportOn(PlayerProfile.TotalHighscoresChanged, nameof(PlayerProfileData.TotalHighscoresCount));
            ReportOn(PlayerProfile.ChestsOpenedCountChanged, nameof(PlayerProfileData.TotalChestOpenedCount));
            ReportOn(PlayerProfile.TotalDistanceChanged, nameof(PlayerProfileData.TotalDistance));
            ReportOn(PlayerProfile.TotalSoftCurrencyChanged, nameof(PlayerProfileData.TotalSoftCurrency));
        }

        private void ReportOn(Signal<long> counter, string achievementId)
        {
            // The long count is cast to int and passed as the current step, with the default
            // completion weight of 100.
            counter.Subscribe(x => ReportAchievement(achievementId, (int) x)).AddTo(this);
        }

        private void FetchAchievements()
        {
            NPBinding.GameServices.LoadAchievements(OnAchievementsLoaded);
        }

        private void OnAchievementsLoaded(Achievement[] achievements, string error)
        {
            // Only a null array counts as failure; the error text is not read here, and an empty
            // array simply clears the cache.
            if (achievements == null)
            {
                _achievementFetchingFailed.Fire();
                return;
            }

            // Clearing first drops achievements that the new list no longer contains.
            WipeOutAchievementData();

            foreach (var achievement in achievements)
            {
                _achievements[achievement.GlobalIdentifier] = achievement;
            }
        }

        private void WipeOutAchievementData() { _achievements.Clear(); }

        private void OnAchievementFetchFailed() { StartCoroutine(DelayedReFetch()); }

        /// <summary>
        /// Counts down frame by frame with scaled delta time, so it stalls while the time scale is
        /// zero. If the next fetch fails again, the failure signal starts another wait, and this
        /// repeats until a fetch returns an array.
        /// </summary>
        private IEnumerator DelayedReFetch()
        {
            var timer = RefetchDelay;

            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            FetchAchievements();
        }

        public static void ReportAchievement(string achievementId, int currentStep = 1, double completionPercentage = 100.0d)
        {
            if (!IsLoggedIn)
            {
                return;
            }

            // A known, completed achievement is not reported again. One not in the cache, for
            // example before the first fetch ends, goes through.
            if (_instance._achievements.TryGetValue(achievementId, out var achievement))
            {
                if (achievement != null && achievement.Completed)
                {
                    return;
                }
            }

            var gameServices = NPBinding.GameServices;
            var stepCount = gameServices.GetNoOfStepsForCompletingAchievement(achievementId);

            // Clamps the completion weight to the range 0 to 100.
            completionPercentage = completionPercentage < 0 ? 0 : completionPercentage;
            completionPercentage = completionPercentage > 100 ? 100 : completionPercentage;

            // Example: step 3 of 10 steps at weight 100 gives 30 percent, and step 10 of 10 gives
            // 100.
            var percent = (currentStep / ((double) stepCount)) * completionPercentage;

            gameServices.ReportProgressWithGlobalID(achievementId, percent, _reportProgressCompletion
                ?? (_reportProgressCompletion = (bool success, string error) =>
                {
                    if (success)
                    {
                        ReportSuccess.Fire();
                    }
                    else
                    {
                        ReportFailed.Fire(error.GetPrintableString());
                    }
                }));
        }
    }
}
