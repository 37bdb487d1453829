/*
 * Checks where a print ends up on each platform: desktop writes PNG files to the save folder's
 * Printed directory, phones write to Gallery and show an alert, and the web player passes the
 * image to a browser script. Each test builds a save with actors unlocked, clicks through to a
 * printable screen and reads the result back through PngSize and Files.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PrintingTests
{
	/// <summary>
	/// Completes a comedy movie for every species, which unlocks every actor on the roster and the
	/// award on the main menu.
	/// </summary>
	static void AllUnlocked(Player player)
	{
		foreach (Species species in DataManager.Instance.AllSpecies)
			player.CompleteMovie(species.ID, Player.MovieGenre.COMEDY);
	}

	static (int, int) PngSize(byte[] png)
	{
		// The first four bytes must match the fixed file signature before any header field is
		// read.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		// Reads four bytes from offset i as a big-endian 32-bit value. PNG keeps width at offset
		// 16 and height at offset 20, so the bytes 0, 0, 4, 76 read as 4*256+76 = 1100.
		Func<int, int> at = i => (png[i] << 24) | (png[i + 1] << 16) | (png[i + 2] << 8) | png[i + 3];
		return (at(16), at(20));
	}

	static string[] Files(string folder)
	{
		string path = Path.Combine(GameRun.SaveFolder, folder);
		// Sorting by name gives Single and Last a fixed order. A folder that was never created
		// counts as empty, so Assert.Empty holds before anything is printed.
		return Directory.Exists(path) ? Directory.GetFiles(path).OrderBy(f => f).ToArray() : new string[0];
	}

	[Fact]
	public void DesktopPrintsPostersToPageHeightAndTheAwardToPageWidth()
	{
		GameRun.ToMainMenuWith(AllUnlocked, RuntimePlatform.LinuxPlayer);
		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(DataManager.Instance.GetLevel("L5"), Player.MovieGenre.SCARY));
		GameRun.Do("wait 1", "click printButton");
		Assert.Equal((100, 100), PngSize(File.ReadAllBytes(Files("Printed").Single())));
		// The printer's log line carries the page size, the orientation and the fit mode; the
		// square level poster fits to the page height.
		Assert.Contains(Debug.history, line => line.StartsWith("[log] [printer] printed 100x100 page, portrait, PAGE_HEIGHT"));
		// The canvas cloned for rendering the print must be destroyed once the file is written.
		Assert.DoesNotContain(Engine.RootObjects, root => root.name == "ScreenCanvas(Clone)");

		GameRun.Do("click mainMenuButton", "wait 1", "click rosterButton", "wait 1");
		GameRun.ClickThroughMessages();
		GameRun.Do("click Hippo/unlockedButton", "click printButton");
		// The roster's poster adds a second file beside the level poster.
		Assert.Equal(2, Files("Printed").Length);

		GameRun.Do("click RosterDetailPanel/closeButton", "click closeButton", "wait 1", "click awardButton", "wait 1", "click printButton");
		// Last depends on the award's file sorting after both posters.
		Assert.Equal((1100, 850), PngSize(File.ReadAllBytes(Files("Printed").Last())));
		Assert.Contains(Debug.history, line => line.StartsWith("[log] [printer] printed 1100x850 page, portrait, PAGE_WIDTH"));
		// Desktop prints must never reach the phone Gallery folder.
		Assert.Empty(Files("Gallery"));
	}

	[Fact]
	public void PhoneSavesIntoTheGalleryAndShowsTheAlert()
	{
		GameRun.ToMainMenuWith(AllUnlocked, RuntimePlatform.Android);
		Assert.False(Cursor.visible);
		GameRun.Do("click awardButton", "wait 1", "click printButton");
		Assert.Equal((1100, 850), PngSize(File.ReadAllBytes(Files("Gallery").Single())));
		// The alert's animator must have reached its On state.
		Assert.Contains("printAlert {Base Layer: On}", GameRun.Screen);
		GameRun.Do("click printAlert/closeButton");
		Assert.DoesNotContain("printAlert", GameRun.Screen);
		Assert.Empty(Files("Printed"));
	}

	[Fact]
	public void WebPlayerHandsThePngToTheBrowsersPrintScript()
	{
		GameRun.ToMainMenuWith(AllUnlocked, RuntimePlatform.WindowsWebPlayer);
		GameRun.Do("click awardButton", "wait 1", "click printButton");
		string script = Application.ExternalEvalScripts.Single();
		Assert.EndsWith("printable.print();", script);
		// Takes the text after the first "base64," up to the next single quote, so the script must
		// wrap the data URL in single quotes.
		string base64 = script.Split("base64,")[1].Split('\'')[0];
		Assert.Equal((1100, 850), PngSize(Convert.FromBase64String(base64)));
		Assert.Empty(Files("Printed"));
	}

	[Fact]
	public void PrintButtonsAreHiddenWithPrintingOff()
	{
		// The player is set up in the callback so the save starts with printing off.
		GameRun.ToMainMenuWith(player =>
		{
			AllUnlocked(player);
			player.PrintingEnabled = false;
		});
		GameRun.Do("click awardButton", "wait 1");
		Assert.DoesNotContain("printButton", GameRun.Screen);
		ScreenManager.Instance.ShowLevelCompleteScreen(new LevelInstance(DataManager.Instance.GetLevel("L1"), Player.MovieGenre.ACTION));
		GameRun.Do("wait 1");
		Assert.DoesNotContain("printButton", GameRun.Screen);
		ScreenManager.Instance.ShowRosterDetailPanel(0, true);
		GameRun.Do("wait 1");
		Assert.Contains("RosterDetailPanel(Clone)", GameRun.Screen);
		Assert.DoesNotContain("printButton", GameRun.Screen);
	}

	[Fact]
	public void ViewRectIsTheTargetsBoxOnTheCamerasScreen()
	{
		GameRun.Start();
		RectTransform target = (RectTransform)new GameObject("Poster", typeof(RectTransform)).transform;
		target.sizeDelta = new Vector2(200, 400);
		target.localPosition = new Vector3(100, 50);
		Rect rect = ContentUtils.GetViewRect(ScreenManager.Instance.PrinterCamera, target);
		// Expected values, assuming the default centre pivot and a local origin at screen point
		// (960, 540): x is 960+100 minus half of 200 = 960, and y is 540+50 minus half of 400 =
		// 390.
		Assert.Equal(new Rect(960, 390, 200, 400), rect);
	}
}
