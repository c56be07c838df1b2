/*
 * Saves player profiles and per-player game progress in Unity PlayerPrefs through static
 * accessors. The roster lives in the static Players list and is saved as two string arrays of
 * names and GUIDs, with the chosen player's GUID under its own key. Most other values use keys
 * that begin with PlayerGUID, built from the current player GUID, SubSave and CurrentRound, and
 * often end with the name of cachedPlayMode. Changing any of these static fields sends later reads
 * and writes to a different set of keys. RecoverBackup can replace every stored preference from a
 * text resource.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Pairs a display name with the GUID that identifies the player in the saved roster and that
/// starts the player's keys once the player is current.
/// </summary>
public class PlayerData
{
    public PlayerData(string _playerName, string _playerGuid)
    {
        playerGUID = _playerGuid;
        playerName = _playerName;
    }
    public string playerGUID = string.Empty;
    public string playerName = string.Empty;
}

public class GameSave
{
    /// <summary>
    /// Placeholder for the current GUID and name when no player is chosen or the current one was
    /// removed; it then also starts the key prefix, so data written with no player lands under keys
    /// that begin with "_Default".
    /// </summary>
    public const string NullPlayer = "_Default";

    /// <summary>
    /// Backing field for CurrentPlayerGUID; null means not loaded yet, which makes the getter read
    /// it from PlayerPrefs.
    /// </summary>
    public static string _CurrentPlayerGUID = null;
    /// <summary>
    /// Goes into PlayerGUID between "s" and "r", so each SubSave value gives the same player a
    /// separate set of saved keys.
    /// </summary>
    public static string SubSave = string.Empty;

    /// <summary>
    /// Returns the live list, not a copy, so callers that edit it change the roster that
    /// WritePlayers later saves.
    /// </summary>
    public static List<PlayerData> GetPlayers()
    {
        return Players;
    }
    /// <summary>
    /// A fresh GUID from Guid.NewGuid keeps two players with the same name apart; the roster and
    /// the current GUID are saved before returning.
    /// </summary>
    public static void AddPlayer(string playerName, bool makeCurrentPlayer = false)
    {

        PlayerData newPlayer = new PlayerData(playerName,
                                       Guid.NewGuid().ToString());

        // Selection happens before WritePlayers so the new current GUID is saved in the same call.
        if (makeCurrentPlayer)
        {
            CurrentPlayerGUID = newPlayer.playerGUID;
            CurrentPlayerName = newPlayer.playerName;
        }
        Players.Add(newPlayer);
        WritePlayers();
    }
    /// <summary>
    /// Only a GUID found in the roster is selected and saved; an unknown GUID leaves the current
    /// player and storage unchanged.
    /// </summary>
    public static void SetCurrentPlayer(string playerGUID)
    {
        foreach (PlayerData player in Players)
        {
            if (player.playerGUID == playerGUID)
            {
                CurrentPlayerGUID = player.playerGUID;
                CurrentPlayerName = player.playerName;
                WritePlayers();
            }
        }
    }
    public static void ReadPlayers()
    {
        // The saved current GUID is read first so the loop below can restore its name; with no
        // saved value it falls back to NullPlayer.
        CurrentPlayerGUID = GetString("CurrentPlayerGUID", NullPlayer);
        // The roster is rebuilt only when both arrays exist; otherwise the in-memory Players list
        // is kept as it is.
        if (PlayerPrefs.HasKey("Players") && PlayerPrefs.HasKey("PlayerGUIDs"))
        {
            Players.Clear();
            string[] Names = GameDataSaver.ReadStringArray("Players");
            string[] Guids = GameDataSaver.ReadStringArray("PlayerGUIDs");
            // Names and GUIDs are paired by index, and any surplus in the longer array is dropped.
            for (var i = 0; i < Names.Length && i < Guids.Length; ++i)
            {
                // If no saved GUID matches, CurrentPlayerName keeps whatever value it had before.
                if (Guids[i] == CurrentPlayerGUID)
                {
                    CurrentPlayerName = Names[i];
                }
                Players.Add(new PlayerData(Names[i], Guids[i]));
            }
        }
    }

    /// <summary>
    /// Path has been writen since this is saved globally not per character
    /// Load Last Player so it's persistent
    /// </summary>
    static void WritePlayers()
    {
        // The current GUID is saved on every call, even when the roster is empty.
        SetString("CurrentPlayerGUID", CurrentPlayerGUID);
        if (Players.Count != 0)
        {
            string[] Names = new string[Players.Count];
            string[] Guids = new string[Players.Count];
            for (var i = 0; i < Players.Count; ++i)
            {
                Names[i] = Players[i].playerName;
                Guids[i] = Players[i].playerGUID;
            }
            GameDataSaver.WriteStringArray("Players", Names);
            GameDataSaver.WriteStringArray("PlayerGUIDs", Guids);
        }
        else
        {
            // With both keys deleted, ReadPlayers skips its rebuild, since it needs both to exist.
            PlayerPrefs.DeleteKey("Players");
            PlayerPrefs.DeleteKey("PlayerGUIDs");
        }
    }

    /// <summary>
    /// Drops the entry with the given GUID and, if it was the current player, resets the current
    /// GUID and name to NullPlayer; the roster is saved even when nothing matched, and data under
    /// the removed player's keys stays in PlayerPrefs.
    /// </summary>
    public static void RemovePlayer(string playerGUID)
    {
        for (int i = 0; i < Players.Count; i++)
        {
            if (Players[i].playerGUID == playerGUID)
            {
                if (CurrentPlayerGUID == playerGUID)
                {
                    CurrentPlayerGUID = NullPlayer;
                    CurrentPlayerName = NullPlayer;
                }
                Players.RemoveAt(i);
            }
        }

        WritePlayers();
    }

    /// <summary>
    /// The first read while the field is null pulls the saved value; the setter changes only memory
    /// until WritePlayers saves it.
    /// </summary>
    public static string CurrentPlayerGUID
    {
        get
        {
            if (_CurrentPlayerGUID == null)
            {
                _CurrentPlayerGUID = GetString("CurrentPlayerGUID", NullPlayer);
            }
            return _CurrentPlayerGUID;
        }
        set
        {
            _CurrentPlayerGUID = value;
        }
    }

    /// <summary>
    /// Saved as the enum's int value under a key with no player prefix, so all players share it; a
    /// missing key yields the member with value 0. Key prefixes use cachedPlayMode, which this
    /// property does not change.
    /// </summary>
    public static GameMode GamePlayMode
    {
        get
        {
            return (GameMode)GetInt("GamePlayMode", 0);
        }
        set
        {
            SetInt("GamePlayMode", (int)value);
        }
    }
    /// <summary>
    /// A change to SubSave or CurrentRound changes PlayerGUID, so the next read goes back to
    /// PlayerPrefs, for example under "abcs2r1TotalGameTime".
    /// </summary>
    public static float PlayerTime
    {
        get
        {
            // A negative value means not loaded yet. The value is stored per player, slot and round,
            // and cached for the one it was read for.
            if (gameTime < 0f || gameTimeScope != PlayerGUID)
            {
                gameTime = GetGlobalFloat("TotalGameTime", 0f);
                gameTimeScope = PlayerGUID;
            }
            return gameTime;
        }
        set
        {
            SetGlobalFloat("TotalGameTime", value);
            gameTime = value;
            gameTimeScope = PlayerGUID;
        }
    }
    /// <summary>
    /// These flags save 1 or 0 under PlayerKey and read any nonzero value as true; with no saved
    /// value each of them, cheat mode included, reads as true.
    /// </summary>
    public static bool FreemiumEnabled
    {
        get
        {
            return (GetInt(PlayerKey + "freemium_on", 1) != 0);
        }
        set
        {
            SetInt(PlayerKey + "freemium_on", (value) ? 1 : 0);
        }
    }
    public static bool Handidness
    {
        get
        {
            return GetInt(PlayerKey + "righthanded_on", 1) != 0;
        }
        set
        {
            SetInt(PlayerKey + "righthanded_on", (value) ? 1 : 0);
        }
    }
    public static bool TutorialsEnabled
    {
        get
        {
            return GetInt(PlayerKey + "tutorial_on", 1) != 0;
        }
        set
        {
            SetInt(PlayerKey + "tutorial_on", (value) ? 1 : 0);
        }
    }
    public static bool CheatsEnabled
    {
        get
        {
            return (GetInt(PlayerKey + "cheatmode", 1) != 0);
        }
        set
        {
            SetInt(PlayerKey + "cheatmode", (value) ? 1 : 0);
        }
    }
    public static bool HintsEnabled
    {
        get
        {
            return GetInt(PlayerKey + "hints_on", 1) != 0;
        }
        set
        {
            SetInt(PlayerKey + "hints_on", (value) ? 1 : 0);
        }
    }
    public static int PlayerScore
    {
        get
        {
            return GetInt(PlayerKey + "score", 0);
        }
        set
        {
            SetInt(PlayerKey + "score", value);
        }
    }
    /// <summary>
    /// The last part of PlayerGUID; changing it switches every prefixed key, so each round keeps
    /// its own score, flags and progress.
    /// </summary>
    public static int CurrentRound = 0;
    public static string PlayerURL
    {
        get
        {
            return GetString(PlayerKey + "playerURL", string.Empty);
        }
        set
        {
            SetString(PlayerKey + "playerURL", value);
        }
    }
    /// <summary>
    /// Supplies the mode suffix of PlayerKey, PrefKey and GlobalPref; nothing in this class loads
    /// it from or saves it to PlayerPrefs.
    /// </summary>
    public static GameMode cachedPlayMode = GameMode.Normal;
    public static string PlayerModePrefix
    {
        get
        {
            return cachedPlayMode.ToString();
        }
    }

    public static string CurrentPlayerName = NullPlayer;
    public static List<PlayerData> Players = new List<PlayerData>();

    public static string PlayerName
    {
        get
        {
            return CurrentPlayerName;
        }
    }

    /// <summary>
    /// For example, GUID "abc", SubSave "2" and CurrentRound 1 give "abcs2r1"; an empty SubSave
    /// with round 0 gives "abcsr0".
    /// </summary>
    public static string PlayerGUID
    {
        get
        {
            return CurrentPlayerGUID + "s" + SubSave + "r" + CurrentRound;
        }
    }
    /// <summary>
    /// GlobalPref, PlayerKey and PrefKey build the same string, such as "abcs2r1Normal", so
    /// PlayerKey + "score" and chapter key "score" name the same preference.
    /// </summary>
    public static string GlobalPref
    {
        get
        {
            return PlayerGUID + PlayerModePrefix;
        }
    }
    public static string PlayerKey
    {
        get
        {
            return PlayerGUID + PlayerModePrefix;
        }
    }
    static string PrefKey
    {
        get
        {
            return PlayerGUID + PlayerModePrefix;
        }
    }
    /// <summary>
    /// The chapter goes before the mode suffix, e.g. "abcs2r1" + "Ch2" + "Normal"; an empty chapter
    /// gives the same key as PrefKey.
    /// </summary>
    static string PrefKeyForChapter(string chapter)
    {
        return PlayerGUID + chapter + PlayerModePrefix;
    }

    /// <summary>
    /// Thin wrappers over PlayerPrefs through which most accessors below read and write.
    /// </summary>
    public static string GetString(string key, string def = "")
    {
        return PlayerPrefs.GetString(key, def);
    }
    public static int GetInt(string key, int def = 0)
    {
        return PlayerPrefs.GetInt(key, def);
    }
    public static float GetFloat(string key, float def = 0)
    {
        return PlayerPrefs.GetFloat(key, def);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void ReadInventory(out int[] InvIds, out int[] InvCounts, out int[] InvUses)
    {
        InvIds = GameDataSaver.ReadIntArray(GlobalPref + "Inv");
        InvCounts = GameDataSaver.ReadIntArray(GlobalPref + "InvCount");
        InvUses = GameDataSaver.ReadIntArray(GlobalPref + "InvUses");
    }

    /// <summary>
    /// Each key is first overwritten with an empty string, then GameDataSaver writes the new array
    /// under it for ReadInventory to read back.
    /// </summary>
    public static void WriteInventory(int[] InvIds, int[] InvCounts, int[] InvUses)
    {
        SetString(GlobalPref + "Inv", string.Empty);
        SetString(GlobalPref + "InvCount", string.Empty);
        SetString(GlobalPref + "InvUses", string.Empty);
        GameDataSaver.WriteIntArray(GlobalPref + "Inv", InvIds);
        GameDataSaver.WriteIntArray(GlobalPref + "InvCount", InvCounts);
        GameDataSaver.WriteIntArray(GlobalPref + "InvUses", InvUses);
    }

    public static int[] ReadStates()
    {
        return GameDataSaver.ReadIntArray(GlobalPref + "States");
    }
    public static void WriteStates(int[] states)
    {
        GameDataSaver.WriteIntArray(GlobalPref + "States", states);
    }

    public static int[] ReadObjectives()
    {
        return GameDataSaver.ReadIntArray(GlobalPref + "Objectives");
    }

    public static void WriteObjectives(int[] objectives)
    {
        GameDataSaver.WriteIntArray(GlobalPref + "Objectives", objectives);
    }

    public static void SetChapterStringList(string key, List<string> list)
    {
        GameDataSaver.WriteStringArray(PrefKey + key, list.ToArray());
    }
    public static List<string> GetChapterStringList(string key)
    {
        return new List<string>(GameDataSaver.ReadStringArray(PrefKey + key));
    }

    /// <summary>
    /// The parent scene is saved under PlayerKey + "CurrentChapter", while child scenes use "LEVEL"
    /// under PrefKey or under a chapter-specific key, so each chapter can keep its own level.
    /// </summary>
    public static void SetCurrentParentScene(string chapter)
    {
        SetString(PlayerKey + "CurrentChapter", chapter);
    }
    public static string GetCurrentParentScene(string defaultChapter = "")
    {
        return GetString(PlayerKey + "CurrentChapter", defaultChapter);
    }
    public static void SetCurrentChildScene(string levelIndex)
    {
        SetString(PrefKey + "LEVEL", levelIndex);
    }
    public static void SetCurrentChildSceneForChapter(string levelIndex, string chapter)
    {
        SetString(PrefKeyForChapter(chapter) + "LEVEL", levelIndex);
    }
    public static string GetCurrentChildScene(string defaultLevel = "")
    {
        return GetString(PrefKey + "LEVEL", defaultLevel);
    }

    public static string ReadLevelForChapter(string defaultLevel, string chapter)
    {
        return GetString(PrefKeyForChapter(chapter) + "LEVEL", defaultLevel);
    }


    /// <summary>
    /// Key is PrefKey + objId + "MV"; the bool is saved as 1 or 0.
    /// </summary>
    public static void WriteMovedState(string objId, bool bMoved)
    {
        SetInt(PrefKey + objId + "MV", Convert.ToInt32(bMoved));
    }

    /// <summary>
    /// Parses a comma-separated string saved under PlayerGUID + key; a missing or empty value gives
    /// Default, or an empty array when Default is null. Empty fields stay 0, so "4,,9" gives {4, 0,
    /// 9}, while a non-numeric field makes int.Parse throw.
    /// </summary>
    public static int[] GetGlobalIntArray(string key, int[] Default = null)
    {
        string val = GetGlobalString(key, string.Empty);
        if (val == string.Empty)
        {
            return Default ?? new int[0];
        }
        string[] parts = val.Split(',');
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; ++i)
        {
            if (parts[i] != string.Empty)
            {
                values[i] = int.Parse(parts[i]);
            }
        }
        return values;
    }
    /// <summary>
    /// Joins values with commas, e.g. {3, 0, 7} becomes "3,0,7"; an empty array saves an empty
    /// string, which GetGlobalIntArray reads back as its default.
    /// </summary>
    public static void SetGlobalIntArray(string key, int[] array)
    {
        string val = string.Empty;
        for (int i = 0; i < array.Length; ++i)
        {
            val += (i > 0 ? "," : string.Empty) + array[i];
        }
        SetGlobalString(key, val);
    }

    public static int GetChapterInt(string key, int val = 0)
    {
        return GetInt(PrefKey + key, val);
    }
    public static void SetChapterInt(string key, int val)
    {
        SetInt(PrefKey + key, val);
    }
    /// <summary>
    /// Bools are saved as 1 or -1 and read as true only when positive; the default is encoded the
    /// same way, so a missing key returns val, and a stored 0 reads as false.
    /// </summary>
    public static bool GetChapterBool(string key, bool val = false)
    {
        return GetInt(PrefKey + key, val ? 1 : -1) > 0;
    }
    public static void SetChapterBool(string key, bool val)
    {
        SetInt(PrefKey + key, val ? 1 : -1);
    }
    public static string GetChapterString(string key, string val)
    {
        return GetString(PrefKey + key, val);
    }
    public static void SetChapterString(string key, string val)
    {
        SetString(PrefKey + key, val);
    }
    /// <summary>
    /// Global accessors use only PlayerGUID, without the mode suffix, so a value is shared across
    /// play modes for the same player, slot and round.
    /// </summary>
    public static int GetGlobalInt(string key, int val = 0)
    {
        return GetInt(PlayerGUID + key, val);
    }
    public static void SetGlobalInt(string key, int val)
    {
        SetInt(PlayerGUID + key, val);
    }
    public static float GetGlobalFloat(string key, float val)
    {
        return GetFloat(PlayerGUID + key, val);
    }
    public static void SetGlobalFloat(string key, float val)
    {
        SetFloat(PlayerGUID + key, val);
    }
    public static string GetGlobalString(string key, string val)
    {
        return GetString(PlayerGUID + key, val);
    }
    public static void SetGlobalString(string key, string val)
    {
        SetString(PlayerGUID + key, val);
    }
    public static bool GetGlobalBool(string key, bool val)
    {
        return GetInt(PlayerGUID + key, val ? 1 : -1) > 0;
    }
    public static void SetGlobalBool(string key, bool val)
    {
        SetInt(PlayerGUID + key, val ? 1 : -1);
    }
    /// <summary>
    /// -1 marks the cached PlayerTime as not loaded; gameTimeScope holds the PlayerGUID it was
    /// loaded for.
    /// </summary>
    private static float gameTime = -1f;
    private static string gameTimeScope;

    /// <summary>
    /// A missing key splits into one empty part, fails the length check and returns defaultVector;
    /// parts after the third are ignored, and a non-numeric part makes float.Parse throw.
    /// </summary>
    public static Vector3 ReadVector3(string objId, Vector3 defaultVector)
    {
        string[] vector = GetString(PrefKey + objId, string.Empty).Split(',');
        if (vector.Length < 3)
        {
            return defaultVector;
        }
        return new Vector3(float.Parse(vector[0], CultureInfo.InvariantCulture), float.Parse(vector[1], CultureInfo.InvariantCulture), float.Parse(vector[2], CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Written with the invariant culture, e.g. (1.5, 0, -2) becomes "1.5,0,-2", so a comma decimal
    /// separator in the device culture cannot break the split in ReadVector3.
    /// </summary>
    public static void WriteVector3(string objId, Vector3 v)
    {
        SetString(PrefKey + objId, v.x.ToString(CultureInfo.InvariantCulture) + "," + v.y.ToString(CultureInfo.InvariantCulture) + "," + v.z.ToString(CultureInfo.InvariantCulture));
    }

    public static Dictionary<string, string> GameSaveBackup = new Dictionary<string, string>();

    public static void BackupPlayerPrefs()
    {
    }
    /// <summary>
    /// Loads a TextAsset from Resources under PlayerPrefBackups with every ".txt" removed from the
    /// name; if none is found, nothing changes.
    /// </summary>
    public static void RecoverBackup(string fileName)
    {
        TextAsset backup = Resources.Load("PlayerPrefBackups/" + fileName.Replace(".txt", string.Empty), typeof(TextAsset)) as TextAsset;
        if (backup == null)
        {
            return;
        }
        // Every stored preference, roster included, is erased before the backup is applied; static
        // fields such as Players, _CurrentPlayerGUID and the cached play time keep their in-memory
        // values.
        PlayerPrefs.DeleteAll();
        GameSaveBackup.Clear();
        string file = backup.text;
        string[] lines = file.Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            string[] line = lines[i].Split(',');
            if (line.Length >= 3)
            {
                string type = line[0];
                string key = line[1];
                string data = line[2];
                if (type == "S")
                {
                    SetString(key, data);
                }
                else if (type == "I")
                {
                    SetInt(key, int.Parse(data));
                }
                else if (type == "F")
                {
                    SetFloat(key, float.Parse(data, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
