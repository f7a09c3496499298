/*
 * Drives the VIP subscription popup: it fills the reward and price texts, fades itself in and out,
 * and sends weekly or monthly purchase requests. The daily reward arrives through the static
 * SetDailyReward signal, subscribed in Awake and fired in Start from monetization settings, and
 * each firing rebuilds the reward label and a policy text with fixed prices. Store prices come
 * from IAPManager product metadata, filled either when the init-complete signal fires or at once
 * if metadata is already there, and that fill reuses storeName, which the reward handler has set
 * by then. Show and Hide also toggle the banner ad.
 */
using DG.Tweening;
using Purchasing;
using SignalsFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UniRx;

public class VIPSubscriptionScreen : ParentScreen
{
    [SerializeField] private GameObject _root;
    [SerializeField] private CanvasGroup _canvasGroup;

    [EditorExtensions.Attributes.FoldOutStart("Animation Settings", 5)]
    [SerializeField] private float duration = 0.25f;
    [SerializeField] private float fadeIn = 1.0f;
    [EditorExtensions.Attributes.FoldOutEnd]
    [SerializeField] private float fadeOut;

    [EditorExtensions.Attributes.FoldOutStart("Description", 5)]
    [EditorExtensions.Attributes.FoldOutEnd]
    [SerializeField] private TMP_Text _dailyRewardText;

    [EditorExtensions.Attributes.FoldOutStart("Button Try It Now", 5)]
    [EditorExtensions.Attributes.FoldOutEnd]
    [SerializeField] private TMP_Text _priceWeekText;
    
    [EditorExtensions.Attributes.FoldOutStart("Button Subscribe", 5)]
    [EditorExtensions.Attributes.FoldOutEnd]
    [SerializeField] private TMP_Text _priceMonthText;

    [EditorExtensions.Attributes.FoldOutStart("Privacy Policy", 5)]
    [EditorExtensions.Attributes.FoldOutEnd]
    [SerializeField] private TMP_Text _policyText;

    private string androidStoreName = "Google Play";
    private string appleStoreName = "iTunes";
    
    private string storeName = string.Empty;

    private long _dailyRewardValue;

    /// <summary>
    /// Static, so every screen instance that subscribed receives each value fired.
    /// </summary>
    public static Signal<long> SetDailyReward = new Signal<long>();

    private void SetStoreNameAndDailyReward()
    {
        // FillDataFromMetadata reads storeName, so this must run before it; the Fire call at the
        // top of Start ensures that.
        storeName = androidStoreName;

        // Policy text with fixed prices; FillDataFromMetadata overwrites it with store prices once
        // they are known.
        _policyText.text = $"VIP Membership for weekly offers subscription after a 3-day free trial for unlocking 3 exclusive robots skins, getting {_dailyRewardValue} in-game dollars currency daily and removing ads. Weekly subscription 3.99$ per week / Monthly subscription 7.99$ per month charged to {storeName} account on confirmation of purchase.Subscription automatically renews unless auto - renew is turned off at least 24 - hours before end of the current period. Account will be charged for renewal within 24 - hours prior to the end of the current period. Subscription may be managed in Account Settings.";
    }

    private void FillDataFromMetadata()
    {
        ProductMetadata weekData = IAPManager.GetProductMetadata("com.spilgames.bombitbouncemaster.rocket.demolition.subscription.weekly");
        ProductMetadata monthData = IAPManager.GetProductMetadata("com.spilgames.bombitbouncemaster.rocket.demolition.subscription.monthly");

        // Prices are cast to float and shown with two decimals followed directly by the ISO code,
        // so 3.99 in USD gives "3.99USD" with no space.
        _priceWeekText.text = string.Format($"3 days free, then {((float)weekData.localizedPrice).ToString("f2") + weekData.isoCurrencyCode} per week");
        _priceMonthText.text = ((float)monthData.localizedPrice).ToString("f2") + monthData.isoCurrencyCode;

        _policyText.text = $"VIP Membership for weekly offers subscription after a 3-day free trial for unlocking 3 exclusive robots skins, getting {_dailyRewardValue} in-game dollars currency daily and removing ads. Weekly subscription {((float)weekData.localizedPrice).ToString("f2") + weekData.isoCurrencyCode} per week / Monthly subscription {((float)monthData.localizedPrice).ToString("f2") + monthData.isoCurrencyCode} per month charged to {storeName} account on confirmation of purchase.Subscription automatically renews unless auto - renew is turned off at least 24 - hours before end of the current period. Account will be charged for renewal within 24 - hours prior to the end of the current period. Subscription may be managed in Account Settings.";
    }

    private void Awake()
    {
        // AddTo ties the subscription to this object's lifetime, so the static signal stops
        // calling it once the object is destroyed.
        SetDailyReward.Subscribe((long dailyReward) =>
        {
            _dailyRewardValue = dailyReward;
            // The pattern groups thousands with commas, so 1500 gives "1,500", 250 gives "250"
            // and 0 gives "0".
            _dailyRewardText.text = "$" + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:#,0}", _dailyRewardValue) + " daily reward";

            SetStoreNameAndDailyReward();
        }).AddTo(this);
    }

    private void Start()
    {
        SetDailyReward.Fire(RuntimeSettings.Settings.MonetizationSettings.GetLong("vipSubscriptionSoftCurrencyReward"));

        // This covers an init completion that fires after this subscription; if init already
        // finished (a reloaded game scene), the prices are filled now.
        IAPManager.IAPControllerInitComplete.Subscribe(x =>
        {
            FillDataFromMetadata();
        }).AddTo(this);
        // A non-null entry for the no-ads product is taken as the sign that init has already
        // finished.
        if (IAPManager.GetProductMetadata(IAPIds.IAP_IDS_NO_ADS) != null)
            FillDataFromMetadata();
    }

    public override void Show()
    {
        // Players who already subscribe, and any running tutorial, keep the screen from opening.
        if(PlayerControl.PlayerProfile.HasSubscription || Tutorial.TutorialManager.Instance.Running)
        {
            return;
        }

        base.Show();

        // Input is enabled when the fade starts, so the screen takes taps during the fade-in.
        _canvasGroup.DOFade(fadeIn, duration).OnStart(() =>
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        });

        Admob.AdmobManager.CancelBanner.Fire();

        SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.CustomEvent("vipSubscriptionOpen").Track();
    }

    public override void Hide()
    {
        base.Hide();

        // Input stays on until the fade-out completes; fadeOut defaults to 0, fully transparent.
        _canvasGroup.DOFade(fadeOut, duration).OnComplete(() =>
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        });

        // The banner returns only for players without the no-ads purchase.
        if (!PlayerControl.PlayerProfile.HasNoAds)
        {
            Admob.AdmobManager.ShowBanner.Fire();
        }
    }

    public void OnWeeklyBtn()
    {
        SFX.ButtonClick();

        // Without a connection the click sound still plays but no purchase is requested.
        if (!InternetConnection.InternetConnectionManager.HasConnection())
        {
            return;
        }

        IAPManager.PurchaseRequested.Fire("com.spilgames.bombitbouncemaster.rocket.demolition.subscription.weekly");
    }

    public void OnMonthlyBtn()
    {
        SFX.ButtonClick();

        if (!InternetConnection.InternetConnectionManager.HasConnection())
        {
            return;
        }

        IAPManager.PurchaseRequested.Fire("com.spilgames.bombitbouncemaster.rocket.demolition.subscription.monthly");
    }
}
