using EditorExtensions.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Pointer : MonoBehaviour
{
    private RectTransform _rt;

    [SerializeField] private TextMeshProUGUI textObject;

    private void Awake()
    {
        _rt = GetComponent<RectTransform>();
    }

    /// <summary>
    /// The fraction is (value − min) divided by (max − min); e.g. value 200 with range 100 to 300
    /// gives 0.5, so the pointer sits at half the width.
    /// </summary>
    public void Follow(float width, float value, float minValue, float maxValue)
    {
        float range = maxValue - minValue;
        var percentage = (value - minValue) / range;

        // Past the maximum the pointer stays where it was, but the meters text still updates.
        if (percentage <= 1f)
        {
            _rt.anchoredPosition = new Vector2(width * percentage, _rt.anchoredPosition.y);
        }

        textObject.text = string.Format(RuntimeSettings.Settings.UISettings.MetersPattern, ((int) value).ToString());
    }
}
