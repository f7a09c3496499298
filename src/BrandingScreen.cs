/*
 * Main screen that shows and hides its bottom panel, daily bonus and promo banner together, and
 * tells GUIManager to toggle its buttons to match. It reappears whenever RewardPopup.Reset fires.
 */
using UnityEngine;
using UI;
using UniRx;

public class BrandingScreen : ParentScreen
{
	internal DailyBonus DailyBonus;
	internal BottomPanel BottomPanel;
	[SerializeField] GameObject _crossPromoBannerParent;

	void Awake()
	{
		// Children are cached first because Show and Hide use them.
		GetComponents();

		ActiveNow = true;
		RewardPopup.Reset.Subscribe(_ =>
		{
			Show();
		}).AddTo(this);
	}

	public override void Show()
	{
		base.Show();
		GUIManager.ToggleButtons.Fire(true);
		BottomPanel.Show();
		DailyBonus.Show();
		_crossPromoBannerParent.SetActive(true);
	}

	public override void Hide()
	{
		base.Hide();
		GUIManager.ToggleButtons.Fire(false);
		BottomPanel.Hide();
		DailyBonus.Hide();
		_crossPromoBannerParent.SetActive(false);
	}

	void GetComponents()
	{
		DailyBonus = GetComponentInChildren<DailyBonus>();
		BottomPanel = GetComponentInChildren<BottomPanel>();
	}
}
