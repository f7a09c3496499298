namespace Abilities
{
    /// <summary>
    /// Upgrade is a plain, priced ability. The free-gift tab is one kind seen from three sides:
    /// the panel finds it as FreeGift, its tab shows no price as Nothing, and its video button
    /// hands out the gift as Freemium, so the three names share one value.
    /// </summary>
    public enum AbilityType
    {
        Upgrade = 0,
        FreeGift = 1,
        Nothing = FreeGift,
        Freemium = FreeGift,
    }
}
