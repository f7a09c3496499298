/*
 * Shows a popup for each newly unlocked skin and queues unlocks that arrive while one is on
 * screen. Unlocks arrive through the static NewSkinAvailable delegate, which each instance joins
 * in Awake and leaves in OnDestroy. The head of the queue is the skin on screen: Select applies
 * it, dequeues it, and then either shows the next queued skin or hides the popup and raises
 * SkinSelect. Cloud-synced unlocks are dropped, and skins in the ignore list are never shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DoozyUI;
using EditorExtensions.Attributes;
using PlayerControl;
using Skins;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using SpilGames.Unity.Base.Implementations.Tracking;

namespace UI.Skins
{
    public class NewSkinPopUp : MonoBehaviour
    {
        /// <summary>
        /// Callers raise this by invoking the static delegate, and every live popup handles each
        /// call.
        /// </summary>
        public static Action<SkinUnlockData> NewSkinAvailable;

        public static event Action SkinSelect;

        [SerializeField] private GameObject _root;

        [SerializeField] private UIElement _uiElement;

        [FoldOutStart("Components", 5)]
        [SerializeField] private Image _skinPreview;
        [SerializeField] private TextMeshProUGUI _unlockText;
        
        [FoldOutEnd]
        [SerializeField] private List<Skin> _ignoreList = new List<Skin>();

        private Skin _currentSkin;
        private Queue<SkinUnlockData> _skinsQueue = new Queue<SkinUnlockData>();

        private IDisposable _sub;

        private void OnDestroy()
        {
            NewSkinAvailable -= OnNewSkinAvailable;
        }

        private void Awake()
        {
            _root.SetActive(true);
            _uiElement.Hide(true);
            NewSkinAvailable += OnNewSkinAvailable;
        }
        
        private void OnNewSkinAvailable(SkinUnlockData data)
        {
            if (data.SyncedFromCloud)
                return;
            
            string skinId = data.SkinId;

            // The scan runs over the whole list even after a match, so duplicate entries change
            // nothing.
            bool ignoreSkin = false;
            foreach (Skin skin in _ignoreList)
            {
                if (skin.Id == skinId)
                {
                    ignoreSkin = true;
                }
            }

            // Ignored skins never enter the queue; with no popup up, the run still hears SkinSelect.
            if (ignoreSkin)
            {
                if (_skinsQueue.Count == 0)
                    SkinSelect?.Invoke();
                return;
            }

            // A non-empty queue means a popup is already up, so the new unlock waits behind it.
            // Only the first unlock of a burst is shown here; Select shows the rest.
            if(_skinsQueue.Count>0)
            {
                _skinsQueue.Enqueue(data);
                return;
            }
            
            _skinsQueue.Enqueue(data);

            _currentSkin = SkinLookup.GetSkinById(skinId);

            _skinPreview.sprite = _currentSkin.UnlockedIcon;
            // ValueToUnlock is shown as metres, so 500 gives "500m REACHED!".
            _unlockText.text = $"{_currentSkin.ValueToUnlock}m REACHED!";
            Show();
        }
        
        /// <summary>
        /// Shows a queued item without queueing it again; ignored skins are never queued.
        /// </summary>
        private void OnNewSkinShow(SkinUnlockData data)
        {
            _currentSkin = SkinLookup.GetSkinById(data.SkinId);

            _skinPreview.sprite = _currentSkin.UnlockedIcon;
            _unlockText.text = $"{_currentSkin.ValueToUnlock}m REACHED!";
            Show();
        }

        public void Select()
        {
            // Select does nothing when no skin is on screen, because _currentSkin is cleared after
            // each select.
            if (_currentSkin == null)
                return;
            
            // An interstitial ad is requested before the skin is changed.
            Admob.AdmobManager.DoInterstitial();
                
            PlayerProfile.ChangeSkinTo(_currentSkin.Id, false);
            PlayerProfile.CurrentSkinChanged.Fire(new SkinData
            {
                Id = _currentSkin.Id,
                IsPopUpActive = true
            });
          
            _currentSkin = null;
            // Dequeue removes the skin just applied. Peek leaves the next one in the queue, so a
            // later Select removes it.
            _skinsQueue.Dequeue();
            if (_skinsQueue.Count > 0)
            {
                OnNewSkinShow(_skinsQueue.Peek());
            }
            else
            {
                Hide();
                SkinSelect?.Invoke();
            }
        }

        public void Show()
        {
            _uiElement.Show(false);
        }

        public void Hide()
        {
            _uiElement.Hide(false);
        }
    }
}
