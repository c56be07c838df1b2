/*
 * Reports visibility from the ShowHide component on the same object. ShowHint only logs a message
 * and ignores its argument.
 */
using UnityEngine;

public class FocusHints : MonoBehaviour
{
	void Update() 
	{
	
	}
	
	public bool IsShowing()
	{	
		ShowHide sh = gameObject.GetComponent<ShowHide>();
		
		return sh.visible;
	}
	
	public void ShowHint( LevelHints level )
	{
		Debug.Log("FocusHint Show Global String");
		return;
	}
}
