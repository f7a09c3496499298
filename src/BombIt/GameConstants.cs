/*
 * Holds the game's tuning values as static members. The properties read their value from
 * Settings.GameSettings by string key on every access and keep no cached copy. The fields start
 * from built-in defaults, and any code can overwrite them at runtime. Bombs, bonuses and the
 * spawner read these values while they run, so a change to a field affects every later read.
 */
using RuntimeSettings;
using UnityEngine;

namespace BombIt
{
    public static class GameConstants
    {
        /// <summary>
        /// This field has no initializer, so it is 0 until something assigns it. RobotExplosion
        /// multiplies the ragdoll's fastest velocity by it. At 0, only the fixed BombVelocityPower
        /// push is left.
        /// </summary>
        public static float BombVelocityMultiplier;

        /// <summary>
        /// The key strings in these properties must match the names in the settings source exactly.
        /// FloatingBonusSpawner reads "hardBonusChance" and "chestBonusChance" by the same keys
        /// directly, not through these properties.
        /// </summary>
        public static float MinDistanceToIncome { get {
                return Settings.GameSettings.GetFloat("minDistanceToIncome");
            } }
        public static float MaxDistanceToIncome
        {
            get
            {
                return Settings.GameSettings.GetFloat("maxDistanceToIncome");
            }
        }
        public static float LevelsToDistanceToIncome
        {
            get
            {
                return Settings.GameSettings.GetFloat("levelsToDistanceToIncome");
            }
        }
        public static float HardBonusChance
        {
            get
            {
                return Settings.GameSettings.GetFloat("hardBonusChance");
            }
        }
        public static float SoftBonusChance
        {
            get
            {
                return Settings.GameSettings.GetFloat("softBonusChance");
            }
        }        
        public static float ChestBonusChance
        {
            get
            {
                return Settings.GameSettings.GetFloat("chestBonusChance");
            }
        }
        public static int MaxStaticBonuses
        {
            get
            {
                return Settings.GameSettings.GetInt("maxStaticBonuses");
            }
        }
        public static int MaxFloatingBonuses
        {
            get
            {
                return Settings.GameSettings.GetInt("maxFloatingBonuses");
            }
        }
        

        public static float LaunchVerticalAngleDeg = 25.0f;
        public static float LaunchHoryzontalAngleDeg = 15.0f;
        public static float LaunchPower = 35.0f;
        public static float MinPowerMultiplier = 0.5f;
        public static float MaxPowerMultiplier = 1.0f;
        public static float IndicatorFrequency = 1.0f;

        public static float FloorVelocityDecreaseMultiplier = 0.5f;
        public static float MinPowerToBreakObstacle = 15.0f;

        public static int MaxTaps = 3;
        public static float MinCameraDistance = 8.0f;
        public static float MaxCameraDistance = 20.0f;
        public static float MaxCameraAgle = 60.0f;
        public static float MinCameraAgle = 17.0f;
        public static float MaxCameraHight = 250.0f;

        public static float LaunchPowerMultiplierPerLevel = 0.05f;

        /// <summary>
        /// FloatingBonusSpawner uses this value twice: as the minimum character speed for spawning
        /// a bonus, and as the distance ahead at which the bonus is placed.
        /// </summary>
        public static float MinVelocityToSpawnBonus = 10.0f;
        /// <summary>
        /// The spawner waits this many seconds of Time.deltaTime between spawn checks.
        /// </summary>
        public static float SpawnBonusDelaySeconds = 0.5f;

        public static float RedZoneSizeDeg = 5f;
        public static float OrangeZoneSizeDeg = 15f;
        public static float OtherZoneSizeDeg = 40f;
        
        public static float LaunchPreparationTime = 1f;
        public static float RobotExplosionRadius = 10.0f;

        public static float MinHightToSpawnBonus = 10.0f;

        /// <summary>
        /// This amount is added to the profile for each Hard floating bonus collected.
        /// </summary>
        public static int HardCurrencyBonus = 1;
        public static int SoftCurrencyBonus = 30;
        public static float MaxHeight = 200f;
        /// <summary>
        /// This is the bomb's fuse length in seconds, counted with CustomTime.deltaTime. After the
        /// fuse, the bomb grows from scale 0 to BombExpansionSize over BombExpansionDuration.
        /// </summary>
        public static float BombExplosionTime = 0.25f;
        public static float BombExpansionDuration = 0.1f;
        public static float BombExpansionSize = 20f;

        /// <summary>
        /// This fixed push is scaled by BombLevelAdjust and added along up + forward + the sideways
        /// direction when a bomb's blast hits the character's ragdoll.
        /// </summary>
        public static float BombVelocityPower = 15f;
        
        public static float ObstacleVelocityMultiplier = 0.6f;
        public static float BombGetsPlayerVelocityPercent = 1f;
        
        /// <summary>
        /// BombLevelAdjust is BombLevel times this value plus 1. Level 1 gives 1.1 and level 3
        /// gives 1.3.
        /// </summary>
        public static float BombUpgradePerLevel = 0.1f;
        public static float BombVelocity = 20f;
        public static float BombThrowingAngle = 45f;
    }
}
