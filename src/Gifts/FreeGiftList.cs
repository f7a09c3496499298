/*
 * Picks a free gift at random by weight. CacheGifts builds cumulative weight sums as keys and must
 * run before any pick. A pick rolls in [0, sum] and returns the first gift whose key reaches the
 * roll.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gifts
{
    [CreateAssetMenu(fileName = "freeGiftLst_", menuName = "Free Gifts/Gift List")]
    public class FreeGiftList : ScriptableObject
    {
        [SerializeField] private List<FreeGift> _freeGifts = new List<FreeGift>();

        private readonly SortedList<float, FreeGift> _giftsLookup = new SortedList<float, FreeGift>();

        private IEnumerator<KeyValuePair<float, FreeGift>> _gifts;
        private float _sum = 0;

        public void CacheGifts()
        {
            _sum = 0;

            foreach (var gift in _freeGifts)
            {
                _sum += gift.WeightedChance;
                // Example: weights 0.15, 0.35 and 0.5 give keys 0.15, 0.5 and 1.0; a roll of 0.4
                // picks the second gift.
                _giftsLookup[_sum] = gift;
            }

            _gifts = _giftsLookup.GetEnumerator();
        }

        public FreeGift GetRandomizedFreeGift()
        {
            float roll = Random.Range(0, _sum);
            _gifts.Reset();

            while (_gifts.MoveNext())
            {
                if (roll <= _gifts.Current.Key)
                {
                    return _gifts.Current.Value;
                }
            }

            // Reached with an empty list: the sum is 0 and there are no keys to walk.
            return null;
        }
    }
}
