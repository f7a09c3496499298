/*
 * Checks single parts of the game's screens: the progress bar, badges, tutorial hand and arrow
 * motion, the hole mask's hit test, screen slides, aspect layout, settings buttons, remote
 * parameters and popup signals. Each test starts with StartPastTutorial or StartGame and drives
 * the game with Run commands and frame waits. Private members are read or set through Get and Set.
 * Part finds components by object name, and Sample records a value each frame, so that motion can
 * be checked by its highest and lowest points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BombIt;
using ColorTower;
using Host;
using Levelling;
using PlayerControl;
using SignalsFramework;
using SpilGames.Unity;
using UI;
using UI.Notification;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ScreenPartsTests : GameTest
    {
        /// <summary>
        /// Inactive objects are searched too; First throws when no component has that name and
        /// takes the first match among duplicates.
        /// </summary>
        private static T Part<T>(string name) where T : Component =>
            Object.FindObjectsOfType(typeof(T), true).Cast<T>().First(c => c.name == name);


        /// <summary>
        /// The text held in the pointer's textObject.
        /// </summary>
        private static string Text(Component pointer) => ((TMPro.TMP_Text)pointer.Get("textObject")).text;


        [Fact]
        public void Progress_bar_fills_with_the_run_and_points_at_the_best_distance()
        {
            StartPastTutorial();
            var bar = GUIManager.Instance.HeaderScreen.ProgressBar;
            var current = (Pointer)bar.Get("currentPointer");
            var best = (Pointer)bar.Get("bestPointer");
            var width = ((RectTransform)bar.transform).rect.width;
            Assert.False(best.gameObject.activeSelf);
            // At the start the bar spans 200 m and no best pointer shows.
            Assert.Equal(200, bar.MaxValue);

            Run("tap", "wait 1.5");
            // Pointer text is meters with an m suffix, so 50m means a fill of 0.25 and a pointer a
            // quarter of the width across.
            var meters = int.Parse(Text(current).TrimEnd('m'));
            Assert.InRange(meters, 1, 199);
            Assert.Equal(meters / 200f, ((Image)bar.Get("image")).fillAmount, 3);
            Assert.Equal(width * meters / 200f, ((RectTransform)current.transform).anchoredPosition.x, 1);

            Wait(25);
            Assert.Equal(ECharacterState.Stopped, Character.Instance.State);
            Assert.Equal($"{(int)Character.Instance.DistanceReached}m", Text(current));
            // Past the level's score the level rises and the pointer stays inside the bar.
            Assert.True(PlayerProfile.HighScore > 200);
            Assert.InRange(((RectTransform)current.transform).anchoredPosition.x, 0, width);

            // After a restart the best pointer shows the high score, and the bar's max is the
            // score for the current level.
            StartGame();
            bar = GUIManager.Instance.HeaderScreen.ProgressBar;
            best = (Pointer)bar.Get("bestPointer");
            Assert.True(best.gameObject.activeSelf);
            Assert.Equal($"{PlayerProfile.HighScore}m", Text(best));
            Assert.Equal(LevelUnlocker.GetScoreByLevel(PlayerProfile.CurrentLevel), bar.MaxValue);
            // The best pointer sits at width × high score / max.
            Assert.Equal(width * PlayerProfile.HighScore / bar.MaxValue, ((RectTransform)best.transform).anchoredPosition.x, 1);
        }

        [Fact]
        public void Ability_and_gift_badges_follow_prices_and_the_chosen_tab()
        {
            StartPastTutorial(() => PlayerProfile.AddSoftCurrency(200));
            Assert.False(Badge("SpeedTab"));
            // At first only the bombs tab shows a badge; choosing that tab moves the badge to the
            // speed tab.
            Assert.True(Badge("BombsTab"));

            Run("click BombsTab");
            Assert.False(Badge("BombsTab"));
            Assert.True(Badge("SpeedTab"));

            // The upgrade spends 150 of the 200, and the speed badge goes.
            Run("click Upgrade");
            Assert.Equal(50, PlayerProfile.SoftCurrency);
            Assert.False(Badge("SpeedTab"));

            // A collected chest brings up the gift tab, chosen; its badge shows while another tab is.
            PlayerProfile.ChestCollected.Fire(true);
            Assert.Equal("GiftTab", BottomPanel.ActiveTab.name);
            Assert.False(Badge("GiftTab"));
            Run("wait 0.1", "click SpeedTab");
            Assert.True(Badge("GiftTab"));
            Run("click GiftTab");
            Assert.False(Badge("GiftTab"));
        }

        [Fact]
        public void Shop_and_daily_game_badges_go_once_visited_and_stay_gone()
        {
            StartPastTutorial();
            Assert.True(Badge("ShopButton"));
            Assert.True(Badge("DailyBonus"));

            // The shop is opened and closed, and the daily game is played through its drop and
            // claim. Both badges stay gone after a restart.
            Run("click ShopButton", "wait 1", "click ShopButton", "wait 1");
            Assert.False(Badge("ShopButton"));
            Run("click DailyBonus", "wait 2", "click DropBall", "wait 5", "click Claim", "wait 1");
            Assert.False(Badge("DailyBonus"));

            StartGame();
            Assert.False(Badge("ShopButton"));
            Assert.False(Badge("DailyBonus"));
        }

        /// <summary>
        /// Steps frames for the given game time and records the value after each frame; at a 1/60
        /// step, 2 s yields about 120 samples.
        /// </summary>
        private static List<float> Sample(float seconds, Func<float> value)
        {
            var values = new List<float>();
            for (var t = 0f; t < seconds; t += Engine.FrameStep)
            {
                Engine.Frame();
                values.Add(value());
            }
            return values;
        }

        [Fact]
        public void Tutorial_hand_loops_its_tap_and_swipe()
        {
            StartGame();
            var tip = Part<TutorialHand>("LaunchTip");
            // Waits up to 20 s for the launch tip to show.
            for (var i = 0; i < 40 && !tip.gameObject.activeInHierarchy; i++) Wait(0.5f);
            var hand = tip.transform.Find("Hand");
            var image = hand.Find("HandImage").GetComponent<Image>();

            // The first tap grows the hand in, then each leg punches it out by a third and back.
            var scales = Sample(2.5f, () => hand.localScale.x);
            Assert.Equal(1f, image.color.a, 3);
            Assert.Equal(1.36f, scales.Max(), 2);
            Assert.Equal(1f, scales.Skip(scales.IndexOf(scales.Max())).Min(), 2);

            // The same hand in swipe mode slides left, fades out and starts again where it began.
            var swipe = Object.Instantiate(Part<TutorialHand>("ThrowBombTip").gameObject, tip.transform.parent);
            // A copy of the throw-bomb tip is switched to SWIPE_LEFT through its _mode field
            // before it is activated.
            swipe.GetComponent<TutorialHand>().Set("_mode", TutorialHandMode.SWIPE_LEFT);
            swipe.SetActive(true);
            hand = swipe.transform.Find("Hand");
            var start = hand.localPosition.x;
            var stripe = hand.Find("Stripe");
            // The hand goes at most 10 left and the stripe grows past half. In the last 0.2 s the
            // hand is back where it started.
            Assert.Equal(start - 10f, Sample(2f, () => hand.localPosition.x).Min(), 2);
            Assert.True(Sample(1.9f, () => stripe.localScale.x).Max() > 0.5f);
            Assert.Equal(start, Sample(0.2f, () => hand.localPosition.x).Max(), 2);

            // A tap hides the launch tip.
            Run("tap");
            Assert.False(tip.gameObject.activeInHierarchy);
        }

        [Fact]
        public void Upgrade_mask_lets_touches_through_its_hole_only_and_its_arrow_bobs()
        {
            StartPastTutorial(() => PlayerProfile.AddSoftCurrency(200));
            var mask = Part<ImageForHoleRaycast>("UpgradeMask");
            var arrow = (RectTransform)mask.GetComponentInChildren<TutorialArrow>(true).transform;
            var home = arrow.anchoredPosition.y;
            mask.gameObject.SetActive(true);
            var ys = Sample(2.1f, () => arrow.anchoredPosition.y);
            // The arrow bobs up to 50 above its home and back again.
            Assert.Equal(home + 50f, ys.Max(), 1);
            Assert.Equal(home, ys.Min(), 1);

            // The tab click is stopped by the mask and logged as covered. The Upgrade click
            // through the hole still raises speed to level 1.
            Run("click SpeedTab", "click Upgrade");
            Assert.Contains("click SpeedTab: covered by UpgradeMask", Output.ToString());
            Assert.Equal(1, PlayerProfile.GetUpgradeLevel("speed"));
        }

        [Theory]
        [InlineData(Image.Type.Simple, Image.FillMethod.Horizontal, 0, true, false, true)]
        [InlineData(Image.Type.Sliced, Image.FillMethod.Horizontal, 0, true, false, true)]
        [InlineData(Image.Type.Filled, Image.FillMethod.Horizontal, 0, false, true, false)]
        [InlineData(Image.Type.Filled, Image.FillMethod.Horizontal, 1, false, false, true)]
        [InlineData(Image.Type.Filled, Image.FillMethod.Vertical, 0, false, true, true)]
        [InlineData(Image.Type.Filled, Image.FillMethod.Radial360, 0, false, true, false)]
        [InlineData(Image.Type.Filled, Image.FillMethod.Radial180, 0, false, true, false)]
        public void Hole_mask_tests_alpha_and_fill_per_image_type(Image.Type type, Image.FillMethod fill, int origin, bool leftClear, bool left, bool right)
        {
            StartPastTutorial();
            var mask = Part<ImageForHoleRaycast>("UpgradeMask");
            mask.gameObject.SetActive(true);
            var hole = Part<RaycastMask>("Hole").GetComponent<Image>();
            // A 4×4 texture whose two left columns are clear when leftClear is set; the 1-pixel
            // left and right borders matter only to sliced images.
            var texture = new Texture2D(4, 4);
            texture.SetPixels(Enumerable.Range(0, 16).Select(i => leftClear && i % 4 < 2 ? Color.clear : Color.white).ToArray());
            hole.sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, new Vector4(1, 0, 1, 0));
            hole.type = type;
            hole.fillMethod = fill;
            hole.fillOrigin = origin;
            // At half fill, horizontal from origin 0 shows the left half, from origin 1 the right
            // half, and vertical from origin 0 the bottom half.
            hole.fillAmount = 0.5f;
            Wait(0.1f);

            // A touch goes through the blocker where the hole's pixel is shown.
            var centre = (Vector2)hole.transform.position;
            // left and right say whether the hole shows a pixel 40 to either side, 10 below
            // centre. A shown pixel makes the point invalid for the mask, so horizontal fill from
            // origin 0 passes only the left touch.
            Assert.Equal(!left, mask.IsRaycastLocationValid(centre + new Vector2(-40, -10), null));
            Assert.Equal(!right, mask.IsRaycastLocationValid(centre + new Vector2(40, -10), null));
        }

        [Fact]
        public void Screens_slide_their_panel_and_fade_their_shadow()
        {
            StartPastTutorial();
            var settings = Part<SettingsScreen>("SettingsScreen");
            var panel = (RectTransform)settings.GetComponentInChildren<PanelBG>().transform;
            var shadow = settings.GetComponentInChildren<ShadowBG>().GetComponent<Image>();
            var hidden = panel.anchoredPosition.y;

            Run("click SettingsButton", "wait 0.1");
            // Mid-slide at 0.1 s the panel lies between its hidden y and 0.
            Assert.InRange(panel.anchoredPosition.y, hidden + 1, -1);
            Run("wait 0.3");
            Assert.Equal(0, panel.anchoredPosition.y);
            // At rest the shadow's alpha is 0.6 and it catches clicks meant for buttons behind it.
            Assert.Equal(0.6f, shadow.color.a, 3);
            Run("click DailyBonus");
            Assert.Contains("click DailyBonus: covered by Shadow", Output.ToString());

            // Closing slides the panel back and clears the shadow, which then stops catching
            // raycasts.
            Run("click SettingsButton", "wait 0.3");
            Assert.Equal(hidden, panel.anchoredPosition.y);
            Assert.Equal(0f, shadow.color.a, 3);
            Assert.False(shadow.raycastTarget);
        }

        [Fact]
        public void Aspect_curve_moves_the_bar_with_the_screen_ratio()
        {
            try
            {
                StartPastTutorial();
                var bar = (RectTransform)GUIManager.Instance.HeaderScreen.ProgressBar.transform;
                Assert.Equal(0f, bar.anchoredPosition.y);
                // At 1080×2340 the ratio is 0.4615, so the offset is -80 + 80 × 0.0015 / 0.1025 ≈
                // -78.8. Widening to 1800 puts the ratio past 0.5625, and the offset returns to 0.
                Screen.height = 2340;
                Wait(0.1f);
                Assert.Equal(-80f + 80f * (1080f / 2340 - 0.46f) / (0.5625f - 0.46f), bar.anchoredPosition.y, 2);
                Screen.width = 1800;
                Wait(0.1f);
                Assert.Equal(0f, bar.anchoredPosition.y);
            }
            finally
            {
                // The finally block puts back the 1080×1920 screen even when an assert fails.
                Screen.width = 1080;
                Screen.height = 1920;
            }
        }

        [Fact]
        public void Website_link_and_privacy_button_open_only_what_they_should()
        {
            Start();
            Run("refuse", "wait 2");
            // Refusing the policy leaves no GUI.
            Assert.True(GUIManager.Instance == null);
            StartPastTutorial();

            // Website opens a URL. Privacy settings show nothing while offline and show once
            // online.
            Run("click SettingsButton", "wait 0.5", "click Website", "online off", "click PrivacySettings");
            Assert.Contains("Application.OpenURL: https://example.com/", Log);
            Assert.False(Spil.Instance.PrivacyPolicySettingsShown);
            Run("online on", "click PrivacySettings");
            Assert.True(Spil.Instance.PrivacyPolicySettingsShown);

            // Accepted again, the policy reloads the game scene, and the reloaded game plays.
            Run("accept", "wait 3", "tap", "wait 2");
            // Counted twice: the first load and the reload.
            Assert.Equal(2, Tracked("preloaderComplete"));
            Assert.Equal(BombIt.ECharacterState.Launch, BombIt.Character.Instance.State);
        }

        [Fact]
        public void Parameters_test_screen_shows_remote_values_over_local_ones()
        {
            // A remote-config file written into the save folder before accepting supplies the int
            // and string values.
            StartPastTutorial(beforeAccept: () =>
                System.IO.File.WriteAllText(System.IO.Path.Combine(SaveFolder, "remote-config.json"), "{\"testParameterInt\": 7, \"testParameterString\": \"remote\"}"));
            string Shown()
            {
                // Captured output is cleared so that only this command's texts are returned.
                Output.GetStringBuilder().Clear();
                Run("texts ParametersTest");
                return Output.ToString().Trim();
            }
            // The remote int and string override the local ones; long, float and bool keep their
            // local values until the bool is set remotely.
            Assert.Equal(string.Join(Environment.NewLine, "testParamInt = 7", "testParamLong = 1000", "testParamFloat = 0.5", "testParamString = remote", "testParamBool = True"), Shown());

            Spil.Instance.SetFirebaseRemoteConfigValue("testParameterBool", "False");
            Wait(0.1f);
            Assert.EndsWith("testParamBool = False", Shown());
        }

        [Fact]
        public void Popups_show_and_hide_on_their_signals_and_close_buttons()
        {
            StartPastTutorial();
            var popups = new (Signal show, Signal hide, string shown, string close)[]
            {
                (NoInternetConnectionPopUp.Show, NoInternetConnectionPopUp.Hide, "NoInternetPopUpPanel", "CloseNoInternet"),
                (NoVideoAvailablePopUp.Show, NoVideoAvailablePopUp.Hide, "NoVideoRoot", "CloseNoVideo"),
                (RestorePurchasePopUp.Show, RestorePurchasePopUp.Hide, "RestorePurchasePopUpPanel", "CloseRestore"),
            };
            // Each popup's root is hidden at start, shown by its show signal, and hidden by both
            // its hide signal and its close button.
            foreach (var (show, hide, shown, close) in popups)
            {
                var root = Part<RectTransform>(shown).gameObject;
                Assert.False(root.activeSelf);
                show.Fire();
                Assert.True(root.activeSelf);
                hide.Fire();
                Assert.False(root.activeSelf);
                show.Fire();
                Run("click " + close);
                Assert.False(root.activeSelf);
            }

            // Restoring purchases shows its popup, and offline nothing is sent.
            var restore = Part<RectTransform>("RestorePurchasePopUpPanel").gameObject;
            // The settings screen is opened first so the restore button can be clicked.
            Run("click SettingsButton", "wait 0.5", "online off", "click RestorePurchases");
            Assert.False(restore.activeSelf);
            Run("online on", "click RestorePurchases");
            Assert.True(restore.activeSelf);
        }
    }
}
