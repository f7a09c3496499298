/*
 * Shows or hides a badge (NotificationSign) on a button, according to the notification type chosen
 * in the inspector. Awake dispatches once on that type to a single setup method. That method sets
 * the badge from the current state where needed and subscribes to the signals that can change it;
 * each subscription lasts as long as this object. Ability badges follow soft currency against the
 * attached ability's price, skin badges follow hard currency against locked skins, the shop badge
 * stays until the shop tab has been pressed, and the mini-game badge follows daily-reward
 * availability.
 */
using System;
using System.Linq;
using Admob;
using BombIt;
using DailyReward;
using Rewarding;
using SignalsFramework;
using Skins;
using UI;
using UI.Notification;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI.Notification
{
    public class NotificationController : MonoBehaviour
    {
        [SerializeField] private NotificationSign _notificationSign;
        [SerializeField] private AbilityButton _abilityButton;
        [SerializeField] private Button _button;

        /// <summary>
        /// This field is set only by the skins type. It is true when at least one locked
        /// hard-currency skin costs no more than the hard currency held.
        /// </summary>
        private bool _enoughCurrency;
        
        [SerializeField] private NotificationType _notificationType;
        
        private void Awake()
        {
            Handle();
        }

        private void Handle()
        {
            // A type value with no case sets up nothing, and the badge keeps its scene state.
            switch (_notificationType)
            {
                case NotificationType.Ability: AbilityProccess(); break;
                case NotificationType.Gift: GiftProccess(); break;
                case NotificationType.Skins: SkinsProccess(); break;
                case NotificationType.Shop: ShopProccess(); break;
                case NotificationType.MiniGame: MiniGameProccess(); break;
            }
        }

        private void AbilityProccess()
        {
            // A click hides the badge until the next currency or info update shows it again.
            _button.onClick.AddListener(() => { _notificationSign.Hide(); });
            
            PlayerControl.PlayerProfile.SoftCurrencyChanged
                .Subscribe(softValue =>
                {
                    // The badge is shown only when some tab is active, this button's ability is
                    // not the active tab's, and the new soft amount covers this ability's price.
                    // For example, 600 held against a price of 500 shows it; with no active tab
                    // the badge is hidden.
                    if (BottomPanel.ActiveTab != null && _abilityButton.AbilityData.Id != BottomPanel.ActiveTab.AbilityData.Id &&
                        softValue >= AbilityButton.GetAbilityPriceByAbilityData(_abilityButton.AbilityData))
                    {
                        _notificationSign.Show();
                    }
                    else
                    {
                        _notificationSign.Hide();
                    }
                })
                .AddTo(this);
            
            AbilityButton.InfoUpdated
                .Subscribe(ab =>
                {
                    // This runs when any ability button's info changes, with ab being that button.
                    // The badge shows if the updated button is a different one and the current
                    // soft currency covers this button's price.
                    if (_abilityButton.AbilityData.Id != ab.AbilityData.Id &&
                        PlayerControl.PlayerProfile.SoftCurrency >= AbilityButton.GetAbilityPriceByAbilityData(_abilityButton.AbilityData))
                    {
                        _notificationSign.Show();
                    }
                    else
                    {
                        _notificationSign.Hide();
                    }
                    
                })
                .AddTo(this);
        }

        private void GiftProccess()
        {
            _button.onClick.AddListener(() => { _notificationSign.Hide(); });

            AbilityButton.InfoUpdated
                .Subscribe(ab =>
                {
                    // The badge is shown whenever another ability button updates and hidden when
                    // this button's own info updates; there is no currency check.
                    if (_abilityButton.AbilityData.Id != ab.AbilityData.Id)
                    {
                        _notificationSign.Show();
                    }
                    else
                    {
                        _notificationSign.Hide();
                    }
                    
                })
                .AddTo(this);
        }

        /// <summary>
        /// _enoughCurrency is set by this initial scan and scanned again by the ToggleScreen
        /// handler, so closing the skins screen shows the badge from the current gems and skins.
        /// </summary>
        private void SkinsProccess()
        {
            // Initial scan: the badge starts hidden and is shown if any locked hard-currency skin
            // is affordable.
            _enoughCurrency = false;
            _notificationSign.Hide();
            foreach (var skin in SkinUnlocker.LockedSkins)
            {
                if (skin.UnlockType == SkinUnlockType.HardCurrency &&
                    PlayerControl.PlayerProfile.HardCurrency >= skin.ValueToUnlock)
                {
                    _enoughCurrency = true;
                    _notificationSign.Show();
                }
            }

            PlayerControl.PlayerProfile.HardCurrencyChanged
                .Subscribe(hardValue =>
                {
                    // The lambda returns at the first affordable hard-currency skin. The badge is
                    // then shown only while the skins screen is closed, and left as it is while
                    // the screen is open. If no skin is affordable, the loop finishes and the
                    // badge is hidden.
                    foreach (var skin in SkinUnlocker.LockedSkins)
                    {
                        if (skin.UnlockType == SkinUnlockType.HardCurrency &&
                            hardValue >= skin.ValueToUnlock)
                        {
                            if (!GUIManager.Instance.SkinsScreen.ActiveNow)
                            {
                                _notificationSign.Show();
                            }

                            return;
                        }
                    }
                    
                    _notificationSign.Hide();
                })
                .AddTo(this);

            ParentScreen.ToggleScreen
                .Subscribe(x =>
                {
                    // With the skins screen closed, an affordable skin shows the badge; if none is
                    // affordable, the badge is left as it was rather than hidden. With the screen
                    // open, the badge is hidden.
                    if (!GUIManager.Instance.SkinsScreen.ActiveNow)
                    {
                        _enoughCurrency = SkinUnlocker.LockedSkins.Any(skin => skin.UnlockType == SkinUnlockType.HardCurrency &&
                            PlayerControl.PlayerProfile.HardCurrency >= skin.ValueToUnlock);
                        if (_enoughCurrency)
                        {
                            _notificationSign.Show();
                        }
                    }
                    else
                    {
                        _notificationSign.Hide();
                    }
                })
                .AddTo(this);
        }

        private void ShopProccess()
        {
            // The start state comes from the saved flag: the badge stays until the shop tab has
            // once been pressed.
            if (PlayerControl.PlayerProfile.ShopTabHasAlreadyPressed)
            {
                _notificationSign.Hide();
            }
            else
            {
                _notificationSign.Show(); 
            }

            ParentScreen.ToggleScreen
                .Subscribe(x =>
                {
                    // After any screen toggle, an open shop screen records the tab as pressed, so
                    // the check below hides the badge from then on.
                    if (GUIManager.Instance.ShopScreen.ActiveNow)
                    {
                        PlayerControl.PlayerProfile.ShopTabPress();
                    }

                    if (PlayerControl.PlayerProfile.ShopTabHasAlreadyPressed)
                    {
                        _notificationSign.Hide();
                    }
                    else
                    {
                        _notificationSign.Show();
                    }
                })
                .AddTo(this);
        }

        private void MiniGameProccess()
        {
            // The badge stays hidden until IsAvailable reports true; each later value shows or
            // hides it.
            _notificationSign.Hide();

            DailyReward.DailyRewardManager.IsAvailable
                .Subscribe(isAvailable =>
                {
                    if (isAvailable)
                    {
                        _notificationSign.Show();
                    }
                    else
                    {
                        _notificationSign.Hide(); 
                    }
                })
                .AddTo(this);
        }

        private void OnValidate()
        {
            // This is an editor-time lookup. The sign may sit on an inactive child
            // (includeInactive is true), while the ability button and the button must be on this
            // same object.
            _notificationSign = GetComponentInChildren<NotificationSign>(true);
            _abilityButton = GetComponent<AbilityButton>();
            _button = GetComponent<Button>();
        }
    }
}
