/*
 * Opens Spil's privacy policy settings only when an internet connection is present; otherwise the
 * call does nothing.
 */
using InternetConnection;
using SpilGames.Unity;
using UnityEngine;

namespace Integration
{
    public class SpilPrivacyPolicy : MonoBehaviour
    {
        public void ShowPrivacyPolicy()
        {
            if (!InternetConnectionManager.HasConnection())
            {
                return;
            }
            Spil.Instance.ShowPrivacyPolicySettings();
        }
    }
}
