/*
 * Bounces a UI element between its starting anchored position and that position plus _shift, one
 * leg per _duration, for as long as the object stays enabled. Each leg is a new DOTween sequence
 * that starts the next leg in its completion callback. Disabling the object kills the sequence and
 * snaps the element back to its start.
 */
using DG.Tweening;
using UnityEngine;


public class TutorialArrow : MonoBehaviour
{
    [SerializeField] private Vector2 _shift = new Vector2(0f, 50f);
    [SerializeField] private float _duration = 1f;

    private RectTransform _rTr;
    private Vector2 _initialPosition;
    /// <summary>
    /// Flipped at the start of each leg; true sends the leg toward the shifted position.
    /// </summary>
    private bool _evenIteration;
    private Sequence _seq;

    private void Awake()
    {
        Init();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        Move();
    }

    private void OnDisable()
    {
        ResetArrow();
    }

    private void Init()
    {
        _rTr = GetComponent<RectTransform>();
        // Read in Awake, before any leg runs, so it holds the resting position.
        _initialPosition = _rTr.anchoredPosition;
    }

    private void ResetArrow()
    {
        _seq.Kill();
        _rTr.anchoredPosition = _initialPosition;
    }

    private void Move()
    {
        _seq = DOTween.Sequence();
        _seq
            .Join(_rTr.DOAnchorPos(!(_evenIteration = !_evenIteration) ? _initialPosition : _initialPosition + _shift, _duration));
        _seq.onComplete = () => { Move(); };
    }
}
