/*
 * Runs the skin selection screen. It fills the content area with pooled SkinItem entries for every
 * skin except the randomizer, which is represented by a separate item, keeps track of the selected
 * item and handles hard-currency purchases. The list is rebuilt on Start, on each Show, and
 * whenever the profile's unlocked skins or subscription status change. Items go back to the pool
 * on Hide and when RewardPopup.Reset fires. Selecting an item fires the SkinPreview signals and,
 * for unlocked skins, makes that skin the player's current one.
 */
using EditorExtensions.Attributes;
using Skins;
using Pooling;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace UI.Skins
{
    public class SkinsScreen : ParentScreen
    {
        [SerializeField] private GameObject _skinItemPrefab;
        [Space]
        [SerializeField] private RectTransform _content;
        [SerializeField] private Skin _randomizerSkin;
        [FoldOutStart("Components", 5)]
        [SerializeField] private TMP_Text _unlockedSkinsText;
        [SerializeField] private TMP_Text _totalSkinsText;
        [SerializeField, RootChild(false)] private ShadowBG _shadowBG;
        [SerializeField, RootChild(false)] private PanelBG _panelBG;
        [SerializeField] private Currency _hardCurrency;
        [FoldOutEnd]
        [SerializeField, ChildOnly(false)] private RandomizedSkinItem _rndItem;

        [Header("Button Show/Hide")]
        [SerializeField] private Button btnShowHide;
        [SerializeField] private Sprite InActiveButtonSprite;
        [SerializeField] private Sprite ActiveButtonSprite;
        [SerializeField] List<GameObject> disabledButtonList = new List<GameObject>();
        [SerializeField] OptimizePanel _optimizePanel;
        /// <summary>
        /// Pooled items currently shown; _item is the selected entry, which is either one of these
        /// or the randomizer item.
        /// </summary>
        private readonly List<SkinItem> _skinItems = new List<SkinItem>();
        private ISkinItem _item;

        private void Awake()
        {
            RewardPopup.Reset.Subscribe(x => DisposeItems()).AddTo(this);
            PlayerControl.PlayerProfile.UnlockedSkinsChanged.Subscribe(x => RefreshUnlockValues()).AddTo(this);
            PlayerControl.PlayerProfile.SubscriptionStatusChanged.Subscribe(x => RefreshUnlockValues()).AddTo(this);
        }

        private void Start()
        {
            // Both labels show one less than the raw counts; RefreshUnlockValues applies the same
            // offset to the unlocked count.
            _unlockedSkinsText.text = (PlayerControl.PlayerProfile.UnlockedSkinCount - 1).ToString();
            _totalSkinsText.text = (SkinLookup.TotalAvailableSkins - 1).ToString();

            ResetItems();
        }

        /// <summary>
        /// Only the unlocked count is refreshed; the total label keeps its Start value. The rebuild
        /// lets every badge reflect the new unlock or subscription state.
        /// </summary>
        private void RefreshUnlockValues()
        {
            _unlockedSkinsText.text = (PlayerControl.PlayerProfile.UnlockedSkinCount - 1).ToString();
            ResetItems();
        }

        public override void Show()
        {
            // Items are rebuilt before SelectCurrentSkin because that method searches _skinItems.
            ResetItems();
            SelectCurrentSkin();
            _optimizePanel.ShowAll();
            base.Show();
            _shadowBG.Show();
            _panelBG.Show();

            GUIManager.Instance.HeaderScreen.Hide();
            GUIManager.Instance.BrandingScreen.BottomPanel.Hide();
            GUIManager.Instance.BrandingScreen.DailyBonus.Hide();
            GUIManager.Instance.GaugeCanvas.Hide();
            btnShowHide.targetGraphic.GetComponent<Image>().sprite = ActiveButtonSprite;
            disabledButtonList.ForEach(button => button.SetActive(false));

            transform.SetAsLastSibling();

            BombIt.Character.Reskin(true);
        }

        /// <summary>
        /// For the randomizer id, the screen-level Select runs first and then the item's own
        /// highlight is set. Otherwise the matching item selects itself through
        /// ToggleSelectedState. If no item matches, nothing is selected.
        /// </summary>
        private void SelectCurrentSkin()
        {
            var currentSkinId = PlayerControl.PlayerProfile.CurrentSkin;
            if (currentSkinId.Equals(_randomizerSkin.Id))
            {
                Select(_rndItem);
                _rndItem.Select();
            }
            else
            {
                foreach (var item in _skinItems)
                {
                    if (item.SkinId.Equals(currentSkinId))
                    {
                        item.ToggleSelectedState();
                        break;
                    }
                }
            }
        }

        public override void Hide()
        {
            DisposeItems();
            _optimizePanel.HideAll();
            base.Hide();
            _shadowBG.Hide();
            _panelBG.Hide();

            GUIManager.Instance.HeaderScreen.Show();
            GUIManager.Instance.BrandingScreen.BottomPanel.Show();
            GUIManager.Instance.BrandingScreen.DailyBonus.Show();
            GUIManager.Instance.GaugeCanvas.Show();
            btnShowHide.targetGraphic.GetComponent<Image>().sprite = InActiveButtonSprite;
            disabledButtonList.ForEach(button => button.SetActive(true));


            BombIt.Character.Reskin(false);
        }

        public override void Toggle()
        {
            SFX.ButtonClick();
            base.Toggle();
        }

        public void Select(ISkinItem item)
        {
            SFX.ButtonClick();
            // The previous item is only deselected when it differs, so re-selecting the same item
            // keeps its highlight.
            if (_item != item)
            {
                _item?.Deselect();
            }

            _item = item;
            var skin = _item.Skin;
            SkinPreview.ShowPreview.Fire(skin);

            // Locked skins are previewed but never applied as the current skin.
            if (_item.HasSkinUnlocked)
            {
                PlayerControl.PlayerProfile.ChangeSkinTo(skin.Id);
            }
        }

        public void Deselect(ISkinItem item)
        {
            if (_item == item)
            {
                _item.Deselect();
            }
            // _item is cleared even when the passed item is not the one held.
            _item = null;

            SkinPreview.Hide.Fire();
        }

        private void Deselect()
        {
            _item?.Deselect();
            _item = null;

            SkinPreview.Hide.Fire();
        }

        public void PurchaseVipSubscription()
        {
            GUIManager.Instance.VIPSubscriptionScreen.Show();
        }

        /// <summary>
        /// A price above the balance only plays both feedback animations. For example, with price
        /// 50 and balance 40 nothing is spent; with balance 50 the check passes, the balance drops
        /// to 0 and the skin unlocks. Deselect then hides the old preview, and ToggleSelectedState
        /// reselects the item, which now counts as unlocked and so becomes the current skin.
        /// </summary>
        public void PurchaseSkin(ISkinItem item)
        {
            var skin = item.Skin;
            var hardCurrency = skin.ValueToUnlock;
            if (hardCurrency > PlayerControl.PlayerProfile.HardCurrency)
            {
                _hardCurrency.NotEnoughMoneyAnimation();
                item.NotEnoughHardCurrency();
                return;
            }

            PlayerControl.PlayerProfile.AddHardCurrency(-hardCurrency);
            PlayerControl.PlayerProfile.UnlockSkin(skin.Id);

            Deselect();
            item.ToggleSelectedState();
        }

        private void FillItems()
        {
            foreach (var skin in SkinLookup.AllSkins)
            {
                if (skin.IsRandomizerSkin)
                {
                    // The randomizer is shown by _rndItem, not as a pooled item.
                    continue;
                }

                var skinItem = _skinItemPrefab.Pool<SkinItem>();
                skinItem.ParentTo(_content);
                skinItem.Initialize(skin, this);
                _skinItems.Add(skinItem);
            }
        }

        private void DisposeItems()
        {
            foreach (var item in _skinItems)
            {
                item.Decommission();
            }
            // Decommission returns each item to the pool; the list is cleared afterwards so no
            // pooled item is referenced twice.
            _skinItems.Clear();
        }

        private void ResetItems()
        {
            // Disposing first keeps a rebuild from duplicating entries.
            DisposeItems();
            FillItems();
        }
    }
}
