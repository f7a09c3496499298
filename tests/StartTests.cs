using System;
using System.Linq;
using Abilities;
using Admob;
using DailyReward;
using FirebaseModules;
using Integration;
using Levelling;
using PlayerControl;
using Purchasing;
using Skins;
using SpilGames.Unity;
using Tutorial;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void The_game_loads_once_the_privacy_policy_is_accepted()
        {
            Start();
            Wait(1);
            Assert.True(GUIManager.Instance == null); // Unity null: a manager left from an earlier test is destroyed

            Run("accept", "wait 2");

            Assert.Equal(new[] { "Game", "Environment" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            Assert.Single(Object.FindObjectsOfType<SpilSDKLoader>());
            Assert.True(PlayerProfile.IsReady);
            foreach (var manager in new[] { typeof(PlayerProfile), typeof(AutoLogin), typeof(AchievementReporter), typeof(AdmobManager), typeof(FirebaseManager),
                                            typeof(DailyRewardManager), typeof(SkinUnlocker), typeof(TutorialManager), typeof(LevelUnlocker), typeof(IAPManager),
                                            typeof(EffectrsRefference), typeof(FreeAbilityGenerator), typeof(GUIManager) })
            {
                Assert.Single(Object.FindObjectsOfType(manager, true));
            }
            Assert.True(Spil.Instance.FirebaseRemoteConfigRequests > 0);
            Assert.Contains(Spil.Instance.TrackedEvents, e => e.Name == "preloaderComplete");
        }
    }
}
