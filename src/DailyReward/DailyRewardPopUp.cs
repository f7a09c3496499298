/*
 * Reward pop-up: when the manager's NewRewardAvailable action fires, it fills in the base amount,
 * the ad-multiplied amount and the multiplier using text patterns from game settings, then shows
 * itself. The plain claim button fires ClaimReward and hides at once. The ads button shows a
 * rewarded video and fires ClaimRewardWithAds only after a watch. _requestingAds blocks repeat ad
 * requests until the video is watched or closed.
 */
using Admob;
using DoozyUI;
using EditorExtensions.Attributes;
using Pooling;
using RuntimeSettings;
using RuntimeSettings.SettingsTypes;
using Rewarding;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DailyReward
{
    public class DailyRewardPopUp : MonoBehaviour
    {
        [SerializeField] private GameObject   _root;
        [SerializeField] private UIElement    _uiElement;

        [FoldOutStart("Components", 5)]
        [SerializeField] private TMP_Text    _rewardValueText;
        [SerializeField] private TMP_Text    _rewardMultipliedText;
        [SerializeField] private TMP_Text    _adsMultiplierText;
        [SerializeField] private Button      _claimBtn;
        [FoldOutEnd]
        [SerializeField] private Button      _claimWithAdsBtn;

        private bool _requestingAds;
        private IDisposable _videoWatched;

        private void OnDestroy()
        {
            // NewRewardAvailable is static, so the handler must be removed when this object goes
            // away.
            DailyRewardManager.NewRewardAvailable -= OnNewRewardAvailable;
        }

        private void Awake()
        {
            // The root is activated so the element exists, then hidden so the pop-up starts
            // closed.
            _root.SetActive(true);
            _uiElement.Hide(true);

            DailyRewardManager.NewRewardAvailable += OnNewRewardAvailable;

            AdmobManager.RewardedVideoClosed.Subscribe(x => OnRewardedVideoCancelled()).AddTo(this);

            AddListeners();
        }

        private void AddListeners()
        {
            _claimBtn.onClick.AddListener(CollectReward);
            _claimWithAdsBtn.onClick.AddListener(CollectRewardWithAds);
        }

        private void OnNewRewardAvailable(long reward)
        {
            GameSettings settings = Settings.GameSettings;

            float adsMultiplier = RewardSystem.GetNextAdsMultiplier();

            string adsPattern = settings.GetString("offlineMultiplierPattern");
            string rewardPattern = settings.GetString("offlineRewardPattern");

            // The reward is passed as argument 0 of the configured pattern.
            _rewardValueText.text = string.Format(rewardPattern, reward);
            // Rounded to a whole amount as the manager rounds the amount it pays.
            _rewardMultipliedText.text = string.Format(rewardPattern, (long)Math.Round(reward * adsMultiplier));
            _adsMultiplierText.text = string.Format(adsPattern, adsMultiplier);

            Show();
        }

        public void CollectReward()
        {
            SFX.ButtonClick();
            SFX.CollectSoftHardCurrency();
            EffectrsRefference.Instance.PopUpCollectSoft.AutoPool(BombIt.Character.Instance.transform.position, Quaternion.identity);
            
            DailyRewardManager.ClaimReward.Fire();
            Hide();
        }

        public void CollectRewardWithAds()
        {
            SFX.ButtonClick();
            // Ignores repeat taps while a video request is still open.
            if (_requestingAds)
            {
                return;
            }
            _requestingAds = true;

            // Take(1) makes one watch give one claim; the handle is kept so a close can cancel it.
            _videoWatched = AdmobManager.RewardedVideoWatched.Take(1).Subscribe(x => OnRewardedVideoWatched()).AddTo(this);
            AdmobManager.ShowRewardedVideo.Fire();
        }

        private void OnRewardedVideoWatched()
        {
            DailyRewardManager.ClaimRewardWithAds.Fire();

            SFX.CollectSoftHardCurrency();
            EffectrsRefference.Instance.PopUpCollectSoft.AutoPool(BombIt.Character.Instance.transform.position, Quaternion.identity);

            Hide();

            // Cleared only after the claim is fired, so a tap in between is still ignored.
            _requestingAds = false;
        }

        private void OnRewardedVideoCancelled()
        {
            _requestingAds = false;
            // Dropping the pending subscription stops a later watch started elsewhere from
            // claiming this reward.
            _videoWatched?.Dispose();
        }

        public void Show()
        {
            _uiElement.Show(false);
        }

        public void Hide()
        {
            _uiElement.Hide(false);
        }
    }
}
