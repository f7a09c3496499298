using DailyReward;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily mini-game button on the branding screen: a click asks DailyRewardManager to launch
/// the mini-game (it checks the cooldown itself).
/// </summary>
public class DailyBonus : MonoBehaviour
{
    [SerializeField] private Button _button;

    private void Awake()
    {
        _button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        SFX.ButtonClick();
        DailyRewardManager.LaunchMiniGame.Fire();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
