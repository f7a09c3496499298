/*
 * Shows a soft-currency reward popup that offers a plain collect or a multiplied collect after a
 * rewarded video, then ends the run and triggers a reset. Set fills in the base reward and the
 * multiplied amount from the next ads multiplier, and Show opens the popup. Either collect path
 * pays the player, plays effects, closes the popup and calls ReloadCurrentScene. That method marks
 * the character complete and waits for the rate-us window to close before firing the static Reset
 * signal. The Set, Show and Reset signals let other code drive the popup without a reference.
 */
using System;
using Admob;
using BombIt;
using DoozyUI;
using EditorExtensions.Attributes;
using PlayerControl;
using Pooling;
using RateUs;
using Rewarding;
using RuntimeSettings;
using SignalsFramework;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace UI
{
    public class RewardPopup : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private UIElement _uiElement;
        
        [FoldOutStart("Components")]
        [SerializeField] private TMP_Text _softCurrencyRewardText;
        [SerializeField] private TMP_Text _softCurrencyMultipliedText;
        [FoldOutEnd]
        [SerializeField] private TMP_Text _multiplierText;
        
        public static readonly Signal<long> Set = new Signal<long>();
        public static readonly Signal Show = new Signal();
        public static readonly Signal Reset = new Signal();

        /// <summary>
        /// This is the reward last passed to Set_, and both collect paths pay from it.
        /// </summary>
        protected long SoftCurrencyReward;
        /// <summary>
        /// This is the pending one-shot subscription to the video-watched event; it is disposed
        /// when the rewarded video closes.
        /// </summary>
        private IDisposable _videoWatched;

        private void Awake()
        {
            _root.SetActive(true);
            _uiElement.Hide(true);

            Set.Subscribe(Set_).AddTo(this);
            Show.Subscribe(x => Show_()).AddTo(this);
            // Closing the video disposes the pending watch subscription, so a watched event that
            // arrives after the close pays nothing.
            AdmobManager.RewardedVideoClosed.Subscribe(x => _videoWatched?.Dispose()).AddTo(this);
        }

        public void Set_(long softCurrencyReward)
        {
            SoftCurrencyReward = softCurrencyReward;
            // The second $ is literal text, so a reward of 120 shows as $120.
            _softCurrencyRewardText.text = $"${SoftCurrencyReward}";

            var nextMultiplier = RewardSystem.GetNextAdsMultiplier();
            
            // The long cast truncates the amount: 125 × 1.5 = 187.5 shows as $187.
            _softCurrencyMultipliedText.text =  "$" + (long) (SoftCurrencyReward * nextMultiplier);
            _multiplierText.text = string.Format(Settings.GameSettings.GetString("offlineMultiplierPattern"),
                nextMultiplier);
        }
        
        public void Show_()
        {
            _uiElement.Show(false);
        }

        public void Hide()
        {
            _uiElement.Hide(false);
            // Any pending video request is cancelled every time the popup closes, including after
            // each collect.
            AdmobManager.CancelVideoRequest.Fire();
        }

        public void OnCollectBtn()
        {   
            // The plain collect pays only the base reward and requests an interstitial ad before
            // the reset; the video path passes true here instead of false.
            RewardSystem.IncrementRewardedVideoWatches(false);
            SFX.ButtonClick();
            SFX.CollectSoftHardCurrency();
            EffectrsRefference.Instance.PopUpCollectSoft.AutoPool(Character.Instance.transform.position, Quaternion.identity);
            PlayerProfile.AddSoftCurrency(SoftCurrencyReward, true);
            Hide();
            AdmobManager.DoInterstitial();
            ReloadCurrentScene();
        }

        public void OnCollectBtnWithAds()
        {
            SFX.ButtonClick();
            
            // With no video ready, the click only plays its sound and the popup stays open.
            if (!AdmobManager.IsVideoAvailable)
                return;
            
            // Take(1) pays at most once per click, and the handle is kept so that closing the
            // video can cancel it.
            _videoWatched = AdmobManager.RewardedVideoWatched
                .Take(1)
                .Subscribe(x => { OnRewardedVideoWatched(); })
                .AddTo(this);
            
            AdmobManager.ShowRewardedVideo.Fire();
        }

        private void OnRewardedVideoWatched()
        {
            // The multiplier is read before IncrementRewardedVideoWatches, so it is the same call
            // Set_ used for the shown amount. For example, a reward of 100 with multiplier 2 pays
            // 200.
            PlayerProfile.AddSoftCurrency((long) (SoftCurrencyReward * RewardSystem.GetNextAdsMultiplier()), true);
            RewardSystem.IncrementRewardedVideoWatches(true);
            SFX.CollectSoftHardCurrency();
            EffectrsRefference.Instance.PopUpCollectSoft.AutoPool(Character.Instance.transform.position, Quaternion.identity);
            Hide();
            ReloadCurrentScene();
        }

        /// <summary>
        /// The reset fires only after the rate-us window has closed; Throttle waits until 1 s
        /// passes with no further close events, then sends a single Reset, and Take(1) ends this
        /// collect's subscription so later collects do not reset again through it.
        /// </summary>
        private void ReloadCurrentScene()
        {
            // The reward is paid and the popup closed: the run is complete until the reset.
            Character.Instance.State = ECharacterState.Complete;
            RateUsManager
                .RateUsWindowClose
                .Throttle(TimeSpan.FromSeconds(1))
                .Take(1)
                .Subscribe(x => { Reset.Fire(); })
                .AddTo(this);
            
            // Show fires after the subscription above, so this window's close is not missed.
            RateUsManager.Show.Fire();
        }
    }
}
