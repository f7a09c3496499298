/*
 * A test harness that wires four UI buttons to the AdmobManager static signals, so each click
 * fires the matching banner, cancel-banner, interstitial or rewarded-video request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Admob
{
    public class AdmobUsageExample : MonoBehaviour
    {
        [SerializeField] private Button _bannerBtn;
        [SerializeField] private Button _bannerCancelBtn;
        [SerializeField] private Button _interestialBtn;
        [SerializeField] private Button _rewardedVideoBtn;

        private void Awake()
        {
            // All four button fields must be assigned in the inspector, because listeners are
            // attached unconditionally in Awake.
            _bannerBtn.onClick.AddListener(RequestBanner);
            _bannerCancelBtn.onClick.AddListener(CancelBanner);
            _interestialBtn.onClick.AddListener(RequestInterestial);
            _rewardedVideoBtn.onClick.AddListener(RequestRewardedVideo);
        }

        private void RequestBanner()
        {
            AdmobManager.ShowBanner.Fire();
        }

        private void CancelBanner()
        {
            AdmobManager.CancelBanner.Fire();
        }

        private void RequestInterestial()
        {
            // Fires the signal directly and so skips the click counting in DoInterstitial, though
            // AdmobManager's cooldown check still applies.
            AdmobManager.ShowInterestial.Fire();
        }

        private void RequestRewardedVideo()
        {
            AdmobManager.ShowRewardedVideo.Fire();
        }
    }
}
