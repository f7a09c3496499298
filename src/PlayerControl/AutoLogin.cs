/*
 * Decides at startup whether to sign the player in to the platform's game services and publishes
 * the outcome as static signals. Two flags stored in PlayerPrefs steer it: whether to log in
 * automatically, which defaults to yes, and whether the opt-in popup has been answered, which
 * defaults to no. Start either logs in once the services are available, shows the popup, or marks
 * the player profile ready without logging in. EnableAutoLogin and DisableAutoLogin mark the popup
 * as answered and set the flag. A failed login or any sign-out turns auto-login off, so later
 * launches take the popup path.
 */
using System.Collections;
using SignalsFramework;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace PlayerControl
{
    public class AutoLogin : MonoBehaviour
    {
        public static readonly Signal LoginSuccess = new Signal();
        public static readonly Signal<string> LoginFailed = new Signal<string>();
        public static readonly Signal SignoutSuccess = new Signal();
        public static readonly Signal<string> SignoutFailed = new Signal<string>();

        private const string AutoLoginConst = "AutoLogin_ShouldAutoLog";
        private const string LoginPopupConfirmation = "AutoLogin_Confirmation";

        private static VoxelBusters.NativePlugins.LocalUser.AuthenticationCompletion
            _authenticationCompletion;

        private static VoxelBusters.NativePlugins.LocalUser.SignOutCompletion
            _signOutCompletion;

        public static bool IsLoggedIn => NPBinding.GameServices.LocalUser.IsAuthenticated;

        public static bool CanLogin => NPBinding.GameServices.IsAvailable();

        /// <summary>
        /// Stored as 0 or 1. A missing key reads as 0, so a fresh install counts as not yet asked.
        /// </summary>
        private static bool PopupRequestedPreviosly
        {
            get
            {
                var boolAsInt = PlayerPrefs.GetInt(LoginPopupConfirmation);
                return boolAsInt != 0;
            }
            set
            {
                var boolAsInt = value ? 1:0;
                PlayerPrefs.SetInt(LoginPopupConfirmation, boolAsInt);
            }
        }
        
        /// <summary>
        /// A missing key reads as 1, so a fresh install logs in automatically.
        /// </summary>
        private static bool ShouldAutoLogin
        {
            get
            {
                var boolAsInt = PlayerPrefs.GetInt(AutoLoginConst, 1);
                return boolAsInt != 0;
            }
            set
            {
                var boolAsInt = value ? 1 : 0;
                PlayerPrefs.SetInt(AutoLoginConst, boolAsInt);
            }
        }

        /// <summary>
        /// Unity runs this as a coroutine, which lets it wait across frames.
        /// </summary>
        private IEnumerator Start()
        {
            if (!ShouldAutoLogin)
            {
                // Auto-login turned off by a failed login or a sign-out: the popup asks once.
                if (!PopupRequestedPreviosly)
                {
                    // Exits without marking the profile ready. Readiness then comes through
                    // EnableAutoLogin's login result or through DisableAutoLogin.
                    UI.AutoLoginPopup.ShowRequest.Fire();
                    yield break;
                }
                PlayerProfile.SetProfileReady();
                yield break;
            }

            // Polls every frame until the game services report that they are available; there is
            // no timeout.
            while (!CanLogin)
            {
                yield return null;
            }

            PerformLogin();
        }

        public static void EnableAutoLogin()
        {
            PopupRequestedPreviosly = true;
            ShouldAutoLogin = true;
            PerformLogin();
        }

        public static void DisableAutoLogin()
        {
            PopupRequestedPreviosly = true;
            ShouldAutoLogin = false;
            PlayerProfile.SetProfileReady();
        }
        
        public static void PerformLogin()
        {
            // Set before authenticating so that an explicit login turns auto-login back on; the
            // failure branch turns it off again.
            ShouldAutoLogin = true;

            var localUser = NPBinding.GameServices.LocalUser;

            // The completion delegate is created on first use and cached for later calls.
            localUser.Authenticate(_authenticationCompletion
                ?? (_authenticationCompletion = (success, error) =>
                {
                    if (success)
                    {
                        LoginSuccess.Fire();
                    }
                    else
                    {
                        ShouldAutoLogin = false;
                        LoginFailed.Fire(error);
                    }
                }));
        }

        public static void PerformSignout()
        {
            // Turned off before the request, so it stays off even if the sign-out fails.
            ShouldAutoLogin = false;

            var localUser = NPBinding.GameServices.LocalUser;

            localUser.SignOut(_signOutCompletion
                      ?? (_signOutCompletion = (success, error) =>
                      {
                          if (success)
                          {
                              SignoutSuccess.Fire();
                          }
                          else
                          {
                              SignoutFailed.Fire(error);
                          }
                      }));
        }
    }
}
