/*
 * Turns a list of skins into default settings entries that remote values may override. For each
 * non-randomizer skin it adds two entries to LocalLookup: a long unlock value and an int unlock
 * type, keyed by the skin name plus a fixed suffix. The getters read back through the base class's
 * GetLong and GetInt using the same key builders, so the writing and reading keys stay identical.
 * New assets are created from the editor's Skins menu.
 */
using System.Collections.Generic;
using System.Text;
using RuntimeSettings.RemoteAdapter;
using UnityEngine;


namespace Skins
{
    [CreateAssetMenu(fileName = "skinSettings_", menuName = "Skins/Skin Settings")]
    public class SkinSettings : SettingsRemoteAdapter
    {
        public SkinSettings()
        {
        }

        public List<Skin> Skins = new List<Skin>();
        /// <summary>
        /// One builder shared by both static key methods; each clears it first so no earlier key
        /// text carries over.
        /// </summary>
        private static readonly StringBuilder SB = new StringBuilder();

        public override void PushLocalDefaults()
        {
            // Clearing first means pushing again replaces the entries instead of adding to them.
            LocalLookup.Clear();
            foreach (Skin skin in Skins)
            {
                if (skin.IsRandomizerSkin)
                {
                    continue;
                }
                AddValueForSkin(skin);
                AddSkinUnlockTypeForSkin(skin);
            }
        }

        private void AddValueForSkin(Skin skin)
        {
            string id = GetIdForValue(skin);
            // Skins sharing a SkinName map to the same key, so only the first one's value is kept.
            if (LocalLookup.ContainsKey(id))
            {
                return;
            }
            LocalSettingsData localSettingsData = new LocalSettingsData
            {
                Id = id,
                UseRemoteSettings = true,
                SettingType = SettingType.Long,
                LongValue = skin.LocalValueToUnlock,
            };
            LocalLookup.Add(id, localSettingsData);
        }

        private void AddSkinUnlockTypeForSkin(Skin skin)
        {
            string id = GetIdForUnlockType(skin);
            if (LocalLookup.ContainsKey(id))
            {
                return;
            }
            LocalSettingsData localSettingsData = new LocalSettingsData
            {
                Id = id,
                UseRemoteSettings = true,
                SettingType = SettingType.Int,
                IntValue = (int) skin.LocalUnlockType,
            };
            LocalLookup.Add(id, localSettingsData);
        }

        public long GetSkinValue(Skin skin)
        {
            return GetLong(GetIdForValue(skin));
        }

        public SkinUnlockType GetSkinUnlockType(Skin skin)
        {
            return (SkinUnlockType) GetInt(GetIdForUnlockType(skin));
        }

        public static string GetIdForValue(Skin skin)
        {
            SB.Clear();
            // Example: a SkinName of "Red" gives the key "Red_Value".
            SB.Append(skin.SkinName);
            SB.Append("_Value");
            return SB.ToString();
        }

        public static string GetIdForUnlockType(Skin skin)
        {
            SB.Clear();
            SB.Append(skin.SkinName);
            SB.Append("_SkinUnlockType");
            return SB.ToString();
        }
    }
}
