/*
 * Loops an animated UI hand hint in one of two modes. In tap mode the hand scales in, then pulses,
 * with an optional circle ripple. In swipe mode the hand fades in, slides left while a stripe
 * stretches, then fades out. Enabling captures the hand's base scale and anchored position once,
 * then builds a DOTween sequence whose completion callback calls Play again, so each pass is a
 * fresh sequence. Disabling kills the running sequence and clears the per-loop counters. Stop
 * never cuts a pass short; it makes the next Play call fade the hand (tap) or do nothing (swipe),
 * which ends the loop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace ColorTower
{
    public class TutorialHand : MonoBehaviour
    {
        [SerializeField] private TutorialHandMode _mode;
        [SerializeField] private bool _doScaleDependOnRatio;
        /// <summary>
        /// Target width/height aspect; when _doScaleDependOnRatio is set, the hand's scale is
        /// multiplied by this value over the real screen ratio.
        /// </summary>
        [SerializeField] private float _bestRatio = 9f / 16f;

        [Header("Tap settings")]
        [SerializeField] private Ease _scaleEase_tap;
        [SerializeField] private float _fadeInDuration_tap = 0.5f;
        [SerializeField] private float _scaleDuration_tap = 1f;
        [SerializeField] private AnimationCurve _scaleCurveForFirstIteration_tap;
        [SerializeField] private float _scaleLoopIterationDuration_tap = 0.3f;
        /// <summary>
        /// Fraction of the normal scale added on every other loop pass; 0.36 gives a peak of 1.36
        /// times the normal scale.
        /// </summary>
        [SerializeField] [Range(0f, 1f)] private float _scaleLoopPunchPower = 0.36f;
        [SerializeField] private Ease _scalePunchEase_tap;
        [SerializeField] private float _fadeOutDuration_tap = 0.2f;
        [SerializeField] private Image _circleImg;
        [SerializeField] private Ease _circleScaleEase;

        [Header("Swipe settings")]
        [SerializeField] private float _distance_swipe = 10f;
        [SerializeField] private float _moveDuration_swipe = 1f;
        [SerializeField] private Ease _moveEase_swipe;
        [SerializeField] private float _fadeInDuration_swipe = 0.5f;
        [SerializeField] private float _fadeOutDuration_swipe = 0.2f;
        [SerializeField] private float _delayBeforeScale_swipe = 0.1f;
        [SerializeField] private float _scaleDuration_swipe = 1.2f;
        [SerializeField] private Ease _scaleEase_swipe;


        [SerializeField] private Transform _handParentTr;
        [SerializeField] private Image _handImg;
        [SerializeField] private Image _stripeImg;

        /// <summary>
        /// Flipped on each tap pass after the first; passes that set it true grow to the punched
        /// scale, passes that set it false return to normal scale.
        /// </summary>
        private bool _evenInteration;
        /// <summary>
        /// Counts tap passes, but only while a circle image is assigned; the ripple waits until
        /// this exceeds 1.
        /// </summary>
        private int _iterationNumber;

        private bool _initialized;
        private Vector3 _handNormalScale;
        private Vector3 _startAnchPos;
        private Sequence _seq;

        /// <summary>
        /// Cleared only by Stop and never set back, so a stopped hand stays stopped even after
        /// being disabled and enabled again.
        /// </summary>
        private bool _needToPlay = true;

        // for tap mode
        private bool _firstIteration = true;

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnEnable()
        {
            Init();
            Play();
        }

        private void OnDisable()
        {
            Reset();
        }

        /// <summary>
        /// Puts tap state back so the next enable starts with the scale-in pass; _needToPlay is
        /// left as it is.
        /// </summary>
        private void Reset()
        {
            _seq.Kill();

            _firstIteration = true;
            _evenInteration = false;
            if (_circleImg != null)
            {
                Color circleColor = _circleImg.color;
                circleColor.a = 1f;
                _circleImg.color = circleColor;
                _circleImg.transform.localScale = Vector3.zero;
            }

            _iterationNumber = 0;
        }

        private void Init()
        {
            // Base scale and position are captured only once, so a later enable does not record a
            // scale left half-tweened when the sequence was killed.
            if (_initialized)
            {
                return;
            }

            if (_doScaleDependOnRatio)
            {
                // Example: a 1080x2340 screen gives about 0.4615, and 0.5625 / 0.4615 is about
                // 1.22, so on that narrower screen the hand is drawn about 22% larger.
                float screenRatio = (float) Screen.width / (float) Screen.height;
                float scaleCorrectionRatio = _bestRatio / screenRatio;
                _handNormalScale = _handParentTr.transform.localScale * scaleCorrectionRatio;
            }
            else
            {
                _handNormalScale = _handParentTr.transform.localScale;
            }

            _startAnchPos = _handParentTr.GetComponent<RectTransform>().anchoredPosition;
            if (_circleImg != null)
            {
                Color circleColor = _circleImg.color;
                circleColor.a = 1f;
                _circleImg.color = circleColor;
                _circleImg.transform.localScale = Vector3.zero;
            }

            _initialized = true;
        }

        private void Play()
        {
            // No new sequence or onComplete is created on this path, so the loop ends here.
            if (!_needToPlay)
            {
                switch (_mode)
                {
                    case TutorialHandMode.TAP:
                        _handImg.DOFade(0f, _fadeOutDuration_tap);
                        break;
                    case TutorialHandMode.SWIPE_LEFT:
                        break;
                }

                return;
            }

            // Every pass restarts from the captured position, so swipe moves never accumulate.
            _handParentTr.GetComponent<RectTransform>().anchoredPosition = _startAnchPos;
            // SetUpdate(true) runs the sequence on unscaled time, so it keeps animating while
            // Time.timeScale is 0.
            _seq = DOTween.Sequence().SetUpdate(true);
            switch (_mode)
            {
                case TutorialHandMode.TAP:
                    // First pass only: the hand grows from zero scale along the curve while fading
                    // in from transparent.
                    if (_firstIteration)
                    {
                        _handParentTr.transform.localScale = Vector3.zero;
                        _seq
                            .Join(_handParentTr.transform.DOScale(_handNormalScale, _scaleDuration_tap).SetEase(_scaleCurveForFirstIteration_tap));

                        Color graphicColor = _handImg.color;
                        graphicColor.a = 0f;
                        _handImg.color = graphicColor;

                        _seq.Join(_handImg.DOFade(1f, _fadeInDuration_tap));

                        _firstIteration = false;
                    }
                    else
                    {
                        // The assignment flips _evenInteration before it is read: a flip to true
                        // targets normal scale plus the punch, and a flip to false targets normal
                        // scale.
                        _seq
                            .Join(_handParentTr.transform
                                .DOScale(_handNormalScale + (!(_evenInteration = !_evenInteration) ? Vector3.zero : _handNormalScale * _scaleLoopPunchPower), _scaleLoopIterationDuration_tap)
                                .SetEase(_scalePunchEase_tap));
                    }

                    if (_circleImg != null)
                    {
                        // Trace: the scale-in pass moves the count from 0 to 1, the next pass
                        // finds 1 (not above 1), and the next is a false pass, so the ripple first
                        // plays on the fourth pass and then on every other pass.
                        if (_evenInteration && _iterationNumber > 1)
                        {
                            Color circleColor = _circleImg.color;
                            circleColor.a = 1f;
                            _circleImg.color = circleColor;
                            _seq.Join(_circleImg.DOFade(0f, _scaleLoopIterationDuration_tap));
                            // The ripple restarts from zero scale, then grows to 1 while fading to
                            // transparent over one loop pass.
                            _circleImg.transform.localScale = Vector3.zero;
                            _seq.Join(_circleImg.transform.DOScale(1f, _scaleLoopIterationDuration_tap).SetEase(_circleScaleEase));
                        }

                        _iterationNumber++;
                    }

                    break;
                case TutorialHandMode.SWIPE_LEFT:
                    Color color = _handImg.color;
                    color.a = 0f;
                    _handImg.color = color;
                    _seq.Join(_handImg.DOFade(1f, _fadeInDuration_swipe));
                    // The target is taken after the anchored position was restored, so each pass
                    // slides exactly _distance_swipe.
                    var localPosition = _handParentTr.transform.localPosition;
                    _seq.Append(_handParentTr.transform.DOLocalMoveX(localPosition.x - _distance_swipe, _moveDuration_swipe).SetEase(_moveEase_swipe));
                    // The stripe starts at zero width; the punch with vibrato 1 and elasticity 0
                    // pushes its x scale out by up to 1 and back to its start.
                    Vector3 stripeScale = _stripeImg.transform.localScale;
                    stripeScale.x = 0f;
                    _stripeImg.transform.localScale = stripeScale;
                    var seqScale = DOTween.Sequence();
                    seqScale.AppendInterval(_delayBeforeScale_swipe);
                    seqScale.Append(_stripeImg.transform.DOPunchScale(Vector3.right, _scaleDuration_swipe, 1, 0f));

                    // Join places the stripe sequence at the start of the move appended just
                    // before it, so both run together.
                    _seq.Join(seqScale);
                    _seq.Append(_handImg.DOFade(0f, _fadeOutDuration_swipe));
                    break;
            }

            // Chaining through onComplete, rather than a DOTween loop, lets each tap pass pick a
            // different target scale.
            _seq.onComplete = () => { Play(); };
        }

        /// <summary>
        /// Takes effect only when the current pass completes.
        /// </summary>
        public void Stop()
        {
            _needToPlay = false;
        }
    }
}
