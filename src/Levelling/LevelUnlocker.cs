using System;
using PlayerControl;
using RuntimeSettings;
using UniRx;
using UnityEngine;

namespace Levelling
{
    /// <summary>
    /// Raises the profile's level while the high score has reached the current level's score.
    /// Level n needs levelBaseScore x levelScoreMultiplier^n meters.
    /// </summary>
    public class LevelUnlocker : MonoBehaviour
    {
        public static long GetScoreByLevel(long level)
        {
            var settings = Settings.GameSettings;
            return (long)(settings.GetLong("levelBaseScore") * Math.Pow(settings.GetFloat("levelScoreMultiplier"), level));
        }

        private void Start()
        {
            PlayerProfile.HighScoreChanged.Subscribe(x => CheckLevel()).AddTo(this);
            PlayerProfile.NewProfileLoaded.Subscribe(x => CheckLevel()).AddTo(this);
            CheckLevel();
        }

        private static void CheckLevel()
        {
            long level = PlayerProfile.CurrentLevel;
            while (PlayerProfile.HighScore >= GetScoreByLevel(level))
            {
                level++;
            }

            if (level != PlayerProfile.CurrentLevel)
            {
                PlayerProfile.ChangeCurrentLevelTo(level, false);
            }
        }
    }
}
