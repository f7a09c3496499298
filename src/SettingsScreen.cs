/*
 * Drives the settings panel. It mirrors the saved mute flag into the sound toggle, shows the user
 * and device ids, and routes button presses to purchases, the store page and web links. Show and
 * Hide work as a pair: each one opens or closes the ShadowBG and PanelBG children found in Awake,
 * swaps the show/hide button sprite, and sets every object in disabledButtonList to the opposite
 * state. The no-ads button is hidden once the profile reports HideIntrusive, either at Start or
 * later through the AdsDisplayStatusChanged stream. Link and purchase handlers return early when
 * there is no internet connection.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Purchasing;
using SpilGames.Unity;
using SpilGames.Unity.Base.Implementations.Tracking;
using TMPro;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PlayerControl;
using VoxelBusters.NativePlugins;



public class SettingsScreen : ParentScreen
{
    /// <summary>
    /// Awake fills this using GetComponentInChildren with no includeInactive argument, so it is
    /// found only if the child is active at that time. Show and Hide call into it.
    /// </summary>
    internal ShadowBG ShadowBG;
    internal PanelBG PanelBG;

    [SerializeField] private Toggle soundBtn;

    [Header("Privacy Policy Link")]
    [SerializeField] private string privacyPolicy = "https://unity3d.com/";
    [Header("Terms Of Use Link")]
    [SerializeField] private string termsOfUse = "https://unity3d.com/";

    [Header("User and Device Id Text Fields")]
    [SerializeField] private TextMeshProUGUI userId;
    [SerializeField] private TextMeshProUGUI deviceId;
    /// <summary>
    /// The setter also rewrites the label, so assign through this property rather than through
    /// _userId to keep the text in step.
    /// </summary>
    public string UserId
    {
        get => _userId;
        set
        {
            _userId = value;
            userId.text = $"User ID:\n{_userId}";
        }
    }
    public string DeviceId
    {
        get => _deviceId;
        set
        {
            _deviceId = value;
            deviceId.text = $"Device ID:\n{_deviceId}";
        }
    }
    
    [SerializeField] private Button _noAdsButton;
    
    [Header("Button Show/Hide")]
    [SerializeField] private Button btnShowHide;
    [SerializeField] private Sprite InActiveButtonSprite;
    [SerializeField] private Sprite ActiveButtonSprite;

    [SerializeField] private List<GameObject> disabledButtonList = new List<GameObject>();
    [SerializeField] private OptimizePanel _optimizePanel;
    
    
    
    private string _userId;
    private string _deviceId; 
        
    private void Awake()
    {
        ShadowBG = GetComponentInChildren<ShadowBG>();
        PanelBG = GetComponentInChildren<PanelBG>();
    }

    private void Start()
    {
        // An on toggle means sound is playing, so the toggle holds the inverse of the stored mute
        // flag. OnMuteSoundBtn inverts it back.
        soundBtn.isOn = !PlayerProfile.SoundMute;

        UserId = Spil.Instance.GetSpilUserId();
        DeviceId = SystemInfo.deviceUniqueIdentifier;

        // The current status is read directly here, and the subscription below handles later
        // changes. This screen only ever hides the button and never shows it again.
        if (PlayerProfile.AdsDisplayStatus == AdsDisplayStatus.HideIntrusive)
        {
            _noAdsButton.gameObject.SetActive(false);
        }
        
        // AddTo(this) ties the subscription to this component's GameObject, so it is disposed when
        // that object is destroyed.
        PlayerProfile.AdsDisplayStatusChanged.Subscribe(status =>
            {
                if (status == AdsDisplayStatus.HideIntrusive)
                {
                    _noAdsButton.gameObject.SetActive(false);
                }
            })
            .AddTo(this);

        // This adds the click sound as one more listener alongside any others set on the button.
        btnShowHide.onClick.AddListener(SFX.ButtonClick);
    }

    public override void Show()
    {
         _optimizePanel.ShowAll();
        base.Show();      
        ShadowBG.Show();
        PanelBG.Show();
        
        // The sprite is set on the Image of the button's target graphic, so that graphic must
        // carry an Image component.
        btnShowHide.targetGraphic.GetComponent<Image>().sprite = ActiveButtonSprite;

        // Every listed object is turned off while settings are open. Hide turns all of them back
        // on, whether or not each one was active before.
        disabledButtonList.ForEach(button =>
        {
            button.SetActive(false);
        });

        // Moving this panel to the last sibling draws it above the other children of the same
        // parent.
        transform.SetAsLastSibling();
    }

    public override void Hide()
    {
        _optimizePanel.HideAll();
        base.Hide();       
        ShadowBG.Hide();
        PanelBG.Hide();
        
        btnShowHide.targetGraphic.GetComponent<Image>().sprite = InActiveButtonSprite;

        disabledButtonList.ForEach(button =>
        {
            button.SetActive(true);
        });
    }

    /// <summary>
    /// The inverse of the toggle's state is passed on, so a toggle that is off mutes the sound.
    /// </summary>
    public void OnMuteSoundBtn()
    {
        SFX.ButtonClick();
        PlayerProfile.MuteSound(!soundBtn.isOn);    
    }

    public void OnRemoveAdsBtn()
    {
        SFX.ButtonClick();
        
        // With no connection the click sound still plays, but neither the tracking event nor the
        // purchase request is sent.
        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
        
        SpilTracking.CustomEvent("noAdsSettings").Track();
        
        IAPManager.PurchaseRequested.Fire(IAPIds.IAP_IDS_NO_ADS);
    }
    
    public void OnRateUsBtn()
    {
        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
        
        // The store page opens first, and the rate-us event is tracked only after that call
        // returns.
        NPBinding.Utility.OpenStoreLink(NPSettings.Application.StoreIdentifier);
        
        SpilTracking.CustomEvent("rateUs").Track();
    }

    public void OnTermsOfUseBtn()
    {
        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
        
        Application.OpenURL(termsOfUse);
    }
    
    
    public void OnPrivacyPolicyLinkBtn()
    {
        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
        
        Application.OpenURL(privacyPolicy);
    }

    public void OnRestorePurchaseBtn()
    {
        SFX.ButtonClick();

        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
        
        IAPManager.RestorePurchase.Fire();
    }

    public void OnAnalyticsSettingsBtn()
    {
        SFX.ButtonClick();

        if (!InternetConnection.InternetConnectionManager.HasConnection())
            return;
    }

    /// <summary>
    /// In the editor, this replaces the serialized reference with the OptimizePanel on this same
    /// GameObject. The result is null if this object has none.
    /// </summary>
    private void OnValidate()
    {
        _optimizePanel = GetComponent<OptimizePanel>();
    }
}
