/*
 * Builds a randomly generated quest whose text, destination, reward, minimum level, dungeon
 * tileset and boss all follow from a seed, and stores every field in GameSave under keys prefixed
 * with the quest ID. The constructor seeds Unity's Random from the ID. If no destination is stored
 * for that ID, it fills in the madlibs templates, picks scenes and saves; otherwise it loads the
 * stored fields. GetLocation marks each location it hands out as a global flag, so later quests
 * tend to avoid repeats. GenerateSceneData picks a tileset and a boss whose level range contains
 * QuestLoader.QuestLevel, and Load reruns it when any of the three scene fields comes back empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonQuest
{
    /// <summary>
    /// This is both the random seed and the prefix of every save key, so quest 12's synopsis is
    /// stored under "12QuestSynopsis".
    /// </summary>
    public int ID = 0;
    /// <summary>
    /// Advanced by IncreaseRound; it is saved with the other fields and defaults to 0 on load.
    /// </summary>
    public int CurrentRound = 0;

    public bool Completed = false;

    public string QuestSynopsis = string.Empty;
    public string Destination = string.Empty;
    public string QuestEnding = string.Empty;
    public string Reward = string.Empty;

    public int MinimumLevel = 1;

    public string QuestScene = string.Empty;
    public string BossSeq = string.Empty;
    public string BossScene = string.Empty;

    CSVToDictionary SceneData;
    CSVToDictionary BossData;

    public DungeonQuest() { }

    /// <summary>
    /// An ID of -1 is replaced by a random ID in [0, 100000); a Level of 0 or below falls back to
    /// the character's current level.
    /// </summary>
    public DungeonQuest(int ID, int Level = -1)
    {
        this.ID = ID;
        // Seeding before any draw makes generation repeatable: the same ID yields the same
        // choices, as long as the tables and the saved location flags are unchanged.
        this.ID = Random.seed = ID == -1 ? Random.Range(0, 100000) : ID;

        // A stored destination marks a quest that already exists in the save.
        if (GameSave.GetGlobalString(ID + "Destination", string.Empty) == string.Empty)
        {
            var QuestMadlibs = DBGameGlobal.GetGlobal("QuestMadlibs").GetComponent<CSVToDictionary>();
            var QuestMadlibsData = DBGameGlobal.GetGlobal("QuestMadlibsData").GetComponent<CSVToCollection>();

            // The integer Random.Range excludes its upper bound, so with 20 keys the index is 1 to
            // 19.
            var MadlibsIndex = Random.Range(1, QuestMadlibs.Keys.Count);

            QuestSynopsis = QuestMadlibs.GetData(MadlibsIndex.ToString(), "Quest Synopsis");
            QuestEnding = QuestMadlibs.GetData(MadlibsIndex.ToString(), "Quest Ending");
            // The reward comes from the same "Object" column as @Object but is drawn separately,
            // so the two can differ.
            Reward = QuestMadlibsData.GetRand("Object");
            
            // Numbered tokens run from 0 to 4, so "@Location0" to "@Location4" each get their own
            // location and names; a token numbered 5 or above stays in the text unchanged.
            for (int i = 0; i < 5; i++)
            {
                var Location = GetLocation(QuestMadlibsData);
                QuestSynopsis = QuestSynopsis.Replace("@Location" + i, Location);
                QuestEnding = QuestEnding.Replace("@Location" + i, Location);

                var Female = QuestMadlibsData.GetRand("Females");
                QuestSynopsis = QuestSynopsis.Replace("@Female" + i, Female);
                QuestEnding = QuestEnding.Replace("@Female" + i, Female);

                var Male = QuestMadlibsData.GetRand("Males");
                QuestSynopsis = QuestSynopsis.Replace("@Male" + i, Male);
                QuestEnding = QuestEnding.Replace("@Male" + i, Male);

                // A coin flip reuses this pass's male or female name for the "@Name" token.
                var FullName = Random.Range(0.0f, 1.0f) > .5f ? Male : Female;
                QuestSynopsis = QuestSynopsis.Replace("@Name" + i, FullName);
                QuestEnding = QuestEnding.Replace("@Name" + i, FullName);

                var Attribute = QuestMadlibsData.GetRand("Attribute");
                // "@Attribute" carries no index, so the first pass replaces every occurrence.
                QuestSynopsis = QuestSynopsis.Replace("@Attribute", Attribute);
                QuestEnding = QuestEnding.Replace("@Attribute", Attribute);
            }

            var Object = QuestMadlibsData.GetRand("Object");
            QuestSynopsis = QuestSynopsis.Replace("@Object", Object);
            QuestEnding = QuestEnding.Replace("@Object", Object);

            Destination = GetLocation(QuestMadlibsData);
            QuestSynopsis = QuestSynopsis.Replace("@Destination", Destination);
            QuestEnding = QuestEnding.Replace("@Destination", Destination);

            QuestSynopsis = QuestSynopsis.Replace("@Reward", Reward);
            QuestEnding = QuestEnding.Replace("@Reward", Reward);

            // The token is removed together with its trailing space, so the following word closes
            // up without a double space.
            QuestSynopsis = QuestSynopsis.Replace("@Title ", string.Empty);
            QuestEnding = QuestEnding.Replace("@Title ", string.Empty);

            MinimumLevel = Level <= 0 ? MainCharacter.CurrentLevel : Level;
            Completed = false;

            // Scene choice reads QuestLoader.QuestLevel, which comes from the loader's current
            // quest, not from this object's MinimumLevel.
            GenerateSceneData();
            Save();
        }
        else
        {
            Load();
        }
    }

    /// <summary>
    /// Joins a random prefix and suffix, then retries up to 10 times while the saved flag
    /// "QuestLocation"+name shows the name is taken; after ten collisions the last name is kept
    /// anyway. The first try joins with a hyphen and retries join with a space. The result is
    /// marked as used before it is returned.
    /// </summary>
    string GetLocation(CSVToCollection QuestMadlibsData)
    {
        var Location = QuestMadlibsData.GetRand("Location-Prefix") + "-" + QuestMadlibsData.GetRand("Location-Suffix");
        
        for (int j = 0; j < 10; j++)
        {
            if (GameSave.GetGlobalBool("QuestLocation" + Location, false))
            {
                Location = QuestMadlibsData.GetRand("Location-Prefix") + " " + QuestMadlibsData.GetRand("Location-Suffix");
            }
            else break;
        }

        GameSave.SetGlobalBool("QuestLocation" + Location, true);

        return Location;
    }

    /// <summary>
    /// Resets the loader to floor 1, if a loader exists, so the next round starts from the top,
    /// then saves the new round count.
    /// </summary>
    public void IncreaseRound()
    {
        if (QuestLoader.instance != null)
        {
            QuestLoader.instance.CurrentFloor = 1;
        }

        CurrentRound++;
        Save();
    }

    /// <summary>
    /// Tilesets and bosses are filtered to rows whose inclusive "Level Min" to "Level Max" range
    /// contains the quest level; level 4, for example, accepts a row with 3 and 6. The list is
    /// shuffled and one entry is picked at random. If no row matches, indexing the empty list
    /// throws. The boss's "ScenesAvailable" cell holds a space-separated list, and the boss scene
    /// is drawn from it.
    /// </summary>
    void GenerateSceneData()
    {
        SceneData = DBGameGlobal.GetGlobal("Tilesets") as CSVToDictionary;
        List<string> AvailableScenes = new List<string>();
        for (int i = 0; i < SceneData.Keys.Count; i++)
        {
            if (SceneData.GetDataAsInt(SceneData.Keys[i], "Level Min") <= QuestLoader.QuestLevel &&
                SceneData.GetDataAsInt(SceneData.Keys[i], "Level Max") >= QuestLoader.QuestLevel)
            {
                AvailableScenes.Add(SceneData.Keys[i]);
            }
        }
        AvailableScenes = Utils.ShuffleList(AvailableScenes);
        QuestScene = AvailableScenes[Random.Range(0, AvailableScenes.Count)];

        BossData = DBGameGlobal.GetGlobal("Boss Behavior") as CSVToDictionary;
        List<string> AvailableBosses = new List<string>();
        for (int i = 0; i < BossData.Keys.Count; i++)
        {
            if (BossData.GetDataAsInt(BossData.Keys[i], "Level Min") <= QuestLoader.QuestLevel &&
                BossData.GetDataAsInt(BossData.Keys[i], "Level Max") >= QuestLoader.QuestLevel)
            {
                AvailableBosses.Add(BossData.Keys[i]);
            }
        }
        AvailableBosses = Utils.ShuffleList(AvailableBosses);
        BossSeq = AvailableBosses[Random.Range(0, AvailableBosses.Count)];

        var BossScenes = BossData.GetData(BossSeq, "ScenesAvailable").Split(' ');
        BossScene = BossScenes[Random.Range(0, BossScenes.Length)];
    }

    /// <summary>
    /// Each field is stored under the ID plus a fixed suffix; the reward uses "QuestReward".
    /// </summary>
    public void Save()
    {
        GameSave.SetGlobalString(ID + "QuestSynopsis", QuestSynopsis);
        GameSave.SetGlobalString(ID + "Destination", Destination);
        GameSave.SetGlobalString(ID + "QuestEnding", QuestEnding);
        GameSave.SetGlobalString(ID + "QuestReward", Reward);
        GameSave.SetGlobalInt(ID + "MinimumLevel", MinimumLevel);
        GameSave.SetGlobalBool(ID + "Completed", Completed);
        GameSave.SetGlobalInt(ID + "CurrentRound", CurrentRound);
        GameSave.SetGlobalString(ID + "QuestScene", QuestScene);
        GameSave.SetGlobalString(ID + "BossSeq", BossSeq);
        GameSave.SetGlobalString(ID + "BossScene", BossScene);
    }

    /// <summary>
    /// Each field falls back to its current value when its key is absent, except CurrentRound,
    /// which falls back to 0.
    /// </summary>
    public void Load()
    {
        QuestSynopsis = GameSave.GetGlobalString(ID + "QuestSynopsis", QuestSynopsis);
        Destination = GameSave.GetGlobalString(ID + "Destination", Destination);
        QuestEnding = GameSave.GetGlobalString(ID + "QuestEnding", QuestEnding);
        Reward = GameSave.GetGlobalString(ID + "QuestReward", Reward);
        MinimumLevel = GameSave.GetGlobalInt(ID + "MinimumLevel", MinimumLevel);
        Completed = GameSave.GetGlobalBool(ID + "Completed", Completed);
        CurrentRound = GameSave.GetGlobalInt(ID + "CurrentRound", 0);
        QuestScene = GameSave.GetGlobalString(ID + "QuestScene", QuestScene);
        BossSeq = GameSave.GetGlobalString(ID + "BossSeq", BossSeq);
        BossScene = GameSave.GetGlobalString(ID + "BossScene", BossScene);

        // Any missing scene field triggers a fresh pick. Load does not save that pick, so it is
        // drawn again on every load until Save runs.
        if (QuestScene == string.Empty || BossSeq == string.Empty || BossScene == string.Empty)
        {
            GenerateSceneData();
        }
    }
}
