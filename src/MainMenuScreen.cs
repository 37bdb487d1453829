/*
 * Main menu that plays its open animation, then lets the player choose a genre, the roster,
 * awards, settings or exit. Leaving for gameplay or the roster disables input, fires an exit
 * trigger and waits for the animator to reach Exiting. The chosen completion handler then
 * unregisters itself and opens the next screen. The open animation picks its layer and path from
 * player progress and from cameFromRoster.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreen : MecanimEventHandler
{
	[SerializeField] private Button movieButtonScary;
	[SerializeField] private Button movieButtonComedy;
	[SerializeField] private Button movieButtonAction;
	[SerializeField] private Button rosterButton;
	[SerializeField] private Button awardButton;
	[SerializeField] private Button settingsButton;
	[SerializeField] private Button exitButton;

    /// <summary>
    /// A non-empty entry picks a level by ID instead of the next level in the genre.
    /// </summary>
    [SerializeField] private InputField levelField;

	private LevelInstance targetLevelInstance;

	/// <summary>
	/// Decides which open animation path plays, through the FromRoster animator bool.
	/// </summary>
	public bool cameFromRoster;

	public override void Awake()
	{
		base.Awake();

		GetComponent<CanvasGroup>().interactable = false;
	}

	private void Start()
	{
		SoundManager.Instance.PlayMusic("MenuMusic", true);

		TransitionOn();
	}

	private void TransitionToGameplay(string animTrigger, Player.MovieGenre genre)
	{
        // An ID that GetLevel cannot find returns early, with no transition, so the field stays
        // visible and the menu stays interactable.
        if (levelField.text.Length > 0)
        {
            var targetLevel = DataManager.Instance.GetLevel(levelField.text);
            if (targetLevel == null)
            {
                return;
            }
            levelField.gameObject.SetActive(false);
            targetLevelInstance = new LevelInstance(targetLevel, genre);
        }
        else
        {
            levelField.gameObject.SetActive(false);
            targetLevelInstance = DataManager.Instance.GetNextLevelInstance(genre);
        }

		TransitionOff(animTrigger, TransitionToGameplayComplete);
	}

	private void TransitionOn()
	{
		// The WithInvitation layer gets weight 1 only when every species is unlocked, and 0
		// otherwise.
		int hasAllSpecies = Player.Instance.CountUnlockedSpecies() == DataManager.Instance.AllSpecies.Count ? 1 : 0;
		animator.SetLayerWeight(animator.GetLayerIndex("WithInvitation"), hasAllSpecies);
		animator.SetBool("FromRoster", cameFromRoster);
		animator.SetTrigger("Open");

		RegisterOnStateBegin( TransitionOnComplete, "Active" );
	}

	private void TransitionOnComplete()
	{
		UnRegisterOnStateBegin(TransitionOnComplete, "Active");

		// The main-menu intro appears once per saved player, and the flag is saved before it is
		// shown.
		if (!Player.Instance.SeenMainMenu)
		{
			Player.Instance.SeenMainMenu = true;
			Player.Instance.Save();
			ScreenManager.Instance.ShowMessagePanel(TutorialText.MAIN_MENU_INTRO);
		}

		// Input is enabled only once the open animation reaches Active.
		GetComponent<CanvasGroup>().interactable = true;
	}

	/// <summary>
	/// doAfter must unregister itself, as both completion handlers do, or a later entry into
	/// Exiting would call it again.
	/// </summary>
	private void TransitionOff(string triggerID, System.Action doAfter)
	{
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetTrigger(triggerID);
		RegisterOnStateBegin(doAfter, "Exiting");
	}

	private void TransitionToGameplayComplete()
	{
		UnRegisterOnStateBegin(TransitionToGameplayComplete, "Exiting");
		// Uses the level instance chosen in TransitionToGameplay before the exit animation began.
		ScreenManager.Instance.ShowGameplayScreen(targetLevelInstance);
	}

	private void TransitionToRosterComplete()
	{
		UnRegisterOnStateBegin(TransitionToRosterComplete, "Exiting");
		ScreenManager.Instance.ShowRosterScreen();
	}

	public void MovieButtonScary_OnClick()
	{
		SoundManager.Instance.PlaySFX("selectGenre");
		TransitionToGameplay("HorrorLevel", Player.MovieGenre.SCARY);
	}

	public void MovieButtonComedy_OnClick()
	{
		SoundManager.Instance.PlaySFX("selectGenre");
		TransitionToGameplay("ComedyLevel", Player.MovieGenre.COMEDY);
	}

	public void MovieButtonAction_OnClick()
	{
		SoundManager.Instance.PlaySFX("selectGenre");
		TransitionToGameplay("ActionLevel", Player.MovieGenre.ACTION);
	}

	public void RosterButton_OnClick()
	{	
		SoundManager.Instance.PlaySFX("rosterOpen");
		TransitionOff("ActorRoster", TransitionToRosterComplete);
	}

	public void AwardButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowGameCompleteScreen);
	}

	public void SettingsButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.ShowSettingsPanel();
	}

	public void ExitButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		// Opens the title screen at once, without the generic transition used by the award button.
		ScreenManager.Instance.ShowTitleScreen();
	}
}
