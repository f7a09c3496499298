using RuntimeSettings.RemoteAdapter;

namespace RuntimeSettings.SettingsTypes
{
    public class MonetizationSettings : SettingsRemoteAdapter
    {
        /// <summary>
        /// Gems a store product grants; the setting's id is the product id.
        /// </summary>
        public long GetHardCurrencyValueByIAPId(string iapId)
        {
            return GetLong(iapId);
        }
    }
}
