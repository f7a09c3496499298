/*
 * Shows either a login or a sign-out button depending on AutoLogin's logged-in state, polled every
 * frame while the component is active. Both buttons first check AutoLogin.CanLogin; when it is
 * false they fire the no-connection popup instead of acting.
 */
using Utility;
using System.Collections;
using EditorExtensions.Attributes;
using PlayerControl;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AuthButton : MonoBehaviour
    {
        [SerializeField] private GameObject _loginButtonGO;
        [SerializeField, AutoCalc(true)] private Button _loginBtn;

        [SerializeField] private GameObject _signOutButtonGO;
        [SerializeField, AutoCalc(true)] private Button _signOutBtn;

        private void Awake()
        {
            AttachListeners();
        }

        private void AttachListeners()
        {
            _loginBtn.onClick.AddListener(OnLogin);
            _signOutBtn.onClick.AddListener(OnSignOut);
        }

        private void OnEnable()
        {
            // A micro coroutine on UniRx's main-thread dispatcher; a new one starts on each enable
            // and ends once IsActive returns false.
            UniRx.MainThreadDispatcher.StartUpdateMicroCoroutine(CheckStateCoroutine());
        }

        private IEnumerator CheckStateCoroutine()
        {
            while (this.IsActive())
            {
                // Checked every frame, so a login or sign-out started elsewhere also swaps the
                // buttons within a frame.
                if (AutoLogin.IsLoggedIn)
                {
                    EnableSignOut();
                }
                else
                {
                    EnableLogin();
                }

                yield return null;
            }
        }

        private void OnLogin()
        {
            if (!AutoLogin.CanLogin)
            {
                NoInternetConnectionPopUp.Show.Fire();
                return;
            }

            AutoLogin.PerformLogin();
        }

        private void OnSignOut()
        {
            // Sign-out is gated on the same CanLogin check as login.
            if (!AutoLogin.CanLogin)
            {
                NoInternetConnectionPopUp.Show.Fire();
                return;
            }

            AutoLogin.PerformSignout();
        }

        private void EnableSignOut()
        {
            _loginButtonGO.SetActive(false);
            _signOutButtonGO.SetActive(true);
        }

        private void EnableLogin()
        {
            _loginButtonGO.SetActive(true);
            _signOutButtonGO.SetActive(false);
        }
    }
}
