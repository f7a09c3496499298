using System;

namespace PlayerControl
{
    /// <summary>
    /// An ability's upgrade level in the profile.
    /// </summary>
    [Serializable]
    public class UnlockedAbilityData
    {
        public string Id;
        public int UpgradeLevel;
    }

    [Serializable]
    public enum SubscriptionStatus
    {
        NotPurchased,
        Purchased
    }

    /// <summary>
    /// HideIntrusive (bought no-ads or the subscription) turns off interstitials and the banner.
    /// </summary>
    [Serializable]
    public enum AdsDisplayStatus
    {
        ShowAll,
        HideIntrusive
    }

    /// <summary>
    /// Payload of CurrentSkinChanged: the equipped skin, and whether the new-skin popup chose it.
    /// </summary>
    public struct SkinData
    {
        public string Id;
        public bool IsPopUpActive;
    }

    /// <summary>
    /// Payload of the skin-unlock signals; SyncedFromCloud marks a skin unlocked on another device.
    /// </summary>
    public struct SkinUnlockData
    {
        public string SkinId;
        public bool SyncedFromCloud;
    }
}
