namespace Purchasing
{
    /// <summary>
    /// Store product ids; each one is listed in Resources/IAPProductCatalog.json.
    /// </summary>
    public static class IAPIds
    {
        public const string IAP_IDS_BUNCH_OF_GEMS = "gems_bunch";
        public const string IAP_IDS_STACK_OF_GEMS = "gems_stack";
        public const string IAP_IDS_MOUNTAIN_OF_GEMS = "gems_mountain";
        public const string IAP_IDS_NO_ADS = "no_ads";
    }
}
