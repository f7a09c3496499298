// Stand-in for the MasterAudio middleware (DarkTonic): keeps the mute state and the sounds asked
// for; no audio is played.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        static MasterAudio()
        {
            Engine.Reset += () =>
            {
                MixerMuted = false;
                PlaylistsMuted = false;
                SoundsPlayed.Clear();
            };
        }

        public static bool MixerMuted { get; set; }

        public static bool PlaylistsMuted { get; private set; }

        // The record of the sounds asked for, in order (not the library's API): nothing is played.
        public static List<string> SoundsPlayed { get; } = new List<string>();

        public static void MuteAllPlaylists()
        {
            PlaylistsMuted = true;
        }

        public static void UnmuteAllPlaylists()
        {
            PlaylistsMuted = false;
        }

        public static bool PlaySoundAndForget(string soundName)
        {
            SoundsPlayed.Add(soundName);
            return true;
        }
    }
}
