/*
 * Drives one pooled entry in the skin list. It shows the skin icon, a locked overlay and at most
 * one unlock badge (distance, VIP or hard currency) chosen from the skin's unlock type, and it
 * tracks whether it is selected. Initialize has to run before SkinId or the badge logic are used,
 * because both read the stored skin and UI settings. Clicks go through ToggleSelectedState,
 * PurchaseSkin and PurchaseVipSubscription, which forward to the owning SkinsScreen; the screen
 * calls back into NotEnoughHardCurrency when the player lacks funds. Commission and Decommission
 * reset the item as the pool hands it out and takes it back.
 */
using DG.Tweening;
using EditorExtensions.Attributes;
using Pooling;
using RuntimeSettings.SettingsTypes;
using Skins;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Skins
{
    public class SkinItem : MonoBehaviour, IGenericPoolElement, ISkinItem
    {
        [Header("Unlock roots")]
        [SerializeField] private GameObject _distanceRoot;
        [SerializeField] private TMP_Text _distanceText;
        [SerializeField] private GameObject _vipRoot;
        [SerializeField] private GameObject _hardCurrencyRoot;
        [SerializeField] private TMP_Text _hardCurrencyText;

        [Space]
        [SerializeField] private Image _icon;
        [SerializeField] private Image _lockedImage;

        [SerializeField] private GameObject _selectedRoot;

        [SerializeField] private NotEnoughMoneyAnimationSettings _notEnoughMoneyAnimationSettings = new NotEnoughMoneyAnimationSettings();
        [SerializeField, AutoCalc(false)] private RectTransform _rt;

        private bool _unlockedState;
        private Skin _skin;
        private UISettings _uiSettings;
        private SkinsScreen _screen;
        private bool _selected;

        public Skin Skin
        {
            get { return _skin; }
        }
        public string SkinId
        {
            get { return _skin.Id; }
        }

        public bool HasSkinUnlocked
        {
            // Because && binds tighter than ||, this is true when the profile lists the skin as
            // unlocked, or when it is a VIP skin and the player is subscribed. With no skin
            // assigned it returns false instead of throwing.
            get { return _skin != null && (PlayerControl.PlayerProfile.HasUnlockedSkin(_skin.Id) || VipSkin && PlayerControl.PlayerProfile.HasSubscription); }
        }

        public bool VipSkin
        {
            get { return _skin != null && _skin.UnlockType == SkinUnlockType.VIPSubscription; }
        }

        public bool HardCurrencySkin
        {
            get { return _skin != null && _skin.UnlockType == SkinUnlockType.HardCurrency; }
        }

        public void Initialize(Skin skin, SkinsScreen screen)
        {
            _skin = skin;
            _screen = screen;
            _uiSettings = RuntimeSettings.Settings.UISettings;
            // This reads only the profile's unlock list, so a VIP skin owned through a
            // subscription still counts as locked here. The VIP branch of ResetPurchaseState then
            // shows no badge for subscribers.
            _unlockedState = PlayerControl.PlayerProfile.HasUnlockedSkin(skin.Id);

            _icon.sprite = skin.UnlockedIcon;

            ResetPurchaseState(_unlockedState);
        }

        /// <summary>
        /// Everything is hidden first, so a reused pooled item never keeps the previous skin's
        /// badge. An unlocked skin ends with no badge and no lock image. An unlock type not listed
        /// in the switch also ends with nothing shown.
        /// </summary>
        private void ResetPurchaseState(bool unlockedState)
        {
            HidePurchaseState();
            if (unlockedState)
            {
                return;
            }

            switch (_skin.UnlockType)
            {
                case SkinUnlockType.Distance:
                    // ReachToUnlock is used as the format string, with ValueToUnlock filling its
                    // first placeholder.
                    _distanceText.text = string.Format(_uiSettings.ReachToUnlock, _skin.ValueToUnlock);
                    _distanceRoot.SetActive(true);
                    _lockedImage.enabled = true;
                    break;
                case SkinUnlockType.VIPSubscription:
                    if (!PlayerControl.PlayerProfile.HasSubscription)
                    {
                        _vipRoot.SetActive(true);
                        _lockedImage.enabled = true;
                    }
                    break;
                case SkinUnlockType.HardCurrency:
                    _hardCurrencyText.text = _skin.ValueToUnlock.ToString();
                    _hardCurrencyRoot.SetActive(true);
                    _lockedImage.enabled = true;
                    break;
            }
        }

        private void HidePurchaseState()
        {
            _distanceRoot.SetActive(false);
            _vipRoot.SetActive(false);
            _hardCurrencyRoot.SetActive(false);
            _lockedImage.enabled = false;
        }

        public void ParentTo(RectTransform content)
        {
            transform.SetParent(content, false);
        }

        /// <summary>
        /// Does nothing when the item is already selected, so repeated clicks don't replay the
        /// screen's selection (click sound, preview, skin change). Otherwise it marks itself first,
        /// then lets the screen deselect the previously held item.
        /// </summary>
        public void ToggleSelectedState()
        {
            if (_selected)
            {
                return;
            }

            Select();
            _screen.Select(this);
        }

        /// <summary>
        /// Only sets the flag and the highlight; it does not notify the screen. This is why
        /// SkinsScreen can call it without recursion.
        /// </summary>
        public void Select()
        {
            _selected = true;
            _selectedRoot.SetActive(true);
        }

        public void Deselect()
        {
            _selectedRoot.SetActive(false);
            _selected = false;
        }

        public void PurchaseVipSubscription()
        {
            _screen.PurchaseVipSubscription();
        }

        public void PurchaseSkin()
        {
            _screen.PurchaseSkin(this);
        }

        /// <summary>
        /// Scales the price badge up to TargetValue and back to DefaultValue, each step lasting
        /// Duration. For example, DefaultValue 1, TargetValue 1.2 and Duration 0.15 give 1 → 1.2 →
        /// 1 over 0.3 seconds.
        /// </summary>
        private Sequence NotEnoughHardCurrencyAnimation()
        {
            var priceBadgeRT = _hardCurrencyRoot.GetComponent<RectTransform>();
            var defaultValue = new Vector3(_notEnoughMoneyAnimationSettings.DefaultValue, _notEnoughMoneyAnimationSettings.DefaultValue, _notEnoughMoneyAnimationSettings.DefaultValue);
            var targetvalue = new Vector3(_notEnoughMoneyAnimationSettings.TargetValue, _notEnoughMoneyAnimationSettings.TargetValue, _notEnoughMoneyAnimationSettings.TargetValue);
            var fDuration = _notEnoughMoneyAnimationSettings.Duration;

            var s = DOTween.Sequence();
            s.Append(priceBadgeRT.DOScale(targetvalue, fDuration));
            s.Append(priceBadgeRT.DOScale(defaultValue, fDuration));
            return s;
        }

        public void NotEnoughHardCurrency()
        {
            // The returned sequence is not kept, so it cannot be stopped or restarted from this
            // class.
            NotEnoughHardCurrencyAnimation();
        }

        #region Pooling
        public int PoolRef { get; set; }

        /// <summary>
        /// An explicit interface implementation, so the pool sees the MonoBehaviour's own
        /// transform.
        /// </summary>
        Transform IGenericPoolElement.transform
        {
            get { return base.transform; }
        }

        private bool _isAvailable;
        public bool IsAvailable
        {
            get { return _isAvailable; }
        }

        /// <summary>
        /// Puts the scale back to one and z back to zero before activating, so an item reused from
        /// the pool starts flat and unscaled wherever it was before.
        /// </summary>
        public void Commission()
        {
            _rt.localScale = Vector3.one;
            var position = _rt.localPosition;
            position.z = 0;
            _rt.localPosition = position;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears badges, visibility and selection before ReturnToPool, so the pool only ever
        /// stores a fully reset item.
        /// </summary>
        public void Decommission()
        {
            HidePurchaseState();
            gameObject.SetActive(false);
            Deselect();
            this.ReturnToPool();
        }

        #endregion
    }
}
