/*
 * Steps through a row of toggles one at a time. Each Toggle call flips the current toggle, then
 * advances the position and moves the cursor marker; the call that reaches the last toggle runs
 * ActionOnComplete instead of advancing. With Persist set, the position is stored in chapter save
 * data under objGUID and restored in Start.
 */
using UnityEngine;

public class ListOfMultiStateToggles : MonoBehaviour
{
	public bool Persist;
	
	public string objGUID = System.Guid.NewGuid().ToString();

	public MultiStateToggle[] Toggles;

	public int CurrentPosition;

	public GameObject Cursor;

	public Vector3[] CursorPositions;

	public ActionOnHelper ActionOnComplete;

	private void Start()
	{
		if(Persist)
		{
			CurrentPosition = GameSave.GetChapterInt(objGUID, CurrentPosition);
		}
		if (Cursor != null && CurrentPosition < CursorPositions.Length)
		{
			Cursor.transform.localPosition = CursorPositions[CurrentPosition];
		}
	}

	public void Toggle(int toggleIndex)
	{
		Toggles[CurrentPosition].Toggle(toggleIndex);
		// The position never moves past the last toggle, so further calls keep toggling it and
		// rerun ActionOnComplete.
		if (CurrentPosition + 1 == Toggles.Length)
		{
			if (ActionOnComplete != null)
			{
				ActionOnComplete.RunAction(base.gameObject);
			}
		}
		else
		{
			CurrentPosition++;
			
			if(Persist)
			{
				GameSave.SetChapterInt(objGUID, CurrentPosition);
			}
			
			if (Cursor != null && CursorPositions != null && CurrentPosition < CursorPositions.Length)
			{
				Cursor.transform.localPosition = CursorPositions[CurrentPosition];
			}
		}
	}
	
	public void SetCurrentPosition(int index)
	{
		CurrentPosition = index;
		if (Cursor != null && CurrentPosition < CursorPositions.Length)
		{
			Cursor.transform.localPosition = CursorPositions[CurrentPosition];
		}
		if(Persist)
		{
			GameSave.SetChapterInt(objGUID, CurrentPosition);
		}
	}
}
