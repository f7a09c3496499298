// Stand-in for the native plugins' network state (VoxelBusters): the device is online unless the
// host or a test switches it off.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class NetworkConnectivity
    {
        private static bool _connected = true;

        static NetworkConnectivity()
        {
            Engine.Reset += () => _connected = true;
        }

        public bool IsConnected => _connected;

        // Host/test-facing: switches the device's network on or off.
        public static void SetConnected(bool connected)
        {
            _connected = connected;
            Debug.Log("[Network] " + (connected ? "online" : "offline"));
        }
    }
}
