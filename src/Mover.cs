/*
 * Moves its object's local position to a target over duration seconds. ActionsBefore runs when the
 * move starts and ActionsAfter when it arrives. With Toggle, calls to Move alternate between going
 * out and coming back. A move that ends at the original position reverts the actions instead of
 * running them. RelativeMotion treats position as an offset from the current position rather than
 * an absolute target. With Persist set, the moved flag is saved under objGUID and restored in
 * Start.
 */
using UnityEngine;
using System;

public class Mover : MonoBehaviour
{
	public		float			duration;
	
	public		ActionOnHelper			ActionsBefore;	// Add any custom actions that the game object should play
	public		ActionOnHelper			ActionsAfter;	// Add any custom actions that the game object should play
	public		Vector3			position;
	public		bool 			Toggle = false;

	/// <summary>
	/// True once a move toward the target has begun; with Toggle, Move flips it back to false for
	/// the return leg.
	/// </summary>
	public 		bool			bMoved;
	public		bool            UseCurrentPosAsStartPos;
	public		bool			RelativeMotion;

	/// <summary>
	/// Used as the save key, so it must stay unique and unchanged for each mover for its saved
	/// state to be found.
	/// </summary>
	public 		string			objGUID = Guid.NewGuid().ToString();
	public 		bool			Persist = true;
	
	private		bool            bMoving = false;
	private		Vector3			origPosition;
	
	private		float			startTime;
	private		float			endTime;
	private		Vector3			startPos;
	private		Vector3			endPos;
	
	// Use this for initialization
	void Start ()
	{
		if (RelativeMotion)
		{
			// Relative moves always start from wherever the object currently is.
			UseCurrentPosAsStartPos = true;	
		}
		origPosition = gameObject.transform.localPosition;
		
		// A persistent mover restores the moved state WriteMovedState saved.
		bMoved = Persist && GameSave.GetChapterInt(objGUID + "MV") == 1;
		
		if ( bMoved )
		{
			if ( RelativeMotion )
			{
				gameObject.transform.localPosition += position;				
			} else
			{
				gameObject.transform.localPosition = position;
			}
		}
	}
	
	public void Move()
	{
		startTime	= Time.time;
		endTime		= Time.time + duration;
			
		if( Toggle && bMoved )
		{
			startPos	= position;
			
			if(UseCurrentPosAsStartPos)			
				endPos 	= gameObject.transform.localPosition;
			else
				endPos		= origPosition;
			
			// Overrides the endpoints chosen above. Example: from (5,0,0) with offset (2,0,0), the
			// return leg ends at (3,0,0).
			if ( RelativeMotion )
			{
				startPos = gameObject.transform.localPosition;
				endPos = startPos;
				endPos -= position;
			}
			
			bMoved = false;
		}
		else
		{
			
			if(UseCurrentPosAsStartPos)
				startPos 	= gameObject.transform.localPosition;
			else
				startPos	= origPosition;	
			
			endPos		= position;

			if ( RelativeMotion )
			{
				endPos = startPos;
				// Example: from (1,0,0) with position (2,0,0), the move ends at (3,0,0).
				endPos += position;
			}
			
			bMoved = true;
		}
		
		// Saved when the move starts, not when it finishes.
		if( Persist )
		{
			GameSave.WriteMovedState(objGUID, bMoved);				
		}		
		
		if(ActionsBefore != null)
		{
			// Comparing the end point with origPosition decides whether the actions are reverted
			// or run.
			if ( Toggle && endPos == origPosition )
			{
				ActionsBefore.Revert();
			}
			else
			{
				ActionsBefore.RunAction(gameObject);
			}
		}
		
		// A zero or negative duration jumps straight to the end and runs ActionsAfter in this
		// call; otherwise Update finishes the move.
		if(duration <= 0.0f)
		{
			gameObject.transform.localPosition = endPos;

			if(ActionsAfter != null)
			{
				if ( Toggle && endPos == origPosition )
				{
					ActionsAfter.Revert();
				}
				else
				{
					ActionsAfter.RunAction(gameObject);
				}
			}			
		}		
		else
		{
			bMoving = true;
		}
	}

	public bool IsMoving()
	{
		return bMoving;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if(bMoving) 
	    { 
	      // The first frame at or past endTime snaps exactly to endPos, so the object does not
	      // stop short of it.
	      if(Time.time >= endTime) 
	      {
	        gameObject.transform.localPosition = endPos;          
	        bMoving = false;          
			if(ActionsAfter != null)
			{
				if ( Toggle && endPos == origPosition )
				{
					ActionsAfter.Revert();
				}
				else
				{
					ActionsAfter.RunAction(gameObject);
				}				
				
			}          
	      } 
	      else 
	      { 
	        // Example: with duration 2 and 0.5 seconds elapsed, lerp is 0.25, a quarter of the way
	        // from startPos to endPos.
	        float lerp = (Time.time - startTime)/(endTime-startTime);
	        Vector3 tmp = startPos;
			
	        tmp.x += lerp*(endPos.x - startPos.x);
	        tmp.y += lerp*(endPos.y - startPos.y);
	        tmp.z += lerp*(endPos.z - startPos.z);
	        gameObject.transform.localPosition = tmp;
	      }
	    }
	}
}
