// Stand-in for the native plugins' game services (VoxelBusters): sign-in while online and
// achievements whose progress is kept in memory.
using System.Collections.Generic;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// The stub's network-bound calls check NPBinding.NetworkConnectivity first. LoadAchievements
    /// also needs ServersReachable, while progress reports need only a signed-in user, so a report
    /// can succeed while loading fails. A report creates the achievement on first use, its progress
    /// only rises, and step counts are 1 until set.
    /// </summary>
    public class GameServices
    {
        public delegate void LoadAchievementsCompletion(Achievement[] achievements, string error);

        private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();
        private readonly Dictionary<string, int> _steps = new Dictionary<string, int>();

        public LocalUser LocalUser { get; } = new LocalUser();

        // Host/test-facing: whether the services' servers answer (achievements, cloud store);
        // sign-in works from the device's account either way.
        public bool ServersReachable = true;

        // The device has the game services; sign-in itself fails while offline.
        public bool IsAvailable()
        {
            return true;
        }

        public void LoadAchievements(LoadAchievementsCompletion onCompletion)
        {
            if (!NPBinding.NetworkConnectivity.IsConnected || !ServersReachable)
            {
                onCompletion?.Invoke(null, "The device is offline or the servers do not answer.");
                return;
            }
            onCompletion?.Invoke(_achievements.Values.ToArray(), null);
        }

        public void ReportProgressWithGlobalID(string globalID, double progress, Achievement.ReportProgressCompletion onCompletion)
        {
            if (!NPBinding.NetworkConnectivity.IsConnected || !LocalUser.IsAuthenticated)
            {
                onCompletion?.Invoke(false, "The user is not signed in or the device is offline.");
                return;
            }
            if (!_achievements.TryGetValue(globalID, out var achievement))
            {
                achievement = new Achievement(globalID);
                _achievements[globalID] = achievement;
            }
            // Progress never goes back.
            if (progress > achievement.PercentageCompleted)
            {
                achievement.PercentageCompleted = progress;
            }
            onCompletion?.Invoke(true, null);
        }

        public int GetNoOfStepsForCompletingAchievement(string globalID)
        {
            return _steps.TryGetValue(globalID, out var steps) ? steps : 1;
        }

        // Host/test-facing: the number of steps an achievement takes (1 unless set).
        public void SetNoOfStepsForCompletingAchievement(string globalID, int steps)
        {
            _steps[globalID] = steps;
        }
    }

    public class LocalUser
    {
        public delegate void AuthenticationCompletion(bool success, string error);

        public delegate void SignOutCompletion(bool success, string error);

        public bool IsAuthenticated { get; private set; }

        public void Authenticate(AuthenticationCompletion onCompletion)
        {
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                onCompletion?.Invoke(false, "The device is offline.");
                return;
            }
            IsAuthenticated = true;
            onCompletion?.Invoke(true, null);
        }

        public void SignOut(SignOutCompletion onCompletion)
        {
            IsAuthenticated = false;
            onCompletion?.Invoke(true, null);
        }
    }

    public class Achievement
    {
        public delegate void ReportProgressCompletion(bool success, string error);

        public Achievement(string globalIdentifier)
        {
            GlobalIdentifier = globalIdentifier;
        }

        public string GlobalIdentifier { get; }

        public double PercentageCompleted { get; internal set; }

        public bool Completed => PercentageCompleted >= 100d;
    }
}
