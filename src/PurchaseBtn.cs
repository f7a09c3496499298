/*
 * Shows a level number and a soft-currency price on a button, and turns the button's interactivity
 * on or off. Each property setter stores the value and, when its text field is assigned, formats
 * it with a pattern string from game settings. Setup just sets both properties in turn.
 */
using EditorExtensions.Attributes;
using RuntimeSettings;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using UniRx;

public class PurchaseBtn : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private TextMeshProUGUI priceText;

    private int _levelNumber;
    private long _price;

    public int LevelNumber
    {
        get => _levelNumber;
        set
        {
            _levelNumber = value;

            // Either text field may be left unassigned; the value is then stored but not shown.
            if (levelNumberText != null)
            {
                levelNumberText.text = string.Format(Settings.GameSettings.GetString(SettingsConst.LevelTextPattern),
                    _levelNumber);
            }
        }
    }

    public long Price
    {
        get => _price;
        set
        {
            _price = value;

            if (priceText != null)
            {
                priceText.text = string.Format(Settings.GameSettings.GetString(SettingsConst.SoftCurrencyPattern),
                    _price);
            }
        }
    }
    /// <summary>
    /// Only interactable changes; the button stays visible in both Enable and Disable.
    /// </summary>
    public void Enable()
    {
        _button.interactable = true;
    }

    public void Disable()
    {
        _button.interactable = false;
    }
    
    public void Setup(int levelNumber, long price)
    {
        LevelNumber = levelNumber;
        Price = price;
    }
}
