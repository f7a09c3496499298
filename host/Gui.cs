using System.Collections.Generic;
using Abilities;
using Admob;
using BombItCore;
using ColorTower;
using DailyReward;
using DoozyUI;
using Integration;
using MiniGame.Scripts;
using Skins;
using Tutorial;
using UI;
using UI.Notification;
using UI.Skins;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameSetup
    {
        /// <summary>Where a sliding panel waits below the screen; shown, it sits at 0.</summary>
        public const float Hidden = -3000f;

        /// <summary>Fills a popup: its root and the DoozyUI element that shows and hides its panel.</summary>
        private static T Popup<T>(string name, Transform parent, out GameObject panel) where T : Component
        {
            var root = Ui(name, parent);
            panel = Ui(name + "Panel", root.transform);
            // The popup component lives on the root and the UIElement on the child panel, so the
            // state report names a popup by the panel's parent.
            return root.Add<T>().Set("_root", root).Set("_uiElement", panel.Add<UIElement>());
        }

        /// <summary>A panel that slides in and the shadow behind it, as the screens use them.</summary>
        private static (ShadowBG shadow, PanelBG panel) ScreenBackground(Transform screen)
        {
            var shadowImage = Ui("Shadow", screen).AddComponent<Image>();
            // The shadow takes no touches and starts fully clear. It fades in and out over 0.25
            // each way, with 0.6 as its faded-in value.
            shadowImage.raycastTarget = false;
            shadowImage.color = new Color(0, 0, 0, 0);
            var shadow = shadowImage.gameObject.Add<ShadowBG>().Set("fadeInDuration", 0.25f).Set("fadeOutDuration", 0.25f).Set("fadeInValue", 0.6f);
            var panelGo = Ui("Panel", screen);
            var panel = panelGo.Add<PanelBG>().Set("_rt", (RectTransform)panelGo.transform).Set("sourcePosY", Hidden);
            ((RectTransform)panelGo.transform).anchoredPosition = new Vector2(0, Hidden);
            return (shadow, panel);
        }

        private static OptimizePanel Optimize(GameObject screen, PanelType type, Image shadow) =>
            screen.Add<OptimizePanel>().Set("_panelType", type).Set("_shadowBG", shadow);

        /// <summary>
        /// The sign is a child of the button it marks, so badges are reported by the button's name.
        /// </summary>
        private static GameObject Sign(Transform parent) => Ui("NotificationSign", parent).Add<NotificationSign>().gameObject;

        private static void Notify(GameObject go, NotificationType type, AbilityButton tab = null) =>
            go.Add<NotificationController>().Set("_notificationSign", Sign(go.transform).GetComponent<NotificationSign>())
                .Set("_abilityButton", tab).Set("_button", go.GetComponent<Button>()).Set("_notificationType", type);

        private static TutorialUIRefs BuildGui()
        {
            var canvas = Ui("Canvas", null);
            canvas.Add<Canvas>();
            // Centred on the screen; the touch checks read world positions of its UI as screen
            // pixels.
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            var guiRoot = Ui("GUIRoot", canvas.transform);
            var manager = Obj("GUIManager").Add<GUIManager>();
            manager.GUIRoot = guiRoot;

            var tapZone = Button("TapZone", guiRoot.transform);
            tapZone.gameObject.Add<AutoassingClick>();
            manager.TapZone = tapZone.gameObject;

            var gauge = Ui("GaugeCanvas", guiRoot.transform);
            manager.GaugeCanvas = gauge.Add<ButtonsParent>();
            var arrow = Image("Arrow", Ui("Gauge", gauge.transform).transform);
            arrow.transform.parent.gameObject.Add<DummyIndicator>().Set("_arrow", arrow).Set("_arrowTrm", arrow.transform);

            BuildHeader(manager, guiRoot.transform);
            var tabs = BuildBrandingScreen(manager, guiRoot.transform);

            // The shared buttons sit on a canvas of their own, above the screens they open.
            var buttonsCanvas = Ui("ButtonsCanvas", guiRoot.transform);
            // Sorting 1 puts these buttons above the screens on the root canvas (0) and below the
            // tutorial canvas (2).
            buttonsCanvas.Add<Canvas>().sortingOrder = 1;
            var buttons = Ui("Buttons", buttonsCanvas.transform).Add<ButtonsParent>();
            manager.Set("_buttons", buttons);
            var shopButton = Button("ShopButton", buttons.transform);
            var skinsButton = Button("SkinsButton", buttons.transform);
            var settingsButton = Button("SettingsButton", buttons.transform);
            Notify(shopButton.gameObject, NotificationType.Shop);
            Notify(skinsButton.gameObject, NotificationType.Skins);

            // Each screen gets the other two shared buttons as its disabled list.
            manager.ShopScreen = BuildShop(guiRoot.transform, shopButton, new List<GameObject> { skinsButton.gameObject, settingsButton.gameObject });
            manager.SkinsScreen = BuildSkins(guiRoot.transform, skinsButton, new List<GameObject> { shopButton.gameObject, settingsButton.gameObject });
            BuildSettings(guiRoot.transform, settingsButton, new List<GameObject> { shopButton.gameObject, skinsButton.gameObject });
            manager.VIPSubscriptionScreen = BuildVip(canvas.transform);

            BuildPopups(canvas.transform);
            BuildMiniGame(canvas.transform);
            BuildSkinPreview();
            BuildParametersTest(canvas.transform);
            return BuildTutorialUi(canvas.transform, tabs);
        }

        private static void BuildHeader(GUIManager manager, Transform parent)
        {
            var header = Ui("Header", parent);
            var root = Ui("HeaderRoot", header.transform);
            var barGo = Ui("ProgressBar", root.transform);
            var fill = Image("Fill", barGo.transform);
            fill.type = UnityEngine.UI.Image.Type.Filled;
            fill.fillMethod = UnityEngine.UI.Image.FillMethod.Horizontal;
            var current = Ui("CurrentPointer", barGo.transform).Add<Pointer>();
            current.Set("textObject", Text("CurrentText", current.transform));
            var best = Ui("BestPointer", barGo.transform).Add<Pointer>();
            best.Set("textObject", Text("BestText", best.transform));
            var bar = barGo.Add<ProgressBar>().Set("image", fill).Set("rectTransform", (RectTransform)barGo.transform)
                .Set("currentPointer", current).Set("bestPointer", best)
                .Set("minValueText", Text("MinValue", barGo.transform)).Set("maxValueText", Text("MaxValue", barGo.transform));
            // On screens taller than 9:16 the bar moves down, clear of the notch.
            barGo.Add<AspectCurveChanger>().Set("aspectConfig", AnimationCurve.Linear(0.46f, -80f, 0.5625f, 0f)).currentMode = AspectCurveChanger.Mode.AnchoredPosY;
            manager.HeaderScreen = header.Add<HeaderScreen>().Set("_root", root).Set("_progressBar", bar);
            Currency("SoftCurrency", root.transform, false);
            Currency("HardCurrency", root.transform, true);
        }

        private static Currency Currency(string name, Transform parent, bool hard)
        {
            var go = Ui(name, parent);
            return go.Add<Currency>().Set("_hardCurrency", hard).Set("_text", Text(name + "Text", go.transform)).Set("_rt", (RectTransform)go.transform);
        }

        private static List<AbilityButton> BuildBrandingScreen(GUIManager manager, Transform parent)
        {
            var screen = Ui("BrandingScreen", parent);
            var daily = Button("DailyBonus", screen.transform);
            daily.gameObject.Add<DailyBonus>().Set("_button", daily);
            Notify(daily.gameObject, NotificationType.MiniGame);

            var panelGo = Ui("BottomPanel", screen.transform);
            panelGo.Add<PanelBG>().Set("_rt", (RectTransform)panelGo.transform).Set("sourcePosY", Hidden);
            var bottom = panelGo.Add<BottomPanel>();

            var ability = Ui("Ability", panelGo.transform).Add<Ability>();
            var purchase = Ui("Purchase", ability.transform).Add<ToggleBtn>();
            purchase.ForCurrency = PurchaseButton("Upgrade", purchase.transform, true);
            purchase.ForAds = PurchaseButton("UpgradeVideo", purchase.transform, false);
            ability.ToggleBtn = purchase;
            ability.Set("_nameText", Text("Name", ability.transform)).Set("description", Text("Description", ability.transform))
                .Set("descriptionForGiftParent", Ui("GiftDescription", ability.transform, false));
            bottom.Ability = ability;

            // The settings' ability list is read by its member name, and its order sets the tab
            // order after the gift tab.
            var abilities = (List<AbilityData>)RuntimeSettings.Settings.AbilitySettings.Get("_abilityList");
            var tabs = new List<AbilityButton>
            {
                Tab("GiftTab", panelGo.transform, bottom, Load<AbilityData>("Abilities/FreeGift"), false, NotificationType.Gift),
            };
            foreach (var data in abilities)
            {
                // tabs.Count is 1 only while the first ability's tab is added, so that tab is the
                // default active one.
                tabs.Add(Tab(data.Name + "Tab", panelGo.transform, bottom, data, tabs.Count == 1, NotificationType.Ability));
            }
            // The gift tab stays in the list at index 0 but starts hidden.
            tabs[0].gameObject.SetActive(false);

            manager.BrandingScreen = screen.Add<BrandingScreen>().Set("_crossPromoBannerParent", Ui("CrossPromo", screen.transform));
            return tabs;
        }

        private static PurchaseBtn PurchaseButton(string name, Transform parent, bool forCurrency)
        {
            var button = Button(name, parent);
            var purchase = button.gameObject.Add<PurchaseBtn>().Set("_button", button)
                .Set("levelNumberText", Text("Level", button.transform)).Set("priceText", Text("Price", button.transform));
            // UpgradeButton shares the same button and PurchaseBtn.
            button.gameObject.Add<UpgradeButton>().Set("isCurrencyButton", forCurrency).Set("_button", button).Set("_purchaseBtn", purchase);
            return purchase;
        }

        private static AbilityButton Tab(string name, Transform parent, BottomPanel panel, AbilityData data, bool defaultActive, NotificationType type)
        {
            var button = Button(name, parent);
            var tab = button.gameObject.Add<AbilityButton>();
            tab.AbilityData = data;
            tab.DefaultActive = defaultActive;
            tab.Set("BottomPanel", panel).Set("_buttonRT", (RectTransform)button.transform)
                .Set("_defaultSprite", Sprite(name + "Default")).Set("_activeSprite", Sprite(name + "Active"));
            Notify(button.gameObject, type, tab);
            return tab;
        }

        private static ShopScreen BuildShop(Transform parent, Button showHide, List<GameObject> disabled)
        {
            var go = Ui("ShopScreen", parent);
            var shop = go.Add<ShopScreen>();
            var (shadow, panel) = ScreenBackground(go.transform);
            var p = panel.transform;
            var subscription = Button("Subscription", p, shop.OnSubscriptionBtn);
            var noAds = Button("NoAds", p, shop.OnNoAds);
            Button("BunchOfGems", p, shop.OnHardCurrencyPack_BunchOfGems);
            Button("StackOfGems", p, shop.OnHardCurrencyPack_StackOfGems);
            Button("MountainOfGems", p, shop.OnHardCurrencyPack_MountainOfGems);
            // UnityEventTools comes from the UnityEditor assembly, so this setup builds only where
            // the editor's assemblies are available.
            UnityEventTools.AddPersistentListener(showHide.onClick, shop.Toggle);
            foreach (var text in new[] { "_bunchOfGemsPrice", "_mountainOfGemsPrice", "_stackOfGemsPrice", "_noAdsPrice",
                                         "_bunchOfGemsHardCurrency", "_mountainOfGemsHardCurrency", "_stackOfGemsHardCurrency", "_dailyRewardText" })
            {
                // A field such as "_noAdsPrice" gets a text named "noAdsPrice": the field name
                // without its leading underscore.
                shop.Set(text, Text(text.TrimStart('_'), p));
            }
            shop.Set("btnShowHide", showHide).Set("InActiveButtonSprite", Sprite("ShopInactive")).Set("ActiveButtonSprite", Sprite("ShopActive"))
                .Set("_subscriptionButton", subscription).Set("_noAdsButton", noAds)
                .Set("noAdsButtonOffset", Hidden - 100).Set("noAdsAndSubscriptionOffset", Hidden - 200).Set("noAdsAndSubscriptionDefault", Hidden)
                .Set("disabledButtonList", disabled)
                .Set("_optimizePanel", Optimize(go, PanelType.Shop, shadow.GetComponent<Image>())
                    .Set("_vipButton_Shop", subscription.gameObject).Set("_noAdsButton_Shop", noAds.gameObject)
                    .Set("_objectListToDisable", new List<GameObject> { panel.gameObject }));
            // 0 is the shown position, as the rule on Hidden states.
            panel.Set("targetPosY", 0f);
            // The shop's content starts switched off; OptimizePanel switches it on while the shop shows.
            panel.gameObject.SetActive(false);
            return shop;
        }

        private static SkinsScreen BuildSkins(Transform parent, Button showHide, List<GameObject> disabled)
        {
            var go = Ui("SkinsScreen", parent);
            var screen = go.Add<SkinsScreen>();
            var (shadow, panel) = ScreenBackground(go.transform);
            var p = panel.transform;
            // The same random-skin data feeds both the random tile and the screen.
            var random = SkinLookup.GetSkinById("random");
            var rndButton = Button("RandomSkin", p);
            var rnd = rndButton.gameObject.Add<RandomizedSkinItem>()
                .Set("_selectedRoot", Ui("Selected", rndButton.transform, false)).Set("_randomSkinData", random).Set("_screen", screen);
            UnityEventTools.AddPersistentListener(rndButton.onClick, rnd.ToggleSelectedState);
            UnityEventTools.AddPersistentListener(showHide.onClick, screen.Toggle);
            screen.Set("_skinItemPrefab", Load<GameObject>("Prefabs/SkinTile")).Set("_content", (RectTransform)Ui("Content", p).transform)
                .Set("_randomizerSkin", random).Set("_unlockedSkinsText", Text("Unlocked", p)).Set("_totalSkinsText", Text("Total", p))
                .Set("_shadowBG", shadow).Set("_panelBG", panel).Set("_hardCurrency", Currency("SkinsHardCurrency", p, true)).Set("_rndItem", rnd)
                .Set("btnShowHide", showHide).Set("InActiveButtonSprite", Sprite("SkinsInactive")).Set("ActiveButtonSprite", Sprite("SkinsActive"))
                .Set("disabledButtonList", disabled).Set("_optimizePanel", Optimize(go, PanelType.Skins, shadow.GetComponent<Image>()));
            return screen;
        }

        private static void BuildSettings(Transform parent, Button showHide, List<GameObject> disabled)
        {
            var go = Ui("SettingsScreen", parent);
            var settings = go.Add<SettingsScreen>();
            var (shadow, panel) = ScreenBackground(go.transform);
            var p = panel.transform;
            var sound = Ui("Sound", p);
            sound.Add<Image>();
            var toggle = sound.Add<Toggle>();
            // The scene's toggle starts on (sound on); Start sets it from the profile, which applies a saved mute.
            toggle.isOn = true;
            // The void listener calls OnMuteSoundBtn without the toggle's new value.
            UnityEventTools.AddVoidPersistentListener(toggle.onValueChanged, settings.OnMuteSoundBtn);
            Button("RateUs", p, settings.OnRateUsBtn);
            Button("TermsOfUse", p, settings.OnTermsOfUseBtn);
            Button("PrivacyPolicy", p, settings.OnPrivacyPolicyLinkBtn);
            Button("RestorePurchases", p, settings.OnRestorePurchaseBtn);
            Button("PrivacySettings", p, Obj("PrivacySettingsHandler", p).Add<SpilPrivacyPolicy>().ShowPrivacyPolicy);
            Button("Website", p, Obj("WebsiteLink", p).Add<OpenHyperlinks>().Set("_hyperlink", "https://example.com/").OpenHyperlink);
            var login = Button("Login", Ui("LoginRoot", p).transform);
            var signOut = Button("SignOut", Ui("SignOutRoot", p).transform);
            // AuthButton gets the login and sign-out roots to show or hide, and the buttons inside
            // them.
            Obj("AuthButton", p).Add<AuthButton>().Set("_loginButtonGO", login.transform.parent.gameObject).Set("_loginBtn", login)
                .Set("_signOutButtonGO", signOut.transform.parent.gameObject).Set("_signOutBtn", signOut);
            UnityEventTools.AddPersistentListener(showHide.onClick, settings.Toggle);
            settings.Set("soundBtn", toggle).Set("userId", Text("UserId", p)).Set("deviceId", Text("DeviceId", p))
                .Set("_noAdsButton", Button("RemoveAds", p, settings.OnRemoveAdsBtn))
                .Set("btnShowHide", showHide).Set("InActiveButtonSprite", Sprite("SettingsInactive")).Set("ActiveButtonSprite", Sprite("SettingsActive"))
                .Set("disabledButtonList", disabled).Set("_optimizePanel", Optimize(go, PanelType.Settings, shadow.GetComponent<Image>()));
        }

        private static VIPSubscriptionScreen BuildVip(Transform parent)
        {
            var go = Ui("VIPSubscriptionScreen", parent);
            var vip = go.Add<VIPSubscriptionScreen>();
            var root = Ui("VipRoot", go.transform);
            var group = root.Add<CanvasGroup>();
            // Invisible, not interactable and letting touches through until shown. The buttons
            // listing therefore leaves its buttons out, and it blocks nothing.
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            Button("Weekly", root.transform, vip.OnWeeklyBtn);
            Button("Monthly", root.transform, vip.OnMonthlyBtn);
            Button("CloseVip", root.transform, vip.Hide);
            return vip.Set("_root", root).Set("_canvasGroup", group).Set("_dailyRewardText", Text("DailyReward", root.transform))
                .Set("_priceWeekText", Text("PriceWeek", root.transform)).Set("_priceMonthText", Text("PriceMonth", root.transform))
                .Set("_policyText", Text("Policy", root.transform));
        }

        private static void BuildPopups(Transform parent)
        {
            var reward = Popup<RewardPopup>("RewardPopup", parent, out var panel);
            Button("Collect", panel.transform, reward.OnCollectBtn);
            var withVideo = Button("CollectWithVideo", panel.transform, reward.OnCollectBtnWithAds);
            withVideo.gameObject.Add<VideoAvailabilityChecker>().Set("_button", withVideo);
            reward.Set("_softCurrencyRewardText", Text("Reward", panel.transform)).Set("_softCurrencyMultipliedText", Text("RewardMultiplied", panel.transform))
                .Set("_multiplierText", Text("Multiplier", panel.transform));

            var newSkin = Popup<NewSkinPopUp>("NewSkinPopUp", parent, out panel);
            Button("SelectNewSkin", panel.transform, newSkin.Select);
            newSkin.Set("_skinPreview", Image("SkinIcon", panel.transform)).Set("_unlockText", Text("UnlockText", panel.transform));

            var daily = Popup<DailyRewardPopUp>("DailyRewardPopUp", parent, out panel);
            var claimWithVideo = Button("ClaimWithVideo", panel.transform);
            claimWithVideo.gameObject.Add<VideoAvailabilityChecker>().Set("_button", claimWithVideo);
            daily.Set("_rewardValueText", Text("Reward", panel.transform)).Set("_rewardMultipliedText", Text("RewardMultiplied", panel.transform))
                .Set("_adsMultiplierText", Text("Multiplier", panel.transform))
                .Set("_claimBtn", Button("Claim", panel.transform)).Set("_claimWithAdsBtn", claimWithVideo);

            var time = Popup<DailyRewardTimePopUp>("DailyRewardTimePopUp", parent, out panel);
            var getItNow = Button("GetItNow", panel.transform);
            getItNow.gameObject.Add<VideoAvailabilityChecker>().Set("_button", getItNow);
            time.Set("_timeText", Text("TimeLeft", panel.transform))
                .Set("_backBtn", Button("Back", panel.transform)).Set("_getItNowBtn", getItNow);

            var noInternet = Popup<NoInternetConnectionPopUp>("NoInternetPopUp", parent, out panel);
            Button("CloseNoInternet", panel.transform, noInternet.Hide_);
            var restore = Popup<RestorePurchasePopUp>("RestorePurchasePopUp", parent, out panel);
            Button("CloseRestore", panel.transform, restore.Hide_);
            var noVideoRoot = Ui("NoVideoRoot", parent);
            // Unlike Popup, the root and the component are siblings; the close button goes under
            // the root.
            var noVideo = Ui("NoVideoPopUp", parent).Add<NoVideoAvailablePopUp>().Set("_root", noVideoRoot);
            Button("CloseNoVideo", noVideoRoot.transform, noVideo.Hide_);
            Ui("AutoLoginPopup", parent).Add<AutoLoginPopup>();

            var pauseRoot = Ui("PauseRoot", parent);
            // Ready and Go start hidden; the state report reads their activeSelf to tell the pause
            // phase.
            Ui("PauseScreen", parent).Add<PauseScreen>().Set("_root", pauseRoot)
                .Set("_readyText", Ui("Ready", pauseRoot.transform, false)).Set("_goText", Ui("Go", pauseRoot.transform, false));

            var ads = Ui("AdsDebug", parent);
            ads.Add<AdmobUsageExample>().Set("_bannerBtn", Button("BannerBtn", ads.transform)).Set("_bannerCancelBtn", Button("BannerCancelBtn", ads.transform))
                .Set("_interestialBtn", Button("InterstitialBtn", ads.transform)).Set("_rewardedVideoBtn", Button("RewardedVideoBtn", ads.transform));
        }

        /// <summary>The daily mini-game: a ball that swings until a tap drops it into one of five zones.</summary>
        private static void BuildMiniGame(Transform parent)
        {
            var go = Obj("MiniGame");
            var view = Obj("MiniGameView", go.transform);
            var ball = Obj("Ball", view.transform);
            var ballBody = ball.Add<Rigidbody2D>();
            ball.Add<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            var floor = Obj("Floor", view.transform);
            // The floor is 1 tall at y -10.5, so its top is at y -10. At 12 wide it spans x -6 to
            // 6, past both outer zones.
            floor.transform.localPosition = new Vector3(0, -10.5f, 0);
            floor.Add<BoxCollider2D>().size = new Vector2(12, 1);
            var zones = new List<ZoneDrop>();
            // Five zones at x -4, -2, 0, 2 and 4, each 2 wide, tile x -5 to 5 without gaps.
            for (var i = 0; i < 5; i++)
            {
                var zone = Obj("Zone" + (i + 1), view.transform);
                // Centred at y -9 and 2 tall, a zone spans y -10 to -8 and sits on the floor's
                // top.
                zone.transform.localPosition = new Vector3(-4 + i * 2, -9, 0);
                var box = zone.Add<BoxCollider2D>();
                box.size = new Vector2(2, 2);
                box.isTrigger = true;
                Obj("Zone", zone.transform).Add<SpriteRenderer>();
                Obj("Blink", zone.transform).Add<SpriteRenderer>();
                // Ids run from dailyZone1 to dailyZone5, matching the zone names. Each zone's
                // points text sits under the given canvas.
                zones.Add(zone.Add<ZoneDrop>().Set("_pointText", Text("Points", parent)).Set("ZoneDropId", "dailyZone" + (i + 1)));
            }
            var miniGame = go.Add<MiniGameMg1>();
            var drop = Button("DropBall", parent, miniGame.TapClick);
            // Starts off; the tap command uses it only while the mini-game has it shown, and
            // otherwise falls back to TapZone.
            drop.gameObject.SetActive(false);
            // The ball swings between x -4 and 4, the centres of the outer zones.
            miniGame.Set("ball", ball).Set("limitMinX", -4f).Set("limitMaxX", 4f).Set("MovingSpeed", 4f).Set("ballBody", ballBody)
                .Set("zones", zones).Set("rootView", view).Set("_tapZone", drop.gameObject);
        }

        private static void BuildSkinPreview()
        {
            var go = Obj("SkinPreview");
            var root = Obj("PreviewRoot", go.transform);
            var camera = Obj("PreviewCamera", go.transform).Add<Camera>();
            go.Add<SkinPreview>().Set("_root", root).Set("_previewCamera", camera);
        }

        /// <summary>A hidden tutorial tip with the hand that loops a tap over it.</summary>
        private static GameObject TipWithHand(string name, Transform parent)
        {
            var tip = Ui(name, parent, false);
            var hand = Small(Ui("Hand", tip.transform));
            tip.Add<TutorialHand>().Set("_handParentTr", hand.transform).Set("_handImg", Image("HandImage", hand.transform))
                .Set("_circleImg", Image("Circle", hand.transform)).Set("_stripeImg", Image("Stripe", hand.transform))
                .Set("_scaleCurveForFirstIteration_tap", AnimationCurve.Linear(0, 0, 1, 1));
            return tip;
        }

        /// <summary>The debug screen with the remote test values, shown over the game as a developer overlay that takes no touches.</summary>
        private static void BuildParametersTest(Transform parent)
        {
            var go = Ui("ParametersTest", parent);
            var test = go.Add<Test.ParametersTest>();
            foreach (var text in new[] { "_testParamInt", "_testParamLong", "_testParamFloat", "_testParamString", "_testParamBool" })
            {
                var shown = Text(text.TrimStart('_'), go.transform);
                // This overlay's texts take no raycasts, so they never block a touch.
                shown.raycastTarget = false;
                test.Set(text, shown);
            }
        }

        /// <summary>The tutorial's tips, the tap blocker and the mask whose hole leaves the upgrade button free.</summary>
        private static TutorialUIRefs BuildTutorialUi(Transform parent, List<AbilityButton> tabs)
        {
            var ui = Ui("TutorialUI", parent);
            // Drawn above the shared buttons' canvas, so the mask covers them too.
            ui.Add<Canvas>().sortingOrder = 2;
            // The blocker starts hidden. An Image takes raycasts by default, so once shown it can
            // take touches meant for buttons drawn below it.
            var blocker = Ui("Blocker", ui.transform, false).AddComponent<Image>();
            var mask = Ui("UpgradeMask", ui.transform, false);
            mask.Add<ImageForHoleRaycast>();
            var hole = Ui("Hole", mask.transform);
            // tabs[1] is the first ability's tab, so at least one ability must be listed. Its
            // parent is the bottom panel, whose currency upgrade button the hole frames.
            var upgrade = tabs[1].transform.parent.GetComponent<BottomPanel>().Ability.ToggleBtn.ForCurrency.transform;
            var holeRect = (RectTransform)hole.transform;
            // Centred anchors with the button's size and world position, so the hole lines up with
            // the upgrade button.
            holeRect.anchorMin = holeRect.anchorMax = new Vector2(0.5f, 0.5f);
            holeRect.sizeDelta = ((RectTransform)upgrade).sizeDelta;
            hole.transform.position = upgrade.position;
            var texture = new Texture2D(4, 4);
            var pixels = new Color[16];
            // Every pixel is white with alpha 1, so the sprite is opaque across the whole hole.
            System.Array.Fill(pixels, Color.white);
            texture.SetPixels(pixels);
            texture.Apply();
            hole.Add<RaycastMask>();
            hole.GetComponent<Image>().sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            var arrow = Image("Arrow", mask.transform);
            arrow.raycastTarget = false;
            // The arrow sits 100 units above the button and takes no touches, so it never covers
            // the button.
            arrow.transform.position = upgrade.position + new Vector3(0, 100, 0);
            arrow.gameObject.Add<TutorialArrow>();
            return new TutorialUIRefs
            {
                LaunchTip = TipWithHand("LaunchTip", ui.transform),
                ThrowBombTip = TipWithHand("ThrowBombTip", ui.transform),
                Blocker = blocker,
                UpgradeMask = mask,
            };
        }
    }
}
