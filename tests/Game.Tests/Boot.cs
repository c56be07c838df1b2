using System;
using System.IO;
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
