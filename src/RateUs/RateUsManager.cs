using InternetConnection;
using PlayerControl;
using SignalsFramework;
using TheNextFlow.UnityPlugins;
using UniRx;
using UnityEngine;

namespace RateUs
{
    /// <summary>
    /// The rate-us window. Show asks the player to rate the game when it is due (online, not rated
    /// yet, from the FirstAskLaunch-th launch and then every AskEveryLaunches launches); yes opens
    /// the store page. Every Show ends with RateUsWindowClose, at once when the window is skipped.
    /// </summary>
    public static class RateUsManager
    {
        public static readonly Signal Show = new Signal();
        public static readonly Signal RateUsWindowClose = new Signal();

        private const int FirstAskLaunch = 5;
        private const int AskEveryLaunches = 10;
        private const string RatedKey = "RateUs_Rated";
        private const string LastAskKey = "RateUs_LastAskLaunch";

        static RateUsManager()
        {
            Show.Subscribe(x => OnShow());
        }

        private static bool ShouldAsk()
        {
            if (PlayerPrefs.GetInt(RatedKey) != 0 || !InternetConnectionManager.HasConnection())
            {
                return false;
            }

            var launches = PlayerProfile.LaunchCount;
            var lastAsk = PlayerPrefs.GetInt(LastAskKey);
            return launches >= FirstAskLaunch && (lastAsk == 0 || launches - lastAsk >= AskEveryLaunches);
        }

        private static void OnShow()
        {
            if (!ShouldAsk())
            {
                RateUsWindowClose.Fire();
                return;
            }

            PlayerPrefs.SetInt(LastAskKey, (int)PlayerProfile.LaunchCount);
            MobileNativePopups.OpenAlertDialog("Rate us", "Enjoying the game? Please rate it in the store.", "Rate", "Later",
                () =>
                {
                    PlayerPrefs.SetInt(RatedKey, 1);
                    NPBinding.Utility.OpenStoreLink(NPSettings.Application.StoreIdentifier);
                    RateUsWindowClose.Fire();
                },
                () => RateUsWindowClose.Fire());
        }
    }
}
