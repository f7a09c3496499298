using System;

namespace RuntimeSettings.RemoteAdapter
{
    public enum SettingType
    {
        Int,
        Long,
        Float,
        String,
        Bool,
    }

    /// <summary>
    /// One local setting; only the value field matching SettingType is used.
    /// </summary>
    [Serializable]
    public class LocalSettingsData
    {
        public string Id;
        public bool UseRemoteSettings;
        public SettingType SettingType;
        public int IntValue;
        public long LongValue;
        public float FloatValue;
        public string StringValue;
        public bool BoolValue;
    }
}
