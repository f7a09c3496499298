using System;
using System.Collections.Generic;
using System.Globalization;
using SpilGames.Unity;
using UnityEngine;

namespace RuntimeSettings.RemoteAdapter
{
    /// <summary>
    /// A settings asset: local values come from its serialized list (or from PushLocalDefaults in
    /// a subclass); where an entry has UseRemoteSettings set, a remote config value under the same
    /// id overrides the local one. Remote values are read on every call, so a new fetch shows at
    /// once.
    /// </summary>
    public class SettingsRemoteAdapter : ScriptableObject
    {
        [SerializeField] private List<LocalSettingsData> _localSettings = new List<LocalSettingsData>();

        [NonSerialized] protected readonly Dictionary<string, LocalSettingsData> LocalLookup =
            new Dictionary<string, LocalSettingsData>();

        [NonSerialized] private bool _defaultsPushed;

        public virtual void PushLocalDefaults()
        {
            LocalLookup.Clear();
            foreach (var data in _localSettings)
            {
                LocalLookup[data.Id] = data;
            }
        }

        public int GetInt(string id)
        {
            int.TryParse(GetRaw(id), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        public long GetLong(string id)
        {
            long.TryParse(GetRaw(id), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value);
            return value;
        }

        public float GetFloat(string id)
        {
            float.TryParse(GetRaw(id), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            return value;
        }

        public string GetString(string id)
        {
            return GetRaw(id);
        }

        public bool GetBool(string id)
        {
            bool.TryParse(GetRaw(id), out bool value);
            return value;
        }

        /// <summary>
        /// The value as text: the remote one where allowed and present, else the local one. An
        /// unknown id is logged and reads as the type's default.
        /// </summary>
        private string GetRaw(string id)
        {
            if (!_defaultsPushed)
            {
                PushLocalDefaults();
                _defaultsPushed = true;
            }

            if (!LocalLookup.TryGetValue(id, out LocalSettingsData data))
            {
                Debug.LogError($"Setting '{id}' is missing in {name}");
                return null;
            }

            if (data.UseRemoteSettings)
            {
                string remote = Spil.Instance.GetFirebaseRemoteConfigValue(id);
                if (remote != null)
                {
                    return remote;
                }
            }

            switch (data.SettingType)
            {
                case SettingType.Int: return data.IntValue.ToString(CultureInfo.InvariantCulture);
                case SettingType.Long: return data.LongValue.ToString(CultureInfo.InvariantCulture);
                case SettingType.Float: return data.FloatValue.ToString("R", CultureInfo.InvariantCulture);
                case SettingType.Bool: return data.BoolValue.ToString();
                default: return data.StringValue;
            }
        }
    }
}
