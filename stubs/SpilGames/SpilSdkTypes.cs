// Stand-in for the ad, analytics and backend SDK's message types (SpilGames).
namespace SpilGames.Unity.Base.SDK
{
    public enum enumAdType
    {
        Unknown,
        RewardVideo,
        Interstitial,
        Banner
    }

    public class SpilAdFinishedResponse
    {
        public string type;
        public string reason;

        public enumAdType GetTypeAsEnum()
        {
            switch (type)
            {
                case "rewardVideo": return enumAdType.RewardVideo;
                case "interstitial": return enumAdType.Interstitial;
                case "banner": return enumAdType.Banner;
                default: return enumAdType.Unknown;
            }
        }
    }

    public class SpilErrorMessage
    {
    }
}
