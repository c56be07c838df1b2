/*
 * Runs the StateExists action at start when the current game data has State.
 */
using UnityEngine;

public class RunActionOnState : MonoBehaviour 
{
	public States_t State;
	public ActionOnHelper StateExists;
	
    void Start()
    {
		if (CurrentGameData.instance.HasState(State))
		{
			StateExists.RunAction(gameObject);
		}
    }
}
