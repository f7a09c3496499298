/*
 * Asset describing one free gift: its reward type, amount and relative weight.
 */
using UnityEngine;

namespace Gifts
{
    [CreateAssetMenu(fileName = "freeGift_", menuName = "Free Gifts/Free Gift")]
    public class FreeGift : ScriptableObject
    {
        [SerializeField] private RewardType _rewardType;
        [SerializeField] private long _reward;
        /// <summary>
        /// A weight, not a probability: a gift's chance is its weight divided by the sum over its
        /// list.
        /// </summary>
        [SerializeField] private float _weightedChance = 0.15f;

        public float WeightedChance { get { return _weightedChance; } }
        public long Reward { get { return _reward; } }
        public RewardType RewardType { get { return _rewardType; } }
    }
}
