using System;

namespace DailyReward
{
    /// <summary>
    /// Holds the one value persisted to disk: Unix milliseconds of the last claim.
    /// </summary>
    [Serializable]
    public class DailyRewardContainer
    {
        public long LastTimeUsed;
    }
}
