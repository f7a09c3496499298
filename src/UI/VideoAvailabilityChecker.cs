/*
 * Keeps a button interactable only while a rewarded video is available. It applies the current
 * AdmobManager availability in Awake, then updates on every availability change signal.
 */
using Admob;
using EditorExtensions.Attributes;
using UniRx;
using UnityEngine;

namespace UI
{
    public class VideoAvailabilityChecker : MonoBehaviour
    {
        [SerializeField, RootChild(true)] private UnityEngine.UI.Button _button;

        private void Awake()
        {
            AdmobManager.VideoAvailabilitiyChanged.Subscribe(OnVideoAvailabilityChanged).AddTo(this);
            OnVideoAvailabilityChanged(AdmobManager.IsVideoAvailable);
        }

        private void OnVideoAvailabilityChanged(bool isVideoAvailable)
        {
            _button.interactable = isVideoAvailable;
        }
    }
}
