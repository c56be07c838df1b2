/*
 * Plays a list of tutorial step actions in order, one per RunStep call, while the global
 * TutorialsOn save flag is true (TutorialOnDefault until it is set). The step index is saved per
 * chapter under this object's GUID and restored at Start when RememberStep is on, and AutoPlay
 * then runs the next step right away. After a step, tk2d UI and FGSystem input can be switched off
 * for DisableInputAfterStep seconds and turned back on by EnableInput.
 */
using UnityEngine;
using System;

public class TutorialManager : MonoBehaviour
{
	public bool TutorialOnDefault;
	public string objGUID = System.Guid.NewGuid().ToString();

	public ActionOnHelper[] Steps;

	public bool RememberStep;
	public bool AutoPlay = true;
	public float DisableInputAfterStep;

	public static bool TutorialInputOn = true;
	
	private int CurrentStep = 0;
	
	void Start()
	{
		if( RememberStep && IsTutorialsOn() )
		{
			// Restores the saved index; the current value, 0, is the default when nothing is
			// saved.
			CurrentStep = GameSave.GetChapterInt( objGUID + "Current Step", CurrentStep );
			
			if( AutoPlay )
			{
				RunStep();
			}
		}
	}
	
	public void TurnTutorialsOn()
	{
		GameSave.SetGlobalBool( "TutorialsOn", true );
	}

	public void TurnTutorialsOff()
	{
		GameSave.SetGlobalBool( "TutorialsOn", false );
	}
	
	public bool IsTutorialsOn()
	{
		return GameSave.GetGlobalBool( "TutorialsOn", TutorialOnDefault );
	}

	public bool IsTutorialsOff()
	{
		return( GameSave.GetGlobalBool( "TutorialsOn", TutorialOnDefault ) == false );
	}

	public void SetStep( int s )
	{
		CurrentStep = s;
	}
	
	public void RunStep()
	{
		if( IsTutorialsOn() )
		{
			PlayCurrentStep();
		
			// The index advances and is saved even past the last step, where PlayCurrentStep then
			// does nothing.
			CurrentStep++;
		
			GameSave.SetChapterInt( objGUID + "Current Step", CurrentStep );
		}
	}
	
	public void PlayCurrentStep()
	{
		if( IsTutorialsOn() && ( CurrentStep >= 0 ) && ( CurrentStep < Steps.Length ) )
		{
			Debug.Log( "running step" + CurrentStep );
			Steps[ CurrentStep ].RunAction( gameObject, null );
			
			if( DisableInputAfterStep > 0 )
			{
				TutorialInputOn = false;
				FGSystem.enable = false;
				tk2dUIManager.Instance.InputEnabled = false;
				Invoke( "EnableInput", DisableInputAfterStep );
			}
		}
	}

	void EnableInput()
	{
		tk2dUIManager.Instance.InputEnabled = true;
		FGSystem.enable = true;
		TutorialInputOn = true;
	}

	void OnEnable()
	{
		// Setting the static flag on in both OnEnable and OnDisable leaves it on whenever this
		// object is enabled or disabled, even if a pending EnableInput never runs.
		TutorialInputOn = true;
	}

	void OnDisable()
	{
		TutorialInputOn = true;
	}
	
}
