/*
 * Displays a 3D model preview of a skin, driven by two static signals. ShowPreview replaces any
 * existing model with a fresh instance of the skin's preview prefab under the root, and Hide
 * clears the preview camera's render texture and hides the root. Both subscriptions end with this
 * object through AddTo.
 */
using Skins;
using UniRx;
using UnityEngine;
using RuntimeConsts;
using EditorExtensions.Attributes;
using System;

namespace UI.Skins
{
    public class SkinPreview : MonoBehaviour
    {
        public static readonly SignalsFramework.Signal<Skin> ShowPreview = new SignalsFramework.Signal<Skin>();
        public static readonly SignalsFramework.Signal Hide = new SignalsFramework.Signal();

        [SerializeField] private GameObject _root;
        [SerializeField, ChildOnly] private Camera _previewCamera;
        private GameObject _currentModel;

        private void Awake()
        {
            _root.SetActive(false);
            ShowPreview.Subscribe(OnShow).AddTo(this);
            Hide.Subscribe(x => OnHide()).AddTo(this);
        }

        private void OnShow(Skin skin)
        {
            // The old model is destroyed first, so at most one preview instance exists under the
            // root.
            if (_currentModel != null)
            {
                Destroy(_currentModel);
                _currentModel = null;
            }

            var modelToDisplay = skin.PreviewPrefab;
            // The randomizer skin has no model of its own to show; a random skin's prefab is shown
            // instead, so each show can differ.
            if (skin.IsRandomizerSkin)
            {
                var randomSkin = SkinLookup.GetRandomSkin();
                modelToDisplay = randomSkin.PreviewPrefab;
            }

            _currentModel = Instantiate(modelToDisplay);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // root.
            _currentModel.transform.SetParent(_root.transform, false);
            _root.SetActive(true);
        }

        /// <summary>
        /// The model is not destroyed here; it stays under the inactive root until the next show
        /// replaces it.
        /// </summary>
        private void OnHide()
        {
            ClearTexture();
            _root.SetActive(false);
        }

        private void OnDestroy()
        {
            ClearTexture();
        }

        private void ClearTexture()
        {
            if (_previewCamera == null)
            {
                return;
            }
            if (_previewCamera.targetTexture == null)
            {
                return;
            }

            // The active render target is saved and restored, so clearing the preview texture to
            // transparent colour and depth doesn't disturb other rendering.
            var currentTarget = RenderTexture.active;
            RenderTexture.active = _previewCamera.targetTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = currentTarget;
        }
    }
}
