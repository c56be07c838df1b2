/*
 * Keeps PlayerPrefs in a folder under the user's home. It registers the game from the folder
 * holding Game.csproj, then loads Main_Menu. After that it reads one command per line until the
 * game asks to quit or input ends, and saves PlayerPrefs on the way out.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game at its main menu and plays the engine's part: each typed command delivers the
/// player's input, runs frames, and prints the loaded scene and the texts on screen.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		Directory.CreateDirectory(Path.Combine(home, ".hidden-object-game"));
		Engine.PlayerPrefsFile = Path.Combine(home, ".hidden-object-game", "PlayerPrefs.txt");
		Host.RegisterGame(FindRoot());
		Application.LoadLevel("Main_Menu");
		Host.Wait(1f);
		Print();
		Console.WriteLine("commands: tap <object>, type <text>, key <key>, wait <seconds>, quit");

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Splits at the first space only, so "type Ann Lee" gives the argument "Ann Lee".
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : string.Empty;
			switch (parts[0])
			{
				case "tap":
					if (!Host.Tap(arg))
						Console.WriteLine("no object on screen named " + arg);
					break;
				case "type":
					Host.Type(arg);
					break;
				case "key":
					Host.Key(arg);
					break;
				case "wait":
					// Invariant culture makes "0.5" parse on any locale. A malformed number
					// throws.
					Host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "quit":
					Application.Quit();
					break;
				// Blank lines and unknown commands skip the Print after the switch.
				case "":
					continue;
				default:
					Console.WriteLine("unknown command: " + parts[0]);
					continue;
			}
			Print();
		}
		PlayerPrefs.Save();
	}

	static void Print()
	{
		Console.WriteLine("[" + Application.loadedLevelName + "] " + string.Join(" | ", Host.ScreenTexts()));
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		// Walks up the parent folders. GetDirectoryName returns null above the root, and the
		// current directory is used then.
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir ?? Directory.GetCurrentDirectory();
	}
}
