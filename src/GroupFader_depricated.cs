/*
 * Fades every child renderer together by keeping one list of FadeIn or FadeOut wrappers per
 * direction, and Update polls them all each frame. When every wrapper in a list reports done, the
 * list is set to null and completion messages are sent through SendMessage. With bFadeLoop, each
 * finished fade starts the opposite fade instead of sending the runtime-registered callbacks. With
 * randomLoop, each fade waits a random delay before it starts.
 */
using System;
using UnityEngine;
using System.Collections;

public class GroupFader_Depricated : MonoBehaviour
{
	/// <summary>
	/// Non-null only while a group fade is running; IsFading checks exactly this.
	/// </summary>
	private ArrayList		fadeOuts;
	private ArrayList		fadeIns;
	
	public float			Duration;
	
	/// <summary>
	/// Message names added at runtime; they are sent to this object only when looping is off.
	/// </summary>
	private		ArrayList	callbackFadeIn;
	public		string		FadeInCompletionMethod;
	
	private		ArrayList	callbackFadeOut;
	public		string		FadeOutCompletionMethod;
	
	public	MonoBehaviour	reflectTo;
	
	public	bool			bFadeLoop;
	
	public float			RandomMinTime = 1.0f;
	public float			RandomMaxTime = 8.0f;
	public 	bool			randomLoop;
	private	bool			bWaitFadeInRandom;
	private bool			bWaitFadeOutRandom;
	
	/// <summary>
	/// Absolute Time.time at which the pending random-loop fade starts; one value serves whichever
	/// wait flag is set.
	/// </summary>
	private float			triggerRandomFadeTime;
						
	// Use this for initialization
	void Awake()  
	{		
		// randomLoop forces bFadeLoop, so the completion handlers keep alternating. A random loop
		// begins with a delayed fade-out, a plain loop with an immediate fade-in.
		if (randomLoop)
		{
			bFadeLoop = true;
		}
		
		if (randomLoop)
		{
			StartFadeOutLoop();
		}
		else if (bFadeLoop)
		{
			FadeIn();
		}
	}
	
	public void AddFadeOutCallback( string cbName )
	{
		if ( callbackFadeOut == null )
		{
			callbackFadeOut = new ArrayList();
		}
		
		callbackFadeOut.Add( cbName );
	}
	
	public void AddFadeInCallback( string cbName )
	{
		if ( callbackFadeIn == null )
		{
			callbackFadeIn = new ArrayList();
		}
		
		callbackFadeIn.Add( cbName );
	}	
		
	public void FadeIn()
	{		
		// A call while a fade-in list already exists does nothing, so a running fade-in is not
		// restarted.
		if ( fadeIns == null )
		{
			Renderer[] renItems = GetComponentsInChildren<Renderer>();
			
			fadeIns = new ArrayList();
			
			foreach( Renderer renItem in renItems )
			{
				FadeIn fadeIn = new FadeIn( renItem.gameObject, Duration );
				
				fadeIns.Add( fadeIn );
			}
		}
	}
	
	public void FadeOut()
	{
		if ( fadeOuts == null )
		{
			Renderer[] renItems = GetComponentsInChildren<Renderer>();
			
			fadeOuts = new ArrayList();
			
			for ( int i = renItems.Length - 1; i >= 0; i-- )
			{
				Renderer renItem = renItems[i];
				
				// Passing false for disable leaves the children active after they become
				// transparent.
				FadeOut fadeOut = new FadeOut( renItem.gameObject, Duration, false );
				
				fadeOuts.Add( fadeOut );
			}			
		}
	}
	
	private void CallFadeInCallbacks()
	{
		// The inspector-named method is sent on every completion, looping or not. It goes to
		// reflectTo when that is set, otherwise to this object.
		if ( FadeInCompletionMethod.Length > 0  )
		{
			if ( reflectTo != null )
			{
				reflectTo.SendMessage( FadeInCompletionMethod );
			}
			else
			{
				gameObject.SendMessage( FadeInCompletionMethod );
			}	
		}
		
		// Looping replaces the registered callbacks, which are sent only when the fade does not
		// loop.
		if ( bFadeLoop )
		{
			StartFadeOutLoop();
		}
		else if ( callbackFadeIn != null )
		{	
			foreach( string cbName in callbackFadeIn )
			{			
				gameObject.SendMessage( cbName );
			}
		}		
		
	}
	
	private void CallFadeOutCallbacks()
	{
		if ( FadeOutCompletionMethod.Length > 0  )
		{
			if ( reflectTo != null )
			{
				reflectTo.SendMessage( FadeOutCompletionMethod );
			}
			else
			{
				gameObject.SendMessage( FadeOutCompletionMethod );
			}			
		}
		
		if ( bFadeLoop )
		{
			StartFadeInLoop();
		}
		else if ( callbackFadeOut != null )
		{			
			foreach( string cbName in callbackFadeOut )
			{			
				gameObject.SendMessage( cbName );
			}			
		}		

	}
	
	// Checks if it's doing any form of fading in or fading out
	public bool IsFading()
	{
		if ( fadeIns != null )
		{
			return true;
		}
		
		if ( fadeOuts != null )
		{
			return true;
		}
		
		return false;
	}
	
	private void StartFadeInLoop()
	{
		if ( randomLoop )
		{
			bWaitFadeInRandom = true;
			// With the defaults 1 and 8, the fade-in starts between 1 and 8 seconds from now.
			triggerRandomFadeTime = Time.time + UnityEngine.Random.Range( RandomMinTime, RandomMaxTime );
		}
		else
		{
			FadeIn();
		}
	}
	
	private void StartFadeOutLoop()
	{
		if ( randomLoop )
		{
			bWaitFadeOutRandom = true;
			triggerRandomFadeTime = Time.time + UnityEngine.Random.Range( RandomMinTime, RandomMaxTime );
		}
		else
		{
			FadeOut();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A pending random wait is checked first, and starting its fade returns early, so the fade
		// lists are not polled in that frame.
		if ( bWaitFadeOutRandom )
		{
			if ( triggerRandomFadeTime < Time.time )
			{
				FadeOut();
				
				bWaitFadeOutRandom = false;
				return;
			}
		}
		
		if ( bWaitFadeInRandom )
		{
			if ( triggerRandomFadeTime < Time.time )
			{
				FadeIn();
				
				bWaitFadeInRandom = false;
				return;
			}
		}
		
		bool bCompleted = true;
		
		if ( fadeIns != null )
		{
			foreach( FadeIn fadeIn in fadeIns )
			{
				// Every wrapper is updated even after one reports unfinished, so all of them
				// advance each frame.
				if ( fadeIn.Update() == false )
				{
					bCompleted = false;
				}				
			}

			if( bCompleted == true )
			{
				// Cleared before the callbacks run, so IsFading already reflects the finished fade
				// and a later FadeIn call can build a new list.
				fadeIns = null;
				
				CallFadeInCallbacks();				
			}			
		}		
		
		if ( fadeOuts != null )
		{
			// Reset because the fade-in pass may have left it false. A fade-out list just created
			// by the loop is also polled in this same frame.
			bCompleted = true;
			
			foreach( FadeOut fadeOut in fadeOuts )
			{
				if ( fadeOut.Update() == false )
				{
					bCompleted = false;
				}				
			}

			if( bCompleted == true )
			{
				fadeOuts = null;
				
				CallFadeOutCallbacks();			     
			}
		}
	}
}
