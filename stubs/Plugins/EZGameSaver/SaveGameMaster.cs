// Stand-in for EZ Game Saver's SaveGameMaster: the save tiers, the active profile, and the lists (in PlayerPrefs) of the
// tier keys and save slots that hold data, through which every registered GameDataSaver of a tier is saved, loaded or cleared.
using System.Collections.Generic;
using UnityEngine;

// Keys as GameDataSaver writes them: SAVEGAME "<profile>.<slot>.<objID>.", PROFILE "<profile>.<tierKey>.",
// GLOBAL "^global.<tierKey>."; objID is the object's id (SaveGameManager.GuidOf, 32 hex digits).
// The lists: "^ezgs.global" (global tier keys), "^ezgs.profile.<profile>" (profile tier keys),
// "^ezgs.saves.<profile>" (slots); entries separated by '\n'.
public static class SaveGameMaster
{
    public enum SAVE_TIER { GLOBAL, PROFILE, SAVEGAME }

    public static bool saveGameLoaded = false;

    const string ActiveProfileKey = "^ezgs.activeProfile";
    const string GlobalListKey = "^ezgs.global";

    public static string GetActiveProfile()
    {
        return PlayerPrefs.GetString(ActiveProfileKey, "Profile");
    }

    public static void SetActiveProfile(string profile)
    {
        PlayerPrefs.SetString(ActiveProfileKey, profile);
    }

    public static void SetProfileTierKeyEntry(string profile, string tierKey)
    {
        AddEntry(ProfileListKey(profile), tierKey);
    }

    public static void SetGlobalTierKeyEntry(string tierKey)
    {
        AddEntry(GlobalListKey, tierKey);
    }

    public static string[] GetProfileTierKeys(string profile)
    {
        return ReadList(ProfileListKey(profile)).ToArray();
    }

    public static string[] GetGlobalTierKeys()
    {
        return ReadList(GlobalListKey).ToArray();
    }

    public static string[] GetSaveSlots(string profile)
    {
        return ReadList(SlotListKey(profile)).ToArray();
    }

    // Saves the registered savers of a tier (SAVEGAME: into slot saveNum of the active profile) and writes PlayerPrefs out.
    public static void Save(SAVE_TIER tier, int saveNum = 0)
    {
        string profile = GetActiveProfile();
        foreach(GameDataSaver saver in SaveGameManager.instance.Savers)
        {
            if(saver.saveTier == tier)
                saver.Save(profile, saveNum, ObjID(saver));
        }
        if(tier == SAVE_TIER.SAVEGAME)
            AddEntry(SlotListKey(profile), saveNum.ToString());
        PlayerPrefs.Save();
    }

    // Loads the registered savers of a tier that have data in it; false when the tier (slot) holds nothing.
    // Saved references are assigned before it returns when their objects exist, later otherwise.
    public static bool Load(SAVE_TIER tier, int saveNum = 0)
    {
        string profile = GetActiveProfile();
        if(tier == SAVE_TIER.SAVEGAME && !ReadList(SlotListKey(profile)).Contains(saveNum.ToString()))
            return false;
        List<string> tierKeys = ReadList(tier == SAVE_TIER.GLOBAL ? GlobalListKey : ProfileListKey(profile));
        bool any = false;
        foreach(GameDataSaver saver in SaveGameManager.instance.Savers)
        {
            if(saver.saveTier != tier || saver.members == null)
                continue;
            if(tier != SAVE_TIER.SAVEGAME && !tierKeys.Contains(saver.tierKey))
                continue;
            string objID = ObjID(saver);
            if(!PlayerPrefs.HasKey(KeyBase(saver, profile, saveNum, objID) + "ID"))
                continue;
            saver.Load(profile, saveNum, objID);
            any = true;
        }
        SaveGameManager.instance.ResolveReferences();
        if(tier == SAVE_TIER.SAVEGAME)
            saveGameLoaded = true;
        return any;
    }

    // Deletes a tier's data: the keys of its registered savers and its list of tier keys (SAVEGAME: slot saveNum).
    public static void Clear(SAVE_TIER tier, int saveNum = 0)
    {
        string profile = GetActiveProfile();
        foreach(GameDataSaver saver in SaveGameManager.instance.Savers)
        {
            if(saver.saveTier == tier)
                DeleteKeys(saver, KeyBase(saver, profile, saveNum, ObjID(saver)));
        }
        if(tier == SAVE_TIER.SAVEGAME)
            RemoveEntry(SlotListKey(profile), saveNum.ToString());
        else
            PlayerPrefs.DeleteKey(tier == SAVE_TIER.GLOBAL ? GlobalListKey : ProfileListKey(profile));
        PlayerPrefs.Save();
    }

    static string ObjID(GameDataSaver saver)
    {
        return SaveGameManager.instance.GuidOf(saver.gameObject).ToString("N");
    }

    static string KeyBase(GameDataSaver saver, string profile, int saveNum, string objID)
    {
        switch(saver.saveTier)
        {
            case SAVE_TIER.SAVEGAME: return profile + "." + saveNum + "." + objID + ".";
            case SAVE_TIER.PROFILE: return profile + "." + saver.tierKey + ".";
            default: return "^global." + saver.tierKey + ".";
        }
    }

    static void DeleteKeys(GameDataSaver saver, string keyBase)
    {
        PlayerPrefs.DeleteKey(keyBase + "ID");
        PlayerPrefs.DeleteKey(keyBase + "name");
        for(int i = 0; saver.members != null && i < saver.members.Length; ++i)
        {
            for(int j = 0; saver.members[i].fields != null && j < saver.members[i].fields.Length; ++j)
                PlayerPrefs.DeleteKey(keyBase + i + ".f" + j);
            for(int j = 0; saver.members[i].properties != null && j < saver.members[i].properties.Length; ++j)
                PlayerPrefs.DeleteKey(keyBase + i + ".p" + j);
        }
    }

    static string ProfileListKey(string profile)
    {
        return "^ezgs.profile." + profile;
    }

    static string SlotListKey(string profile)
    {
        return "^ezgs.saves." + profile;
    }

    static List<string> ReadList(string key)
    {
        string s = PlayerPrefs.GetString(key, string.Empty);
        return s.Length == 0 ? new List<string>() : new List<string>(s.Split('\n'));
    }

    static void AddEntry(string key, string entry)
    {
        List<string> list = ReadList(key);
        if(!list.Contains(entry))
        {
            list.Add(entry);
            PlayerPrefs.SetString(key, string.Join("\n", list.ToArray()));
        }
    }

    static void RemoveEntry(string key, string entry)
    {
        List<string> list = ReadList(key);
        if(list.Remove(entry))
            PlayerPrefs.SetString(key, string.Join("\n", list.ToArray()));
    }
}
