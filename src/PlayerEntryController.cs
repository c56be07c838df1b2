using UnityEngine;

/// <summary>
/// The player panel: one PlayerEntry row per saved player, and a name typed on the keyboard to add
/// one. Tapping a row runs MethodReflects Select("i") (an empty row starts a new name); buttons call
/// NewPlayer, Confirm (adds the typed name, then closes), Remove (the current player) and Hide.
/// </summary>
public class PlayerEntryController : MonoBehaviour
{
	public ShowHide ControlBox;

	public GameObject[] PlayerEntryObjects;

	// Shows the name being typed.
	public tk2dTextMesh NameText;

	[HideInInspector] public MainMenuController MainMenu;

	private PlayerEntry[] PlayerEntries;
	private bool Typing = false;
	private string TypedName = string.Empty;

	void Start()
	{
		UpdateEntries();
	}

	void Update()
	{
		if (!Typing || Input.inputString.Length == 0)
			return;

		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (TypedName.Length > 0)
					TypedName = TypedName.Substring(0, TypedName.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				Confirm();
				return;
			}
			else
			{
				TypedName += c;
			}
		}
		ShowTypedName();
	}

	#region Show Hide Functions

	/// <summary>
	/// With no saved player yet, the name entry starts at once.
	/// </summary>
	public void Show()
	{
		UpdateEntries();
		ControlBox.Show();
		if (GameSave.Players.Count == 0)
			NewPlayer();
	}

	public void Hide()
	{
		Typing = false;
		ControlBox.Hide();
	}

	#endregion

	// Called on the buttons.
	public void NewPlayer()
	{
		Typing = true;
		TypedName = string.Empty;
		ShowTypedName();
	}

	// Called on the buttons.
	public void Confirm()
	{
		string name = TypedName.Trim();
		if (Typing && name != string.Empty)
		{
			GameSave.AddPlayer(name, true);
			if (MainMenu != null)
				MainMenu.ChangePlayerName(name);
		}
		Typing = false;
		TypedName = string.Empty;
		ShowTypedName();
		UpdateEntries();

		// A player is needed before the panel closes.
		if (GameSave.Players.Count > 0)
			Hide();
		else
			NewPlayer();
	}

	// Called on the buttons.
	public void Remove()
	{
		GameSave.RemovePlayer(GameSave.CurrentPlayerGUID);
		if (MainMenu != null)
			MainMenu.ChangePlayerName(GameSave.CurrentPlayerName);
		UpdateEntries();
	}

	// called on the entries
	public void Select(string i)
	{
		Select(int.Parse(i));
	}

	// called on the entries
	public void Select(int i)
	{
		if (i >= GameSave.Players.Count)
		{
			NewPlayer();
			return;
		}
		GameSave.SetCurrentPlayer(GameSave.Players[i].playerGUID);
		if (MainMenu != null)
			MainMenu.ChangePlayerName(GameSave.CurrentPlayerName, false);
		UpdateEntries();
	}

	void ShowTypedName()
	{
		if (NameText != null)
		{
			NameText.text = TypedName;
			NameText.Commit();
		}
	}

	/// <summary>
	/// Set up on first use rather than in Awake, as MainMenuController may call Show before Start.
	/// </summary>
	private void SetupEntries()
	{
		if (ControlBox == null)
			ControlBox = GetComponent<ShowHide>();

		PlayerEntries = new PlayerEntry[PlayerEntryObjects.Length];
		for (int i = 0; i < PlayerEntryObjects.Length; i++)
		{
			PlayerEntries[i] = PlayerEntryObjects[i].GetComponent<PlayerEntry>();
			if (PlayerEntries[i] == null)
				PlayerEntries[i] = PlayerEntryObjects[i].AddComponent<PlayerEntry>();

			PlayerEntries[i].ActionsOnClick.methodReflects = MethodReflects.Create(this, "Select", i.ToString());
		}
	}

	/// <summary>
	/// Rows past the saved players are emptied; the current player's row is highlighted.
	/// </summary>
	private void UpdateEntries()
	{
		if (PlayerEntries == null)
			SetupEntries();

		for (int i = 0; i < PlayerEntries.Length; i++)
		{
			if (i < GameSave.Players.Count)
			{
				PlayerEntries[i].ChangeText(GameSave.Players[i].playerName);
				if (GameSave.Players[i].playerGUID == GameSave.CurrentPlayerGUID)
					PlayerEntries[i].Select();
				else
					PlayerEntries[i].Unfocus();
			}
			else
			{
				PlayerEntries[i].ChangeText(string.Empty);
				PlayerEntries[i].Empty();
			}
		}
	}
}
