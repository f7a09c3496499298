using System;

namespace RuntimeSettings.SettingsTypes
{
    /// <summary>
    /// The pulse played on a price that the player cannot pay: scale to TargetValue and back to
    /// DefaultValue, Duration seconds each way.
    /// </summary>
    [Serializable]
    public class NotEnoughMoneyAnimationSettings
    {
        public float DefaultValue = 1f;
        public float TargetValue = 1.2f;
        public float Duration = 0.15f;
    }
}
