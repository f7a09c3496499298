using Gifts;
using PlayerControl;
using SignalsFramework;
using UI;
using UI.Skins;
using UniRx;
using UnityEngine;

/// <summary>
/// Scene singleton holding the main GUI's screens and answering the GUI-wide signals. The scene
/// set-up fills the fields.
/// </summary>
public class GUIManager : MonoBehaviour
{
    /// <summary>Shows (true) or hides (false) the shared buttons.</summary>
    public static readonly Signal<bool> ToggleButtons = new Signal<bool>();
    public static readonly Signal HideBrandingScreen = new Signal();
    /// <summary>The free gift's reward, added to the profile.</summary>
    public static readonly Signal<GiftReward> GiftRewardAvailable = new Signal<GiftReward>();

    public static GUIManager Instance { get; private set; }

    [SerializeField] public BrandingScreen BrandingScreen;
    [SerializeField] public HeaderScreen HeaderScreen;
    [SerializeField] public SkinsScreen SkinsScreen;
    [SerializeField] public ShopScreen ShopScreen;
    [SerializeField] public VIPSubscriptionScreen VIPSubscriptionScreen;
    /// <summary>The launch gauge; its children are shown and hidden together.</summary>
    [SerializeField] public ButtonsParent GaugeCanvas;
    /// <summary>The full-screen tap area that launches the character.</summary>
    [SerializeField] public GameObject TapZone;
    /// <summary>Root of the main GUI, switched off while the daily mini-game is up.</summary>
    [SerializeField] public GameObject GUIRoot;
    [SerializeField] private ButtonsParent _buttons;

    private void Awake()
    {
        Instance = this;

        ToggleButtons.Subscribe(show =>
        {
            if (show)
            {
                _buttons.Show();
            }
            else
            {
                _buttons.Hide();
            }
        }).AddTo(this);

        HideBrandingScreen.Subscribe(x => BrandingScreen.Hide()).AddTo(this);

        GiftRewardAvailable.Subscribe(reward =>
        {
            if (reward.IsSoftCurrency)
            {
                PlayerProfile.AddSoftCurrency(reward.Amount);
            }
            else
            {
                PlayerProfile.AddHardCurrency(reward.Amount);
            }
        }).AddTo(this);
    }

    public void ToggleCanvas(bool value)
    {
        GUIRoot.SetActive(value);
    }
}
