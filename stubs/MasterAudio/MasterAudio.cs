// Stand-in for the MasterAudio middleware (DarkTonic): keeps the mixer's mute state; no audio is
// played.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        static MasterAudio()
        {
            Engine.Reset += () => MixerMuted = false;
        }

        public static bool MixerMuted { get; set; }

        public static void MuteAllPlaylists()
        {
        }

        public static void UnmuteAllPlaylists()
        {
        }

        public static bool PlaySoundAndForget(string soundName) => true;
    }
}
