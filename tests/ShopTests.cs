/*
 * Drives the running game through text commands and checks the shop, VIP subscription and settings
 * screens against the player profile, the ad banner and the audio mixer. Click, Buttons and Text
 * read the game back: Click sends each click followed by a half-second wait and fails on any
 * output, Buttons lists the names the host reports, and Text reads a TextMeshPro label by its
 * object name. A purchase is declined and logged as "failed: PaymentDeclined" unless
 * UnityPurchasing.PurchasesPaid is set first. The "online off" command stops every store button
 * and link from acting, even with a paying store.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using Host;
using PlayerControl;
using SpilGames.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The shop, the VIP subscription screen, the settings screen and the store behind them.</summary>
    public class ShopTests : GameTest
    {

        /// <summary>A touch that must reach its button.</summary>
        private void Click(params string[] names)
        {
            foreach (var name in names)
            {
                // before marks where this click's text starts in the shared Output buffer. The
                // substring after it must be empty, so any message the host writes for the click
                // or the wait fails the test at that name.
                var before = Output.ToString().Length;
                Run("click " + name, "wait 0.5");
                Assert.Equal("", Output.ToString().Substring(before));
            }
        }

        /// <summary>
        /// Output keeps earlier listings, so only the last line starting with "buttons:" counts.
        /// Its first token is the prefix itself and is skipped, and Trim strips a trailing '\r'.
        /// For "buttons: ShopButton SettingsButton" the result is { "ShopButton", "SettingsButton"
        /// }.
        /// </summary>
        private string[] Buttons()
        {
            Run("buttons");
            return Output.ToString().Split('\n').Last(l => l.StartsWith("buttons:")).Split(' ').Skip(1).Select(b => b.Trim()).ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too, so a label on a closed screen can still be read.
        /// Single throws when no label, or more than one label, carries the name.
        /// </summary>
        private static string Text(string name) => Object.FindObjectsOfType(typeof(TMP_Text), true).Cast<TMP_Text>().Single(t => t.name == name).text;

        /// <summary>
        /// Get reads the screen's ActiveNow member, and the cast throws if it is not a bool.
        /// </summary>
        private static bool Shown(ParentScreen screen) => (bool)screen.Get("ActiveNow");

        private static PanelBG ShopPanel() => (PanelBG)GUIManager.Instance.ShopScreen.Get("PanelBG");


        [Fact]
        public void Shop_shows_store_prices_and_an_unpaid_purchase_grants_nothing()
        {
            // Before the first visit the shop button carries its badge, and the shop's own buttons
            // are not listed.
            StartPastTutorial();
            Assert.True(Badge("ShopButton"));
            Assert.DoesNotContain("BunchOfGems", Buttons());

            Click("ShopButton");
            Assert.True(Shown(GUIManager.Instance.ShopScreen));
            Assert.False(Shown(GUIManager.Instance.HeaderScreen));
            // While the shop is open the header is hidden and its DailyBonus button is gone, and
            // the visit clears the badge.
            Assert.DoesNotContain("DailyBonus", Buttons());
            Assert.False(Badge("ShopButton"));
            // The prices come from the store and stay empty until it initialises, while the gem
            // amounts do not depend on it.
            Assert.Equal(new[] { "1.99USD", "4.99USD", "9.99USD", "2.99USD" }, new[] { "bunchOfGemsPrice", "stackOfGemsPrice", "mountainOfGemsPrice", "noAdsPrice" }.Select(Text));
            Assert.Equal(new[] { "50", "150", "500" }, new[] { "bunchOfGemsHardCurrency", "stackOfGemsHardCurrency", "mountainOfGemsHardCurrency" }.Select(Text));

            Click("BunchOfGems", "StackOfGems", "MountainOfGems", "NoAds");
            // PurchasesPaid is not set, so each of the four purchases logs one decline and grants
            // nothing.
            Assert.Equal(4, Log.Count(l => l.Contains("failed: PaymentDeclined")));
            Assert.Equal(0, PlayerProfile.HardCurrency);
            Assert.False(PlayerProfile.HasNoAds);

            Click("Subscription");
            Assert.True(Shown(GUIManager.Instance.VIPSubscriptionScreen));
            // CloseVip returns to the shop. The second ShopButton click closes the shop, which
            // brings back the header and DailyBonus.
            Click("CloseVip", "ShopButton");
            Assert.True(Shown(GUIManager.Instance.HeaderScreen));
            Assert.Contains("DailyBonus", Buttons());

            // The badge stays cleared after a restart, so the visit is remembered across starts.
            StartGame();
            Assert.False(Badge("ShopButton"));
        }

        [Fact]
        public void Vip_screen_shows_the_daily_reward_and_prices_and_hides_the_banner_while_open()
        {
            // The banner comes from the third start on.
            StartPastTutorial();
            // Start reaches the privacy prompt again. The remote value is set before "accept" so
            // that the game loads with it.
            Start();
            Spil.Instance.SetFirebaseRemoteConfigValue("vipSubscriptionSoftCurrencyReward", "1500");
            Run("wait 0.1", "accept", "wait 1");
            // BannerBtn asks for the banner, which shows on this third start.
            Click("BannerBtn");
            Assert.True(Spil.Instance.BannerShown);

            Click("ShopButton", "Subscription");
            Assert.True(Shown(GUIManager.Instance.VIPSubscriptionScreen));
            // Opening the VIP screen hides the banner.
            Assert.False(Spil.Instance.BannerShown);
            // DailyReward shows 1500 with a dollar sign and a thousands comma, while
            // dailyRewardText shows it plainly.
            Assert.Equal("$1,500 daily reward", Text("DailyReward"));
            Assert.Equal("1500 daily", Text("dailyRewardText"));
            Assert.Equal("3 days free, then 3.99USD per week", Text("PriceWeek"));
            Assert.Equal("7.99USD", Text("PriceMonth"));
            Assert.Contains("Weekly subscription 3.99USD per week / Monthly subscription 7.99USD per month", Text("Policy"));

            Click("Weekly", "Monthly");
            // Both subscription purchases are declined without PurchasesPaid. Only log lines that
            // name a subscription are counted.
            Assert.Equal(2, Log.Count(l => l.Contains("subscription.") && l.Contains("failed: PaymentDeclined")));
            Assert.False(PlayerProfile.HasSubscription);

            Click("CloseVip");
            Assert.False(Shown(GUIManager.Instance.VIPSubscriptionScreen));
            // Closing the screen brings the banner back, and the screen's buttons are no longer
            // listed.
            Assert.True(Spil.Instance.BannerShown);
            Assert.DoesNotContain("Weekly", Buttons());
        }

        [Fact]
        public void Settings_mute_is_saved_and_applied_on_the_next_start_and_the_links_open()
        {
            StartPastTutorial();
            Click("SettingsButton");
            // Each ID label holds a heading line, then the Spil user ID or Unity's device
            // identifier.
            Assert.Equal("User ID:\n" + Spil.Instance.GetSpilUserId(), Text("UserId"));
            Assert.Equal("Device ID:\n" + SystemInfo.deviceUniqueIdentifier, Text("DeviceId"));

            // The first Sound click sets mute in the profile and mutes the MasterAudio mixer at
            // once.
            Click("Sound");
            Assert.True(PlayerProfile.SoundMute);
            Assert.True(MasterAudio.MixerMuted);

            Click("RateUs", "TermsOfUse", "PrivacyPolicy");
            // Each of the three links logs one Application.OpenURL line.
            Assert.Equal(3, Log.Count(l => l.StartsWith("Application.OpenURL")));
            Click("RestorePurchases");
            // The restore popup is found through the parent of its DoozyUI element.
            Assert.Contains("RestorePurchasePopUp", Object.FindObjectsOfType<DoozyUI.UIElement>().Select(e => e.transform.parent.name));
            Click("CloseRestore", "RemoveAds");
            // RemoveAds starts the no_ads purchase, which is declined here as it is in the shop.
            Assert.Contains(Log, l => l.Contains("no_ads failed: PaymentDeclined"));
            Assert.False(PlayerProfile.HasNoAds);

            StartGame();
            // The saved mute is applied to the mixer on the next start, and a second Sound click
            // clears both.
            Assert.True(MasterAudio.MixerMuted);
            Click("SettingsButton", "Sound");
            Assert.False(PlayerProfile.SoundMute);
            Assert.False(MasterAudio.MixerMuted);
        }

        [Fact]
        public void Offline_no_store_button_or_link_does_anything_even_with_a_paying_store()
        {
            StartPastTutorial();
            // A store set to pay still grants nothing while offline.
            UnityPurchasing.PurchasesPaid = true;
            Run("online off");
            // Click still requires silence from the host, so each button exists and takes its
            // click; it just starts nothing.
            Click("ShopButton", "BunchOfGems", "StackOfGems", "MountainOfGems", "NoAds", "Subscription", "Weekly", "Monthly", "CloseVip", "ShopButton");
            Click("SettingsButton", "RemoveAds", "RestorePurchases", "RateUs", "TermsOfUse", "PrivacyPolicy");

            // No "[IAP]" line and no opened link is logged, and the restore popup never appears.
            Assert.DoesNotContain(Log, l => l.StartsWith("[IAP]") || l.StartsWith("Application.OpenURL"));
            Assert.DoesNotContain(Object.FindObjectsOfType<DoozyUI.UIElement>(), e => e.transform.parent.name == "RestorePurchasePopUp");
            Assert.Equal(0, PlayerProfile.HardCurrency);
            Assert.False(PlayerProfile.HasNoAds || PlayerProfile.HasSubscription);
        }

        [Fact]
        public void Prices_fill_in_once_the_store_initialises_after_going_online()
        {
            // beforeAccept runs before the privacy accept, so the game starts offline and the
            // store does not initialise.
            StartPastTutorial(beforeAccept: () => Run("online off"));
            // Without the store the price label is empty, while the gem amount is already filled
            // in.
            Assert.Equal("", Text("bunchOfGemsPrice"));
            Assert.Equal("50", Text("bunchOfGemsHardCurrency"));

            // Half a second online is enough for the store to fill both the shop prices and the
            // VIP price. The VIP label is read while its screen is closed.
            Run("online on", "wait 0.5");
            Assert.Equal("1.99USD", Text("bunchOfGemsPrice"));
            Assert.Equal("3 days free, then 3.99USD per week", Text("PriceWeek"));
        }

        /// <summary>
        /// open lists, separated by spaces, the buttons that lead to the one being bought. NoAds,
        /// RemoveAds and both subscriptions all set HasNoAds, so a subscription also removes ads;
        /// only the gem packs add to HardCurrency.
        /// </summary>
        [Theory]
        [InlineData("ShopButton", "BunchOfGems", 50, false, false)]
        [InlineData("ShopButton", "StackOfGems", 150, false, false)]
        [InlineData("ShopButton", "MountainOfGems", 500, false, false)]
        [InlineData("ShopButton", "NoAds", 0, true, false)]
        [InlineData("SettingsButton", "RemoveAds", 0, true, false)]
        [InlineData("ShopButton Subscription", "Weekly", 0, true, true)]
        [InlineData("ShopButton Subscription", "Monthly", 0, true, true)]
        public void A_paid_purchase_grants_what_it_buys(string open, string button, long gems, bool noAds, bool vip)
        {
            StartPastTutorial();
            UnityPurchasing.PurchasesPaid = true;
            Click(open.Split(' '));
            Click(button);

            Assert.Equal(gems, PlayerProfile.HardCurrency);
            Assert.Equal(noAds, PlayerProfile.HasNoAds);
            Assert.Equal(vip, PlayerProfile.HasSubscription);
            // The settings RemoveAds button is hidden exactly when no-ads is held, whatever
            // granted it.
            Assert.Equal(noAds, !Object.FindObjectOfType<SettingsScreen>().transform.Find("Panel/RemoveAds").gameObject.activeSelf);
        }

        [Fact]
        public void After_a_restart_the_shop_layout_follows_the_bought_no_ads_and_subscription()
        {
            StartPastTutorial();
            UnityPurchasing.PurchasesPaid = true;
            // NoAds is bought and the shop is closed before the restart.
            Click("ShopButton", "NoAds", "ShopButton");

            StartGame();
            Assert.DoesNotContain("BunchOfGems", Buttons());
            Click("ShopButton");
            // With no-ads held, the shop drops NoAds but still offers Subscription. Buying Monthly
            // then removes Subscription while the shop stays open.
            Assert.DoesNotContain("NoAds", Buttons());
            Assert.Contains("Subscription", Buttons());
            UnityPurchasing.PurchasesPaid = true;
            Click("Subscription", "Monthly");
            Assert.DoesNotContain("Subscription", Buttons());

            StartGame();
            // With both bought, the shop panel's source position is 200 below GameSetup.Hidden.
            Assert.Equal(GameSetup.Hidden - 200, ShopPanel().SourcePosY);
            Assert.DoesNotContain("BunchOfGems", Buttons());
            // For a subscriber, Show leaves the VIP screen closed.
            GUIManager.Instance.VIPSubscriptionScreen.Show();
            Assert.False(Shown(GUIManager.Instance.VIPSubscriptionScreen));
        }

        [Fact]
        public void Vip_screen_is_never_shown_during_the_tutorial()
        {
            StartGame();
            Assert.True(Tutorial.TutorialManager.Instance.Running);
            // During the tutorial Show is ignored, and no vipSubscriptionOpen event is tracked.
            GUIManager.Instance.VIPSubscriptionScreen.Show();
            Assert.False(Shown(GUIManager.Instance.VIPSubscriptionScreen));
            Assert.DoesNotContain(Spil.Instance.TrackedEvents, e => e.Name == "vipSubscriptionOpen");
        }

        [Theory]
        [InlineData("250", "$250 daily reward")]
        [InlineData("0", "$0 daily reward")]
        [InlineData("1234567", "$1,234,567 daily reward")]
        public void Vip_daily_reward_groups_thousands_and_adds_nothing_else(string reward, string shown)
        {
            // The reward is set before accept so the game loads with it. 250 gets no separator, 0
            // still shows "$0", and 1234567 gets two commas.
            StartPastTutorial(beforeAccept: () => Spil.Instance.SetFirebaseRemoteConfigValue("vipSubscriptionSoftCurrencyReward", reward));
            Click("ShopButton", "Subscription");
            Assert.Equal(shown, Text("DailyReward"));
        }

        [Fact]
        public void Prices_show_after_the_privacy_policy_reloads_the_game()
        {
            StartPastTutorial();
            // PrivacySettings reopens the privacy prompt. Accepting it reloads the game, and three
            // seconds cover the reload before the prices are read.
            Click("SettingsButton", "PrivacySettings");
            Run("accept", "wait 3");
            Click("ShopButton");
            Assert.Equal(new[] { "1.99USD", "4.99USD", "9.99USD", "2.99USD" }, new[] { "bunchOfGemsPrice", "stackOfGemsPrice", "mountainOfGemsPrice", "noAdsPrice" }.Select(Text));
            Click("Subscription");
            Assert.Equal(("3 days free, then 3.99USD per week", "7.99USD"), (Text("PriceWeek"), Text("PriceMonth")));
            Assert.Contains("Weekly subscription 3.99USD per week / Monthly subscription 7.99USD per month", Text("Policy"));
        }
    }
}
