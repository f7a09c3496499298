/*
 * Runs the shop panel. It shows localized store prices and the gem amount of each pack, sends
 * purchase requests, and hides or shows the no-ads and subscription buttons as the player's ad and
 * subscription status changes. Each of those button changes also sends a configured offset to
 * PanelBG: ChangeOnStart is used in Awake and while the shop is inactive, and ChangeInProccess
 * with the panel's TargetPosY otherwise. Show and Hide work as a pair that also hides or restores
 * the header, the bottom panel and the daily bonus of other screens. Prices are filled when the
 * store reports initialisation, or in Start if product metadata already exists.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EditorExtensions.Attributes;
using Purchasing;
using TMPro;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using InternetConnection;
using PlayerControl;
using SpilGames.Unity.Base.Implementations.Tracking;

public class ShopScreen : ParentScreen
{
    internal ShadowBG ShadowBG;
    internal PanelBG PanelBG;
    
    [FoldOutStart("Prices", 5)]
    [SerializeField]private TMP_Text _bunchOfGemsPrice;
    [SerializeField]private TMP_Text _mountainOfGemsPrice;
    [SerializeField]private TMP_Text _stackOfGemsPrice;
    [FoldOutEnd]
    [SerializeField]private TMP_Text _noAdsPrice;
    
    [FoldOutStart("Hard currencies", 5)]
    [SerializeField]private TMP_Text _bunchOfGemsHardCurrency;
    [SerializeField]private TMP_Text _mountainOfGemsHardCurrency;
    [FoldOutEnd]
    [SerializeField]private TMP_Text _stackOfGemsHardCurrency;

    [SerializeField] private TMP_Text _dailyRewardText;
    
    [Header("Button Show/Hide")]
    [SerializeField] private Button btnShowHide;
    [SerializeField] private Sprite InActiveButtonSprite;
    [SerializeField] private Sprite ActiveButtonSprite;

    [FoldOutStart("Buttons", 5)]
    [SerializeField] private Button _subscriptionButton;
    [SerializeField] private Button _noAdsButton;
    [SerializeField] private float noAdsButtonOffset;
    [SerializeField] private float noAdsAndSubscriptionOffset;
    [SerializeField] private float noAdsAndSubscriptionDefault;
    
    [SerializeField] private List<GameObject> disabledButtonList = new List<GameObject>();

    [SerializeField] private OptimizePanel _optimizePanel;

    private void Awake()
    {
        // Passing true includes inactive children, so these are found even if the shadow and panel
        // start disabled.
        ShadowBG = GetComponentInChildren<ShadowBG>(true);
        PanelBG = GetComponentInChildren<PanelBG>(true);

        // The label follows every value that the subscription screen publishes. A value of 50
        // becomes "50 daily".
        VIPSubscriptionScreen
            .SetDailyReward
            .Subscribe(dailyReward => { _dailyRewardText.text = $"{dailyReward} daily"; })
            .AddTo(this);

        // Both checks read the saved status in Awake. When both apply, ChangeOnStart is called
        // twice: first with noAdsButtonOffset, then with noAdsAndSubscriptionOffset.
        if(PlayerProfile.AdsDisplayStatus == AdsDisplayStatus.HideIntrusive)
        {
            _noAdsButton.gameObject.SetActive(false);
            PanelBG.ChangeOnStart(noAdsButtonOffset);
        }

        if(PlayerProfile.HasSubscription)
        {
            _subscriptionButton.gameObject.SetActive(false);
            PanelBG.ChangeOnStart(noAdsAndSubscriptionOffset);    
        }
        
        // Each ads status change also re-reads HasSubscription and hides or shows the subscription
        // button to match. This means the subscription button can change on an ads event alone.
        PlayerProfile
            .AdsDisplayStatusChanged
            .Subscribe(adsStatus =>
            {
                if(adsStatus == AdsDisplayStatus.HideIntrusive)
                    HideNoAdsButton();
                
                if(PlayerProfile.HasSubscription)
                    HideSubscriptionButton();
                else
                    ShowSubscriptionButton();

            })
            .AddTo(this);
        
        PlayerProfile
            .SubscriptionStatusChanged
            .Subscribe(subscribeStatus =>
            {
                // A purchased subscription hides the button and switches ads to HideIntrusive. Any
                // other status shows the button again.
                if(subscribeStatus == SubscriptionStatus.Purchased)
                {
                    HideSubscriptionButton();
                    PlayerProfile.ChangeAdsStatus(AdsDisplayStatus.HideIntrusive);
                    return;
                }
                
                ShowSubscriptionButton();
                
            })
            .AddTo(this);
    }
    
    public override void Show()
    {
        _optimizePanel.ShowAll();
        
        base.Show();
        ShadowBG.Show();
        PanelBG.Show();

        // These screens are reached through GUIManager.Instance, so they must exist before Show
        // runs. Hide shows the same three again.
        GUIManager.Instance.HeaderScreen.Hide();
        GUIManager.Instance.BrandingScreen.BottomPanel.Hide();
        GUIManager.Instance.BrandingScreen.DailyBonus.Hide();

        btnShowHide.targetGraphic.GetComponent<Image>().sprite = ActiveButtonSprite;

        disabledButtonList.ForEach(button =>
        {
            button.SetActive(false);
        });
        
        transform.SetAsLastSibling();
    }

    private void HideSubscriptionButton()
    {
        _subscriptionButton.gameObject.SetActive(false);
        // Unlike the Awake path, this uses ChangeInProccess and passes the panel's current
        // TargetPosY.
        PanelBG.ChangeInProccess(noAdsAndSubscriptionOffset, PanelBG.TargetPosY);
    }

    private void ShowSubscriptionButton()
    {
        _subscriptionButton.gameObject.SetActive(true);
        // ActiveNow picks the call. While the shop is active, ChangeInProccess is used with
        // TargetPosY; otherwise ChangeOnStart is used. Both get noAdsAndSubscriptionDefault.
        if(ActiveNow)
        {
            PanelBG.ChangeInProccess(noAdsAndSubscriptionDefault, PanelBG.TargetPosY);
        }
        else
        {
            PanelBG.ChangeOnStart(noAdsAndSubscriptionDefault);
        }
    }

    private void HideNoAdsButton()
    {
        _noAdsButton.gameObject.SetActive(false);
        PanelBG.ChangeInProccess(noAdsButtonOffset, PanelBG.TargetPosY);
    }
    
    public override void Hide()
    {
        _optimizePanel.HideAll();

        base.Hide();        
        ShadowBG.Hide();
        PanelBG.Hide();
        
        GUIManager.Instance.HeaderScreen.Show();
        GUIManager.Instance.BrandingScreen.BottomPanel.Show();
        GUIManager.Instance.BrandingScreen.DailyBonus.Show();
        
        btnShowHide.targetGraphic.GetComponent<Image>().sprite = InActiveButtonSprite;

        disabledButtonList.ForEach(button =>
        {
            button.SetActive(true);
        });
    }
    
    /// <summary>
    /// The click sound plays before the base toggle, so it sounds on both opening and closing.
    /// </summary>
    public override void Toggle()
    {
        SFX.ButtonClick();
        base.Toggle();
    }

    private void Start()
    {
        // Prices are refilled each time the store reports that initialisation is complete.
        IAPManager.IAPControllerInitComplete
            .Subscribe((x) =>
            {
                FillDataFromMetadata();
            })
            .AddTo(this);

        // A reloaded game scene starts after the store has initialised, so its prices are filled
        // now.
        if (IAPManager.GetProductMetadata(IAPIds.IAP_IDS_NO_ADS) != null)
            FillDataFromMetadata();
        
        // Gem amounts come from runtime settings rather than the store, so they are filled here
        // whether or not the store is ready.
        FillHardCurrencyForIAP();
    }

    private void FillHardCurrencyForIAP()
    {
        _bunchOfGemsHardCurrency.text = RuntimeSettings.Settings.MonetizationSettings.GetHardCurrencyValueByIAPId(IAPIds.IAP_IDS_BUNCH_OF_GEMS).ToString();
        _mountainOfGemsHardCurrency.text = RuntimeSettings.Settings.MonetizationSettings.GetHardCurrencyValueByIAPId(IAPIds.IAP_IDS_MOUNTAIN_OF_GEMS).ToString();
        _stackOfGemsHardCurrency.text = RuntimeSettings.Settings.MonetizationSettings.GetHardCurrencyValueByIAPId(IAPIds.IAP_IDS_STACK_OF_GEMS).ToString();
    }

    /// <summary>
    /// Each price is the store's localized price cast to float with two decimals, followed by the
    /// ISO currency code with no space; 4.99 and "USD" give "4.99USD". Metadata is expected for all
    /// four products.
    /// </summary>
    private void FillDataFromMetadata()
    {
        var bunchMetaData = IAPManager.GetProductMetadata(IAPIds.IAP_IDS_BUNCH_OF_GEMS);
        var mountainMetaData = IAPManager.GetProductMetadata(IAPIds.IAP_IDS_MOUNTAIN_OF_GEMS);
        var stackMetaData = IAPManager.GetProductMetadata(IAPIds.IAP_IDS_STACK_OF_GEMS);
        var noAdsMetaData = IAPManager.GetProductMetadata(IAPIds.IAP_IDS_NO_ADS);

        _bunchOfGemsPrice.text = ((float)bunchMetaData.localizedPrice).ToString("f2") + bunchMetaData.isoCurrencyCode;
        _mountainOfGemsPrice.text = ((float)mountainMetaData.localizedPrice).ToString("f2") + mountainMetaData.isoCurrencyCode;
        _stackOfGemsPrice.text = ((float)stackMetaData.localizedPrice).ToString("f2") + stackMetaData.isoCurrencyCode;
        _noAdsPrice.text = ((float)noAdsMetaData.localizedPrice).ToString("f2") + noAdsMetaData.isoCurrencyCode;
    }

    public void OnSubscriptionBtn()
    {
        SFX.ButtonClick();
        GUIManager.Instance.VIPSubscriptionScreen.Show();
    }

    /// <summary>
    /// With no connection only the click sound plays. The other pack handlers follow the same
    /// pattern.
    /// </summary>
    public void OnHardCurrencyPack_BunchOfGems()
    {
        SFX.ButtonClick();
        
        if (!InternetConnectionManager.HasConnection())
            return;

        IAPManager.PurchaseRequested.Fire(IAPIds.IAP_IDS_BUNCH_OF_GEMS);
    }

    public void OnHardCurrencyPack_MountainOfGems()
    {
        SFX.ButtonClick();

        if (!InternetConnectionManager.HasConnection())
            return;

        IAPManager.PurchaseRequested.Fire(IAPIds.IAP_IDS_MOUNTAIN_OF_GEMS);
    }

    public void OnHardCurrencyPack_StackOfGems()
    {
        SFX.ButtonClick();

        if (!InternetConnectionManager.HasConnection())
            return;
            
        IAPManager.PurchaseRequested.Fire(IAPIds.IAP_IDS_STACK_OF_GEMS);
    }

    public void OnNoAds()
    {
        SFX.ButtonClick();

        if (!InternetConnectionManager.HasConnection())
            return;
        
        // Here the tracking event is sent after the purchase request, which is the reverse of the
        // settings screen's order.
        IAPManager.PurchaseRequested.Fire(IAPIds.IAP_IDS_NO_ADS);
        
        SpilTracking.CustomEvent("noAdsShop").Track();
    }

    /// <summary>
    /// In the editor, this replaces the serialized reference with the OptimizePanel on this same
    /// GameObject.
    /// </summary>
    private void OnValidate()
    {
        _optimizePanel = GetComponent<OptimizePanel>();
    }
}
