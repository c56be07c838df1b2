using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Every test starts here: a fresh engine whose Resources are the project's own, and the game's
/// static save state dropped as at a new start.
/// </summary>
static class Boot
{
	public static readonly string Root = FindRoot();

	public static void Fresh()
	{
		Engine.Reset();
		Engine.ProjectRoot = Root;
		DBMobileInterface.HostReset();
		DropSaveState();
		// A new process: no listeners on the game's static events, no cached singletons.
		foreach (Type t in new[] { typeof(FGSystem), typeof(CurrentGameData), typeof(Level), typeof(DBGlobal) })
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (t == typeof(CurrentGameData) && f.Name == "_instance"))
					f.SetValue(null, null);
			}
		}
		typeof(FGSystem).GetField("_enableCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		typeof(QuestLoader).GetField("_CurrentQuestID", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
		DBGameGlobal.Dictionary.Clear();
	}

	/// <summary>What a restart forgets: the in-memory player list and scope, a quit begun.</summary>
	public static void DropSaveState()
	{
		DBGlobal.ShutdownInitiated = false;
		GameSave._CurrentPlayerGUID = null;
		GameSave.Players.Clear();
		GameSave.CurrentPlayerName = GameSave.NullPlayer;
		GameSave.SubSave = string.Empty;
		GameSave.CurrentRound = 0;
	}

	static string FindRoot([CallerFilePath] string here = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", ".."));
	}
}
