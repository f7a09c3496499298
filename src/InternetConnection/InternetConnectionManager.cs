namespace InternetConnection
{
    /// <summary>
    /// Answers from the device's network state.
    /// </summary>
    public static class InternetConnectionManager
    {
        public static bool HasConnection()
        {
            return NPBinding.NetworkConnectivity.IsConnected;
        }
    }
}
