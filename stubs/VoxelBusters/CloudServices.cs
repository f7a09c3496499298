// Stand-in for the native plugins' cloud key-value store (VoxelBusters): it initialises while the
// user is signed in, online and the servers answer, and keeps its values in memory.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class CloudServices
    {
        public delegate void KeyValueStoreDidInitialise(bool success);

        public static event KeyValueStoreDidInitialise KeyValueStoreDidInitialiseEvent;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private bool _initialised;

        static CloudServices()
        {
            Engine.Reset += () => KeyValueStoreDidInitialiseEvent = null;
        }

        public void Initialise()
        {
            var services = NPBinding.GameServices;
            var success = services.LocalUser.IsAuthenticated && services.ServersReachable && NPBinding.NetworkConnectivity.IsConnected;
            _initialised |= success;
            KeyValueStoreDidInitialiseEvent?.Invoke(success);
        }

        public bool IsInitialised()
        {
            return _initialised;
        }

        public void SetLong(string key, long value) { _values[key] = value; }

        public long GetLong(string key) { return _values.TryGetValue(key, out var v) && v is long l ? l : 0L; }

        public void SetString(string key, string value) { _values[key] = value; }

        public string GetString(string key) { return _values.TryGetValue(key, out var v) ? v as string : null; }

        public void SetBool(string key, bool value) { _values[key] = value; }

        public bool GetBool(string key) { return _values.TryGetValue(key, out var v) && v is bool b && b; }

        // The values already live in the store; nothing is left to send.
        public void Synchronise()
        {
        }
    }
}
