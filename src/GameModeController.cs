using UnityEngine;

/// <summary>
/// This is a standard script that we will use to control the game mode. 
/// It only controls the gui, use another script to update the game state
/// </summary>
public class GameModeController : MonoBehaviour
{
    public ShowHide ControlBox;

    public GameObject[] GameModeEntryObjects;

    private GameModeEntry[] GameModeEntries;
    private int SelectedEntry = -1;

    [HideInInspector] public MainMenuController MainMenu;

    public bool PlayGameOnConfirm;

    void Start()
    {
        if (ControlBox == null)
            ControlBox = GetComponent<ShowHide>();

        SetupEntries();
    }

    #region Show Hide Functions

    public void Show()
    {
        ControlBox.Show();
    }

    public void Hide()
    {
        ControlBox.Hide();
    }

    #endregion

    // Called on the Buttons. 
    public void Confirm()
    {
        // Stored globally, so the main menu stops asking for a game mode in every later session.
        ProvidedGameMode = true;
        // SelectedEntry stays -1 until an entry is selected or a saved mode matches an entry
        // index, and indexing with -1 throws.
        GameSave.GamePlayMode = GameModeEntries[SelectedEntry].Mode;
        UpdateEntries();

        if (PlayGameOnConfirm)
            MainMenu.Begin();
    }

    // called on the entries
    public void Select(string i)
    {
        // Overload for string-argument button bindings. The argument must be an integer.
        Select(int.Parse(i));
    }

    // called on the entries
    public void Select(int i)
    {
        SelectedEntry = i;
        UpdateEntries();
    }

    // Called on the buttons
    public void Cancel()
    {
        UpdateEntries();
    }

    private void SetupEntries()
    {
        GameModeEntries = new GameModeEntry[GameModeEntryObjects.Length];
        for (int i = 0; i < GameModeEntryObjects.Length; i++)
        {
            GameModeEntries[i] = GameModeEntryObjects[i].GetComponent<GameModeEntry>();
            if (GameModeEntries[i] == null)
                GameModeEntries[i] = GameModeEntryObjects[i].AddComponent<GameModeEntry>();

            // Entry i calls Select with its own index, so entries must be listed in GameMode enum
            // order.
            GameModeEntries[i].ActionsOnClick.methodReflects = MethodReflects.Create(this, "Select", i.ToString());

            // if selected in past, continue on
            if (i == (int)GameSave.GamePlayMode)
                this.SelectedEntry = i;
        }

        UpdateEntries();
    }

    private void UpdateEntries()
    {
        for (int i = 0; i < GameModeEntries.Length; i++)
        {
            if (i == SelectedEntry)
                GameModeEntries[i].Select();
            else
                GameModeEntries[i].Deselect();
        }
    }

    public static bool ProvidedGameMode
    {
        // Stored as 1 or -1, so the default of -1 on a missing key reads as false.
        get { return GameSave.GetGlobalInt("gamemode_provided", -1) > 0; }
        set { GameSave.SetGlobalInt("gamemode_provided", value ? 1 : -1); }
    }
}
