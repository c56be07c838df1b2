using System.Collections.Generic;

/// <summary>
/// The current player's states and objectives, read from GameSave (made on first use, re-read by
/// RefreshData when the player, slot or round changes) and saved back on every change; also the
/// running minigame. The inventory itself is read back by InventoryController.
/// </summary>
public class CurrentGameData
{
	public delegate void StateChangeHandler(States_t state, bool added);
	public delegate void ObjectiveChangeHandler(Strings_t objective, bool added);
	public delegate void MinigameChangeHandler(MiniGame minigame, bool added);

	public event StateChangeHandler onStateChange;
	public static event ObjectiveChangeHandler OnObjectiveChange;
	public static event MinigameChangeHandler OnMinigameChange;

	public List<Strings_t> Objectives = new List<Strings_t>();
	public MiniGame m_CurrentMiniGame;

	private List<States_t> States = new List<States_t>();

	private static CurrentGameData _instance = null;

	public static CurrentGameData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CurrentGameData();
				RefreshData();
			}
			return _instance;
		}
	}

	public static MiniGame CurrentMinigame
	{
		get { return instance.m_CurrentMiniGame; }
	}

	public static void RefreshData()
	{
		instance.States = Utils.IntToStates(GameSave.ReadStates());
		instance.Objectives = Utils.IntToStrings(GameSave.ReadObjectives());
	}

	public bool HasState(States_t state)
	{
		return States.Contains(state);
	}

	public void AddState(States_t state)
	{
		if (States.Contains(state))
			return;
		States.Add(state);
		GameSave.WriteStates(Utils.StatesToInt(States));
		if (onStateChange != null)
			onStateChange(state, true);
	}

	public void RemoveState(States_t state)
	{
		if (!States.Remove(state))
			return;
		GameSave.WriteStates(Utils.StatesToInt(States));
		if (onStateChange != null)
			onStateChange(state, false);
	}

	public void AddObjective(Strings_t objective)
	{
		if (objective == Strings_t.NONE || Objectives.Contains(objective))
			return;
		Objectives.Add(objective);
		GameSave.WriteObjectives(Utils.StringsToInt(Objectives));
		if (OnObjectiveChange != null)
			OnObjectiveChange(objective, true);
	}

	public void RemoveObjective(Strings_t objective)
	{
		if (objective == Strings_t.NONE || !Objectives.Remove(objective))
			return;
		GameSave.WriteObjectives(Utils.StringsToInt(Objectives));
		if (OnObjectiveChange != null)
			OnObjectiveChange(objective, false);
	}

	/// <summary>
	/// The previous minigame is reported as removed before the new one is reported as added.
	/// </summary>
	public void SetCurrentMiniGame(MiniGame game)
	{
		MiniGame previous = m_CurrentMiniGame;
		if (previous == game)
			return;
		m_CurrentMiniGame = game;
		if (previous != null && OnMinigameChange != null)
			OnMinigameChange(previous, false);
		if (game != null && OnMinigameChange != null)
			OnMinigameChange(game, true);
	}

	/// <summary>
	/// Saves the whole inventory (items, counts, uses), whichever item changed.
	/// </summary>
	public void NotifyInventoryChanged(Inventory_Items_t item)
	{
		InventoryController controller = InventoryController.instance;
		if (controller == null)
			return;
		List<InventoryItem> items = controller.Inventory;
		int[] ids = new int[items.Count];
		int[] counts = new int[items.Count];
		int[] uses = new int[items.Count];
		for (int i = 0; i < items.Count; i++)
		{
			ids[i] = (int)items[i].Item;
			counts[i] = items[i].Count;
			uses[i] = items[i].NumberOfUses;
		}
		GameSave.WriteInventory(ids, counts, uses);
	}
}
