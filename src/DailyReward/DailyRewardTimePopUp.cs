/*
 * Countdown pop-up shown when the manager refuses a mini-game launch; its text follows the
 * manager's TimeLeft signal every frame. Back quits the mini-game and hides it, and the manager's
 * DailyRewardTimePopUpClose action runs the same path. Get-it-now asks the manager for another try
 * through a rewarded video and hides after a watch.
 */
using Admob;
using DoozyUI;
using EditorExtensions.Attributes;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DailyReward
{
    public class DailyRewardTimePopUp : MonoBehaviour
    {
        /// <summary>
        /// True between Show and Hide, so other code can tell whether the countdown is open.
        /// </summary>
        public static bool             ActiveNow;

        [SerializeField] private GameObject   _root;
        [SerializeField] private UIElement    _uiElement;

        [FoldOutStart("Components", 5)]
        [SerializeField] private TMP_Text    _timeText;
        [SerializeField] private Button      _backBtn;
        [FoldOutEnd]
        [SerializeField] private Button      _getItNowBtn;

        private          bool _requestingAds;

        private void OnDestroy()
        {
            DailyRewardManager.DailyRewardTimePopUp -= DailyRewardManager_DailyRewardTimePopUp;
            DailyRewardManager.DailyRewardTimePopUpClose -= BackBtn;
        }

        private void Awake()
        {
            _root.SetActive(true);
            _uiElement.Hide(true);

            AdmobManager.RewardedVideoClosed.Subscribe(x => OnRewardedVideoCancelled()).AddTo(this);
            // TimeLeft fires every frame, so the text stays current while the pop-up is open.
            DailyRewardManager.TimeLeft.Subscribe(x => _timeText.text = x).AddTo(this);

            DailyRewardManager.DailyRewardTimePopUp += DailyRewardManager_DailyRewardTimePopUp;
            // Closing from outside runs the back-button path, including its click sound.
            DailyRewardManager.DailyRewardTimePopUpClose += BackBtn;

            AddListeners();
        }

        private void DailyRewardManager_DailyRewardTimePopUp(long obj)
        {
            Show();
        }

        private void AddListeners()
        {
            _backBtn.onClick.AddListener(BackBtn);
            _getItNowBtn.onClick.AddListener(GetItNow);
        }

        private void BackBtn()
        {
            MiniGameMg1.Instance.QuitTheGame();
            Hide();

            SFX.ButtonClick();
        }

        private void GetItNow()
        {
            if (_requestingAds)
            {
                return;
            }
            // Blocks repeat requests until the video is watched or closed.
            _requestingAds = true;

            SFX.ButtonClick();
            // The manager resets the timer on the same watch; this side only hides the pop-up.
            AdmobManager.RewardedVideoWatched.Take(1).Subscribe(x => OnRewardedVideoWatched()).AddTo(this);
            DailyRewardManager.GetAnotherGameTry.Fire();
        }

        private void OnRewardedVideoWatched()
        {
            Hide();
            _requestingAds = false;
        }

        private void OnRewardedVideoCancelled()
        {
            // A closed video frees the button again but leaves the pop-up open.
            _requestingAds = false;
        }

        public void Show()
        {
            _uiElement.Show(false);
            ActiveNow = true;
        }

        public void Hide()
        {
            _uiElement.Hide(false);
            ActiveNow = false;
        }
    }
}
