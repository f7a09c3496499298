// Stand-in for the native plugins' entry points (VoxelBusters): NPBinding hands out the game
// services, cloud store, network state and utility; NPSettings holds the application settings.
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    static NPBinding()
    {
        Engine.Reset += Create;
        Create();
    }

    public static GameServices GameServices { get; private set; }

    public static CloudServices CloudServices { get; private set; }

    public static NetworkConnectivity NetworkConnectivity { get; private set; }

    public static NativeUtility Utility { get; private set; }

    // A new session starts with a signed-out user and an empty cloud store.
    private static void Create()
    {
        GameServices = new GameServices();
        CloudServices = new CloudServices();
        NetworkConnectivity = new NetworkConnectivity();
        Utility = new NativeUtility();
    }
}

public static class NPSettings
{
    public static ApplicationSettings Application { get; } = new ApplicationSettings();
}

namespace VoxelBusters.NativePlugins
{
    public class ApplicationSettings
    {
        // The store page is the one of the running application.
        public string StoreIdentifier => UnityEngine.Application.identifier;
    }

    public class NativeUtility
    {
        public void OpenStoreLink(string applicationID)
        {
            UnityEngine.Application.OpenURL("market://details?id=" + applicationID);
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string value)
        {
            return value ?? "NULL";
        }
    }
}
