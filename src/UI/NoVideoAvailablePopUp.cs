/*
 * Shows or hides a no-video popup by switching its root object on and off when the static Show and
 * Hide signals fire. Awake hides it first, so it starts closed whatever its state in the scene.
 */
using System;
using DoozyUI;
using SignalsFramework;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI
{
    public class NoVideoAvailablePopUp : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        
        public static Signal Show = new Signal();
        public static Signal Hide = new Signal();

        private void Awake()
        {
            Hide_();

            Show
                .Subscribe(x => Show_())
                .AddTo(this);
            
            Hide
                .Subscribe(x => Hide_())
                .AddTo(this);

        }

        public void Show_()
        {
            _root.SetActive(true);
        }

        public void Hide_()
        {
            _root.SetActive(false);
        }
    }
}
