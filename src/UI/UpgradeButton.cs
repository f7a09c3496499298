/*
 * Drives an ability upgrade button in one of two modes, chosen by isCurrencyButton: paying soft
 * currency for the next upgrade of the bottom panel's active-tab ability, or watching a rewarded
 * video. OnEnable wires the click listeners and subscribes to currency, ability-info or
 * video-availability signals, so the PurchaseBtn is enabled only when the action can succeed.
 * OnDisable removes the listeners and subscriptions for the same mode. The price grows
 * geometrically: start price times multiplier raised to the upgrade level.
 */
using System;
using Abilities;
using Admob;
using EditorExtensions.Attributes;
using RuntimeSettings;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UpgradeButton : MonoBehaviour
    {
        /// <summary>
        /// OnDisable chooses what to remove from this same flag, so it must not change between
        /// OnEnable and OnDisable.
        /// </summary>
        [SerializeField] private bool isCurrencyButton = true;
        [SerializeField, RootOnly] private Button _button;
        [SerializeField] private PurchaseBtn _purchaseBtn;

        private IDisposable softCurrencyChanged;
        private IDisposable infoUpdated;
        private IDisposable videoAvailabilityChanged;
        /// <summary>
        /// videoWatched holds the one-shot reward subscription created per ads click.
        /// </summary>
        private IDisposable videoClosed;
        private IDisposable videoWatched;

        private string SelectedAbilityId
        {
            get { return BottomPanel.ActiveTab.AbilityData.Id; }
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(SFX.UpgradeClick);
            if (isCurrencyButton)
            {
                _button.onClick.AddListener(HandleForCurrency);
                // The state is applied once right away, so the button is correct before any signal
                // fires.
                UpdateCurrencyButtonState();

                softCurrencyChanged = PlayerControl.PlayerProfile.SoftCurrencyChanged.Subscribe(softCurrency =>
                {
                    UpdateCurrencyButtonState();
                }).AddTo(this);
                
                infoUpdated = 
                    AbilityButton.InfoUpdated.Subscribe(x =>
                    {
                        UpdateCurrencyButtonState();
                    }).AddTo(this);
            }
            else
            {
                _button.onClick.AddListener(HandleForAds);
                UpdateAdsButtonState(AdmobManager.IsVideoAvailable);
                videoAvailabilityChanged = AdmobManager.VideoAvailabilitiyChanged.Subscribe(result =>
                {
                    UpdateAdsButtonState(result);
                    
                }).AddTo(this);
                // Closing the rewarded video drops any pending reward subscription, so a later
                // video can't trigger this button's reward.
                videoClosed = AdmobManager.RewardedVideoClosed.Subscribe(x => videoWatched?.Dispose()).AddTo(this);
            }
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(SFX.UpgradeClick);
            if (isCurrencyButton)
            {
                _button.onClick.RemoveListener(HandleForCurrency);
                softCurrencyChanged.Dispose();
                infoUpdated.Dispose();
            }
            else
            {
                _button.onClick.RemoveListener(HandleForAds);
                videoAvailabilityChanged.Dispose();
                videoClosed.Dispose();
            }
        }

        private void UpdateCurrencyButtonState()
        {
            if (EnoughSoftCurrency())
            {
                _purchaseBtn.Enable();
            }
            else
            {
                _purchaseBtn.Disable();
            }
        }

        private void UpdateAdsButtonState(bool isVideoAvailable)
        {
            if (isVideoAvailable)
            {
                _purchaseBtn.Enable();
            }
            else
            {
                _purchaseBtn.Disable();
            }
        }

        /// <summary>
        /// Returns false when there is no active tab and true for Freemium abilities. Otherwise,
        /// start 100, multiplier 1.5 and level 2 give 100 × 1.5² = 225; the cast truncates any
        /// fraction, and a balance of 224 returns false.
        /// </summary>
        private bool EnoughSoftCurrency()
        {
            var activeFrame = BottomPanel.ActiveTab;
            if (activeFrame == null)
            {
                return false;
            }

            if (BottomPanel.ActiveTab.AbilityData.AbilityType == AbilityType.Freemium)
            {
                return true;
            }
            var level = PlayerControl.PlayerProfile.GetUpgradeLevel(BottomPanel.ActiveTab.AbilityData.Id);
            var startPrice = RuntimeSettings.Settings.AbilitySettings.GetLong(BottomPanel.ActiveTab.AbilityData.StartPriceId);
            var priceMultiplier = RuntimeSettings.Settings.AbilitySettings.GetFloat(BottomPanel.ActiveTab.AbilityData.PriceMultiplierId);
            var rtPrice = startPrice * Mathf.Pow(priceMultiplier, level);

            if (PlayerControl.PlayerProfile.SoftCurrency < (long)rtPrice)
            {
                return false;
            }
            return true;
        }
        
        private void HandleForCurrency()
        {
            // The price is recomputed with the same formula as EnoughSoftCurrency instead of
            // relying on the button's enabled state.
            var rtPrice = RuntimeSettings.Settings.AbilitySettings.GetLong(BottomPanel.ActiveTab.AbilityData.StartPriceId) *
                Mathf.Pow(RuntimeSettings.Settings.AbilitySettings.GetFloat(BottomPanel.ActiveTab.AbilityData.PriceMultiplierId),
                PlayerControl.PlayerProfile.GetUpgradeLevel(SelectedAbilityId));

            if (PlayerControl.PlayerProfile.SoftCurrency < (long)rtPrice)
            {
                return;
            }

            PlayerControl.PlayerProfile.AddSoftCurrency(-(long)rtPrice);
            PlayerControl.PlayerProfile.UpgradeAbility(SelectedAbilityId);

            // Refreshes the tab so its displayed level and price match the new upgrade.
            BottomPanel.ActiveTab.UpdateInfo();
        }

        private void HandleForAds()
        {
            if (AdmobManager.IsVideoAvailable == false)
            {
                return;
            }

            // Take(1) limits the reward to one callback per click. The subscription is set up
            // before the video is requested, so the watched event is not missed.
            videoWatched = AdmobManager.RewardedVideoWatched.Take(1).Subscribe(x =>
            {
                OnVideoWatched();
            }).AddTo(this);

            AdmobManager.ShowRewardedVideo.Fire();
        }

        private void OnVideoWatched()
        {
            // Freemium abilities fire the free gift signal; other abilities are redeemed directly.
            if (BottomPanel.ActiveTab.AbilityData.AbilityType == AbilityType.Freemium)
            {
                FreeAbilityGenerator.GetFreeGift.Fire();
            }
            else
            {
                FreeAbilityGenerator.RedeemAbility();
            }
        }
    }
}
