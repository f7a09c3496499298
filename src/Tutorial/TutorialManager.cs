/*
 * Runs the first-session tutorial as one coroutine that moves through the game by yielding custom
 * wait instructions. Each WaitFor subclass polls a condition on the character, the GUI or the
 * player profile. Some of them latch events from static signals they subscribe to in their
 * constructor. Between waits the manager pauses CustomTime, shows tips and blocks taps with a
 * blocker image. At the end it tops up soft currency, opens the required upgrade tab, waits for an
 * upgrade and marks the tutorial complete.
 */
using System.Collections;
using BombIt;
using TimeManagement;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Tutorial
{
	public class TutorialManager : MonoBehaviour
	{
		public static TutorialManager Instance { get; private set; }
		public bool Running { get; private set; }

		[SerializeField] private TutorialSettings _tutorialSettings;
		[SerializeField] private TutorialUIRefs _tutorialUIRefs;

		private void Awake()
		{
			// Singleton across scenes: a second manager destroys its own object, and the first one
			// survives scene loads.
			if (Instance != null)
			{
				Destroy(gameObject);
				return;
			}

			Instance = this;
			DontDestroyOnLoad(gameObject);

			// A finished tutorial deactivates the object here, so Start does not run the flow and
			// Running stays false.
			if (PlayerControl.PlayerProfile.TutorialCompleted)
			{
				gameObject.SetActive(false);
				return;
			}

			Running = true;
		}

		private void Start()
		{
			StartCoroutine(TutorialFlow_cor());
		}

		private IEnumerator TutorialFlow_cor()
		{
			ActivateUI(false);
			ActivateStartGameBtn(false);
			// Each wait subscribes when it is created, so only red zones entered after it count; a
			// setting of 3 waits for three separate red zones.
			for (int i = 0; i < _tutorialSettings.FirstStageRedZonesAmount; i++)
			{
				yield return new WaitForRedZone();
			}
			SetPerfectGauge();

			// Time stays at zero while the launch tip shows, until the character reaches PreLaunch
			// or Launch.
			PauseTime();
			ActivateLaunchTip(true);
			ActivateStartGameBtn(true);

			yield return new WaitForGameStart();

			ActivateLaunchTip(false);
			UnpauseTime();
			// Taps are blocked during the climb and are allowed again only once time is paused at
			// the throw height.
			ForbidTaps(true);

			yield return new WaitForFlyUp(BombIt.Character.Instance);
			yield return new WaitForPerfectBombThrowPosition(BombIt.Character.Instance, _tutorialSettings.MaxBombThrowPosY);

			PauseTime();
			ActivateThrowBombTip(true);
			ForbidTaps(false);

			yield return new WaitForBombThrow(BombIt.Character.Instance);

			ActivateThrowBombTip(false);
			UnpauseTime();

			// Repeats the throw lesson while more than one tap remains and the character has not
			// stopped; a stop detected after the wait re-enables taps and leaves the loop.
			while (BombIt.Character.Instance.remainingTap > 1 && BombIt.Character.Instance.State != ECharacterState.Stopped)
			{
				ForbidTaps(true);
				yield return new WaitForFlyUpOrSmthWrong(BombIt.Character.Instance);
				if (BombIt.Character.Instance.State == ECharacterState.Stopped)
				{
					ForbidTaps(false);
					break;
				}
				else
				{
					yield return new WaitForPerfectBombThrowPosition(BombIt.Character.Instance, _tutorialSettings.MaxBombThrowPosY);

					PauseTime();
					ActivateThrowBombTip(true);
					ForbidTaps(false);

					yield return new WaitForBombThrow(BombIt.Character.Instance);

					ActivateThrowBombTip(false);
					UnpauseTime();
				}
			}

			// The run has ended only when the character is Complete and the GUI root is shown
			// again.
			yield return new WaitForBrandingPageAfterFinishing();

			// Currency is topped up before the tab is opened, so the shown upgrade can be
			// afforded.
			AddSoftCurrencyDeficit();
			SwitchToRequiredUpgradeTab();

			ActivateMaskForUpgradeBtn(true);
			yield return new WaitForUpgrade();
			ActivateMaskForUpgradeBtn(false);

			EndTutorial();
			ActivateUI(true);
			// Running turns false only here, after the upgrade; until then Ability.Setup treats
			// video as unavailable.
			Running = false;
		}

		private void ActivateUI(bool value)
		{
			if (value)
			{
				GUIManager.Instance.BrandingScreen.Show();
			}
			else
			{
				GUIManager.Instance.BrandingScreen.Hide();
			}
			GUIManager.ToggleButtons.Fire(value);
		}

		private void ActivateStartGameBtn(bool value)
		{
			GUIManager.Instance.TapZone.SetActive(value);
		}

		private void ActivateLaunchTip(bool value)
		{
			_tutorialUIRefs.LaunchTip.SetActive(value);
		}

		private void SetPerfectGauge()
		{
			BombIt.Character.Instance.StopAtRedZone();
		}

		private void ForbidTaps(bool value)
		{
			ActivateBlocker(value);
		}

		private void PauseTime()
		{
			// Only CustomTime's local scale changes here; Unity's Time.timeScale is left as it is.
			CustomTime.LocalTimeScale = 0f;
		}

		private void ActivateThrowBombTip(bool value)
		{
			_tutorialUIRefs.ThrowBombTip.SetActive(value);
		}

		private void UnpauseTime()
		{
			CustomTime.LocalTimeScale = 1f;
		}

		private void AddSoftCurrencyDeficit()
		{
			var abilityButtonByAbilityType = GUIManager.Instance.BrandingScreen.BottomPanel
				.GetAbilityButtonByAbilityType(_tutorialSettings.UpgradeAbilityType);
			// Example: a price of 225 and 200 coins give a deficit of 25, so 26 are added, leaving
			// one coin more than the price.
			long abilityPriceByAbilityData = AbilityButton.GetAbilityPriceByAbilityData(abilityButtonByAbilityType.AbilityData);
			long deficit = abilityPriceByAbilityData - PlayerControl.PlayerProfile.SoftCurrency;

			if (deficit > 0)
			{
				PlayerControl.PlayerProfile.AddSoftCurrency(deficit + 1, true);
				Debug.Log($"<color=red>Add gold deficit [{deficit} + 1] for the upgrade</color>");
			}
			Debug.Log("<color=green>Gold is enough for the upgrade</color>");
		}

		private void SwitchToRequiredUpgradeTab()
		{
			var abilityButtonByAbilityType = GUIManager.Instance.BrandingScreen.BottomPanel
				.GetAbilityButtonByAbilityType(_tutorialSettings.UpgradeAbilityType);
			abilityButtonByAbilityType.UpdateInfo();
		}

		private void ActivateMaskForUpgradeBtn(bool value)
		{
			_tutorialUIRefs.UpgradeMask.SetActive(value);
		}

		private void EndTutorial()
		{
			PlayerControl.PlayerProfile.CompleteTutorial(true);
			gameObject.SetActive(false);
		}

		private void ActivateBlocker(bool value)
		{
			_tutorialUIRefs.Blocker.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Ends once the environment scene loader reports that it has loaded.
	/// </summary>
	public class WaitForEnvironmentLoad : WaitFor
	{
		protected override bool EndConditionsAreMet()
		{
			return EnvironmentSceneLoader.Instance.WasLoaded;
		}
	}

	public class WaitForRedZone : WaitFor
	{
		private bool _value;
		private System.IDisposable _subscription;

		public WaitForRedZone()
		{
			_subscription = Character.InRedZone.Subscribe(OnInRedZone);
		}

		protected override bool EndConditionsAreMet()
		{
			return _value;
		}

		/// <summary>
		/// Latches on the first event and disposes its own subscription, so later red zones are
		/// ignored.
		/// </summary>
		private void OnInRedZone(Unit x)
		{
			_value = true;
			_subscription.Dispose();
		}
	}

	public abstract class WaitForLaunch : WaitFor
	{
	}

	public class WaitForGameStart : WaitFor
	{
		protected override bool EndConditionsAreMet()
		{
			return Character.Instance.State == ECharacterState.PreLaunch
			|| Character.Instance.State == ECharacterState.Launch;
		}
	}

	public class WaitForFlyUp : WaitFor
	{
		private Character _ch;

		public WaitForFlyUp(Character character)
		{
			_ch = character;
		}

		protected override bool EndConditionsAreMet()
		{
			// In Ragdoll state the ragdoll's average velocity is read instead of the rigidbody's;
			// any upward component ends the wait.
			var velocity = _ch.State != ECharacterState.Ragdoll
			? _ch.RBVelocity : _ch.ragdollController.AverageVelocity;

			return velocity.y > 0f;
		}
	}

	public class WaitForFlyUpOrSmthWrong : WaitFor
	{
		private Character _ch;
		private bool _characterTouchToGround = false;

		public WaitForFlyUpOrSmthWrong(Character character)
		{
			_ch = character;
			Subscribe();
		}

		protected override bool EndConditionsAreMet()
		{
			var velocity = _ch.State != ECharacterState.Ragdoll
			? _ch.RBVelocity : _ch.ragdollController.AverageVelocity;

			// Ends on rising, on near rest (speed under 2) or after a ground touch; the static
			// event handler is removed at that point.
			var conditionsAreMet = (velocity.y > 0f
			|| velocity.magnitude < 2f
			|| _characterTouchToGround);

			if (conditionsAreMet)
			{
				Unsubscribe();
			}
			return conditionsAreMet;
		}

		private void Subscribe()
		{
			Character.OnTouchToGround += OnCharacterTouchToGround;
		}

		private void Unsubscribe()
		{
			Character.OnTouchToGround -= OnCharacterTouchToGround;
		}

		private void OnCharacterTouchToGround()
		{
			_characterTouchToGround = true;
		}
	}

	public class WaitForPerfectBombThrowPosition : WaitFor
	{
		private Character _ch;
		private float _maxY;

		public WaitForPerfectBombThrowPosition(Character character, float maxY)
		{
			_ch = character;
			_maxY = maxY;
		}

		protected override bool EndConditionsAreMet()
		{
			var velocity = _ch.State != ECharacterState.Ragdoll
			? _ch.RBVelocity : _ch.ragdollController.AverageVelocity;

			// Waits for the fall: with maxY 5, falling at y 6 keeps waiting, falling at 4.8 ends
			// it, and rising never ends it.
			return velocity.y < 0f && _ch.GetTransform().position.y <= _maxY;
		}
	}

	public class WaitForBombThrow : WaitFor
	{
		private Character _ch;
		private bool _value;

		public WaitForBombThrow(Character character)
		{
			_ch = character;
			Character.OnBombThrowed += OnBombThrowed;
		}

		protected override bool EndConditionsAreMet()
		{
			return _value;
		}

		/// <summary>
		/// Unsubscribes from the static event before latching, so one throw completes only this
		/// wait.
		/// </summary>
		private void OnBombThrowed()
		{
			Character.OnBombThrowed -= OnBombThrowed;
			_value = true;
		}
	}

	public class WaitForBrandingPageAfterFinishing : WaitFor
	{
		protected override bool EndConditionsAreMet()
		{
			return Character.Instance != null
			&& Character.Instance.State == ECharacterState.Complete
			&& GUIManager.Instance != null
			&& GUIManager.Instance.GUIRoot.activeSelf;
		}
	}

	public class WaitForUpgrade : WaitFor
	{
		private bool _value;
		private System.IDisposable _subscription;

		public WaitForUpgrade()
		{
			// Any ability data change ends the wait, not only a change to the tutorial's ability
			// type.
			_subscription = PlayerControl.PlayerProfile.AbilityDataChanged.Subscribe(OnAbilityDataChanged);
		}

		protected override bool EndConditionsAreMet()
		{
			return _value;
		}

		private void OnAbilityDataChanged(PlayerControl.UnlockedAbilityData data)
		{
			_value = true;
			_subscription.Dispose();
		}
	}

	public abstract class WaitFor : CustomYieldInstruction
	{
		protected abstract bool EndConditionsAreMet();

		/// <summary>
		/// Unity checks keepWaiting each frame while a coroutine yields this object, so
		/// EndConditionsAreMet runs every frame until it returns true.
		/// </summary>
		public override bool keepWaiting => !EndConditionsAreMet();

		public virtual void Launch(){}
	}

	[System.Serializable]
	public class TutorialSettings
	{
		public Abilities.AbilityType UpgradeAbilityType;
		/// <summary>
		/// Compared against an int counter, so 2.5 also means three red zones.
		/// </summary>
		public float FirstStageRedZonesAmount = 3;
		public float MaxBombThrowPosY = 5f;
	}

	[System.Serializable]
	public class TutorialUIRefs
	{
		public GameObject LaunchTip;
		public Image Blocker;
		public GameObject UpgradeMask;
		public GameObject ThrowBombTip;
	}
}
