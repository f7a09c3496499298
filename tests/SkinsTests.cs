/*
 * Checks the skins screen, the gem, distance and VIP ways of unlocking skins, the queue of
 * new-skin popups and the skins badge against the player profile. StartPlayer grants gems before
 * the privacy accept. Tiles returns the screen's SkinItem tiles in sibling order, so indexes
 * follow the on-screen order, and the array is empty once the screen is closed. Commands such as
 * "click BuySkin 2" and "click SkinTileButton 2" pick among buttons with the same name by a
 * 1-based number.
 */
using System.Linq;
using BombIt;
using PlayerControl;
using Skins;
using SpilGames.Unity;
using UI.Notification;
using UI.Skins;
using UniRx;
using UnityEngine;
using Xunit;
using Host;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SkinsTests : GameTest
    {
        /// <summary>A profile past the tutorial holding the given gems, started again.</summary>
        private void StartPlayer(long gems) => StartPastTutorial(() => PlayerProfile.AddHardCurrency(gems));

        private static SkinItem[] Tiles() => Object.FindObjectsOfType<SkinItem>().OrderBy(t => t.transform.GetSiblingIndex()).ToArray();

        /// <summary>
        /// activeSelf is used, so a child counts as active even when a parent is inactive.
        /// </summary>
        private static bool Active(Component c, string child) => c.transform.Find(child).gameObject.activeSelf;


        private static bool Unlocked(string id) => PlayerProfile.HasUnlockedSkin(id);

        [Fact]
        public void The_skins_screen_shows_every_skin_selects_buys_and_randomizes()
        {
            StartPlayer(300);
            Run("click SkinsButton", "wait 1");

            var tiles = Tiles();
            Assert.Equal(new[] { "classic", "red", "blue", "gold", "green", "purple", "vip1", "vip2", "vip3" }, tiles.Select(t => t.SkinId));
            // Every tile except classic shows exactly one unlock root, since Single throws if none
            // or several are active. red, blue and gold unlock by distance, green and purple by
            // gems, and vip1 to vip3 by subscription.
            Assert.Equal(new[] { "DistanceRoot", "DistanceRoot", "DistanceRoot", "HardCurrencyRoot", "HardCurrencyRoot", "VipRoot", "VipRoot", "VipRoot" },
                tiles.Skip(1).Select(t => new[] { "DistanceRoot", "HardCurrencyRoot", "VipRoot" }.Single(b => Active(t, b))));
            Assert.DoesNotContain(new[] { "DistanceRoot", "HardCurrencyRoot", "VipRoot" }, b => Active(tiles[0], b));
            Assert.True(Active(tiles[0], "Selected"));
            Assert.Contains("300", tiles[1].transform.Find("DistanceRoot/DistanceText").GetComponent<TMPro.TMP_Text>().text);
            // Only classic is unlocked out of nine.
            Assert.Equal("1", GameObject.Find("Unlocked").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("9", GameObject.Find("Total").GetComponent<TMPro.TMP_Text>().text);
            Assert.False(GUIManager.Instance.HeaderScreen.transform.Find("HeaderRoot").gameObject.activeSelf);
            // Opening the screen hides the header and puts the character into its Reskin state.
            Assert.Equal(ECharacterState.Reskin, Character.Instance.State);

            // SkinTileButton 2 is red's tile. It previews red without changing the current skin.
            Run("click SkinTileButton 2");
            Assert.Equal("RedPreview(Clone)", GameObject.Find("PreviewRoot").transform.GetChild(0).name);
            Assert.Equal("classic", PlayerProfile.CurrentSkin);

            // BuySkin 2 is purple, the second gem skin. 300 − 150 leaves 150, and the bought skin
            // is equipped and selected at once.
            Run("click BuySkin 2");
            Assert.Equal(150, PlayerProfile.HardCurrency);
            Assert.Equal("purple", PlayerProfile.CurrentSkin);
            Assert.True(Active(Tiles()[5], "Selected"));
            Assert.Contains(Spil.Instance.TrackedEvents, e => e.Name == "skinUnlock");

            // A VIP skin's button opens the VIP screen, which is interactable over the skins
            // screen.
            Run("click VipSkin 1");
            Assert.True(GUIManager.Instance.VIPSubscriptionScreen.GetComponentInChildren<CanvasGroup>().interactable);
            Run("click CloseVip", "wait 1", "click RandomSkin");
            Assert.Equal("random", PlayerProfile.CurrentSkin);

            // A second SkinsButton click closes the screen: the tiles go, the header returns and
            // the character is Idle again.
            Run("click SkinsButton", "wait 1");
            Assert.Empty(Tiles());
            Assert.True(GUIManager.Instance.HeaderScreen.transform.Find("HeaderRoot").gameObject.activeSelf);
            Assert.Equal(ECharacterState.Idle, Character.Instance.State);
        }

        [Theory]
        [InlineData(149, false)]
        [InlineData(150, true)]
        public void A_gem_skin_is_bought_only_with_its_price_in_the_wallet(long gems, bool bought)
        {
            StartPlayer(gems);
            // purple costs 150. With 149 the purchase is refused and the wallet is left as it was;
            // with 150 the skin is bought and the wallet is left at 0.
            Run("click SkinsButton", "wait 1", "click BuySkin 2", "wait 0.1");

            Assert.Equal(bought, Unlocked("purple"));
            Assert.Equal(bought ? 0 : gems, PlayerProfile.HardCurrency);
            // After a refusal, both the wallet and the tile's price are scaled up beyond 1.01.
            Assert.Equal(!bought, GameObject.Find("SkinsHardCurrency").transform.localScale.x > 1.01f);
            Assert.Equal(!bought, Tiles()[5].transform.Find("HardCurrencyRoot").localScale.x > 1.01f);
            // Closes the skins screen.
            Run("click SkinsButton");
        }

        [Fact]
        public void A_run_past_a_threshold_unlocks_the_skin_and_the_reward_waits_for_its_popup()
        {
            StartPlayer(0);
            // Red_Value moves red's threshold to 50 metres, so this one run reaches it.
            Spil.Instance.SetFirebaseRemoteConfigValue("Red_Value", "50");
            Run("tap", "wait 1", "tap", "wait 25");

            Assert.True(Unlocked("red"));
            Assert.Contains(Spil.Instance.TrackedEvents, e => e.Name == "skinUnlock");
            Assert.True(PopupShown("NewSkinPopUp"));
            Assert.Equal("50m REACHED!", GameObject.Find("UnlockText").GetComponent<TMPro.TMP_Text>().text);
            // The reward popup waits while NewSkinPopUp is open, even after five more seconds.
            Wait(5);
            Assert.False(PopupShown("RewardPopup"));

            // Selecting the new skin equips it and closes its popup, which lets the reward popup
            // through.
            Run("click SelectNewSkin", "wait 2");
            Assert.Equal("red", PlayerProfile.CurrentSkin);
            Assert.False(PopupShown("NewSkinPopUp"));
            Assert.True(PopupShown("RewardPopup"));
        }

        [Fact]
        public void A_new_high_score_unlocks_only_the_distance_skins_it_reaches_and_queues_their_popups()
        {
            StartPlayer(0);
            // A score of 800 unlocks red and blue but not gold. classic and random are already
            // listed as unlocked.
            PlayerProfile.NewScore.Fire(800);
            Run("wait 1");

            Assert.Equal(new[] { "blue", "classic", "random", "red" }, PlayerProfile.UnlockedSkins.OrderBy(s => s));
            // There is one popup per skin, red's first. Selecting red leaves blue's popup open,
            // and selecting blue closes the last one.
            Run("click SelectNewSkin");
            Assert.Equal("red", PlayerProfile.CurrentSkin);
            Assert.True(PopupShown("NewSkinPopUp"));
            Run("click SelectNewSkin");
            Assert.Equal("blue", PlayerProfile.CurrentSkin);
            Assert.False(PopupShown("NewSkinPopUp"));

            // 1499 falls one short of gold, which 1500 unlocks in the ignore-list test.
            PlayerProfile.NewScore.Fire(1499);
            Run("wait 1");
            Assert.False(Unlocked("gold") || PopupShown("NewSkinPopUp"));
        }

        [Fact]
        public void The_skins_badge_follows_affordable_gem_skins_not_yet_bought()
        {
            StartPlayer(0);
            var badge = GameObject.Find("SkinsButton").GetComponentInChildren<NotificationSign>(true).gameObject;
            Assert.False(badge.activeSelf);

            Skin affordable = null;
            // The subscription is disposed after the wait, so only the signal raised by the 50
            // gems is caught.
            using (SkinUnlocker.HasEnoughCurrencyToUnlock.Subscribe(skin => affordable = skin))
            {
                PlayerProfile.AddHardCurrency(50);
                Wait(1.5f);
            }
            // green is the skin the 50 gems make affordable, and the badge follows.
            Assert.Equal("green", affordable?.Id);
            Assert.True(badge.activeSelf);
            // 49 gems no longer reach green's 50, so the badge goes.
            PlayerProfile.AddHardCurrency(-1);
            Assert.False(badge.activeSelf);

            // With green owned, 149 gems still fall short of purple's 150.
            PlayerProfile.UnlockSkin("green");
            PlayerProfile.AddHardCurrency(100);
            Assert.False(badge.activeSelf);
        }

        [Fact]
        public void Closing_the_skins_screen_shows_the_badge_from_the_gems_and_skins_of_now()
        {
            StartPlayer(63);
            // BuySkin 1 buys green, so 63 − 50 leaves 13. That is below every remaining gem price,
            // so closing the screen shows no badge.
            Run("click SkinsButton", "wait 1", "click BuySkin 1", "click SkinsButton", "wait 1");
            Assert.Equal(13, PlayerProfile.HardCurrency);
            Assert.False(Badge("SkinsButton"));

            StartGame();
            // 13 + 137 = 150 reaches purple. Opening and closing the screen keeps the badge on.
            PlayerProfile.AddHardCurrency(137);
            Assert.True(Badge("SkinsButton"));
            Run("click SkinsButton", "wait 1", "click SkinsButton", "wait 1");
            Assert.True(Badge("SkinsButton"));
        }

        [Fact]
        public void An_ignored_skin_never_shows_and_the_run_still_reaches_its_reward()
        {
            StartPlayer(0);
            // Set writes the popup's _ignoreList, which holds red and gold.
            Object.FindObjectOfType<NewSkinPopUp>().Set("_ignoreList", new System.Collections.Generic.List<Skin> { SkinLookup.GetSkinById("red"), SkinLookup.GetSkinById("gold") });
            Spil.Instance.SetFirebaseRemoteConfigValue("Red_Value", "50");
            Run("tap", "wait 1", "tap", "wait 25");
            Assert.True(Unlocked("red"));
            // red unlocks without its popup, and the reward popup shows without waiting.
            Assert.False(PopupShown("NewSkinPopUp"));
            Assert.True(PopupShown("RewardPopup"));

            Run("click Collect", "wait 3");
            // 1500 unlocks blue and gold, but only blue's popup appears. Selecting it equips blue,
            // while gold is unlocked with no popup.
            PlayerProfile.NewScore.Fire(1500);
            Run("wait 1", "click SelectNewSkin", "wait 1");
            Assert.Equal(("blue", true), (PlayerProfile.CurrentSkin, Unlocked("gold")));
            Assert.False(PopupShown("NewSkinPopUp"));
        }

        [Fact]
        public void A_subscriber_equips_a_vip_skin()
        {
            StartPlayer(0);
            UnityEngine.Purchasing.UnityPurchasing.PurchasesPaid = true;
            // Buys the monthly subscription with a paying store, then closes the VIP screen and
            // the shop.
            Run("click ShopButton", "wait 1", "click Subscription", "wait 1", "click Monthly", "wait 1", "click CloseVip", "wait 1", "click ShopButton", "wait 1");
            // SkinTileButton 7 is vip1, the first VIP tile at index 6, and a subscriber's click
            // equips it.
            Run("click SkinsButton", "wait 1", "click SkinTileButton 7");

            Assert.True(PlayerProfile.HasSubscription);
            Assert.Equal("vip1", PlayerProfile.CurrentSkin);
            Assert.True(Active(Tiles()[6], "Selected"));
        }
    }
}
