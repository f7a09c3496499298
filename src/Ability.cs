/*
 * Fills the ability info panel with the name, description and upgrade button state of the tab
 * chosen in the bottom panel. One Setup overload shows the gift description block and passes zero
 * level and price to ToggleBtn. The other shows the text description and passes the level, price
 * and a video flag.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TMPro;
using UI;
using TimeManagement;
using Tutorial;
using Admob;

public class Ability : MonoBehaviour
{
	public ToggleBtn ToggleBtn;

	[SerializeField][FormerlySerializedAs("name")]private TextMeshProUGUI _nameText;
	[SerializeField] private TextMeshProUGUI description;

	[SerializeField] private GameObject descriptionForGiftParent;

	private string _name;
	private string _description;

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
			_nameText.text = _name;
		}
	}

	public string Desription
	{
		get => _description;
		set
		{
			_description = value;
			description.text = _description;
		}
	}

	void ToggleDescriptionParent(bool defaultDescr, bool giftDescr)
	{
		description.gameObject.SetActive(defaultDescr);
		descriptionForGiftParent.SetActive(giftDescr);
	}

	public void Setup(AbilityData abilityData)
	{
		ToggleDescriptionParent(false, true);
		Name = abilityData.Name;

		ToggleBtn.Handle(false, 0, 0);
	}

	public void Setup(AbilityData abilityData, string description, int levelNumber, long price)
	{
		ToggleDescriptionParent(true, false);
		Name = abilityData.Name;
		Desription = description;

		// The flag is false only when this ability is the current free reward, a video is
		// available and the tutorial is not running; any one failing makes it true.
		bool noVideoAvail =
			Abilities.FreeAbilityGenerator.GeneratedReward != abilityData
			|| !AdmobManager.IsVideoAvailable
			|| TutorialManager.Instance.Running;

		ToggleBtn.Handle(noVideoAvail, levelNumber, price);
	}
}
