/*
 * Checks ability upgrades, the free-ability offer, chest gifts, rewarded videos, banners,
 * interstitials and the debug options through host commands and the profile's currencies and
 * levels. "video close" lets the next rewarded video be watched to the end, "video dismiss" has it
 * skipped, and "video off" and "video on" remove and restore the video. ResetRun fires
 * RewardPopup.Reset and waits, so a test can step through runs without playing them. Find, Text
 * and Shown look objects up by name, inactive ones included.
 */
using System;
using System.Linq;
using System.Reflection;
using Abilities;
using Admob;
using BombIt;
using Host;
using PlayerControl;
using SpilGames.Unity;
using SRDebugger.Internal;
using TMPro;
using UI;
using UI.Notification;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Ability upgrades, the free ability and gift, ads and the debug options.</summary>
    public class UpgradeAndAdsTests : GameTest
    {
        /// <summary>A player past the first-run tutorial, with the given balance.</summary>
        private void StartPlayed(long soft = 0) => StartPastTutorial(() => PlayerProfile.AddSoftCurrency(soft));

        /// <summary>
        /// First returns the first match, so when names repeat the one found first wins, and no
        /// match throws.
        /// </summary>
        private static T Find<T>(string name) where T : Component =>
            Object.FindObjectsOfType(typeof(T), true).Cast<T>().First(c => c.name == name);

        /// <summary>
        /// Looks through every TextMeshProUGUI label under the named parent, inactive ones too.
        /// </summary>
        private static string Text(string parent, string name) =>
            Find<Transform>(parent).GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name).text;

        /// <summary>
        /// activeInHierarchy is used, so an object under a hidden parent counts as hidden.
        /// </summary>
        private static bool Shown(string name) => Find<Transform>(name).gameObject.activeInHierarchy;



        /// <summary>What the game fires once a collected reward has been put away.</summary>
        private void ResetRun()
        {
            RewardPopup.Reset.Fire();
            // The 1.5-second wait gives the game time to handle the reset before the next step.
            Wait(1.5f);
        }

        [Fact]
        public void A_tab_shows_its_upgrade_and_the_upgrade_button_buys_it_for_the_next_launch()
        {
            StartPlayed(250);
            var changes = 0;
            // Counts AbilityDataChanged signals; one purchase must raise exactly one.
            using var changed = PlayerProfile.AbilityDataChanged.Subscribe(_ => changes++);
            Assert.True(Badge("BombsTab"));
            Assert.False(Badge("SpeedTab"));

            Run("click BombsTab");
            // The sprite names tell which tab is active.
            Assert.Equal("BombsTabActive", Find<Image>("BombsTab").sprite.name);
            Assert.Equal("SpeedTabDefault", Find<Image>("SpeedTab").sprite.name);
            Assert.Equal("+10% bomb power", Text("Ability", "Description"));
            Assert.Equal(("LVL 1", "$150"), (Text("Upgrade", "Level"), Text("Upgrade", "Price")));

            // Bombs (id "bouncing") costs $150 at level 0. Buying it leaves 250 − 150 = 100 and
            // moves the price to $240.
            Run("click Upgrade");
            Assert.Equal((100L, 1, 1), (PlayerProfile.SoftCurrency, PlayerProfile.GetUpgradeLevel("bouncing"), changes));
            Assert.Equal("+20% bomb power", Text("Ability", "Description"));
            Assert.Equal(("LVL 2", "$240"), (Text("Upgrade", "Level"), Text("Upgrade", "Price")));
            Assert.True(Badge("SpeedTab"));

            // Speed's first level costs the remaining 100 and leaves 0. The bombs badge then goes,
            // and Upgrade is disabled at $240.
            Run("click SpeedTab", "click Upgrade");
            Assert.Equal((0L, 1), (PlayerProfile.SoftCurrency, PlayerProfile.GetUpgradeLevel("speed")));
            Assert.False(Badge("BombsTab"));
            Assert.False(Find<Button>("Upgrade").interactable);

            StartGame();
            Assert.Equal((1, 1), (PlayerProfile.GetUpgradeLevel("speed"), PlayerProfile.GetUpgradeLevel("bouncing")));
            Run("tap", "wait 1");
            // After the restart, speed level 1 makes launchPower 5% above 35, checked to three
            // decimals.
            Assert.Equal(35f * 1.05f, (float)Character.Instance.Get("launchPower"), 3);
        }

        /// <summary>
        /// bouncing goes from 150 to 240, a factor of 1.6, so level 3 costs 150 × 1.6³ = 614.4,
        /// shown as $614. speed starts at 100, and 100 × 1.5² = 225.
        /// </summary>
        [Theory]
        [InlineData("SpeedTab", "speed", 2, 225)]
        [InlineData("BombsTab", "bouncing", 3, 614)]
        public void The_price_is_the_start_price_times_the_multiplier_to_the_level_and_a_short_balance_cannot_pay_it(string tab, string id, int level, long price)
        {
            // The upgrades are bought through the profile, so the balance stays one short of the
            // next price.
            StartPlayed(price - 1);
            for (var i = 0; i < level; i++) PlayerProfile.UpgradeAbility(id);

            Run("click " + tab);
            Assert.Equal("$" + price, Text("Upgrade", "Price"));
            // One short, the button is disabled and a click changes nothing.
            Assert.False(Find<Button>("Upgrade").interactable);
            Run("click Upgrade");
            Assert.Equal(level, PlayerProfile.GetUpgradeLevel(id));

            // With the exact price the level is bought and 0 is left.
            PlayerProfile.AddSoftCurrency(1);
            Run("click Upgrade");
            Assert.Equal((0L, level + 1), (PlayerProfile.SoftCurrency, PlayerProfile.GetUpgradeLevel(id)));
        }

        [Fact]
        public void After_three_resets_with_a_video_an_ability_is_offered_and_a_watched_video_upgrades_it()
        {
            StartPlayed();
            // Three resets with a video available make the offer.
            for (var i = 0; i < 3; i++) ResetRun();
            var offered = FreeAbilityGenerator.GeneratedReward;
            Assert.NotNull(offered);

            Run("click " + offered.Name + "Tab");
            // On the offered ability's tab the video button replaces the upgrade button.
            Assert.False(Shown("Upgrade"));
            Assert.True(Shown("UpgradeVideo") && Find<Button>("UpgradeVideo").interactable);
            // A watched video upgrades the ability for free, tracks freeAbilityUpgrade once, ends
            // the offer and brings Upgrade back.
            Run("click UpgradeVideo");

            Assert.Equal(1, PlayerProfile.GetUpgradeLevel(offered.Id));
            Assert.Equal(1, Tracked("freeAbilityUpgrade"));
            Assert.Null(FreeAbilityGenerator.GeneratedReward);
            Assert.True(Shown("Upgrade"));
        }

        [Fact]
        public void Resets_without_a_video_do_not_count_towards_the_offer()
        {
            StartPlayed();
            // Resets made with no video available do not count.
            Run("video off");
            for (var i = 0; i < 3; i++) ResetRun();
            Assert.Null(FreeAbilityGenerator.GeneratedReward);

            // After the video returns the count starts from zero: two resets make no offer, and
            // the third does.
            Run("video on", "wait 5");
            for (var i = 0; i < 2; i++) ResetRun();
            Assert.Null(FreeAbilityGenerator.GeneratedReward);
            ResetRun();
            Assert.NotNull(FreeAbilityGenerator.GeneratedReward);
        }

        [Fact]
        public void A_skipped_video_keeps_the_offer_and_an_unused_offer_ends_after_its_duration()
        {
            StartPlayed();
            for (var i = 0; i < 3; i++) ResetRun();
            var offered = FreeAbilityGenerator.GeneratedReward;
            // A skipped video grants nothing and keeps the same offer.
            Run("click " + offered.Name + "Tab", "video dismiss", "click UpgradeVideo");
            Assert.Equal(0, PlayerProfile.GetUpgradeLevel(offered.Id));
            Assert.Same(offered, FreeAbilityGenerator.GeneratedReward);

            // The offer outlives one more reset and ends at the second, after which its tab shows
            // Upgrade again.
            ResetRun();
            Assert.Same(offered, FreeAbilityGenerator.GeneratedReward);
            ResetRun();
            Assert.Null(FreeAbilityGenerator.GeneratedReward);
            Run("click " + offered.Name + "Tab");
            Assert.True(Shown("Upgrade"));
            Assert.False(Shown("UpgradeVideo"));
        }

        [Fact]
        public void A_skipped_upgrade_video_pays_nothing_when_a_later_video_is_watched_for_something_else()
        {
            StartPlayed();
            for (var i = 0; i < 3; i++) ResetRun();
            var offered = FreeAbilityGenerator.GeneratedReward;
            // The skipped upgrade video is not paid out by the video watched later through
            // RewardedVideoBtn.
            Run("click " + offered.Name + "Tab", "video dismiss", "click UpgradeVideo", "video close", "click RewardedVideoBtn");
            Assert.Equal(0, PlayerProfile.GetUpgradeLevel(offered.Id));

            // A collected chest opens the gift tab. Skipping its video and then watching another
            // still pays no currency.
            PlayerProfile.ChestCollected.Fire(true);
            Wait(0.1f);
            Run("video dismiss", "click UpgradeVideo", "video close", "click RewardedVideoBtn");
            Assert.Equal((0L, 0L), (PlayerProfile.SoftCurrency, PlayerProfile.HardCurrency));
        }

        [Fact]
        public void The_shown_tab_follows_the_offer_when_it_is_made_and_when_it_runs_out()
        {
            StartPlayed();
            for (var i = 0; i < 2; i++) ResetRun();
            UnityEngine.Random.InitState(1); // the offer falls on the tab shown at start
            ResetRun();
            // The active tab's ability is the offer, so that tab shows the video button in place
            // of Upgrade.
            Assert.Same(BottomPanel.ActiveTab.AbilityData, FreeAbilityGenerator.GeneratedReward);
            Assert.True(Shown("UpgradeVideo") && !Shown("Upgrade"));

            // Two more resets end the offer, and the same tab returns to Upgrade.
            for (var i = 0; i < 2; i++) ResetRun();
            Assert.True(Shown("Upgrade") && !Shown("UpgradeVideo"));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(25)]
        public void A_collected_chest_opens_the_gift_tab_whose_video_gives_a_gift_scaled_by_the_levels(int levels)
        {
            StartPlayed();
            // Upgrades alternate between speed and bouncing, so 25 gives 13 and 12.
            for (var i = 0; i < levels; i++) PlayerProfile.UpgradeAbility(i % 2 == 0 ? "speed" : "bouncing");
            // Every ten levels make one step: 25 / 10 = 2 in integer division.
            var steps = levels / 10;
            // The three gifts are 100 or 300 soft doubled per step, or 10 hard plus 5 per step.
            // With 25 levels that is 400 or 1200 soft, or 20 hard.
            var gifts = new[] { (100L << steps, 0L), (300L << steps, 0L), (0L, 10L + 5 * steps) };
            // A fixed seed makes the six gift draws repeatable.
            UnityEngine.Random.InitState(3);
            var kinds = 0;
            for (var i = 0; i < 6; i++)
            {
                PlayerProfile.ChestCollected.Fire(true);
                Wait(0.1f);
                Assert.Equal("GiftTab", BottomPanel.ActiveTab.name);
                Assert.True(Shown("GiftTab") && Shown("UpgradeVideo"));
                var (soft, hard) = (PlayerProfile.SoftCurrency, PlayerProfile.HardCurrency);
                Run("click UpgradeVideo");
                var gift = (PlayerProfile.SoftCurrency - soft, PlayerProfile.HardCurrency - hard);
                // Each video pays exactly one of the three gifts, measured as the change in both
                // balances.
                Assert.Contains(gift, gifts);
                // Bit 1 marks a soft gift and bit 2 a hard one, so 3 at the end means both kinds
                // came up in six draws.
                kinds |= gift.Item1 > 0 ? 1 : 2;
                // The gift tab is gone once its video has paid.
                Assert.False(Shown("GiftTab"));
            }
            Assert.Equal(3, kinds);
        }

        [Fact]
        public void A_run_reward_is_paid_once_and_only_for_a_video_watched_for_it()
        {
            StartPlayed();
            var resets = 0;
            using var counting = RewardPopup.Reset.Subscribe(_ => resets++);
            // In the first run, CollectWithVideo with a skipped video pays nothing. Collect then
            // takes the plain reward and ends the run with one reset.
            Run("tap", "wait 40", "video dismiss", "click CollectWithVideo", "click Collect", "wait 2");
            var soft = PlayerProfile.SoftCurrency;
            // A video watched later through RewardedVideoBtn adds nothing to that run.
            Run("video close", "click RewardedVideoBtn", "wait 2");
            Assert.Equal((soft, 1), (PlayerProfile.SoftCurrency, resets));

            Run("tap", "wait 40", "video dismiss", "click CollectWithVideo");
            // RewardMultiplied holds the video reward after one leading character, which is
            // dropped before parsing.
            soft += long.Parse(Text("RewardPopup", "RewardMultiplied").Substring(1));
            // With the video watched after one skip, CollectWithVideo pays that amount once, and
            // the second reset follows.
            Run("video close", "click CollectWithVideo", "wait 2");
            Assert.Equal((soft, 2), (PlayerProfile.SoftCurrency, resets));
        }

        [Fact]
        public void The_banner_shows_from_the_set_launch_count_on_and_the_cancel_button_hides_it()
        {
            // The first two starts request no banner, even with BannerBtn.
            StartGame();
            Run("click BannerBtn");
            StartGame();
            Run("click BannerBtn");
            Assert.False(Spil.Instance.BannerRequested);

            // The third start shows the banner, and BannerCancelBtn hides it.
            StartGame();
            Run("click BannerBtn");
            Assert.True(Spil.Instance.BannerShown);
            Run("click BannerCancelBtn");
            Assert.False(Spil.Instance.BannerShown);
        }

        [Fact]
        public void An_interstitial_fires_on_the_click_after_the_limit_once_its_timer_has_run()
        {
            StartPlayed();
            // Calls made before the timer has run count no clicks and fire nothing.
            for (var i = 0; i < 4; i++) AdmobManager.DoInterstitial();
            Assert.Equal((0, 0), (Tracked("playerDies"), AdmobManager.TotalClicks));

            // A run outlasts the timer; its collect is a click, and so is each call below.
            Run("tap", "wait 40", "click Collect");
            // The collect is the first counted click.
            Assert.Equal(1, AdmobManager.TotalClicks);
            for (var i = 0; i < 2; i++) AdmobManager.DoInterstitial();
            Assert.Equal(0, Tracked("playerDies"));
            // Two calls bring the count to 3. The fourth counted click fires the interstitial,
            // tracked as playerDies, and the click right after it fires nothing more.
            AdmobManager.DoInterstitial();
            Assert.Equal(1, Tracked("playerDies"));
            Run("click InterstitialBtn");
            Assert.Equal(1, Tracked("playerDies"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void No_ads_players_and_subscribers_get_no_banner_and_no_interstitial(bool noAds)
        {
            StartPlayed();
            // No-ads is set through ChangeAdsStatus with HideIntrusive, and the subscription
            // through SetSubscriptionStatus. The restart then starts the game with either one.
            if (noAds) PlayerProfile.ChangeAdsStatus(AdsDisplayStatus.HideIntrusive);
            else PlayerProfile.SetSubscriptionStatus(SubscriptionStatus.Purchased, true);
            StartGame();
            Run("click BannerBtn", "wait 30");
            for (var i = 0; i < 5; i++) AdmobManager.DoInterstitial();
            // Thirty seconds and five calls still give no banner request, no interstitial and no
            // counted click.
            Assert.False(Spil.Instance.BannerShown || Spil.Instance.BannerRequested);
            Assert.Equal((0, 0), (Tracked("playerDies"), AdmobManager.TotalClicks));
        }

        [Fact]
        public void A_rewarded_video_is_requested_again_after_it_ends_and_one_asked_for_with_none_loaded_shows_the_no_video_popup_and_reloads_five_seconds_later()
        {
            StartPlayed();
            var closed = 0;
            // Counts RewardedVideoClosed signals.
            using var dismissed = AdmobManager.RewardedVideoClosed.Subscribe(_ => closed++);
            Run("video dismiss", "click RewardedVideoBtn");
            // A skipped video still closes once, and a new one is available right away.
            Assert.Equal(1, closed);
            Assert.True(AdmobManager.IsVideoAvailable);
            Assert.False(Shown("NoVideoRoot"));

            // Asking for a video when none is loaded shows the no-video popup.
            Run("video off", "click RewardedVideoBtn");
            Assert.True(Shown("NoVideoRoot"));
            Assert.False(AdmobManager.IsVideoAvailable);
            // The reload comes five seconds later: not yet at 4.5 s, done by 5.1 s.
            Run("video on", "wait 4.5");
            Assert.False(AdmobManager.IsVideoAvailable);
            Wait(0.6f);
            Assert.True(AdmobManager.IsVideoAvailable);
            // Only the first request played a video.
            Assert.Equal(1, Log.Count(l => l.StartsWith("[Spil] rewarded video played")));
        }

        [Fact]
        public void The_debug_options_add_currency_clear_the_prefs_and_capture_a_screenshot()
        {
            StartPlayed();
            // The debug options add 100000 soft and 100 hard, which are checked after a restart.
            SROptions.Current.AddSoftCurrency();
            SROptions.Current.AddHardCurrency();
            StartGame();
            Assert.Equal((100000L, 100L), (PlayerProfile.SoftCurrency, PlayerProfile.HardCurrency));

            // admob_GameSession is 2 at this point. Clearing the prefs removes the key, and the
            // next start reads it back as 0.
            Assert.Equal(2, PlayerPrefs.GetInt("admob_GameSession"));
            SROptions.Current.ClearPlayerPrefs();
            Assert.False(PlayerPrefs.HasKey("admob_GameSession"));
            StartGame();
            Assert.Equal(0, PlayerPrefs.GetInt("admob_GameSession"));

            // Cleared first so the check sees the new capture, not an earlier one.
            BugReportScreenshotUtil.ScreenshotData = null;
            MainThreadDispatcher.StartCoroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
            Wait(0.1f);
            var png = BugReportScreenshotUtil.ScreenshotData;
            // Checks the capture's fixed eight-byte header.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png.Take(8));
            // Bytes 16 to 19 and 20 to 23 are each read as a big-endian 32-bit number, and they
            // must equal the screen width and height.
            Assert.Equal(Screen.width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(Screen.height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }
    }
}
