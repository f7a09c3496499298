using RuntimeSettings.RemoteAdapter;

namespace RuntimeSettings.SettingsTypes
{
    public class GameSettings : SettingsRemoteAdapter
    {
        /// <summary>Seconds between two checks of the skin unlocker.</summary>
        public float SkinUnlockerCheckDelay => GetFloat("skinUnlockerCheckDelay");
    }
}
