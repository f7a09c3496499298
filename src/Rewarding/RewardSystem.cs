using RuntimeSettings;
using UnityEngine;

namespace Rewarding
{
    /// <summary>
    /// The multiplier a rewarded video gives on the next reward. Each reward taken without a video
    /// raises it by a step, up to a cap; a watched video brings it back to the start. The counter
    /// is kept in PlayerPrefs.
    /// </summary>
    public static class RewardSystem
    {
        private const string CounterKey = "rewardsWithoutVideo";

        public static float GetNextAdsMultiplier()
        {
            var settings = Settings.GameSettings;
            float multiplier = settings.GetFloat("videoMultiplierStart")
                               + settings.GetFloat("videoMultiplierStep") * PlayerPrefs.GetInt(CounterKey);
            return Mathf.Min(multiplier, settings.GetFloat("videoMultiplierMax"));
        }

        public static void IncrementRewardedVideoWatches(bool watched)
        {
            PlayerPrefs.SetInt(CounterKey, watched ? 0 : PlayerPrefs.GetInt(CounterKey) + 1);
            PlayerPrefs.Save();
        }
    }
}
