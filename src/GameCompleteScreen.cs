/*
 * Fills the game-complete screen with randomly chosen actors, and lets the player print an award
 * or go back to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class GameCompleteScreen : MonoBehaviour
{
	[SerializeField] private List<GameObject> actorMounts;
	[SerializeField] private Text directorText;
	[SerializeField] private MobileAlertPanel printAlert;
	[SerializeField] private Button printButton;
	[SerializeField] private Button closeButton;

	private void Awake()
	{
		//fill our screen with all WL species for now (so players can't use WL screen to trick the game)
		var species = DataManager.Instance.AllSpecies.Where(actor => !actor.HasTrait("T1")).ToList();

		// Each mount gets its own draw from species that lack trait T1.
		foreach (var mount in actorMounts)
		{
			string speciesID = ContentUtils.GetRandom(species).ID;
			ContentUtils.MountObject(mount, ContentUtils.GetGameplayActor(speciesID));
		}

		// With printing disabled, the print button is hidden for the life of this screen.
		if (!Player.Instance.PrintingEnabled)
		{
			printButton.gameObject.SetActive(false);
		}
	}

	public void PrintButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ContentUtils.PrintAward();

		// A confirmation alert is shown only on mobile platforms.
		if (Application.isMobilePlatform)
		{
			printAlert.TransitionOn();
		}
	}

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowMainMenuScreen);
	}
}
