using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tab buttons: finds the Button and its Image on the same object and swaps the
/// image between a default and an active sprite.
/// </summary>
public class CustomButton : MonoBehaviour
{
    [SerializeField] private Sprite _defaultSprite;
    [SerializeField] private Sprite _activeSprite;

    private Image _image;

    public Button Button { get; private set; }

    protected virtual void Awake()
    {
        Button = GetComponent<Button>();
        _image = GetComponent<Image>();
    }

    public void SetDefaultSprite()
    {
        _image.sprite = _defaultSprite;
    }

    public void SetActiveSprite()
    {
        _image.sprite = _activeSprite;
    }
}
