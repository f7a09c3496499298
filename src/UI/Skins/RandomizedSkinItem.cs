/*
 * A skin-list entry backed by one assigned random skin asset. PurchaseSkin(SkinsScreen) and
 * NotEnoughHardCurrency return at once, while the parameterless PurchaseSkin hands the item to the
 * screen. Selecting the item marks it selected, stores the skin id in the profile with a signal,
 * shows the highlight and reports to the screen. Deselect clears both the highlight and the flag.
 */
using PlayerControl;
using Skins;
using UnityEngine;

namespace UI.Skins
{
    public class RandomizedSkinItem : MonoBehaviour, ISkinItem
    {
        [SerializeField] private GameObject _selectedRoot;
        [SerializeField] private Skin _randomSkinData;
        [SerializeField] private SkinsScreen _screen;

        private bool _selected;

        public Skin Skin => _randomSkinData;
        public string SkinId => _randomSkinData.Id;
        /// <summary>
        /// This is false when no skin asset is assigned.
        /// </summary>
        public bool HasSkinUnlocked => _randomSkinData != null && PlayerProfile.HasUnlockedSkin(_randomSkinData.Id);
        
        public void PurchaseSkin(SkinsScreen skinsScreen)
        {
            return;
        }

        public void ToggleSelectedState()
        {
            // Repeated taps while selected do nothing. The profile change and the screen callback
            // therefore run once per selection, until Deselect clears the flag.
            if (_selected)
                return;

            Select();
            _screen.Select(this);
        }

        public void Select()
        {
            _selected = true;
            // The random skin's id is stored and the skin change is signalled.
            PlayerProfile.ChangeSkinTo(_randomSkinData.Id, sendSignal: true);
            _selectedRoot.SetActive(true);
        }

        public void Deselect()
        {
            _selectedRoot.SetActive(false);
            _selected = false;
        }

        public void PurchaseSkin()
        {
            _screen.PurchaseSkin(this);
        }

        public void NotEnoughHardCurrency()
        {
            return;
        }
    }
}
