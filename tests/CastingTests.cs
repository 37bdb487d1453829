/*
 * Plays the casting screen through GameRun's player commands and checks it by the screen text and
 * the log in Debug.history: whole levels, closing mid-level, the actor and trait detail panels and
 * the level complete screen. PlayToTheEnd reads each round's trait from the log and asks
 * DataManager whether a card's species has it, so the right answers are worked out rather than
 * written in. Each test starts a fresh run and save folder through GameRun.ToMainMenu.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CastingTests
{
	/// <summary>
	/// Cards are direct children named ActorCard1, ActorCard2 and so on; a missing number makes
	/// Find give null and GetComponent throw.
	/// </summary>
	static ActorCard Card(CastingScreen casting, int number)
	{
		return casting.transform.Find("ActorCard" + number).GetComponent<ActorCard>();
	}

	/// <summary>The current round's index and trait, as the log tells them.</summary>
	static (int, string) Round()
	{
		// From "[log] Starting round 2: Trait T3" the words are [log], Starting, round, 2:, Trait
		// and T3, so the fourth word without its colon gives 2 and the last gives T3; Last throws
		// if no round has started.
		string[] words = Debug.history.Last(line => line.Contains("Starting round")).Split(' ');
		return (int.Parse(words[3].TrimEnd(':')), words.Last());
	}

	/// <summary>The card's own lines of the screen.</summary>
	static string OnScreen(ActorCard card)
	{
		// The match is the card's line from its name and brace, plus each following line that
		// begins with six spaces, up to the first line indented less.
		return Regex.Match(GameRun.Screen, card.name + @" \{.*\n(      .*\n)*").Value;
	}

	/// <summary>
	/// Decides each active card as the round's trait asks, the first one wrongly once when asked,
	/// until the casting screen is gone; returns how many decisions were wrong. A decided card shows
	/// its stars, or the decline overlay.
	/// </summary>
	static int PlayToTheEnd(CastingScreen casting, bool oneWrong)
	{
		int wrong = 0;
		// The cap of 300 steps keeps a level that never ends from hanging the test; casting turns
		// false once the screen object is destroyed at the level's end.
		for (int step = 0; step < 300 && casting; step++)
		{
			GameRun.ClickThroughMessages();
			// When no undecided card has an interactable approve button, half a second of game
			// time passes and the search repeats.
			ActorCard card = Enumerable.Range(1, Level.MAX_SPECIES).Select(n => Card(casting, n))
				.FirstOrDefault(c => c.approveButton.IsInteractable() && c.state == ActorCard.ApprovalState.UNDECIDED);
			if (!card)
			{
				GameRun.Do("wait 0.5");
				continue;
			}
			(int round, string trait) = Round();
			bool has = DataManager.Instance.GetSpecies(card.speciesID).HasTrait(trait);
			// The wrong button must bring up the error panel and leave the card undecided with
			// both toggles off, so the correct click after it still decides the card.
			if (oneWrong && wrong == 0)
			{
				GameRun.Do("click " + card.name + (has ? "/declineButton" : "/approveButton"));
				wrong++;
				Assert.Contains("ErrorMessagePanel(Clone)", GameRun.Screen);
				Assert.Equal(ActorCard.ApprovalState.UNDECIDED, card.state);
				Assert.False(card.declineButton.isOn || card.approveButton.isOn);
				GameRun.ClickThroughMessages();
			}
			GameRun.Do("click " + card.name + (has ? "/approveButton" : "/declineButton"));
			// The last decision can destroy the casting screen, after which the card's lines are
			// gone.
			if (!casting)
				continue;
			string shown = OnScreen(card);
			// An approved card in round 2 shows Stars3, the round index plus one; a declined card
			// shows Dismissed and has the decline overlay, which an approved one lacks.
			Assert.Contains("starMount {Base Layer: " + (has ? "Stars" + (round + 1) : "Dismissed") + "}", shown);
			Assert.Equal(!has, shown.Contains("declineOverlay"));
		}
		return wrong;
	}

	[Fact]
	public void ALevelIsPlayedToItsEndWithOneWrongChoice()
	{
		GameRun.ToMainMenu();
		CastingScreen casting = GameRun.StartLevel("L3");
		Assert.True(Player.Instance.SeenGameplay);
		Assert.Contains("[audio] Voice plays Intro_T0 at volume 1.00", Debug.history);

		Assert.Equal(1, PlayToTheEnd(casting, true));
		Assert.Contains("[audio] Voice plays Dismissal_T0 at volume 1.00", Debug.history);
		Assert.Contains("[log] Starting round 2: Trait T3", Debug.history);
		Assert.Contains(Debug.history, line => line.StartsWith("[log] Declined actor"));
		Assert.Equal(2, Debug.history.Count(line => line == "[audio] revealAnswer plays revealAnswer at volume 1.00"));
		GameRun.Do("wait 1");
		Assert.Contains("LevelCompleteScreen(Clone)", GameRun.Screen);
		Assert.Contains("PosterFrog(Clone)", GameRun.Screen);
	}

	[Fact]
	public void CloseMidLevelReturnsToTheMenu()
	{
		GameRun.ToMainMenu();
		GameRun.StartLevel("L1", "movieButtonComedy");
		GameRun.Do("wait 1", "click closeButton", "wait 1");
		Assert.Contains("MainMenuScreen(Clone)", GameRun.Screen);
		Assert.DoesNotContain("CastingScreen", GameRun.Screen);
	}

	[Fact]
	public void ActorDetailPagesThroughSummaryCloseupAndTraits()
	{
		GameRun.ToMainMenu();
		CastingScreen casting = GameRun.StartLevel("L1");
		GameRun.Do("wait 1");
		string species = Card(casting, 1).speciesID;
		GameRun.Do("click ActorCard1/infoButton");
		Species shown = DataManager.Instance.GetSpecies(species);
		Assert.Contains("nameField \"" + shown.Name + "\"", GameRun.Screen);
		Assert.Contains("CardAnimationIdle" + species + "(Clone)", GameRun.Screen);
		Assert.Equal("refused: prevButton is not interactable", GameRun.Do("click prevButton"));
		// There is one page element for the summary, one for the close-up and one for each trait,
		// so a species with four traits shows six.
		Assert.Equal(2 + shown.TraitIDs.Count, GameRun.Screen.Split('\n').Count(line => line.Contains("PageElement")));

		GameRun.Do("click nextButton");
		Assert.Contains("EncyclopediaPhotoCloseUp" + species + "(Clone)", GameRun.Screen);
		for (int page = 0; page < shown.TraitIDs.Count; page++)
		{
			GameRun.Do("click nextButton");
			Trait trait = DataManager.Instance.GetTrait(shown.TraitIDs[page]);
			Assert.Contains("nameField \"" + trait.Name + "\"", GameRun.Screen);
			// Traits T0 and T1 use one shared photo for every species; any other trait has a
			// picture named by species and trait, such as Frog-T3.
			string picture = trait.ID == "T0" || trait.ID == "T1" ? "EncyclopediaPhoto" + trait.ID : species + "-" + trait.ID;
			Assert.Contains(picture + "(Clone)", GameRun.Screen);
		}
		Assert.Equal("refused: nextButton is not interactable", GameRun.Do("click nextButton"));

		GameRun.Do("click voiceButton");
		Assert.Contains("[audio] Voice plays Description_" + shown.TraitIDs.Last() + " at volume 1.00", Debug.history);
		GameRun.Do("click closeButton");
		Assert.DoesNotContain("CastingDetailPanel", GameRun.Screen);
	}

	[Fact]
	public void TraitDetailOpensFromTheInstructionWithItsCursorWhileInputIsOn()
	{
		GameRun.ToMainMenu();
		CastingScreen casting = GameRun.StartLevel("L2", "movieButtonAction");
		GameRun.Do("hover instructionText");
		Assert.Equal("RolloverCursor", Cursor.Texture.name);
		GameRun.Do("leave instructionText");
		Assert.Null(Cursor.Texture);

		// While the next actors come in, input is off and so is the cursor
		GameRun.Do("hover instructionText");
		foreach (ActorCard card in new[] { Card(casting, 1), Card(casting, 2) })
			GameRun.Do("click " + card.name + (DataManager.Instance.GetSpecies(card.speciesID).HasTrait("T3") ? "/approveButton" : "/declineButton"));
		Assert.Null(Cursor.Texture);
		GameRun.Do("leave instructionText", "hover instructionText");
		Assert.Null(Cursor.Texture);
		GameRun.Do("leave instructionText", "wait 2", "hover instructionText");
		Assert.Equal("RolloverCursor", Cursor.Texture.name);

		GameRun.Do("click instructionText");
		Trait trait = DataManager.Instance.GetTrait("T3");
		Assert.Contains("TraitDetailPanel(Clone) {Base Layer: On}", GameRun.Screen);
		Assert.Contains("nameField \"" + trait.Name + "\"", GameRun.Screen);
		Assert.Contains("EncyclopediaPhotoT3(Clone)", GameRun.Screen);
		GameRun.Do("click voiceButton");
		Assert.Contains("[audio] Voice plays Description_T3 at volume 1.00", Debug.history);
		GameRun.Do("click closeButton");
		Assert.DoesNotContain("TraitDetailPanel", GameRun.Screen);
	}

	[Fact]
	public void LevelCompleteRecordsTheMovieAndTellsWhatWasNew()
	{
		GameRun.ToMainMenu();
		Level level = DataManager.Instance.GetLevel("L2");
		// The screen is shown straight from ScreenManager, so no level is played; Lion's first
		// completed genre adds it to the roster.
		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(level, Player.MovieGenre.ACTION));
		GameRun.Do("wait 1");
		Assert.Contains("notificationField \"Lion added to roster!\"", GameRun.Screen);
		Assert.Contains("PosterBGActionSavanna(Clone)", GameRun.Screen);
		Assert.Contains("PosterAction-Lion(Clone)", GameRun.Screen);
		Assert.Contains("replayButtonAction", GameRun.Screen);
		Assert.DoesNotContain("replayButtonComedy", GameRun.Screen);
		Assert.Contains("[audio] Music plays winAction at volume 1.00", Debug.history);

		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(level, Player.MovieGenre.COMEDY));
		GameRun.Do("wait 1");
		Assert.Contains("notificationField \"New Lion poster unlocked!\"", GameRun.Screen);
		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(level, Player.MovieGenre.COMEDY));
		GameRun.Do("wait 1");
		Assert.Contains("notificationField \"Well done!\"", GameRun.Screen);

		// After the restart on the same save folder both genres are still complete; COMEDY is
		// listed first although ACTION was completed first, so the order is not that of
		// completion.
		GameRun.ToTitle(keepSave: true);
		Assert.Equal(new[] { Player.MovieGenre.COMEDY, Player.MovieGenre.ACTION }, Player.Instance.GetCompletedGenres("Lion"));

		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(level, Player.MovieGenre.COMEDY));
		GameRun.Do("wait 1", "click replayButtonComedy", "wait 1");
		Assert.Contains("CastingScreen(Clone)", GameRun.Screen);
		Assert.NotEqual("[log] Initializing level: L2", Debug.history.Last(line => line.StartsWith("[log] Initializing")));
		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(level, Player.MovieGenre.COMEDY));
		GameRun.Do("wait 1", "click mainMenuButton", "wait 1");
		Assert.Contains("MainMenuScreen(Clone)", GameRun.Screen);
	}

	[Fact]
	public void LevelEndsWhenFewerThanTwoCandidatesAreLeft()
	{
		GameRun.ToMainMenu();
		Level level = new Level("Short");
		level.TargetTraitIDs.AddRange(new[] { "T0", "T3", "T1" });
		level.CandidateSpeciesIDs.AddRange(DataManager.Instance.AllSpecies.Select(s => s.ID));
		level.Initialize();
		DataManager.Instance.Levels.Add(level);
		CastingScreen casting = GameRun.StartLevel("Short");

		Assert.Equal(0, PlayToTheEnd(casting, false));
		// Rounds count from 0 in the log, so T3 is round 1; with no round 2 on T1, the level ended
		// after round 1, with fewer than two candidates left.
		Assert.DoesNotContain("[log] Starting round 2: Trait T1", Debug.history);
		Assert.Contains("[log] Starting round 1: Trait T3", Debug.history);
		GameRun.Do("wait 1");
		Assert.Contains("LevelCompleteScreen(Clone)", GameRun.Screen);
	}
}
