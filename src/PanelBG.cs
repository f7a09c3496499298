/*
 * Slides a RectTransform up or down with DOTween between a hidden Y position and a shown Y
 * position. Show and Hide return the tween so callers can chain it or wait on it. Setting either
 * position through its property also writes that value into the rect's height (sizeDelta.y).
 * ChangeOnStart and ChangeInProccess reset the hidden position and move the panel at once, with no
 * tween.
 */
using DG.Tweening;
using UnityEngine;

public class PanelBG : MonoBehaviour
{
    [SerializeField] private RectTransform _rt;
    
    [SerializeField] private float sourcePosY;

    [SerializeField] private float targetPosY;

    [SerializeField] private float moveDurationIn = 0.25f;
    [SerializeField] private float moveDurationOut = 0.25f;

    public float SourcePosY
    {
        get => sourcePosY;
        set
        {
            sourcePosY = value;
            // Only the height changes here, and the width is kept; the anchored position is left
            // where it is.
            _rt.sizeDelta = new Vector2(_rt.sizeDelta.x, sourcePosY);
        }
    }
    
    public float TargetPosY
    {
        get => targetPosY;
        set
        {
            targetPosY = value;
            _rt.sizeDelta = new Vector2(_rt.sizeDelta.x, targetPosY);
        }
    }
    
    public void ChangeOnStart(float offsetY)
    {
        SourcePosY = offsetY;
        // The panel is moved straight to the hidden position, so a later Show slides it in from
        // there.
        _rt.anchoredPosition = new Vector2(_rt.anchoredPosition.x, offsetY);
    }
    
    public void ChangeInProccess(float offsetY, float pos = 0f)
    {
        SourcePosY = offsetY;
        // The panel's position comes from pos (0 by default), not from the new hidden position.
        _rt.anchoredPosition = new Vector2(_rt.anchoredPosition.x, pos);
    }

    public Tweener Show()
    {
        return _rt.DOAnchorPosY(targetPosY, moveDurationIn);
    }

    public Tweener Hide()
    {
        return _rt.DOAnchorPosY(sourcePosY, moveDurationOut);
    }

    private void OnValidate()
    {
        // This runs in the editor, so _rt is filled again from this object whenever the inspector
        // changes.
        _rt = GetComponent<RectTransform>();
    }
}
