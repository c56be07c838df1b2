/*
 * Runs only the first action whose condition holds, scanning ConditionalActions from the last
 * entry back so later entries win. Returning false once one runs stops HotSpot.OnInput before
 * EnabledWhen and ActionsOnClick.
 */
using UnityEngine;
using System;

public class ConditionalHotspot : HotSpot{
    public ConditionalActionOnHelper[] ConditionalActions;
    
    public void RunConditionalAction(){
        InitialClickAction(new FGEvent());
    }
    
    public override bool InitialClickAction(FGEvent message){
            Debug.Log("Running Conditional " + gameObject + " - " + ConditionalActions.Length);
        for(var x = ConditionalActions.Length - 1; x >= 0; --x){
            if(ConditionalActions[x].Condition.CheckConditions()){
                ConditionalActions[x].Action.RunAction(gameObject, null);
				return false;
            }
        }
		return true;
    }
}

[Serializable]
public class ConditionalActionOnHelper{
    public ConditionHelper Condition;
    public ActionOnHelper Action;
}
