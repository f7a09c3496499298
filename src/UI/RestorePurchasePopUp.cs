/*
 * Opens and closes a restore-purchase popup through a DoozyUI UIElement, driven by static Show and
 * Hide signals so any code can use it without a reference. Each subscription ends with this
 * object.
 */
using System;
using DoozyUI;
using SignalsFramework;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI
{
    public class RestorePurchasePopUp : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private UIElement _uiElement;
        
        public static Signal Show = new Signal();
        public static Signal Hide = new Signal();

        private void Awake()
        {
            // The root is switched on and the element is hidden at once, so the popup starts
            // closed but ready to animate in.
            _root.SetActive(true);
            _uiElement.Hide(true);

            Show
                .Subscribe(x => { Show_(); })
                .AddTo(this);
            
            Hide
                .Subscribe(x => { Hide_(); })
                .AddTo(this);
        }

        public void Show_()
        {
            _uiElement.Show(false);
        }

        public void Hide_()
        {
            _uiElement.Hide(false);
        }
    }
}
