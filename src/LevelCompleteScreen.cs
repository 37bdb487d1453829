/*
 * Shows the result of a finished level. Init mounts the poster, chooses a message, shows the
 * replay button for the level's genre, then records and saves the completion. Init must run before
 * the print or replay buttons are used, because both read the stored level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteScreen : MonoBehaviour
{
	private LevelInstance level;

	[SerializeField] private GameObject posterMount;
	[SerializeField] private Text notificationField;
	[SerializeField] private MobileAlertPanel printAlert;
	[SerializeField] private Button replayButtonAction;
	[SerializeField] private Button replayButtonComedy;
	[SerializeField] private Button replayButtonScary;
	[SerializeField] private Button printButton;
	[SerializeField] private Button mainMenuButton;

	private void Awake()
	{
		if (!Player.Instance.PrintingEnabled)
		{
			printButton.gameObject.SetActive(false);
		}
	}

	public void Init(LevelInstance level)
	{
		this.level = level;

		ContentUtils.MountPoster(posterMount, level.Level.CorrectSpeciesIDs[0], level.Genre);

		Species s = DataManager.Instance.GetSpecies(level.Level.CorrectSpeciesIDs[0]);

		// Both flags are read before CompleteMovie records this result below, so they describe the
		// player's progress before this level.
		bool wasActorUnlocked = Player.Instance.IsSpeciesUnlocked(s.ID);
		bool wasMovieComplete = Player.Instance.IsMovieComplete(s.ID, level.Genre);

		// Checks in order: a movie already completed, then an actor already unlocked with a new
		// poster, and otherwise a newly added actor.
		if (wasMovieComplete)
		{
			notificationField.text = "Well done!";
		}
		else if (wasActorUnlocked)
		{
			notificationField.text = string.Format("New {0} poster unlocked!", s.Name);
		}
		else
		{
			notificationField.text = string.Format("{0} added to roster!", s.Name);
		}

		// All replay buttons are hidden, and then only the one matching the genre is shown. A
		// genre outside the three cases leaves all of them hidden.
		replayButtonAction.gameObject.SetActive(false);
		replayButtonComedy.gameObject.SetActive(false);
		replayButtonScary.gameObject.SetActive(false);

		switch (level.Genre)
		{
			case Player.MovieGenre.ACTION:
				replayButtonAction.gameObject.SetActive(true);
				break;
			case Player.MovieGenre.COMEDY:
				replayButtonComedy.gameObject.SetActive(true);
				break;
			case Player.MovieGenre.SCARY:
				replayButtonScary.gameObject.SetActive(true);
				break;
		}

		Player.Instance.CompleteMovie(s.ID, level.Genre);
		Player.Instance.Save();

		SoundManager.Instance.PlayMusicInstant("win" + ContentUtils.GetGenreID(level.Genre), false);
	}

	public void PrintButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ContentUtils.PrintPoster(level.Level.CorrectSpeciesIDs[0], level.Genre);

		if (Application.isMobilePlatform)
		{
			printAlert.TransitionOn();
		}
	}

	public void ReplayButton_OnClick()
	{	
		SoundManager.Instance.PlaySFX("click");

		// Picks the next level in the same genre before the transition starts, and the callback
		// then opens it.
		var targetLevelInstance = DataManager.Instance.GetNextLevelInstance(level.Genre);

		ScreenManager.Instance.DoGenericTransition(() =>
		{
			ScreenManager.Instance.ShowGameplayScreen(targetLevelInstance);
		});
	}

	public void MainMenuButton_OnClick()
	{	
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowMainMenuScreen);
	}
}
