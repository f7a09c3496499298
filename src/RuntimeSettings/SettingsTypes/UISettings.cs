using RuntimeSettings.RemoteAdapter;

namespace RuntimeSettings.SettingsTypes
{
    public class UISettings : SettingsRemoteAdapter
    {
        /// <summary>Format whose {0} is the distance that unlocks a skin.</summary>
        public string ReachToUnlock => GetString("reachToUnlock");

        /// <summary>Format whose {0} is a distance in meters.</summary>
        public string MetersPattern => GetString("metersPattern");
    }
}
