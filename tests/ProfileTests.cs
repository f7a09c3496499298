/*
 * Plays the game through the host's commands and reads its state from four places: the host's text
 * output through Line, the stub native services under NPBinding, PlayerProfile, and private fields
 * read with Get. Network and server failures, cloud values and achievement step counts are staged
 * through the stubs before the privacy policy is accepted, so the game meets them from its start.
 * Restarts reuse the save folder, which lets tests check what a later start reads back.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BombIt;
using Host;
using PlayerControl;
using TheNextFlow.UnityPlugins;
using TimeManagement;
using Tutorial;
using UI;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Pause on focus loss, sign-in and achievements, profile persistence, the tutorial.</summary>
    public class ProfileTests : GameTest
    {
        private static bool SignedIn => NPBinding.GameServices.LocalUser.IsAuthenticated;


        /// <summary>The line of the host's state or buttons output that starts with the given word.</summary>
        private string Line(string command, string start)
        {
            // Only this command's output is searched, since earlier lines are cleared first. First
            // throws if no line starts with the word, which fails the test.
            Output.GetStringBuilder().Clear();
            Run(command);
            return Output.ToString().Split('\n').First(l => l.StartsWith(start)).Trim();
        }

        private static double Progress(string achievementId)
        {
            // The stub calls back before returning, so progress is set by then. Offline or with
            // servers down the list is null and the lookup throws, as it does for an achievement
            // never reported.
            double progress = -1;
            NPBinding.GameServices.LoadAchievements((list, error) => progress = list.First(a => a.GlobalIdentifier == achievementId).PercentageCompleted);
            return progress;
        }

        [Fact]
        public void The_first_run_tutorial_runs_its_steps_once()
        {
            var redZones = 0;
            // Counts red-zone signals over the whole test; the using disposes the subscription
            // when the test ends.
            using var counting = Character.InRedZone.Subscribe(_ => redZones++);
            StartGame();
            var refs = (TutorialUIRefs)TutorialManager.Instance.Get("_tutorialUIRefs");
            Assert.Equal("screens: Header", Line("state", "screens:"));

            Run("wait 5");
            // Five seconds in, the launch tip is up and local time is frozen at scale 0. By then
            // three red-zone signals have fired and there is no horizontal movement.
            Assert.True(refs.LaunchTip.activeSelf && CustomTime.LocalTimeScale == 0);
            Assert.Equal((3, 0f), (redZones, Character.deltaX));

            // One of these taps meets the tutorial's blocker, which the host's output records.
            Run("tap", "wait 5", "tap");
            Assert.Contains("tap: covered by Blocker", Output.ToString());
            Run("wait 5");
            Assert.True(refs.ThrowBombTip.activeSelf && CustomTime.LocalTimeScale == 0);
            // When the throw tip freezes time, the character is still at y 5 or below.
            Assert.True(Character.Instance.transform.position.y <= 5);
            Run("tap", "wait 5");
            Assert.True(refs.ThrowBombTip.activeSelf && Character.Instance.remainingTap == 2);
            Run("tap", "wait 20");
            // The remaining twenty seconds let the flight end, and both the throw tip and the
            // blocker are gone.
            Assert.False(refs.ThrowBombTip.activeSelf || refs.Blocker.gameObject.activeSelf);

            Run("click SelectNewSkin", "wait 1", "click Collect", "wait 2");
            Assert.True(refs.UpgradeMask.activeSelf);
            // The upgrade mask leaves Upgrade as the only listed button.
            Assert.Equal("buttons: Upgrade", Line("buttons", "buttons:"));
            Run("click Upgrade", "wait 1");
            // The upgrade finishes the tutorial, buys speed level 1 and brings up the
            // BrandingScreen.
            Assert.True(PlayerProfile.TutorialCompleted);
            Assert.Equal(1, PlayerProfile.GetUpgradeLevel("speed"));
            Assert.Contains("BrandingScreen", Line("state", "screens:"));

            // A new start with the saved profile does not run the tutorial again.
            StartGame();
            Assert.False(TutorialManager.Instance.Running);
        }

        [Fact]
        public void The_tutorial_launch_ignores_upgrades_and_tops_gold_up_to_the_upgrade_price()
        {
            StartGame();
            // Five speed upgrades made before the launch must not change the tutorial's launch
            // power.
            for (var i = 0; i < 5; i++) PlayerProfile.UpgradeAbility("speed");
            // Launch at the tip, a tap while climbing, a throw at each of the two tips, landing.
            Run("wait 5", "tap", "wait 5", "tap", "wait 5", "tap", "wait 5", "tap", "wait 20");
            Assert.Equal(GameConstants.LaunchPower, (float)Character.Instance.Get("launchPower"));

            Run("click SelectNewSkin", "wait 1", "click Collect", "wait 2");

            // The first entry of the settings' ability list is taken as speed. After collecting,
            // gold equals its upgrade price plus one, so the tutorial's upgrade can be paid.
            var speed = ((List<AbilityData>)RuntimeSettings.Settings.AbilitySettings.Get("_abilityList"))[0];
            Assert.Equal(AbilityButton.GetAbilityPriceByAbilityData(speed) + 1, PlayerProfile.SoftCurrency);
        }

        [Fact]
        public void Losing_focus_in_flight_stops_time_until_ready_then_go()
        {
            StartPastTutorial();
            // The player launches, flies for two seconds, then loses focus. DistanceReached must
            // then hold for three seconds while PauseScreen is last in the screens line.
            Run("tap", "wait 2", "focus off");
            var character = Character.Instance;
            var distance = character.DistanceReached;
            Wait(3);
            Assert.Equal(distance, character.DistanceReached);
            Assert.EndsWith("PauseScreen", Line("state", "screens:"));

            // Back in focus, the countdown shows ready by 0.5 s and go by 1.2 s with time still
            // stopped. By 1.7 s the pause screen is gone, and the character moves again after
            // that.
            Run("focus on", "wait 0.5");
            Assert.EndsWith("PauseScreen:ready", Line("state", "screens:"));
            Wait(0.7f);
            Assert.EndsWith("PauseScreen:go", Line("state", "screens:"));
            Assert.Equal(distance, character.DistanceReached);
            Wait(0.5f);
            Assert.DoesNotContain("PauseScreen", Line("state", "screens:"));
            Wait(1);
            Assert.True(character.DistanceReached > distance);
        }

        [Fact]
        public void Losing_focus_again_during_ready_or_go_pauses_again_and_restarts_the_countdown()
        {
            StartPastTutorial();
            // Focus is lost 0.5 s into the countdown, during ready; the game pauses again.
            Run("tap", "wait 2", "focus off", "focus on", "wait 0.5", "focus off", "wait 2");
            Assert.True(PauseScreen.IsPaused);
            var distance = Character.Instance.DistanceReached;
            // Losing focus 1.2 s in, during go, also pauses with the distance held, and the next
            // return starts again from ready.
            Run("focus on", "wait 1.2", "focus off", "wait 2");
            Assert.True(PauseScreen.IsPaused);
            Assert.Equal(distance, Character.Instance.DistanceReached);
            Assert.EndsWith("PauseScreen", Line("state", "screens:"));
            Run("focus on", "wait 0.5");
            Assert.EndsWith("PauseScreen:ready", Line("state", "screens:"));
        }

        [Theory]
        [InlineData(ECharacterState.Idle, false)]
        [InlineData(ECharacterState.Stopped, false)]
        [InlineData(ECharacterState.Complete, false)]
        [InlineData(ECharacterState.Launch, true)]
        public void No_pause_while_waiting_stopped_complete_or_in_the_tutorial(ECharacterState state, bool tutorial)
        {
            if (tutorial) StartGame();
            else StartPastTutorial();
            // The tutorial case waits six seconds for the launch tip, and Idle skips the tap.
            // Stopped and Complete wait 25 s for the flight to end, and Complete also collects.
            // Choosing the wait by comparing with Stopped relies on the enum's order.
            Run(tutorial ? "wait 6" : "wait 0", state == ECharacterState.Idle ? "wait 0" : "tap", state >= ECharacterState.Stopped ? "wait 25" : "wait 2");
            if (state == ECharacterState.Complete) Run("click Collect", "wait 0.2");
            Assert.Equal(state, Character.Instance.State);

            // In each of these states, losing focus must not bring up the pause.
            Run("focus off", "wait 1");

            Assert.False(PauseScreen.IsPaused);
            Assert.DoesNotContain("PauseScreen", Line("state", "screens:"));
            Run("focus on");
        }

        [Fact]
        public void Auto_login_syncs_the_cloud_and_reports_counters_as_steps_of_achievements()
        {
            // Before the policy is accepted, the cloud holds a high score of 500 and LaunchCount
            // is set to take four steps.
            StartGame(() =>
            {
                NPBinding.CloudServices.SetLong("highScore", 500);
                NPBinding.GameServices.SetNoOfStepsForCompletingAchievement("LaunchCount", 4);
            });
            Run("wait 5", "tap", "wait 1");

            Assert.True(SignedIn);
            Assert.True(PlayerProfile.IsReady);
            // The profile takes the cloud's 500. One launch makes LaunchCount 1 in the cloud,
            // which is 1 of 4 steps, so 25 percent.
            Assert.Equal(500, PlayerProfile.HighScore);
            Assert.Equal(1, NPBinding.CloudServices.GetLong("LaunchCount"));
            Assert.Equal(25, Progress("LaunchCount"));
        }

        [Fact]
        public void The_auth_buttons_follow_the_sign_in()
        {
            StartPastTutorial();
            Run("click SettingsButton", "wait 1");
            // The buttons line puts spaces around each name, so " SignOut " matches only that
            // whole name.
            Assert.Contains(" SignOut ", Line("buttons", "buttons:"));

            Run("click SignOut", "wait 0.1");
            Assert.False(SignedIn);
            Assert.Contains(" Login ", Line("buttons", "buttons:"));

            Run("click Login", "wait 0.1");
            Assert.True(SignedIn);
            Assert.Contains(" SignOut ", Line("buttons", "buttons:"));
        }

        [Fact]
        public void An_offline_first_start_readies_the_profile_and_the_next_start_asks_whether_to_sign_in()
        {
            // The network is off before the policy is accepted, so sign-in fails, yet the profile
            // still gets ready.
            StartGame(() => Run("online off"));
            Assert.True(PlayerProfile.IsReady);
            Assert.False(SignedIn);

            // The second start opens the native dialog asking whether to sign in.
            StartGame();
            Assert.True(MobileNativePopups.IsDialogOpen);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void After_a_sign_out_the_next_start_asks_once_whether_to_sign_in(bool yes)
        {
            StartPastTutorial();
            Run("click SettingsButton", "wait 1", "click SignOut", "wait 0.1");

            StartGame();
            Assert.True(MobileNativePopups.IsDialogOpen);
            // Until the dialog is answered, the user is not signed in and the profile is not
            // ready.
            Assert.False(SignedIn || PlayerProfile.IsReady);
            // Either answer readies the profile; only yes signs in.
            Run(yes ? "dialog yes" : "dialog no", "wait 0.1");
            Assert.Equal(yes, SignedIn);
            Assert.True(PlayerProfile.IsReady);

            // The third start keeps the answer: no dialog and the same sign-in state.
            StartGame();
            Assert.False(MobileNativePopups.IsDialogOpen);
            Assert.Equal(yes, SignedIn);
            Assert.True(PlayerProfile.IsReady);
        }

        [Fact]
        public void Unreachable_servers_leave_the_profile_ready_then_achievements_and_cloud_retry()
        {
            // With the servers off before acceptance, sign-in still works. The cloud store does
            // not initialise, and the achievement reporter's fetched list stays empty.
            StartPastTutorial(beforeAccept: () => NPBinding.GameServices.ServersReachable = false);
            Run("tap", "wait 1");
            Assert.True(SignedIn && PlayerProfile.IsReady);
            Assert.False(NPBinding.CloudServices.IsInitialised());
            var fetched = (IDictionary)Object.FindObjectOfType<AchievementReporter>().Get("_achievements");
            Assert.Empty(fetched);

            // Once the servers answer, the achievements are fetched within five seconds. The cloud
            // store first initialises between 26 and 29 seconds later, and its speed level 3 then
            // reaches the profile.
            NPBinding.GameServices.ServersReachable = true;
            NPBinding.CloudServices.SetString("abilityLevels", "speed:3");
            Wait(5);
            Assert.NotEmpty(fetched);
            Wait(21);
            Assert.False(NPBinding.CloudServices.IsInitialised());
            Wait(3);
            Assert.True(NPBinding.CloudServices.IsInitialised());
            Assert.Equal(3, PlayerProfile.GetUpgradeLevel("speed"));
        }

        [Fact]
        public void Profile_changes_and_prefs_are_read_back_after_a_restart()
        {
            StartPastTutorial();
            // A full round, a collect and a sign-out leave a high score, currency, one launch and
            // the sign-out's auto-login flag in the saves.
            Run("tap", "wait 25", "click Collect", "wait 2", "click SettingsButton", "wait 1", "click SignOut");
            var (best, soft) = (PlayerProfile.HighScore, PlayerProfile.SoftCurrency);
            Assert.True(best > 0 && soft > 0);

            StartGame();

            Assert.Equal((best, soft, 1L, true), (PlayerProfile.HighScore, PlayerProfile.SoftCurrency, PlayerProfile.LaunchCount, PlayerProfile.TutorialCompleted));
            // A default of 1 makes this fail if the key was never saved, so 0 must have been
            // written.
            Assert.Equal(0, PlayerPrefs.GetInt("AutoLogin_ShouldAutoLog", 1));
            Assert.Equal(2, PlayerPrefs.GetInt("admob_GameSession"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_corrupt_or_cleared_profile_file_gives_a_new_profile(bool corrupt)
        {
            StartPastTutorial();
            PlayerProfile.AddSoftCurrency(50);
            // The 50 gold are lost with the file: a corrupt file or a cleared profile both give a
            // new profile with 0 currency and the tutorial running again.
            if (corrupt) File.WriteAllText(PlayerProfile.FullPath, "not a profile");
            else PlayerProfile.ClearProfile();

            StartGame();

            Assert.Equal((0L, false), (PlayerProfile.SoftCurrency, PlayerProfile.TutorialCompleted));
            Assert.True(TutorialManager.Instance.Running);
        }
    }
}
