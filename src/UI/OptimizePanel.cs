/*
 * Turns a list of panel objects and a shadow image on at once, and off only after a delay that
 * matches the panel's animation. ShowAll enables everything immediately, and HideAll starts a
 * coroutine that waits _animationDuration seconds before disabling it all. For the Shop panel type
 * it also manages a VIP button and a no-ads button: on show, each appears only when the player
 * lacks that purchase, and on hide both go off.
 */
using System.Collections;
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class OptimizePanel : MonoBehaviour
    {
        [SerializeField] private PanelType _panelType;
        
        [FoldOutStart("Shop edition")]
        [SerializeField] private GameObject _vipButton_Shop;
        [FoldOutEnd]
        [SerializeField] private GameObject _noAdsButton_Shop;
        
        [SerializeField] private Image _shadowBG;

        [SerializeField] private List<GameObject> _objectListToDisable = new List<GameObject>();
        [SerializeField] private float _animationDuration = 0.25f;

        /// <summary>
        /// In the Shop panel, the VIP and no-ads buttons appear only while their purchases are
        /// missing. A hide still waiting for its animation is called off.
        /// </summary>
        public void ShowAll()
        {
            StopAllCoroutines();
            _objectListToDisable.ForEach(obj =>
            {
                obj.SetActive(true);
            });

            _shadowBG.enabled = true;

            // Panels of other types stop here and leave the shop buttons untouched.
            if (_panelType != PanelType.Shop) return;
            
            if (!PlayerControl.PlayerProfile.HasSubscription)
            {
                _vipButton_Shop.SetActive(true);
            }
            
            if (!PlayerControl.PlayerProfile.HasNoAds)
            {
                _noAdsButton_Shop.SetActive(true);
            }
        }

        public void HideAll()
        {
            // Each call starts its own coroutine, and each one disables the objects when its own
            // wait ends. StopAllCoroutines in ShowAll cancels all of them.
            StartCoroutine(HideAllCor());
        }

        private IEnumerator HideAllCor()
        {
            // WaitForSeconds counts scaled time, so this delay follows Time.timeScale.
            yield return new WaitForSeconds(_animationDuration);
            _objectListToDisable.ForEach(obj =>
            {
                obj.SetActive(false);
            });

            _shadowBG.enabled = false;

            if (_panelType != PanelType.Shop) yield break;
            
            // Both shop buttons go off whatever the purchases are; ShowAll decides which ones come
            // back.
            _vipButton_Shop.SetActive(false);
            _noAdsButton_Shop.SetActive(false);
        }
    }
}
