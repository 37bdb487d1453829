using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a save folder of its own, and drives it with the
/// player's commands.
/// </summary>
static class GameRun
{
	public static string SaveFolder { get; private set; }

	/// <summary>A clean engine and a new, empty save folder.</summary>
	public static void Fresh(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
		Restart(platform);
	}

	/// <summary>A clean engine on the same save folder, as a new run of the player.</summary>
	public static void Restart(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Engine.Reset();
		Application.platform = platform;
	}

	/// <summary>Starts the game through GameScene and runs its first second.</summary>
	public static void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool keepSave = false)
	{
		if (keepSave)
			Restart(platform);
		else
			Fresh(platform);
		Engine.Start(typeof(GameScene).Assembly);
		Engine.Run(1);
	}

	/// <summary>Starts the game and waits for the title, which loads the saved game.</summary>
	public static Player ToTitle(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool keepSave = false)
	{
		Start(platform, keepSave);
		Do("wait 2");
		return Player.Instance;
	}

	/// <summary>Runs the commands; returns what the player said of them, a line each.</summary>
	public static string Do(params string[] commands)
	{
		return string.Join("\n", commands.Select(EventSystem.Execute));
	}

	public static string Screen { get { return EventSystem.DescribeScreen(); } }

	/// <summary>The first active component of the type under the screen canvas or the scene's roots.</summary>
	public static T Find<T>() where T : Component
	{
		foreach (GameObject root in Engine.RootObjects)
		{
			T found = Find<T>(root.transform);
			if (found)
				return found;
		}
		return null;
	}

	static T Find<T>(Transform node) where T : Component
	{
		T found = node.gameObject.activeInHierarchy ? node.GetComponent<T>() : null;
		for (int child = 0; !found && child < node.childCount; child++)
			found = Find<T>(node.GetChild(child));
		return found;
	}

	/// <summary>A new game at the main menu, past its tutorial.</summary>
	public static void ToMainMenu()
	{
		Start();
		Do("wait 2", "click newGameButton", "wait 1");
		ClickThroughMessages();
	}

	public static void ClickThroughMessages()
	{
		for (TutorialMessagePanel panel = Find<TutorialMessagePanel>(); panel; panel = Find<TutorialMessagePanel>())
			Do("click " + panel.name);
	}

	/// <summary>From the main menu, the level typed into the level field, past the casting tutorial.</summary>
	public static CastingScreen StartLevel(string levelID, string genreButton = "movieButtonScary")
	{
		Do("type levelField " + levelID, "click " + genreButton, "wait 1");
		ClickThroughMessages();
		Do("wait 1");
		return Find<CastingScreen>();
	}

	/// <summary>At the main menu of a saved game whose progress the action sets.</summary>
	public static void ToMainMenuWith(System.Action<Player> progress, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		ToTitle();
		Player.Instance.SeenMainMenu = true;
		progress(Player.Instance);
		Player.Instance.Save();
		Start(platform, keepSave: true);
		Do("wait 2", "click continueButton", "wait 1");
	}
}
