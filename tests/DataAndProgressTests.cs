/*
 * Checks the game data tables loaded by DataManager and the Player's progress, each test from a
 * run started by GameRun: table contents, the choice of the next level, saving across runs, the
 * Preloader and the per-genre complete and seen flags. Runs with keepSave restart the engine on
 * the same save folder, so only what was saved carries over.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataAndProgressTests
{
	[Fact]
	public void GameDataReadsTheTablesAndTheNextLevelSkipsPrintedPosters()
	{
		Player player = GameRun.ToTitle(RuntimePlatform.LinuxEditor);
		DataManager data = DataManager.Instance;

		Assert.Equal(5, data.AllTraits.Count);
		Assert.Equal(new[] { "Dolphin", "Lion", "Frog", "Goldfish", "Hippo", "Tortoise" }, data.AllSpecies.Select(s => s.ID));
		Assert.Equal(new[] { "T0", "T1", "T3", "T4" }, data.GetSpecies("Frog").TraitIDs);
		Assert.Equal(new[] { "T3", "T1", "T2" }, data.GetLevel("L1").TargetTraitIDs);
		Assert.Equal("Some animals eat other animals. They hunt for fish, bugs or bigger prey.", data.GetTrait("T3").Description);
		Assert.Equal("These actors do not have four legs. Thank you for coming!", data.GetTrait("T4").DismissalText);
		// Each shipped level has exactly one correct species, one per species, in the same order
		// as the species table.
		Assert.Equal(new[] { "Dolphin", "Lion", "Frog", "Goldfish", "Hippo", "Tortoise" }, data.Levels.Select(l => l.CorrectSpeciesIDs.Single()));
		Assert.Contains(Debug.history, line => line.Contains("GAME DATA DUMP"));

		// Comedy completed for every level's species but L4's leaves L4 the only comedy choice,
		// asked twenty times so that chance cannot pass the check; action, with nothing completed,
		// reaches all six levels within 200 draws.
		foreach (Level level in data.Levels.Where(l => l.ID != "L4"))
			player.CompleteMovie(level.CorrectSpeciesIDs[0], Player.MovieGenre.COMEDY);
		for (int i = 0; i < 20; i++)
			Assert.Equal("L4", data.GetNextLevelInstance(Player.MovieGenre.COMEDY).Level.ID);
		Assert.Equal(6, Enumerable.Range(0, 200).Select(i => data.GetNextLevelInstance(Player.MovieGenre.ACTION).Level.ID).Distinct().Count());

		Assert.Null(data.GetTrait("T9"));
		Assert.Null(data.GetSpecies("Unicorn"));
		Assert.Contains("[error] No trait exists with ID: T9", Debug.history);
		Assert.Contains("[error] No species exists with ID: Unicorn", Debug.history);
	}

	[Fact]
	public void ProgressSavedInOneRunIsLoadedInTheNext()
	{
		Player player = GameRun.ToTitle();
		player.CompleteMovie("Lion", Player.MovieGenre.ACTION);
		player.MarkMovieSeen("Lion", Player.MovieGenre.ACTION);
		player.CompleteMovie("Frog", Player.MovieGenre.SCARY);
		player.SeenMainMenu = true;
		player.SeenGameplay = true;
		player.MusicVolume = 0.25f;
		player.VoiceVolume = 0.5f;
		player.SfxVolume = 0.75f;
		player.PrintingEnabled = false;
		player.Save();

		player = GameRun.ToTitle(keepSave: true);
		// SeenRoster was never set, so it stays false after the reload; Lion and Frog each have a
		// completed movie, so two species count as unlocked.
		Assert.True(player.HasProgress);
		Assert.True(player.SeenGameplay);
		Assert.False(player.SeenRoster);
		Assert.Equal(0.25f, player.MusicVolume);
		Assert.Equal(0.5f, player.VoiceVolume);
		Assert.Equal(0.75f, player.SfxVolume);
		Assert.False(player.PrintingEnabled);
		Assert.True(player.IsMovieSeen("Lion", Player.MovieGenre.ACTION));
		Assert.Equal(new[] { Player.MovieGenre.SCARY }, player.GetCompletedGenres("Frog"));
		Assert.Equal(2, player.CountUnlockedSpecies());

		// ResetProgress clears the progress but not the settings, as the music volume of 0.25
		// after the reload shows.
		player.ResetProgress();
		player.Save();
		player = GameRun.ToTitle(keepSave: true);
		Assert.False(player.HasProgress);
		Assert.Equal(0, player.CountUnlockedSpecies());
		Assert.Equal(0.25f, player.MusicVolume);
	}

	[Fact]
	public void PreloaderReportsProgressAndCallsBackOnce()
	{
		GameRun.Fresh();
		int calls = 0;
		Preloader loader = Preloader.Create(new List<string> { "data/Traits", "audio/sfx/click" });
		loader.LoadAll(() => calls++);
		// LoadAll only starts the work; one frame finishes both assets, and the callback runs once
		// across a full second.
		Assert.Equal(0f, loader.percentComplete);

		Engine.Frame();
		Assert.Equal(1f, loader.percentComplete);
		Engine.Run(1);
		Assert.Equal(1, calls);

		string list = Path.Combine(Resources.Folder, "PreloadList.txt");
		// The list mixes CRLF and LF endings and has a blank line; the file is deleted before
		// LoadAll, so loading works from what Create took from the TextAsset.
		File.WriteAllText(list, "data/Traits\r\n\r\ndata/Levels\n");
		Preloader fromList = Preloader.Create(Resources.Load<TextAsset>("PreloadList"));
		File.Delete(list);
		fromList.LoadAll();
		Assert.Equal(0f, fromList.percentComplete);
		Engine.Frame();
		Assert.Equal(1f, fromList.percentComplete);
	}

	[Fact]
	public void GenreFlagsKeepCompleteAndSeenApart()
	{
		Player player = GameRun.ToTitle();
		Assert.False(player.IsSpeciesUnlocked("Hippo"));

		player.CompleteMovie("Hippo", Player.MovieGenre.ACTION);
		Assert.True(player.IsSpeciesUnlocked("Hippo"));
		Assert.True(player.IsMovieComplete("Hippo", Player.MovieGenre.ACTION));
		Assert.False(player.IsMovieComplete("Hippo", Player.MovieGenre.COMEDY));
		Assert.False(player.IsMovieSeen("Hippo", Player.MovieGenre.ACTION));
		Assert.True(player.SpeciesHasUnseen("Hippo"));

		player.MarkMovieSeen("Hippo", Player.MovieGenre.ACTION);
		Assert.False(player.SpeciesHasUnseen("Hippo"));
		Assert.False(player.IsMovieComplete("Hippo", Player.MovieGenre.SCARY));

		player.CompleteMovie("Hippo", Player.MovieGenre.SCARY);
		// Completing a new genre makes the species unseen again, even after an earlier genre was
		// marked seen; the genres come back in ACTION, SCARY order.
		Assert.True(player.SpeciesHasUnseen("Hippo"));
		Assert.Equal(new[] { Player.MovieGenre.ACTION, Player.MovieGenre.SCARY }, player.GetCompletedGenres("Hippo"));
	}

	[Fact]
	public void LevelWithNoCorrectActorIsNeverSkipped()
	{
		Player player = GameRun.ToTitle();
		DataManager data = DataManager.Instance;
		Level level = new Level("X");
		level.TargetTraitIDs.AddRange(new[] { "T0", "T2", "T3" });
		level.CandidateSpeciesIDs.AddRange(data.AllSpecies.Select(s => s.ID));
		level.Initialize();
		// Initialize finds no correct species for the traits T0, T2 and T3 together.
		Assert.Empty(level.CorrectSpeciesIDs);
		Assert.DoesNotContain(data.AllSpecies, s => level.IsSpeciesCorrect(s.ID));

		data.Levels.Add(level);
		// With every species' scary movie complete, other levels may be skipped, but X, having no
		// correct species, is still the one chosen.
		foreach (Species species in data.AllSpecies)
			player.CompleteMovie(species.ID, Player.MovieGenre.SCARY);
		Assert.Equal("X", data.GetNextLevelInstance(Player.MovieGenre.SCARY).Level.ID);
	}
}
