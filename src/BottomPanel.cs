/*
 * Holds the ability tabs and the shared Ability panel, and keeps one tab highlighted: a tab
 * selection fires the static ResetTabsExceptOne signal, and each panel resets its other active
 * tabs. It also shows or hides the FreeGift tab when the profile reports a chest collection, and
 * passes Show and Hide on to its PanelBG.
 */
using UnityEngine;
using SignalsFramework;
using UniRx;

public class BottomPanel : MonoBehaviour
{
	public static Signal<AbilityButton> ResetTabsExceptOne = new Signal<AbilityButton>();
	public static AbilityButton ActiveTab;
	public Ability Ability;
	internal AbilityButton[] AbilityButtonList;

	private PanelBG _panelBG;

	private void Awake()
	{
		_panelBG = GetComponent<PanelBG>();
		// Inactive children are included, so hidden tabs can still be found by type.
		AbilityButtonList = GetComponentsInChildren<AbilityButton>(true);
		ResetTabsExceptOne.Subscribe((AbilityButton exclAB) =>
		{
			foreach (var ab in AbilityButtonList)
			{
				if(ab.gameObject.activeInHierarchy && !ab.Equals(exclAB))
				{
					ab.ResetTab();
				}
			}
		}).AddTo(this);

		PlayerControl.PlayerProfile.ChestCollected.Subscribe((bool chestCollected) =>
        {
			PlayerControl.PlayerProfile.IsChestCollected = chestCollected;

			if(chestCollected)
            {
				GetAbilityButtonByAbilityType(Abilities.AbilityType.FreeGift).Show();
            }
			else
            {
				GetAbilityButtonByAbilityType(Abilities.AbilityType.FreeGift).Hide();
			}
		}).AddTo(this);
	}

	public void UpdateInfoForDefaultTab()
	{
		foreach(var AB in AbilityButtonList)
		{
			if(AB.DefaultActive)
			{
				AB.UpdateInfo();
			}
		}
	}

	/// <summary>
	/// Returns the first tab whose data has the given type, or null if no tab has it.
	/// </summary>
	public AbilityButton GetAbilityButtonByAbilityType(Abilities.AbilityType abilityType)
	{

		foreach (var AB in AbilityButtonList)
		{
			if(AB.AbilityData.AbilityType == abilityType)
			{
				return AB;
			}
		}

		return null;
	}

	public void Show()
	{
		_panelBG.Show();
	}

	public void Hide()
	{
		_panelBG.Hide();
	}
}
