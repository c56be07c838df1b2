/*
 * Stores story progress in GameSave as CurrentGameState: 1 main game, 2 epilogue, 3 prologue, 4
 * bonus content, and 0 by default. It runs the matching ActionOnHelper hooks on Start and after
 * each Complete call, so a reloaded scene replays the hooks for the saved state.
 */
using UnityEngine;

public class GameStateController : MonoBehaviour 
{
	public ActionOnHelper OnMainGameComplete;
	public ActionOnHelper OnEpilogueComplete;
	public ActionOnHelper OnPrologueComplete;
	public ActionOnHelper OnBonusContentComplete;
	
	void Start()
	{
		RunActions();
	}
	
	/// <summary>
	/// Any state from 1 up counts as the main game complete. State 3, for example, runs
	/// OnMainGameComplete and then OnPrologueComplete.
	/// </summary>
	public void RunActions()
	{
		int gameState = GameSave.GetInt("CurrentGameState", 0);
		
		//Main Game
		if(gameState >= 1)
		{
			OnMainGameComplete.RunAction(gameObject);
		}

		//Epilogue
		if(gameState == 2)
		{
			OnEpilogueComplete.RunAction(gameObject);
		}
		//Prologue
		else if(gameState == 3)
		{
			OnPrologueComplete.RunAction(gameObject);
		}
		
		//Bonus Content
		else if(gameState == 4)
		{
			OnBonusContentComplete.RunAction(gameObject);
		}
	}
	
	/// <summary>
	/// Writes state 1 even if a later state was stored, then advances CurrentRound and saves it.
	/// </summary>
	public void CompleteMainGame()
	{	
		GameSave.SetInt("CurrentGameState", 1);
		RunActions();

		BFG.LogGameCompleted();
        
		
        GameSave.CurrentRound++;
        GameSave.SetInt("CurrentRound", GameSave.CurrentRound);
	}
	
	public void CompleteEpilogue()
	{       
		GameSave.SetInt("CurrentGameState", 2);
		RunActions();
		
		BFG.LogEvent("Epilogue_Completed");
		GameSave.SetInt("EpilogueCurrentRound", GameSave.GetInt("EpilogueCurrentRound", 0));
	}
	
	/// <summary>
	/// Here the event is logged before the actions run, the reverse of the two methods above.
	/// </summary>
	public void CompletePrologue()
	{
		GameSave.SetInt("CurrentGameState", 3);
		
		BFG.LogEvent("Prologue_Completed");
		RunActions();
	}
	
	public void CompleteBonusContent()
	{
		GameSave.SetInt("CurrentGameState", 4);
		
		BFG.LogEvent("BonusContent_Completed");
		RunActions();
	}
}
