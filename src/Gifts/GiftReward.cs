namespace Gifts
{
    /// <summary>
    /// A free gift's payout: soft or hard currency, and how much.
    /// </summary>
    public class GiftReward
    {
        public readonly bool IsSoftCurrency;
        public readonly long Amount;

        public GiftReward(bool isSoftCurrency, long amount)
        {
            IsSoftCurrency = isSoftCurrency;
            Amount = amount;
        }
    }
}
