namespace Skins
{
    /// <summary>
    /// A skin reached by distance is the default kind: the unlocker locks the NotSet skins and
    /// unlocks them by high score, and the tiles show the same skins with a Distance badge, so
    /// both names share one value.
    /// </summary>
    public enum SkinUnlockType
    {
        NotSet = 0,
        Distance = NotSet,
        HardCurrency = 1,
        VIPSubscription = 2,
    }
}
