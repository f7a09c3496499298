using DG.Tweening;
using PlayerControl;
using RuntimeSettings.SettingsTypes;
using TMPro;
using UniRx;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Header counter of the profile's soft or hard currency; it follows the currency's change
    /// signal and a newly loaded profile.
    /// </summary>
    public class Currency : MonoBehaviour
    {
        [SerializeField] private bool _hardCurrency;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private RectTransform _rt;
        [SerializeField] private NotEnoughMoneyAnimationSettings _notEnoughMoneyAnimationSettings = new NotEnoughMoneyAnimationSettings();

        private Sequence _notEnoughSequence;

        private long Value => _hardCurrency ? PlayerProfile.HardCurrency : PlayerProfile.SoftCurrency;

        private void Start()
        {
            Refresh(Value);
            var changed = _hardCurrency ? PlayerProfile.HardCurrencyChanged : PlayerProfile.SoftCurrencyChanged;
            changed.Subscribe(Refresh).AddTo(this);
            PlayerProfile.NewProfileLoaded.Subscribe(x => Refresh(Value)).AddTo(this);
        }

        private void Refresh(long value)
        {
            _text.text = value.ToString();
        }

        /// <summary>
        /// Scales the counter to TargetValue and back to DefaultValue, Duration each way.
        /// </summary>
        public void NotEnoughMoneyAnimation()
        {
            var settings = _notEnoughMoneyAnimationSettings;
            _notEnoughSequence?.Kill();
            _rt.localScale = Vector3.one * settings.DefaultValue;
            _notEnoughSequence = DOTween.Sequence();
            _notEnoughSequence.Append(_rt.DOScale(Vector3.one * settings.TargetValue, settings.Duration));
            _notEnoughSequence.Append(_rt.DOScale(Vector3.one * settings.DefaultValue, settings.Duration));
        }
    }
}
