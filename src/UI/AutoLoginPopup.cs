/*
 * Asks the player in a native alert dialog whether to enable automatic login, and records the
 * answer in AutoLogin. Any fire of the static ShowRequest signal opens the dialog. Its yes and no
 * callbacks enable or disable auto login.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TheNextFlow.UnityPlugins;
using EditorExtensions.Attributes;
using SignalsFramework;
using UniRx;

namespace UI
{
    public class AutoLoginPopup : MonoBehaviour
    {
        public static readonly Signal ShowRequest = new Signal();

        [FoldOutStart("Unused")]
        [SerializeField] private GameObject _root;
        [SerializeField] private Button _confirmBtn;
        [FoldOutEnd]
        [SerializeField] private Button _cancelBtn;

        [FoldOutStart("Strings")]
        [FormerlySerializedAs("_title")]
        [SerializeField] private string _titleAndroid = "Get Google Play services";
        [SerializeField] private string _titleIOS = "Get Google Play services";
        [FoldOutEnd]
        [SerializeField] private string _description = "Please sign in to synchronize your progress.";
        [SerializeField] private string _noText = "No";
        [SerializeField] private string _yesText = "Yes";

        /// <summary>
        /// Returns the Android title on every platform.
        /// </summary>
        private string Title
        {
            get
            {
                return _titleAndroid;
            }
        }

        private void Awake()
        {
            // The subscription is tied to this object, so requests fired after it is destroyed
            // open no dialog.
            ShowRequest.Subscribe(_ => OnShowRequested()).AddTo(this);
        }

        private void OnShowRequested()
        {
            // Labels come from the serialized strings; yes maps to OnConfirmation and no maps to
            // OnCancel.
            MobileNativePopups.OpenAlertDialog(Title, _description, _yesText, _noText, OnConfirmation, OnCancel);
        }

        public void Hide()
        {
        }

        public void OnConfirmation()
        {
            PlayerControl.AutoLogin.EnableAutoLogin();
            Hide();
        }

        public void OnCancel()
        {
            PlayerControl.AutoLogin.DisableAutoLogin();
            Hide();
        }
    }
}
