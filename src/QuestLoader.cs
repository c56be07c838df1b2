/*
 * Drives a quest run across dungeon floors. QuestLoader is a scene singleton that builds the
 * current DungeonQuest, picks the number of floors and loads terrain scenes additively. It reseeds
 * Random from the quest ID and floor, so each floor comes out the same every time. Going down past
 * the last floor loads the quest's boss scene, and going up past the first returns to the world
 * map. Static accessors expose the current quest, its level and whether a scene change is under
 * way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds one DungeonObject for each facing.
/// </summary>
[System.Serializable]
public class DirectionalPrefab
{
    public DungeonObject Left;
    public DungeonObject Up;
    public DungeonObject Right;
    public DungeonObject Down;
}

public class QuestLoader : MonoBehaviour
{
    public static QuestLoader instance;

    public static string LoadingScene = "TerrainScene";

    public static bool Exists { get { return instance != null; } }
    /// <summary>
    /// Reads instance without a null check; Ready guards it with Exists.
    /// </summary>
    public static bool ChangingScenes { get { return instance._ChangingScenes; } }
    public static bool Ready { get { return Exists && !ChangingScenes; } }
    public static DungeonQuest CurrentQuest { get { return instance._CurrentQuest; } }

    private static int _CurrentQuestID = -1;
    /// <summary>
    /// The getter reads the GameSave key "CurrentQuest" (default 1) once and caches it. The setter
    /// saves the new ID and, when a loader exists, rebuilds its quest from it.
    /// </summary>
    public static int CurrentQuestID
    {
        get
        {
            var CurQuestID = _CurrentQuestID < 0 ? GameSave.GetGlobalInt("CurrentQuest", 1) : _CurrentQuestID;
            _CurrentQuestID = CurQuestID;
            return CurQuestID;
        }
        set
        {
            GameSave.SetGlobalInt("CurrentQuest", _CurrentQuestID = value);
            if (instance != null)
            {
                instance._CurrentQuest = new DungeonQuest(_CurrentQuestID);
            }
        }
    }

    public static int QuestLevel
    {
        get
        {
            if (instance != null && CurrentQuest != null)
            {
                return CurrentQuest.MinimumLevel;
            }
            // With no loader or quest, the character's level is used instead.
            return MainCharacter.CurrentLevel;
        }
    }

    [HideInInspector]
    public int CurrentFloor = 1;
    [HideInInspector]
    public int NumberOfFloors = 1;

    [HideInInspector]
    public int GoldGained = 0;
    [HideInInspector]
    public int EXPGained = 0;

    DungeonQuest _CurrentQuest;

    bool _ChangingScenes = false;
    public int Deaths = 0;
    public List<string> EnemyIDs = new List<string>();
    public List<string> ClutterIDs = new List<string>();

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        // The integer Random.Range excludes its upper bound, hence the +1: with Min 2 and Max 4
        // the result is 2, 3 or 4.
        NumberOfFloors = Random.Range(Mathf.FloorToInt(FormulaController.GetDistributionData("Min Floors")),
                                       Mathf.FloorToInt(FormulaController.GetDistributionData("Max Floors")) + 1);

        _CurrentQuest = new DungeonQuest(CurrentQuestID);
        
        if (DBTerrain.CurrentBuilder == null)
        {
            // With no terrain builder in the scene yet, the first floor is loaded at once.
            LoadScene(LoadingScene, true);
        }
    }

    public void LoadScene(string Scene, bool StartAtEntrance)
    {
        StartCoroutine(LoadSceneRoutine(Scene, StartAtEntrance));
    }

    public IEnumerator LoadSceneRoutine(string Scene, bool StartAtEntrance)
    {
        // These are captured before the old terrain is destroyed so HP and Magika carry over
        // between floors. -1 means there is no character to restore; a dead hero's 0 HP is not
        // restored either.
        var MainCharacterHealth = MainCharacter.instance == null ? -1 : MainCharacter.instance.HP;
        var MainCharacterMagika = MainCharacter.instance == null ? -1 : MainCharacter.instance.Magika;

        // Ready reports false from here until the routine ends.
        _ChangingScenes = true;
        DBGlobal.LoadingScreen.Show();
        if (DBTerrain.CurrentBuilder != null)
        {
            DestroyImmediate(DBTerrain.CurrentTerrain.gameObject);
        }

        // The seed is the quest ID times 100 plus the floor, so quest 42 floor 3 gives 4203. It is
        // set again after loading, so Load starts from this seed however many draws the loading
        // used.
        Random.seed = CurrentQuest.ID * 100 + CurrentFloor;

        Application.LoadLevelAdditiveAsync(Scene);
        while (Application.isLoadingLevel)
        {
            yield return new WaitForSeconds(0);
        }

        Random.seed = CurrentQuest.ID * 100 + CurrentFloor;

        if (DBTerrain.CurrentBuilder != null)
        {
            DBTerrain.CurrentBuilder.StartPlayerAtEntrance = StartAtEntrance;
        }
        DBTerrain.CurrentTerrain.Load();

        GlobalAudioListener.FadeIn(1, AudioChannels.Music);
        if (MainCharacter.instance != null && MainCharacterHealth > 0) MainCharacter.instance.HP = MainCharacterHealth;
        if (MainCharacter.instance != null && MainCharacterMagika >= 0) MainCharacter.instance.Magika = MainCharacterMagika;
        DBGlobal.LoadingScreen.Hide();
        _ChangingScenes = false;
    }

    void Update()
    {
        //Debug
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            GoUpstairs();
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            GoDownstairs();
        }
    }

    public void GoUpstairs()
    {
        // Going up from floor 1 leaves the dungeon for the world map.
        CurrentFloor--;
        if (CurrentFloor <= 0)
        {
            GlobalSceneController.ChangeScene("WorldMap", string.Empty);
        }
        else
        {
            LoadScene(LoadingScene, false);
        }
    }
    
    public void GoDownstairs()
    {
        // One step past NumberOfFloors loads the boss scene.
        CurrentFloor++;
        if (CurrentFloor > NumberOfFloors)
        {
            LoadScene(CurrentQuest.BossScene, false);
        }
        else
        {
            LoadScene(LoadingScene, true);
        }
    }

    public void GoToMainMenu()
    {
        GlobalSceneController.ChangeScene("Main_Menu", string.Empty);
    }

    public void CompleteCurrentQuest()
    {
        CurrentQuest.Completed = true;
        CurrentQuest.Save();

        var Completed = GameSave.GetGlobalInt("CompletedQuests", 0) + 1;
        GameSave.SetGlobalInt("CompletedQuests", Completed);
        // The rating prompt shows on the 2nd completed quest and then on every fifth after it: 7,
        // 12, 17 and so on.
        if (Completed == 2 || (Completed > 5 && (Completed - 2) % 5 == 0))
        {
            DBMobileInterface.PromptRating();
        }

        GlobalSceneController.ChangeScene("WorldMap", string.Empty);
    }
}
