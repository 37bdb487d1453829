/*
 * Walks the game from launch through the title screen, the main menu, credits and settings by
 * clicking named objects and advancing time. It checks screen dumps, the debug log and Player
 * state. StartWithProgress leaves a save that has progress, so the title offers Continue and asks
 * before a new game. The last two tests drive the tutorial message panel and MecanimEventHandler
 * directly against the same engine.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartAndMenuTests
{
	/// <summary>
	/// Clicking the panel advances its message by one page. After the last page the click closes
	/// it.
	/// </summary>
	const string Tutorial = "click TutorialMessagePanel";

	/// <summary>Title, New Game, through the main menu's five tutorial pages: progress is saved.</summary>
	static void StartWithProgress()
	{
		GameRun.Start();
		// The five clicks are enough to page through and close the main menu's tutorial.
		GameRun.Do("wait 2", "click newGameButton", "wait 1", Tutorial, Tutorial, Tutorial, Tutorial, Tutorial);
		// keepSave keeps the save written above, so the restarted title loads it.
		GameRun.ToTitle(keepSave: true);
	}

	[Fact]
	public void StartShowsSplashThenTitleWithContinueOnlyWhenThereIsProgress()
	{
		GameRun.Start();
		Assert.Contains("SplashScreen(Clone)", GameRun.Screen);
		// The splash screen is gone within two seconds and the title takes its place.
		GameRun.Do("wait 2");
		Assert.DoesNotContain("SplashScreen", GameRun.Screen);
		Assert.Contains("newGameButton [button]", GameRun.Screen);
		// Continue is offered only when a save with progress exists.
		Assert.DoesNotContain("continueButton", GameRun.Screen);
		Assert.Contains("[log] No saved game found.", Debug.history);

		StartWithProgress();
		Assert.Contains("continueButton [button]", GameRun.Screen);
		Assert.Contains("[log] Saved game loaded.", Debug.history);
	}

	[Fact]
	public void TitleConfirmsNewGameOverProgressAndExit()
	{
		StartWithProgress();
		GameRun.Do("click newGameButton");
		Assert.Contains("newGameConfirmPanel", GameRun.Screen);
		// Cancelling must leave the saved progress untouched.
		GameRun.Do("click newGameCancelButton");
		Assert.DoesNotContain("newGameConfirmPanel", GameRun.Screen);
		Assert.True(Player.Instance.HasProgress);

		// Confirming wipes the progress, so Continue disappears. The next New Game then goes
		// straight to the main menu with no confirmation.
		GameRun.Do("click newGameButton", "click newGameConfirmButton");
		Assert.False(Player.Instance.HasProgress);
		Assert.DoesNotContain("continueButton", GameRun.Screen);
		GameRun.Do("click newGameButton");
		Assert.Contains("MainMenuScreen(Clone)", GameRun.Screen);

		GameRun.ToMainMenuWith(player => { });
		Assert.Contains("MainMenuScreen(Clone)", GameRun.Screen);
		// The main menu's exit button leads back to the title, where the credits button is
		// clicked.
		GameRun.Do("click exitButton", "click creditsButton", "wait 1");
		Assert.Contains("CreditsScreen(Clone)", GameRun.Screen);

		GameRun.Do("click closeButton", "wait 1", "click settingsButton");
		Assert.Contains("SettingsPanel(Clone)", GameRun.Screen);
		GameRun.Do("click closeButton", "click exitButton", "click exitCancelButton");
		// Cancelling the exit prompt must not request a quit, and the title stays on its Continue
		// state.
		Assert.False(Engine.QuitRequested);
		Assert.Contains("TitleScreen(Clone) {Base Layer: ActiveContinue}", GameRun.Screen);
		GameRun.Do("click exitButton", "click exitConfirmButton");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void TransitionRunsItsActionAtBlackAndRefusesClicksMeanwhile()
	{
		GameRun.ToTitle();
		// Invoking onClick directly starts the transition without the click helper, so the screen
		// can be caught mid-transition.
		GameRun.Find<TitleScreen>().transform.Find("creditsButton").GetComponent<Button>().onClick.Invoke();
		Engine.Run(0.3f);
		// At 0.3 s the overlay is still fading to black and the title is still in place; the
		// credits screen is swapped in only at full black.
		Assert.Contains("TransitionOverlay {Base Layer: ToOn}", GameRun.Screen);
		Assert.Contains("TitleScreen(Clone)", GameRun.Screen);
		Assert.DoesNotContain("CreditsScreen", GameRun.Screen);
		Engine.Run(0.7f);
		Assert.Contains("CreditsScreen(Clone)", GameRun.Screen);
		Assert.Contains("TransitionOverlay {Base Layer: ToOff}", GameRun.Screen);
		// A click on a button the overlay still covers is refused and reported. A click that gets
		// through returns the empty string.
		Assert.Equal("refused: settingsButton is covered by TransitionOverlay", GameRun.Do("click settingsButton"));
		Assert.DoesNotContain("TransitionOverlay", GameRun.Screen);
		Assert.DoesNotContain("SettingsPanel", GameRun.Screen);
		Assert.Equal("", GameRun.Do("click settingsButton"));
		Assert.Contains("SettingsPanel(Clone)", GameRun.Screen);
	}

	[Fact]
	public void CreditsOpenSettingsAndCloseToTitle()
	{
		GameRun.Start();
		GameRun.Do("wait 2", "click creditsButton", "wait 1", "click settingsButton");
		Assert.Contains("CreditsScreen(Clone)", GameRun.Screen);
		Assert.Contains("SettingsPanel(Clone)", GameRun.Screen);
		// The first close removes the settings panel on top and the second leaves the credits for
		// the title.
		GameRun.Do("click closeButton", "click closeButton", "wait 1");
		Assert.Contains("TitleScreen(Clone)", GameRun.Screen);
		Assert.DoesNotContain("CreditsScreen", GameRun.Screen);
	}

	[Fact]
	public void SettingsApplyAtOnceAndSurviveARestartOnceClosed()
	{
		StartWithProgress();
		// A slider takes effect at once. The voice slider plays a test voice at the new volume and
		// the SFX slider plays a click at its volume.
		GameRun.Do("click settingsButton", "drag volumeSliderMusic 0.3", "drag volumeSliderVoice 0.5");
		Assert.Equal(0.3f, SoundManager.Instance.MusicVolume);
		Assert.Contains("[audio] Voice plays SoundTestVoice at volume 0.50", Debug.history);
		GameRun.Do("drag volumeSliderSFX 0.2", "click printingToggle");
		Assert.Contains("[audio] click plays click at volume 0.20", Debug.history);
		Assert.Equal(0.2f, SoundManager.Instance.SfxVolume);
		Assert.False(Player.Instance.PrintingEnabled);
		// Resetting progress clears the player's progress. The slider values must still load after
		// the restart below.
		GameRun.Do("click resetProgressButton", "click closeButton");
		Assert.DoesNotContain("SettingsPanel", GameRun.Screen);

		GameRun.ToTitle(keepSave: true);
		Assert.False(Player.Instance.HasProgress);
		GameRun.Do("click settingsButton");
		Assert.Contains("volumeSliderMusic [slider 0.30]", GameRun.Screen);
		Assert.Contains("volumeSliderVoice [slider 0.50]", GameRun.Screen);
		Assert.Contains("volumeSliderSFX [slider 0.20]", GameRun.Screen);
		Assert.Contains("printingToggle [toggle on]", GameRun.Screen);
	}

	[Fact]
	public void MainMenuPicksTheTypedLevelOrTheGenresNextOne()
	{
		GameRun.Start();
		GameRun.Do("wait 2", "click newGameButton", "wait 1");
		Assert.Contains("TutorialMessagePanel(Clone)", GameRun.Screen);
		GameRun.Do(Tutorial, Tutorial, Tutorial, Tutorial, Tutorial);
		// Closing the fifth page records that the main menu tutorial was seen.
		Assert.True(Player.Instance.SeenMainMenu);

		GameRun.Do("type levelField L9", "click movieButtonAction");
		// An unknown typed level ID logs an error and leaves the menu open.
		Assert.Contains("[error] No level exists with ID: L9", Debug.history);
		Assert.Contains("MainMenuScreen(Clone) {Base Layer: Active", GameRun.Screen);

		GameRun.Do("type levelField L3", "click movieButtonScary");
		Assert.Contains("CastingScreen(Clone)", GameRun.Screen);
		// A known typed ID overrides the genre's next level and opens casting for it.
		Assert.Contains("[log] Initializing level: L3", Debug.history);

		GameRun.ToMainMenuWith(player => { });
		// With no level typed, the genre button picks the level and starts that genre's music.
		GameRun.Do("click movieButtonComedy", "wait 1");
		Assert.Contains("CastingScreen(Clone)", GameRun.Screen);
		Assert.Contains(Debug.history, line => line.StartsWith("[audio] Music plays ComedyMusic"));

		GameRun.ToMainMenuWith(player => { });
		GameRun.Do("click rosterButton");
		Assert.Contains("RosterScreen(Clone)", GameRun.Screen);
		GameRun.ToMainMenuWith(player => { });
		GameRun.Do("click exitButton");
		Assert.Contains("TitleScreen(Clone)", GameRun.Screen);
	}

	[Fact]
	public void MessagesTypeOutAPageAtAClickAndCloseAfterTheLast()
	{
		GameRun.Start();
		GameRun.Do("wait 2", "click newGameButton");
		Engine.Run(0.5f);
		string text = GameRun.Find<TutorialMessagePanel>().transform.Find("messageField").GetComponent<Text>().text;
		// Half a second in, the message is only partly typed out: at least one character and fewer
		// than the full page.
		Assert.InRange(text.Length, 1, TutorialText.MAIN_MENU_INTRO[0].Text.Length - 1);
		GameRun.Do("wait 2");
		Assert.Contains("messageField \"" + TutorialText.MAIN_MENU_INTRO[0].Text + "\"", GameRun.Screen);
		Assert.Contains("pageIndicator", GameRun.Screen);
		Assert.Contains("[audio] Voice plays LevelSelectIntro_1 at volume 1.00", Debug.history);

		// Three more clicks reach the fourth page, whose voice line plays when the page opens.
		GameRun.Do(Tutorial, Tutorial, Tutorial, "wait 2");
		Assert.Contains("messageField \"" + TutorialText.MAIN_MENU_INTRO[3].Text + "\"", GameRun.Screen);
		Assert.Contains("[audio] Voice plays LevelSelectIntro_4 at volume 1.00", Debug.history);
		GameRun.Do(Tutorial, "wait 2");
		// The page indicator goes once the fifth and last page is shown.
		Assert.DoesNotContain("pageIndicator", GameRun.Screen);
		GameRun.Do(Tutorial);
		Assert.DoesNotContain("TutorialMessagePanel", GameRun.Screen);
	}

	[Fact]
	public void StateCallbacksRunOnBeginAndEndAndMayUnregisterThemselves()
	{
		GameRun.Fresh();
		GameObject obj = new GameObject("Animated");
		// States A and B each last 0.1 s and hand over to each other, so A begins every 0.2 s.
		AnimatorControllerLayer layer = obj.AddComponent<Animator>().AddLayer(MecanimEventHandler.DEFAULT_LAYER_NAME);
		layer.AddState("A", 0.1f).AddExitTransition("B");
		layer.AddState("B", 0.1f).AddExitTransition("A");
		MecanimEventHandler handler = obj.AddComponent<MecanimEventHandler>();
		int begunB = 0, endedA = 0;
		// Declared first so the lambda can refer to itself when it unregisters.
		System.Action onceB = null;
		// Unregistering inside its own callback must be allowed. B begins several times in a
		// second but is counted only once.
		onceB = () => { begunB++; handler.UnRegisterOnStateBegin(onceB, "B"); };
		handler.RegisterOnStateBegin(onceB, "B");
		handler.RegisterOnStateEnd(() => endedA++, "A");

		Engine.Run(1);
		Assert.Equal(1, begunB);
		// About five A periods fit in one second; whether the last one has ended by then depends
		// on frame timing, hence 4 or 5.
		Assert.InRange(endedA, 4, 5);
	}
}
