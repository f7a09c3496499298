namespace RuntimeSettings
{
    /// <summary>
    /// Ids of abilities (profile keys) and of settings that several files read.
    /// </summary>
    public static class SettingsConst
    {
        public const string SpeedAbilityId = "speed";
        public const string BouncingAbilityId = "bouncing";
        public const string LevelTextPattern = "levelTextPattern";
        public const string SoftCurrencyPattern = "softCurrencyPattern";
    }
}
