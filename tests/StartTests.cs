/*
 * Checks the first start. Nothing loads until the privacy policy is accepted; after that, the game
 * and environment scenes, the Spil SDK loader and one of each manager are present, and the
 * environment lays out its world.
 */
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
            // A second later, still before accept, no GUIManager exists.
            Assert.True(GUIManager.Instance == null);

            Run("accept", "wait 2");

            Assert.Equal(new[] { "Game", "Environment" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            Assert.Single(Object.FindObjectsOfType<SpilSDKLoader>());
            Assert.True(PlayerProfile.IsReady);
            foreach (var manager in new[] { typeof(PlayerProfile), typeof(AutoLogin), typeof(AchievementReporter), typeof(AdmobManager), typeof(FirebaseManager),
                                            typeof(DailyRewardManager), typeof(SkinUnlocker), typeof(TutorialManager), typeof(LevelUnlocker), typeof(IAPManager),
                                            typeof(EffectrsRefference), typeof(FreeAbilityGenerator), typeof(GUIManager) })
            {
                // Inactive objects count too, and each type must have exactly one instance.
                Assert.Single(Object.FindObjectsOfType(manager, true));
            }
            Assert.True(Spil.Instance.FirebaseRemoteConfigRequests > 0);
            Assert.Contains(Spil.Instance.TrackedEvents, e => e.Name == "preloaderComplete");
        }

        [Fact]
        public void The_environment_scene_lays_its_tiles_and_sets_the_sequential_generator_going()
        {
            StartGame();
            Run("wait 1", "state");
            // The state command prints the world line. Its tiles sit 300 apart, from −15 to 1185.
            Assert.Contains("world: tiles W01T00@-15 W01T01@285 W01T02@585 W02T01@885 W02T02@1185 sequential=5 dummy=6", Output.ToString());
        }
    }
}
