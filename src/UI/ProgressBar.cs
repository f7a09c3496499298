/*
 * Draws level progress as a filled image with two pointers, one for the current distance and one
 * for the best score. Both are scaled between a minimum and the score needed for the current
 * level. Values arrive through the static CurrentDistanceChanged signal and the player profile's
 * high-score and level streams, and the setters update the fill, the pointers and the labels.
 * Setting MaxValue also fires the static MaxValueChanged signal. Start reads the bar width before
 * applying the first best and level values, because the pointers are placed from that width.
 */
using System;
using Levelling;
using PlayerControl;
using SignalsFramework;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI
{
    public class ProgressBar : MonoBehaviour
    {
        public static readonly Signal<long> MaxValueChanged = new Signal<long>();
        public static readonly Signal<long> CurrentDistanceChanged = new Signal<long>();
        
        [SerializeField] private Image image;
        [SerializeField] private RectTransform rectTransform;

        [SerializeField] private Pointer currentPointer;
        [SerializeField] private Pointer bestPointer;

        [SerializeField] private TextMeshProUGUI minValueText;
        [SerializeField] private TextMeshProUGUI maxValueText;

        private long _maxValue;
        private float _currentValue;
        private float _bestValue;
        private float _width;
        /// <summary>
        /// _minValue defaults to 0, so the scale runs from 0 to _maxValue until MinValue is
        /// assigned.
        /// </summary>
        private float _minValue;

        /// <summary>
        /// long.MinValue marks that nothing has arrived yet, so the first value, even 0, passes the
        /// duplicate check.
        /// </summary>
        private long _prevCurrentValue = long.MinValue;
        private long _prevBestValue = long.MinValue;

        public float MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                minValueText.text = _minValue.ToString();
            }
        }

        public long MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                maxValueText.text = _maxValue.ToString();
                MaxValueChanged.Fire(value);
            }
        }

        public float CurrentValue
        {
            get => _currentValue;
            set
            {
                _currentValue = value;
                ChangeFillAmount(_currentValue);
                currentPointer.Follow(_width, _currentValue, _minValue, _maxValue);
            }
        }

        public float BestValue
        {
            get => _bestValue;
            set
            {
                _bestValue = value;
                bestPointer.Follow(_width, _bestValue, _minValue, _maxValue);
            }
        }

        private void Start()
        {
            CurrentDistanceChanged
                .Subscribe(x =>
                {
                    // Repeated distances are dropped, so the fill and pointer are recalculated
                    // only when the value changes.
                    if (_prevCurrentValue == x) return;
                    CurrentValue = x;
                    _prevCurrentValue = x;
                })
                .AddTo(this);

            // Pointers are placed at width × fraction. For example, width 600 and distance 150 on
            // a 0 to 300 scale puts the pointer at 300.
            _width = rectTransform.rect.width;

            PlayerProfile.HighScoreChanged
                .Subscribe(x =>
                {
                    if (_prevBestValue == x) return;
                    BestValue = x;
                    _prevBestValue = x;
                })
                .AddTo(this);

            // This is applied directly and does not update _prevBestValue, so the same score
            // arriving later through the stream is applied again.
            BestValue = PlayerProfile.HighScore;

            PlayerProfile.CurrentLevelChanged
                .Subscribe(UpdateLevelValues)
                .AddTo(this);

            // The current level is applied once here so the scale is set before any level change
            // arrives.
            UpdateLevelValues(PlayerProfile.CurrentLevel);
        }

        private void UpdateLevelValues(long level)
        {
            // A new maximum changes the scale, so the fill and both pointers are placed again.
            MaxValue = LevelUnlocker.GetScoreByLevel(level);
            BestValue = PlayerProfile.HighScore;
            CurrentValue = _currentValue;
        }

        private void ChangeFillAmount(float value)
        {
            // The fraction is (value − min) / (max − min); Unity clamps fillAmount to 0..1, so
            // distances beyond the maximum show a full bar.
            float range = _maxValue - _minValue;
            image.fillAmount = (value - _minValue) / range;
        }

        public void ShowBestValuePointer()
        {
            // Only the pointer's visibility changes; BestValue keeps moving it even while it is
            // hidden.
            bestPointer.gameObject.SetActive(true);
        }

        public void HideBestValuePointer()
        {
            bestPointer.gameObject.SetActive(false);
        }
    }
}
