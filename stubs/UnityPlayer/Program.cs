// The stand-in player: starts the game on the engine stand-in, then reads one command a line
// from standard input and prints the screen after each, until the input ends or the game quits.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	static readonly string Usage = "usage: UnityPlayer [--platform desktop|phone|web|editor]\n" + EventSystem.Help;

	public static int Main(string[] args)
	{
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		for (int i = 0; i < args.Length; i++)
		{
			string value = args[i] == "--platform" && i + 1 < args.Length ? args[++i] : null;
			switch (value)
			{
				case "desktop": platform = RuntimePlatform.LinuxPlayer; break;
				case "phone": platform = RuntimePlatform.Android; break;
				case "web": platform = RuntimePlatform.WindowsWebPlayer; break;
				case "editor": platform = RuntimePlatform.LinuxEditor; break;
				default:
					Console.Error.WriteLine(Usage);
					return 2;
			}
		}

		Application.platform = platform;
		Console.WriteLine("Player started on " + platform + ". " + EventSystem.Help);
		Engine.Start(typeof(GameScene).Assembly);
		Engine.Run(1);
		Console.Write(EventSystem.DescribeScreen());

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			string said = EventSystem.Execute(line);
			if (said.Length > 0)
				Console.WriteLine(said);
			if (!Engine.QuitRequested)
				Console.Write(EventSystem.DescribeScreen());
		}
		Console.WriteLine("Player ended.");
		return 0;
	}
}
