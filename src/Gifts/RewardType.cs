/*
 * Two kinds of currency a reward can be paid in: soft and hard.
 */
namespace Gifts
{
    public enum RewardType
    {
        SoftCurrency,
        HardCurrency,
    }
}
