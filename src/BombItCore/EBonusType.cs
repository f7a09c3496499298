namespace BombItCore
{
    /// <summary>
    /// Kinds of floating bonus; the value indexes FloatingBonus's visualisations list.
    /// </summary>
    public enum EBonusType
    {
        Nothing = 0,
        Hard = 1,
        Chest = 2
    }
}
