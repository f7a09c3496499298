/*
 * Fades the Image on this object between two alpha levels with DOTween and returns the tween, so
 * callers can chain on it. Raycast blocking turns on when a fade-in starts and off when a fade-out
 * starts, so the backdrop catches clicks only while it is being shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShadowBG : MonoBehaviour
{
    private Image _image;

    [SerializeField] private float fadeInDuration;
    [SerializeField] private float fadeOutDuration;

    [SerializeField, Range(0f, 1f)] private float fadeOutValue;

    [SerializeField, Range(0f, 1f)] private float fadeInValue = 1f;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public Tweener Show()
    {
        return _image.DOFade(fadeInValue, fadeInDuration).OnStart(() => _image.raycastTarget = true);
    }

    public Tweener Hide()
    {
        return _image.DOFade(fadeOutValue, fadeOutDuration).OnStart(() => _image.raycastTarget = false);
    }
}
