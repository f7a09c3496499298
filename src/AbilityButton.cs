/*
 * Bottom-panel tab for one ability. Selecting it scales the tab up, resets the other tabs through
 * BottomPanel.ResetTabsExceptOne, fires InfoUpdated and fills the shared Ability panel. Price and
 * the shown bonus come from the player's upgrade level and the runtime ability settings. A static
 * flag lets at most one non-forced selection through per frame.
 */
using System.Collections;
using DG.Tweening;
using SignalsFramework;
using UniRx;
using UnityEngine;
using Utility;

public class AbilityButton : CustomButton
{
	/// <summary>
	/// Shared by every AbilityButton; it is true from a non-forced selection until the end of that
	/// frame, so other non-forced selections in that frame return early.
	/// </summary>
	public static bool ActiveNow = false;
	public static Signal<AbilityButton> InfoUpdated = new Signal<AbilityButton>();
	[SerializeField] internal BottomPanel BottomPanel;
	public AbilityData AbilityData;
	public bool DefaultActive = false;
	private Ability _ability;

	[SerializeField] private RectTransform _buttonRT;
	[Header("Scale tab settings")]
	[SerializeField] private float sourceScale = 1f;
	[SerializeField] private float targetScale = 1.1f;
	[SerializeField] private float scaleDuration = 0.1f;

	protected override void Awake()
	{
		base.Awake();
		_ability = BottomPanel.Ability;
		Button.onClick.AddListener(() => UpdateInfo());
		Button.onClick.AddListener(SFX.ButtonClick);
		// Only the first AbilitiesChanged event is taken, so the default tab is refreshed once
		// when profile abilities arrive; it is forced so the per-frame guard cannot drop it.
		PlayerControl.PlayerProfile.AbilitiesChanged.Take(1).Subscribe((x) =>
		{
			if (DefaultActive)
			{
				UpdateInfo(true);
			}
		}).AddTo(this);
	}

	void Start()
	{
		if(DefaultActive)
		{
			UpdateInfo();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		if(AbilityData.AbilityType == Abilities.AbilityType.Nothing)
		{
			UpdateInfo();
		}
	}

	public void Hide()
	{

		if(AbilityData.AbilityType == Abilities.AbilityType.Nothing)
		{
			ResetTab();
		}

		gameObject.SetActive(false);
	}

	public void ResetTab()
	{
		SetDefaultSprite();
		_buttonRT.DOScale(sourceScale, scaleDuration);
	}

	public void ChooseTab()
	{
		SetActiveSprite();
		_buttonRT.DOScale(targetScale, scaleDuration);
	}

	/// <summary>
	/// Price grows geometrically with the current level: start 100, multiplier 1.5 and level 2 give
	/// 100 × 1.5² = 225, and the cast to long truncates any fraction.
	/// </summary>
	public static long GetAbilityPriceByAbilityData(AbilityData abilityData)
	{
		float resultPrice = 0f;
		int lvl = PlayerControl.PlayerProfile.GetUpgradeLevel(abilityData.Id);
		float startPrice = RuntimeSettings.Settings.AbilitySettings.GetLong(abilityData.StartPriceId);
		float priceMultiplier = RuntimeSettings.Settings.AbilitySettings.GetFloat(abilityData.PriceMultiplierId);

		resultPrice = startPrice * Mathf.Pow(priceMultiplier, lvl);

		return (long)resultPrice;
	}

	IEnumerator DisableMultitach()
	{
		ActiveNow = true;
		yield return Wait.EndOfFrame;
		ActiveNow = false;
	}

	public void UpdateInfo(bool forceAction = false)
	{
		if (!forceAction)
		{
			if (ActiveNow)
				return;

			StartCoroutine(DisableMultitach());
		}

		BottomPanel.ActiveTab = this;
		ChooseTab();

		BottomPanel.ResetTabsExceptOne.Fire(this);
		InfoUpdated.Fire(this);

		if (AbilityData.AbilityType == Abilities.AbilityType.Nothing)
		{
			_ability.Setup(AbilityData);
			return;
		}

		// Price uses the current level, while the shown level and bonus use the next one: level 2
		// with 5 per level shows level 3 and "+15%".
		int upgradeLvl = PlayerControl.PlayerProfile.GetUpgradeLevel(AbilityData.Id);
		float upgradePercent = RuntimeSettings.Settings.AbilitySettings.GetFloat(AbilityData.UpgradePercentId);
		float price = GetAbilityPriceByAbilityData(AbilityData);
		upgradeLvl++;


		float percent = upgradeLvl * upgradePercent;

		_ability.Setup(AbilityData, $"+{percent}%" + " " + AbilityData.Description, upgradeLvl, (long)price);
	}

    /// <summary>
    /// In the editor, every validation replaces BottomPanel with the first one found in the open
    /// scenes.
    /// </summary>
    private void OnValidate()
    {
        BottomPanel = FindObjectOfType<BottomPanel>();
    }
}
