/*
 * Drives the daily bonus through the host's commands. Each test starts a player past the tutorial,
 * and may first put a last-use time into the cooldown's save file. It then opens the mini-game,
 * drops the ball and reads the popups' texts, the tracked events, the soft currency and that file.
 * The cooldown is checked by reading the file back as a long of Unix milliseconds, the form
 * StartPlayer writes. Now is the device clock, so before/Now pairs bracket any time the game saves
 * during a command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using PlayerControl;
using SpilGames.Unity;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The daily mini-game, its reward popup and its cooldown.</summary>
    public class DailyTests : GameTest
    {
        /// <summary>
        /// A day in milliseconds: the cooldown the first test sees as 23:59:5x left right after a
        /// claim. The theory data set last uses relative to it.
        /// </summary>
        private const long Timer = 86400000;

        private string DataFile => Path.Combine(SaveFolder, "Persistence", "DData.dat");
        /// <summary>
        /// BitConverter reads the first eight bytes in machine byte order, matching
        /// BitConverter.GetBytes in StartPlayer; ReadAllBytes throws if the file is not there yet.
        /// </summary>
        private long LastUsed => BitConverter.ToInt64(File.ReadAllBytes(DataFile));
        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        /// <summary>
        /// Reads the mini-game's private ball object, so it is only used while the mini-game is
        /// open.
        /// </summary>
        private static Transform Ball => ((GameObject)Object.FindObjectOfType<MiniGameMg1>().Get("ball")).transform;
        private static bool GuiShown => GUIManager.Instance.GUIRoot.activeSelf;
        private static string Text(string popup, string name) => GameObject.Find(popup + "Panel").transform.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>A player past the tutorial; the cooldown's save holds the given last use, if any.</summary>
        private void StartPlayer(long? lastUsed = null) =>
            StartPastTutorial(beforeAccept: () => { if (lastUsed != null) File.WriteAllBytes(DataFile, BitConverter.GetBytes(lastUsed.Value)); });

        /// <summary>Opens the mini-game, drops the ball after the given swing and lets it land.</summary>
        private void Play(float swing)
        {
            Run("click DailyBonus");
            // The swing time decides where the ball is when it is dropped. The three seconds after
            // the tap let it land before the reward popup is read.
            Wait(swing);
            Run("tap");
            Wait(3);
        }

        [Fact]
        public void The_daily_bonus_plays_the_mini_game_and_a_claim_pays_its_zone_counts_once_and_starts_the_cooldown()
        {
            StartPlayer();
            Assert.True(Badge("DailyBonus"));

            Run("click DailyBonus");
            Assert.True(Tracked("miniGameStart") > 0);
            Assert.False(GuiShown);
            // Samples x ten times a second for 2.5 seconds. Assert.Equal with a precision rounds
            // both values, so the swing must peak at 4 to two decimals and end at -2 when rounded
            // to a whole number.
            var xs = new List<float>();
            for (var i = 0; i < 25; i++)
            {
                Wait(0.1f);
                xs.Add(Ball.position.x);
            }
            Assert.Equal(4f, xs.Max(), 2);
            Assert.Equal(-2f, xs.Last(), 0);
            // A second tap right after the first must not drop or pay again; the single plain
            // payout below shows it.
            Run("tap", "tap");
            Wait(3);
            // Three seconds after the drop, a local y below -7 shows the ball has fallen.
            Assert.True(Ball.localPosition.y < -7);

            Assert.True(PopupShown("DailyRewardPopUp"));
            Assert.Equal("$250", Text("DailyRewardPopUp", "Reward"));
            // With no reward yet taken without a video, the video offer shows twice the plain 250.
            Assert.Equal("$500", Text("DailyRewardPopUp", "RewardMultiplied"));
            var before = Now;
            Run("click Claim");
            // Claim pays the plain 250 and raises the count of rewards taken without a video to 1;
            // this count feeds the multiplier tested below.
            Assert.Equal((250L, 1), (PlayerProfile.SoftCurrency, PlayerPrefs.GetInt("rewardsWithoutVideo")));
            Assert.InRange(LastUsed, before, Now);
            Assert.True(GuiShown);
            Assert.False(PopupShown("DailyRewardPopUp"));
            Wait(0.1f);
            Assert.False(Badge("DailyBonus"));

            Run("click DailyBonus");
            Assert.True(PopupShown("DailyRewardTimePopUp"));
            // A claim seconds ago leaves just under a day, so the text starts with 23:59:5.
            Assert.StartsWith("23:59:5", Text("DailyRewardTimePopUp", "TimeLeft"));
            var shown = Text("DailyRewardTimePopUp", "TimeLeft");
            System.Threading.Thread.Sleep(1100); // the countdown follows the device clock
            Wait(0.1f);
            // The texts are fixed-width HH:MM:SS, so an ordinal comparison orders them by time.
            // After the real 1.1-second sleep, the shown time must be smaller.
            Assert.True(string.CompareOrdinal(Text("DailyRewardTimePopUp", "TimeLeft"), shown) < 0);
            Run("click Back");
            Assert.False(PopupShown("DailyRewardTimePopUp"));
            Assert.True(GuiShown);

            // The privacy policy accepted again reloads the game scene; the saved claim stays.
            Run("click SettingsButton", "wait 0.5", "click PrivacySettings", "accept", "wait 3");
            Assert.InRange(LastUsed, before, Now);
        }

        /// <summary>
        /// elapsed is how long ago the bonus was last used. A day minus 3,690,000 ms leaves 3,690
        /// s, that is 1 h 1 min 30 s, shown as 01:01:30, of which the leading part is checked. A
        /// day plus one minute means the cooldown is over and the time shows 00:00:00.
        /// </summary>
        [Theory]
        [InlineData(Timer - 3690000, false, "01:01:")]
        [InlineData(Timer + 60000, true, "00:00:00")]
        public void The_saved_last_use_decides_the_cooldown_and_the_time_left(long elapsed, bool available, string timeLeft)
        {
            StartPlayer(Now - elapsed);
            Assert.Equal(available, Badge("DailyBonus"));

            Run("click DailyBonus");
            Assert.Equal(available, Tracked("miniGameStart") > 0);
            Assert.Equal(!available, PopupShown("DailyRewardTimePopUp"));
            Assert.Equal(available, GameObject.Find("DropBall") != null);
            // The time text is checked in both cases, so the time popup's component is found even
            // when the mini-game opens instead.
            Assert.StartsWith(timeLeft, ((TMP_Text)Object.FindObjectOfType<DailyReward.DailyRewardTimePopUp>().Get("_timeText")).text);
        }

        [Fact]
        public void During_the_cooldown_only_a_watched_video_gives_another_try()
        {
            // One second after the last use, nearly the whole day of cooldown is left.
            var used = Now - 1000;
            StartPlayer(used);
            // A dismissed video gives no skip: the time popup stays and no miniGameTimerSkip is
            // tracked.
            Run("click DailyBonus", "video dismiss", "click GetItNow");
            Assert.True(PopupShown("DailyRewardTimePopUp"));
            Assert.Equal(0, Tracked("miniGameTimerSkip"));

            // A watched video resets the saved last use to 0 and opens the mini-game at once. The
            // claim then saves a time later than the one set up.
            Run("video close", "click GetItNow");
            Assert.True(Tracked("miniGameTimerSkip") > 0);
            Assert.Equal(0, LastUsed);
            Assert.False(PopupShown("DailyRewardTimePopUp"));
            Run("tap");
            Wait(3);
            Run("click Claim");
            Assert.True(LastUsed > used);
        }

        [Fact]
        public void A_claim_with_a_watched_video_pays_once_times_the_multiplier_even_after_a_skipped_one()
        {
            StartPlayer();
            // Three rewards taken without a video make the multiplier x3.5, so a video claim pays
            // 250 x 3.5 = 875 and resets the count to 0.
            PlayerPrefs.SetInt("rewardsWithoutVideo", 3);
            Play(2.5f);
            Assert.Equal("x3.5", Text("DailyRewardPopUp", "Multiplier"));

            // A dismissed video pays nothing and leaves the popup up for another try.
            Run("video dismiss", "click ClaimWithVideo");
            Assert.Equal(0, PlayerProfile.SoftCurrency);
            Run("video close", "click ClaimWithVideo");
            Assert.Equal(875, PlayerProfile.SoftCurrency);
            Assert.Equal(0, PlayerPrefs.GetInt("rewardsWithoutVideo"));
            Assert.True(LastUsed > 0);
            Assert.True(GuiShown);
        }

        [Fact]
        public void With_no_video_claim_with_video_is_refused_and_a_later_video_pays_nothing_more()
        {
            StartPlayer();
            // With videos off, the host reports ClaimWithVideo as not interactable instead of
            // clicking it.
            Run("video off");
            Play(2.5f);
            Run("click ClaimWithVideo");
            Assert.Contains("click ClaimWithVideo: not interactable", Output.ToString());
            Run("click Claim", "video on", "wait 6");
            Admob.AdmobManager.ShowRewardedVideo.Fire(); // a video watched later, for another reward
            // Currency staying at the plain 250 shows the popup's video offer no longer pays once
            // the reward is claimed.
            Assert.Equal(250, PlayerProfile.SoftCurrency);
        }

        [Fact]
        public void Offline_the_device_clock_stands_in_for_server_time()
        {
            StartPlayer();
            // Only the device's network is cut. The claim still pays and saves a last use inside
            // the device-time window, and the next click meets the cooldown.
            Run("online off");
            Play(2.5f);
            var before = Now;
            Run("click Claim");
            Assert.Equal(250, PlayerProfile.SoftCurrency);
            Assert.InRange(LastUsed, before, Now);

            Run("click DailyBonus");
            Assert.True(PopupShown("DailyRewardTimePopUp"));
        }

        [Theory]
        [InlineData(0.1f, 3)]
        [InlineData(0.9f, 5)]
        [InlineData(2.9f, 1)]
        public void The_zone_the_ball_stops_in_gives_its_reward_from_the_settings(float swing, int zone)
        {
            StartPlayer();
            // Zone rewards become 11, 22, 33, 44 and 55, so the shown reward names the zone: a
            // 0.9-second swing stops in zone 5 and shows $55.
            for (var i = 1; i <= 5; i++) Spil.Instance.SetFirebaseRemoteConfigValue("dailyZone" + i, (i * 11).ToString());
            Play(swing);
            Assert.Equal("$" + zone * 11, Text("DailyRewardPopUp", "Reward"));
        }
    }
}
