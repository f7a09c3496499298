using Abilities;
using RuntimeSettings.SettingsTypes;
using Skins;
using UnityEngine;

namespace RuntimeSettings
{
    /// <summary>
    /// The settings assets, loaded from Resources on first use and again once the loaded one has
    /// been destroyed.
    /// </summary>
    public static class Settings
    {
        private static GameSettings _gameSettings;
        private static MonetizationSettings _monetizationSettings;
        private static UISettings _uiSettings;
        private static AbilitySettings _abilitySettings;
        private static SkinSettings _skinSettings;

        public static GameSettings GameSettings => Load(ref _gameSettings, "Settings/GameSettings");
        public static MonetizationSettings MonetizationSettings => Load(ref _monetizationSettings, "Settings/MonetizationSettings");
        public static UISettings UISettings => Load(ref _uiSettings, "Settings/UISettings");
        public static AbilitySettings AbilitySettings => Load(ref _abilitySettings, "Settings/AbilitySettings");
        public static SkinSettings SkinSettings => Load(ref _skinSettings, "Settings/SkinSettings");

        private static T Load<T>(ref T asset, string path) where T : Object
        {
            // Unity's == null is also true for a destroyed asset, so that reloads too. A path with
            // no asset keeps the field null and retries Resources.Load on every read.
            if (asset == null)
            {
                asset = Resources.Load<T>(path);
            }
            return asset;
        }
    }
}
