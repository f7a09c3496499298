/*
 * Plays whole runs of the game and checks the launch, bombs, bonuses, landing, reward and world
 * layout. Each test first calls StartPlaying. Launch then times the tap by watching
 * Character.InRedZone or Character.deltaX frame by frame. Next the test steps frames until a state
 * or position is reached, and Land waits for the reward popup. Land therefore needs a launch
 * before it, and Collect or CollectWithVideo is clicked only after Land. Events are counted
 * through subscriptions held in using blocks, or through handlers removed before the count is
 * checked, so the counts cover only the steps inside them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Admob;
using BombIt;
using BombItCore;
using DoozyUI;
using Host;
using PlayerControl;
using UI;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Text = UnityEngine.UI.Text;

namespace Tests
{
    /// <summary>The run: launch, bombs, bonuses, landing, reward, next run and the world.</summary>
    public class RunTests : GameTest
    {
        /// <summary>
        /// Both shortcuts are read again on every use, so they follow whatever Character.Instance
        /// is at that moment; Hips is the ragdoll's hip bone position, which the tests treat as
        /// where the body is.
        /// </summary>
        private static Character Hero => Character.Instance;
        private static Vector3 Hips => Hero.bzRagdoll.GetHipsTransform().position;

        /// <summary>Plays with the tutorial done (through the game's own call) and the given upgrades.</summary>
        private void StartPlaying(int speed = 0, int bouncing = 0, float wait = 2)
        {
            // The first start only gets past the accept prompt so the profile can be changed; the
            // second start begins play with the tutorial done and the upgrades in place.
            Start();
            Run("wait 1", "accept", "wait 2");
            PlayerProfile.CompleteTutorial(true);
            // Upgrades are applied once per count, so speed: 4 yields the level that the
            // launch-power formula below multiplies by 0.05.
            for (var i = 0; i < speed; i++) PlayerProfile.UpgradeAbility("speed");
            for (var i = 0; i < bouncing; i++) PlayerProfile.UpgradeAbility("bouncing");
            Start();
            Run("wait 1", "accept");
            // Waits up to 3000 frames for the character and GUI to exist, then adds the settling
            // wait.
            WaitUntil(() => Hero != null && GUIManager.Instance != null);
            Wait(wait);
        }

        /// <summary>Taps on the frame the gauge enters its red zone, or once it swings past |deltaX| 0.9.</summary>
        private void Launch(bool perfect = true)
        {
            // The subscription flags any red-zone entry. The loop runs at most 200 frames and
            // stops at the first entry for a perfect launch, or once |deltaX| passes 0.9
            // otherwise. The tap comes whichever way the loop ends, including at the cap.
            var red = false;
            using (Character.InRedZone.Subscribe(_ => red = true))
            {
                for (var i = 0; i < 200 && !(perfect ? red : Mathf.Abs(Character.deltaX) > 0.9f); i++) Engine.Frame();
            }
            Run("tap");
        }


        /// <summary>
        /// Reads the branding screen's ActiveNow value by name and casts it to bool.
        /// </summary>
        private static bool Branding => (bool)GUIManager.Instance.BrandingScreen.Get("ActiveNow");

        /// <summary>Runs until the reward popup shows, taking any new skin offered on the way.</summary>
        private void Land()
        {
            // Up to 200 quarter-second waits, about 50 s of game time; a new-skin popup met on the
            // way is accepted before waiting goes on.
            for (var i = 0; i < 200 && !PopupShown("RewardPopup"); i++)
            {
                Wait(0.25f);
                if (PopupShown("NewSkinPopUp")) Run("click SelectNewSkin");
            }
            Assert.True(PopupShown("RewardPopup"));
        }

        /// <summary>
        /// Drops the text's first character and parses the rest; for a text like x1200 the reward
        /// is 1200.
        /// </summary>
        private static long Reward => long.Parse(GameObject.Find("Reward").GetComponent<TMPro.TMP_Text>().text.Substring(1));

        /// <summary>
        /// True while the left upper arm bone's object is active; the bomb test expects it inactive
        /// while bombs remain and active after the last one.
        /// </summary>
        private static bool ArmsFree => Hero.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm).gameObject.activeSelf;

        private void WaitUntil(Func<bool> condition)
        {
            // Returns quietly after 3000 frames if the condition never holds, so the asserts that
            // follow are what fail.
            for (var i = 0; i < 3000 && !condition(); i++) Engine.Frame();
        }

        [Fact]
        public void A_tap_on_the_red_zone_launches_a_perfect_run_that_the_camera_follows()
        {
            StartPlaying(wait: 0);
            // With no settling wait, this first tap comes at once and must leave the character
            // Idle.
            Run("tap");
            Assert.Equal(ECharacterState.Idle, Hero.State);
            var entries = 0;
            long perfect = 0;
            using (Character.InRedZone.Subscribe(_ => entries++))
            using (PlayerProfile.PerfectLaunchCountChanged.Subscribe(x => perfect = x))
            {
                Wait(2.1f);
                // Over 2.1 s the gauge enters the red zone two or three times.
                Assert.InRange(entries, 2, 3);
                var arrow = Object.FindObjectOfType<DummyIndicator>().transform.GetChild(0).localEulerAngles.z;
                // The indicator arrow tracks the gauge at 40 degrees per unit of deltaX, within 3
                // degrees: deltaX -0.5 expects about -20, and DeltaAngle turns a local angle of
                // 340 into -20.
                Assert.InRange(Mathf.Abs(40 * Character.deltaX - Mathf.DeltaAngle(0, arrow)), 0, 3);
                Assert.True(Branding);
                Launch();
                // The extra taps right after launch must count no second perfect launch and spend
                // no bomb tap, as the checks below show.
                Run("tap", "wait 0.5", "tap");
                Assert.Equal(1, perfect);
            }
            Assert.Equal(1, PlayerProfile.LaunchCount);
            Assert.Equal(GameConstants.MaxTaps, Hero.remainingTap);
            Assert.Equal(ECharacterState.PreLaunch, Hero.State);
            Assert.False(Branding);
            var camera = Camera.main.GetComponent<CameraControl>();
            Assert.NotEqual(CameraControl.Mode.Idle, camera.mode);
            // Trail objects are counted including inactive ones.
            Assert.Equal(4, Object.FindObjectsOfType(typeof(Pooling.TrailObject), true).Length);
            Wait(6);
            // After six seconds the hips are 100 to 200 units down the track, with the camera 5 to
            // 25 units from them.
            Assert.InRange(Hips.z, 100, 200);
            Assert.InRange(Vector3.Distance(camera.transform.position, Hips), 5, 25);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(4, true)]
        public void Launch_power_comes_from_the_zone_and_the_speed_level(int speed, bool perfect)
        {
            StartPlaying(speed);
            long perfects = 0;
            using (PlayerProfile.PerfectLaunchCountChanged.Subscribe(x => perfects = x))
            {
                Launch(perfect);
            }
            Assert.Equal(perfect ? 1 : 0, perfects);
            var dx = Character.deltaX;
            // Launch direction is 25 degrees up and 15 degrees sideways per unit of deltaX, so
            // deltaX 1 turns the launch 15 degrees to one side.
            var direction = new Vector3(Mathf.Sin(15 * Mathf.Deg2Rad * dx), Mathf.Sin(25 * Mathf.Deg2Rad),
                Mathf.Cos(25 * Mathf.Deg2Rad) * Mathf.Cos(15 * Mathf.Deg2Rad * dx)).normalized;
            // Power is 35, plus 5% per speed level, scaled from half to full by the multiplier;
            // for example 35 × 1.2 × 1 = 42 at speed 4 and multiplier 1.
            var expected = direction * 35 * (1 + 0.05f * speed) * Mathf.Lerp(0.5f, 1, Hero.multiplier);
            // Velocity is read once the body flies down, and only x and z are compared, to one
            // decimal place.
            WaitUntil(() => Hero.State == ECharacterState.FlyDown);
            Assert.Equal(expected.x, Hero.RBVelocity.x, 1);
            Assert.Equal(expected.z, Hero.RBVelocity.z, 1);
        }

        [Fact]
        public void Each_tap_in_flight_throws_a_bomb_that_breaks_obstacles_and_bounces_the_character()
        {
            StartPlaying();
            // The obstacle is found by its exact position; First throws if none stands there.
            var obstacle = Object.FindObjectsOfType<Obstacle>().First(o => o.transform.position == new Vector3(4, 2, 235));
            long bounces = 0;
            var throws = 0;
            Action counted = () => throws++;
            // Counted through the static event, which is unhooked again before the count is
            // checked.
            Character.OnBombThrowed += counted;
            using (PlayerProfile.TotalBounceChanged.Subscribe(x => bounces = x))
            {
                Launch();
                // The first bomb is thrown once the ragdoll's hips pass z 226, just short of the
                // obstacle at z 235.
                WaitUntil(() => Hero.State == ECharacterState.Ragdoll && Hips.z > 226);
                Run("tap");
                // Two taps left after one spent means three in all, so the fourth tap below finds
                // none and throws stay at MaxTaps.
                Assert.Equal(2, Hero.remainingTap);
                Assert.False(ArmsFree);
                Wait(0.4f);
                Assert.False(obstacle.gameObject.activeSelf);
                Assert.Equal(1, bounces);
                Assert.True(Hero.RBVelocity.y > 0);
                Run("tap", "wait 0.4", "tap", "wait 0.4", "tap", "wait 0.4");
            }
            Character.OnBombThrowed -= counted;
            Assert.Equal(GameConstants.MaxTaps, throws);
            // Each throw must play exactly one Explosion sound.
            Assert.Equal(throws, DarkTonic.MasterAudio.MasterAudio.SoundsPlayed.Count(s => s == "Explosion"));
            Assert.Equal(3, bounces);
            Assert.Equal(0, Hero.remainingTap);
            // With no taps left the bomb holder is hidden and the arms are free again.
            Assert.False(((GameObject)Hero.Get("bombRoot")).activeSelf);
            Assert.True(ArmsFree);
            Land();
            Run("click Collect", "wait 2");
            // Collecting resets the world, which brings the broken obstacle back.
            Assert.True(obstacle.gameObject.activeSelf);
        }

        [Fact]
        public void Floating_bonuses_ahead_pay_hard_currency_in_every_run_and_a_chest_shows_the_gift_tab()
        {
            // Clearing the flag before play lets a chest be collected during these runs.
            PlayerProfile.IsChestCollected = false;
            StartPlaying();
            // A fixed seed makes the bonus layout repeat from one test run to the next.
            Random.InitState(6);
            var chests = 0;
            using (PlayerProfile.ChestCollected.Subscribe(x => chests++))
            {
                for (var run = 0; run < 4; run++)
                {
                    var hard = PlayerProfile.HardCurrency;
                    var seen = new Dictionary<Vector3, string>();
                    Launch();
                    for (var i = 0; i < 1000 && Hero.State != ECharacterState.Ragdoll; i++)
                    {
                        Engine.Frame();
                        // Each bonus is recorded once by position, with the name of its one active
                        // child. It must appear ahead of the hips while they are above 10.
                        foreach (var bonus in Object.FindObjectsOfType<FloatingBonus>().Where(b => !seen.ContainsKey(b.transform.position)))
                        {
                            Assert.True(bonus.transform.position.z > Hips.z && Hips.y > 10);
                            seen[bonus.transform.position] = bonus.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name;
                        }
                    }
                    Assert.InRange(seen.Count, 1, GameConstants.MaxFloatingBonuses);
                    // Hard currency grows by one per Hard bonus seen, e.g. two seen means two
                    // more.
                    Assert.Equal(seen.Values.Count(v => v == "Hard"), PlayerProfile.HardCurrency - hard);
                    Land();
                    Run("click Collect", "wait 2");
                }
            }
            // Over the four runs exactly one chest is collected.
            Assert.Equal(1, chests);
            Assert.True(GameObject.Find("GiftTab").activeInHierarchy);
        }

        [Fact]
        public void Floating_bonuses_are_placed_one_unit_above_the_flight_path()
        {
            StartPlaying();
            Launch();
            // Once the launch has stopped pushing (1 + 3 s), every bonus placed (shown, or pooled
            // at once as Nothing) lies one unit above the point where the body's path reaches its z.
            Wait(4.1f);
            // Bonuses already present are left out, and inactive ones are included so pooled ones
            // are caught too.
            var before = Bonuses();
            var placed = new List<Vector3>();
            // Each frame, new bonuses are checked against the segment from the last body position
            // to the current one. For a bonus at z 510, with the body going from z 500, y 20 to z
            // 520, y 10, the path height is 15, so the bonus must sit at y 16 ± 0.1.
            for (var last = Hero.transform.position; !Hero.bzRagdoll.IsRagdolled; last = Hero.transform.position)
            {
                Engine.Frame();
                placed.AddRange(Bonuses().Except(before).Except(placed).ToList());
                var now = Hero.transform.position;
                foreach (var p in placed.Where(p => last.z < p.z && p.z <= now.z))
                {
                    Assert.InRange(p.y - 1 - Mathf.Lerp(last.y, now.y, (p.z - last.z) / (now.z - last.z)), -0.1f, 0.1f);
                }
            }
            Assert.NotEmpty(placed);
        }

        /// <summary>
        /// Positions of all floating bonuses, inactive ones included.
        /// </summary>
        private static List<Vector3> Bonuses() =>
            Object.FindObjectsOfType(typeof(FloatingBonus), true).Select(b => ((Component)b).transform.position).ToList();

        [Fact]
        public void Landing_scores_the_distance_and_offers_distance_times_income()
        {
            StartPlaying(bouncing: 6);
            long best = 0;
            var touches = 0;
            Action touched = () => touches++;
            Character.OnTouchToGround += touched;
            using (PlayerProfile.HighScoreChanged.Subscribe(x => best = x))
            {
                Launch();
                WaitUntil(() => Hero.State == ECharacterState.Ragdoll);
                Character.OnTouchToGround -= touched;
                // The ground is touched exactly once before the body turns ragdoll.
                Assert.Equal(1, touches);
                Assert.True(Hero.bzRagdoll.IsRagdolled);
                WaitUntil(() => Hero.State == ECharacterState.Stopped);
                Assert.Equal(Vector3.zero, Hero.RBVelocity);
                Land();
                var distance = Hero.DistanceReached;
                // High score and total distance both equal the distance truncated to whole units.
                Assert.Equal((long)distance, best);
                Assert.Equal((long)distance, PlayerProfile.TotalDistance);
                Assert.Equal(best, GUIManager.Instance.HeaderScreen.ProgressBar.BestValue);
                var markers = Object.FindObjectsOfType<LineDistanceMarker>();
                // Two markers exist, and one of them shows its new-high-score text at the
                // truncated distance.
                Assert.Equal(2, markers.Length);
                Assert.Contains(markers, m => ((Text)m.Get("newHighScoreText")).gameObject.activeSelf && (int)m.transform.position.z == (int)distance);
                // Reward is distance × lerp(1, 3, bouncing / 30); six bouncing levels give 1.4, so
                // 300 m pays 420.
                Assert.Equal((int)(distance * Mathf.Lerp(1, 3, 6 / 30f)), Reward);

                Run("click Collect", "wait 2");
                // After collecting only one marker is left.
                Assert.Single(Object.FindObjectsOfType<LineDistanceMarker>());
                // The imperfect second launch falls short, so the high score stays, the total adds
                // both runs, and the single marker sits at the second distance.
                Launch(false);
                Land();
                var second = Hero.DistanceReached;
                Assert.True(second < distance);
                Assert.Equal((long)distance, PlayerProfile.HighScore);
                Assert.Equal((long)distance + (long)second, PlayerProfile.TotalDistance);
                var marker = Assert.Single(Object.FindObjectsOfType<LineDistanceMarker>());
                Assert.Equal((int)second, (int)marker.transform.position.z);
            }
        }

        [Fact]
        public void A_fast_run_with_three_bombs_ends_once_on_the_ground()
        {
            StartPlaying(speed: 10);
            // Launched straight ahead, the body slides on the ground into the obstacle at z 435.
            WaitUntil(() => Mathf.Abs(Character.deltaX) < 0.05f);
            // New scores and reward popups must each happen once, even though taps and ten more
            // seconds follow the landing.
            var (scores, popups) = (0, 0);
            using (PlayerProfile.NewScore.Subscribe(_ => scores++))
            using (RewardPopup.Show.Subscribe(_ => popups++))
            {
                // The launch tap, then three bomb taps spread over the flight and slide.
                Run("tap", "wait 7", "tap", "wait 1", "tap", "wait 1", "tap");
                Land();
                Wait(10);
            }
            Assert.Equal((1, 1), (scores, popups));
            Assert.Equal(ECharacterState.Stopped, Hero.State);
            // The hips end between 0 and 1 in height.
            Assert.InRange(Hips.y, 0, 1);
            Assert.Equal((long)Hero.DistanceReached, PlayerProfile.TotalDistance);
        }

        [Fact]
        public void After_a_level_up_the_progress_bar_shows_the_run_on_the_new_scale()
        {
            StartPlaying();
            Launch();
            Land();
            var bar = GUIManager.Instance.HeaderScreen.ProgressBar;
            // The first run already passes a level, so the fill uses the new level's MaxValue: 300
            // m on a 400 max gives 0.75.
            Assert.True(PlayerProfile.CurrentLevel > 0);
            Assert.Equal((long)Hero.DistanceReached / (float)bar.MaxValue, ((UnityEngine.UI.Image)bar.Get("image")).fillAmount, 3);
            // The best and current pointers sit at the same x, because this run is the best.
            Assert.Equal(((Component)bar.Get("bestPointer")).GetComponent<RectTransform>().anchoredPosition.x, ((Component)bar.Get("currentPointer")).GetComponent<RectTransform>().anchoredPosition.x);
        }

        [Fact]
        public void A_run_that_reaches_the_side_border_is_turned_back_and_still_ends()
        {
            StartPlaying(speed: 40);
            // Taps at the gauge's extreme, |deltaX| of at least 0.995 or after 200 frames, for the
            // widest sideways launch.
            for (var i = 0; i < 200 && Mathf.Abs(Character.deltaX) < 0.995f; i++) Engine.Frame();
            Run("tap");
            // The side is noted once the hips pass x 125. At rest the hips must lie within 130 and
            // the root within 200 of centre, on that same side.
            WaitUntil(() => Mathf.Abs(Hips.x) > 125);
            var side = Mathf.Sign(Hips.x);
            WaitUntil(() => Hero.State == ECharacterState.Stopped);
            Assert.InRange(side * Hips.x, 0, 130);
            Assert.InRange(side * Hero.transform.position.x, 0, 200);
            Land();
        }

        [Fact]
        public void Collect_pays_the_reward_resets_the_world_once_and_the_next_run_launches()
        {
            StartPlaying();
            // Clicks are zeroed so that exactly one counted click per Collect can be checked.
            AdmobManager.TotalClicks = 0;
            var resets = 0;
            using (RewardPopup.Reset.Subscribe(_ => resets++))
            {
                for (var run = 1; run <= 2; run++)
                {
                    Launch();
                    Land();
                    // The expected balance is taken before the click, from the reward shown.
                    var soft = PlayerProfile.SoftCurrency + Reward;
                    var clicks = AdmobManager.TotalClicks;
                    Run("click Collect");
                    Assert.Equal(soft, PlayerProfile.SoftCurrency);
                    Assert.Equal(clicks + 1, AdmobManager.TotalClicks);
                    // Right after Collect the state is Complete. Within two seconds one reset per
                    // run leaves the character Idle at (0, 1, 0), with taps and bomb holder
                    // restored and the camera back near z 0.
                    Assert.Equal(ECharacterState.Complete, Hero.State);
                    Wait(2);
                    Assert.Equal(run, resets);
                    Assert.True(Branding);
                    Assert.Equal(ECharacterState.Idle, Hero.State);
                    Assert.InRange(Vector3.Distance(new Vector3(0, 1, 0), Hero.transform.position), 0, 0.01f);
                    Assert.False(Hero.bzRagdoll.IsRagdolled);
                    Assert.Equal(GameConstants.MaxTaps, Hero.remainingTap);
                    Assert.True(((GameObject)Hero.Get("bombRoot")).activeSelf);
                    Assert.InRange(Camera.main.transform.position.z, -20, 20);
                }
            }
            Launch();
            Assert.Equal(ECharacterState.PreLaunch, Hero.State);
            // Two collected runs plus this launch make three launches.
            Assert.Equal(3, PlayerProfile.LaunchCount);
        }

        [Theory]
        [InlineData("close", 2f)]
        [InlineData("dismiss", 0f)]
        [InlineData("off", 0f)]
        public void Collect_with_video_pays_the_reward_times_the_multiplier_only_when_watched(string video, float multiplier)
        {
            StartPlaying();
            Launch();
            Land();
            // Closing the video pays double the reward. Dismissing it or having video off pays
            // nothing, and leaves the popup up with the character Stopped.
            var soft = PlayerProfile.SoftCurrency + (long)(Reward * multiplier);
            Run("video " + video, "click CollectWithVideo", "wait 2");
            Assert.Equal(soft, PlayerProfile.SoftCurrency);
            Assert.Equal(multiplier == 0, PopupShown("RewardPopup"));
            Assert.Equal(multiplier == 0 ? ECharacterState.Stopped : ECharacterState.Idle, Hero.State);
        }

        [Fact]
        public void Tiles_are_laid_ahead_hidden_behind_and_relaid_on_reset()
        {
            StartPlaying(speed: 40);
            var generator = Object.FindObjectOfType<EnvironmentGenerator>();
            // Twelve blocks are loaded and five are active at start, in the listed order.
            Assert.Equal(12, generator.loaded.Count);
            Assert.Equal("W01T00 W01T01 W01T02 W02T01 W02T02", string.Join(" ", generator.loaded.Where(b => b.gameObject.activeSelf).Select(b => b.Name)));
            Launch();
            WaitUntil(() => Hips.z > 1000);
            var active = generator.loaded.Where(b => b.gameObject.activeSelf).Select(b => b.transform.position.z).OrderBy(z => z).ToList();
            // Block z plus 150 is compared with the hips: the nearest active block is within 260
            // behind them, the farthest 1300 to 1700 ahead, and the next line checks that blocks
            // are 300 apart.
            Assert.InRange(active[0] + 150, Hips.z - 260, Hips.z);
            Assert.InRange(active.Last() + 150, Hips.z + 1300, Hips.z + 1700);
            Assert.All(active.Skip(1), z => Assert.Contains(z - 300, active));
            WaitUntil(() => Hero.State == ECharacterState.Stopped);
            Land();
            Run("click Collect", "wait 2");
            // After reset the first five blocks are laid again from z 135, every 300, all active.
            Assert.Equal(new float[] { 135, 435, 735, 1035, 1335 }, generator.loaded.Take(5).Select(b => b.transform.position.z));
            Assert.All(generator.loaded.Take(5), b => Assert.True(b.gameObject.activeSelf));
        }

        [Fact]
        public void A_track_of_one_world_is_relaid_on_reset()
        {
            StartPlaying();
            var generator = Object.FindObjectOfType<EnvironmentGenerator>();
            ((WorldGenerationSetConfig)generator.Get("_config")).Worlds.RemoveRange(1, 3);
            Launch();
            Land();
            Run("click Collect", "wait 2");
            Assert.Equal(ECharacterState.Idle, Hero.State);
            Assert.Contains(generator.loaded, b => b.Name == "W01T00" && b.gameObject.activeSelf);
        }

        [Fact]
        public void The_sequential_and_dummy_generators_lay_their_blocks()
        {
            StartPlaying();
            // The dummy generator lays six grounds with four obstacles in all: one on each ground
            // except those at z 0.
            var grounds = GameObject.Find("DummyWorldGenerator").transform.Cast<Transform>().ToList();
            Assert.Equal(6, grounds.Count);
            Assert.Contains(grounds, g => g.position == new Vector3(-3100, 0, 200));
            Assert.Equal(4, grounds.Sum(g => g.GetComponentsInChildren<Obstacle>().Length));
            Assert.All(grounds, g => Assert.Equal(g.position.z == 0 ? 0 : 1, g.GetComponentsInChildren<Obstacle>().Length));

            var generator = Object.FindObjectOfType<WorldGeneratorSequential>();
            var player = new GameObject("Player").transform;
            player.position = new Vector3(3000, 0, 0);
            // Given a player at x 3000, the sequential generator lays five blocks at that x, from
            // z -50 in steps of 300.
            generator.InitPlayer(player);
            generator.LoadWorld(Resources.Load<WorldDefData>("Environment/WorldDef"));
            var blocks = generator.GetComponentsInChildren<WorldTileBlock>().OrderBy(b => b.transform.position.z).ToList();
            Assert.Equal(new float[] { -50, 250, 550, 850, 1150 }, blocks.Select(b => b.transform.position.z));
            Assert.All(blocks, b => Assert.Equal(3000, b.transform.position.x));
            // With the player moved to z 1000, blocks behind are dropped and more are laid ahead,
            // up to 2350.
            player.position = new Vector3(3000, 0, 1000);
            Wait(0.1f);
            Assert.Equal(new float[] { 850, 1150, 1450, 1750, 2050, 2350 }, generator.GetComponentsInChildren<WorldTileBlock>().Select(b => b.transform.position.z).OrderBy(z => z));

            // Loaded again with limits, it lists only its new blocks, laid from the start z to the end.
            generator.LoadWorld(Resources.Load<WorldDefData>("Environment/WorldDef"), 1000, 600, -1000);
            Assert.Equal(new float[] { 1150, 1450, 1750 }, ((List<WorldTileBlock>)generator.Get("_generatedBlocks")).Select(b => b.transform.position.z));
        }
    }
}
