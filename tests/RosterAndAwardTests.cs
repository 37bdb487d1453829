/*
 * Exercises the roster and the award screens through clicks on the running game. Saves are built
 * in a callback. LionAndFrogUnlocked leaves Lion with two unseen posters and Frog with one seen
 * poster, so the "new" badge and paging can be checked. Interactable reads button state inside the
 * open detail panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RosterAndAwardTests
{
	/// <summary>
	/// Lion gets two completed genres with neither marked seen. Frog's single poster is already
	/// seen, so only Lion should carry the new-poster badge.
	/// </summary>
	static void LionAndFrogUnlocked(Player player)
	{
		player.CompleteMovie("Lion", Player.MovieGenre.COMEDY);
		player.CompleteMovie("Lion", Player.MovieGenre.ACTION);
		player.CompleteMovie("Frog", Player.MovieGenre.SCARY);
		player.MarkMovieSeen("Frog", Player.MovieGenre.SCARY);
	}

	static bool Interactable(string path)
	{
		// Looks the path up under the open RosterDetailPanel. A path that isn't there throws
		// rather than returning false.
		return GameRun.Find<RosterDetailPanel>().transform.Find(path).GetComponent<Button>().IsInteractable();
	}

	[Fact]
	public void RosterShowsLockedAndUnlockedActorsAndClosesToTheMenu()
	{
		GameRun.ToMainMenuWith(LionAndFrogUnlocked);
		GameRun.Do("click rosterButton", "wait 1");
		Assert.Contains("messageField \"" + TutorialText.ROSTER_INTRO[0].Text, GameRun.Screen);
		GameRun.ClickThroughMessages();
		Assert.True(Player.Instance.SeenRoster);

		string screen = GameRun.Screen;
		// The screen dump indents children by two spaces per level. This pins the roster order and
		// shows that the badge appears for Lion but not Frog.
		Assert.Contains("Dolphin\n      lockedButton [button]\n    Lion\n      unlockedButton [button]\n        name \"Lion\"\n      newPosterIcon\n"
			+ "    Frog\n      unlockedButton [button]\n        name \"Frog\"\n    Goldfish\n      lockedButton", screen);

		GameRun.Do("click Dolphin/lockedButton");
		Assert.Contains("ErrorMessagePanel(Clone)", GameRun.Screen);
		// Clicking a locked actor plays the error sound as well as opening the error panel.
		Assert.Contains("[audio] incorrect plays incorrect at volume 1.00", Debug.history);
		GameRun.ClickThroughMessages();
		GameRun.Do("click closeButton", "wait 1");
		Assert.Contains("MainMenuScreen(Clone) {Base Layer: Active", GameRun.Screen);
	}

	[Fact]
	public void RosterDetailShowsPostersMarksThemSeenAndWalksOverUnlockedActors()
	{
		GameRun.ToMainMenuWith(LionAndFrogUnlocked);
		GameRun.Do("click rosterButton", "wait 1");
		GameRun.ClickThroughMessages();
		GameRun.Do("click Lion/unlockedButton");
		Assert.Contains("nameField \"Lion\"", GameRun.Screen);
		Assert.Contains("PosterComedy-Lion(Clone)", GameRun.Screen);
		// Opening the detail shows the first completed genre and marks that poster seen straight
		// away.
		Assert.True(Player.Instance.IsMovieSeen("Lion", Player.MovieGenre.COMEDY));
		// The badge stays because Lion's action poster is still unseen.
		Assert.Contains("newPosterIcon", GameRun.Screen);

		GameRun.Do("click genreSelector/nextButton");
		Assert.Contains("PosterAction-Lion(Clone)", GameRun.Screen);
		Assert.False(Player.Instance.SpeciesHasUnseen("Lion"));
		Assert.DoesNotContain("newPosterIcon", GameRun.Screen);
		// Lion has two completed genres, so on the second one the genre selector has nowhere
		// further to go.
		Assert.False(Interactable("genreSelector/nextButton"));

		// The panel's own next and previous buttons walk only the unlocked actors and wrap around:
		// Lion, Frog, Lion, skipping the locked Dolphin and Goldfish.
		GameRun.Do("click RosterDetailPanel/nextButton");
		Assert.Contains("nameField \"Frog\"", GameRun.Screen);
		Assert.Contains("PosterScary-Frog(Clone)", GameRun.Screen);
		GameRun.Do("click RosterDetailPanel/nextButton");
		Assert.Contains("nameField \"Lion\"", GameRun.Screen);
		GameRun.Do("click previousButton");
		Assert.Contains("nameField \"Frog\"", GameRun.Screen);
		GameRun.Do("click previousButton");
		Assert.Contains("nameField \"Lion\"", GameRun.Screen);

		GameRun.Do("click voiceButton");
		Assert.Contains("[audio] Voice plays Description_Lion at volume 1.00", Debug.history);
		GameRun.Do("click RosterDetailPanel/closeButton");
		Assert.DoesNotContain("RosterDetailPanel", GameRun.Screen);

		// A fresh save with one unlocked actor gives one page, so both paging buttons are
		// disabled.
		GameRun.ToMainMenuWith(player => player.CompleteMovie("Hippo", Player.MovieGenre.ACTION));
		GameRun.Do("click rosterButton", "wait 1");
		GameRun.ClickThroughMessages();
		GameRun.Do("click Hippo/unlockedButton");
		Assert.Single(GameRun.Screen.Split('\n'), line => line.Contains("PageElement"));
		Assert.False(Interactable("previousButton"));
		Assert.False(Interactable("nextButton"));

		// Seen but never completed: no genre, so no poster to show or print.
		GameRun.ToMainMenuWith(player => player.MarkMovieSeen("Goldfish", Player.MovieGenre.COMEDY));
		GameRun.Do("click rosterButton", "wait 1");
		GameRun.ClickThroughMessages();
		GameRun.Do("click Goldfish/unlockedButton");
		// The panel must open without an exception even though there is no genre to show.
		Assert.DoesNotContain(Debug.history, line => line.StartsWith("[exception]"));
		Assert.Equal(0, GameRun.Find<RosterDetailPanel>().transform.Find("posterMount").childCount);
		Assert.False(Interactable("printButton"));
	}

	[Fact]
	public void AwardIsOfferedOnceEveryActorIsUnlockedAndShowsLandActors()
	{
		GameRun.ToMainMenuWith(player => player.CompleteMovie("Lion", Player.MovieGenre.COMEDY));
		// One completed movie does not unlock every actor, so the award stays hidden.
		Assert.DoesNotContain("awardButton", GameRun.Screen);

		GameRun.ToMainMenuWith(player =>
		{
			foreach (Species species in DataManager.Instance.AllSpecies)
				player.CompleteMovie(species.ID, Player.MovieGenre.ACTION);
		});
		// The main menu's Invitation animator layer is switched on once the award is earned.
		Assert.Contains("WithInvitation: Invitation (weight 1)", GameRun.Screen);
		GameRun.Do("click awardButton", "wait 1");
		GameCompleteScreen award = GameRun.Find<GameCompleteScreen>();
		// Every one of the four mounts must hold a Lion or Tortoise idle animation, whichever
		// actors were picked.
		for (int mount = 1; mount <= 4; mount++)
		{
			string actor = award.transform.Find("actorMount" + mount).GetChild(0).name;
			Assert.True(actor == "CardAnimationIdleLion(Clone)" || actor == "CardAnimationIdleTortoise(Clone)", actor);
		}
		GameRun.Do("click closeButton", "wait 1");
		Assert.Contains("MainMenuScreen(Clone)", GameRun.Screen);
	}
}
