/*
 * Plays the journal book animation and records journal entries. Any added game state at or above
 * RESTORE_BOOKPAGE_0 plays the book and marks it open for the chapter. That state is also appended
 * to a global ordered entry list. After a scene load, the book plays again if that chapter flag is
 * still set; running the after-play actions clears the flag.
 */
using UnityEngine;

public class JournalController : MonoBehaviour
{
	public	tk2dAnimatedSprite Book;
	private bool hasAnimated = false;
	private bool runAfterAnimation = false;
	private bool reverse = false;
	public	ShowHide						TheBookSH;
	public	ActionOnHelper					ActionsAfterPlay;
	public	ActionOnHelper					ActionsBeforeRewind;

	void Start()
	{
		CurrentGameData.instance.onStateChange += ListenForStateChange;
		GlobalSceneController.OnSceneLoadEvent += LoadJournal;
	}

	void LoadJournal()
	{
		// Unsubscribes itself, so the saved flag is checked only on the first scene load after
		// Start.
		GlobalSceneController.OnSceneLoadEvent -= LoadJournal;

		if( GameSave.GetChapterInt("CASE_REPORT_BOOK_OPEN", 0) == 1 )
		{
			Play();
		}
	}

	void ListenForStateChange( States_t stateThatChanged, bool added )
	{
		if( added == true && stateThatChanged >= States_t.RESTORE_BOOKPAGE_0 )
		{
			Play();

			GameSave.SetChapterInt( "CASE_REPORT_BOOK_OPEN", 1 );

			int numEntries = GameSave.GetGlobalInt( "JournalEntriesCount", 0 );

			GameSave.SetGlobalInt( "JournalEntriesCount", numEntries + 1 );
			// Example: with two entries saved, the new state is stored as JournalEntriesOrder_2
			// and the count becomes 3.
			GameSave.SetGlobalInt( "JournalEntriesOrder_" + numEntries.ToString(), (int)stateThatChanged );
		}
	}

	void Update()
	{
		// Waits until the book animation has stopped before running the after-play actions.
		if( runAfterAnimation == true && Book.Playing == false )
		{
			runAfterAnimation = false;
			Run();
		}
	}

	/* encapsulation of the ActionsAfterPlay */
	public void Run()
	{
		GameSave.SetChapterInt( "CASE_REPORT_BOOK_OPEN", 0 );
		ActionsAfterPlay.RunAction( gameObject );
	}


	/* Use this if you can't decide, and this will play or rewind the animations as needed */
	public void ShowHideIt()
	{
		// After the book has played once, later calls run the after-play actions at once.
		// Otherwise the book plays and Update runs the actions when it stops.
		if( this.hasAnimated == true )
		{
			this.Run();
		}
		else
		{
			this.runAfterAnimation = true;
			if (this.reverse == true)
			{
				this.Rewind();
			}
			else
			{
				this.Play();
			}
		}
	}

	/* actually play the book opening animation */ 
	public void Play()
	{
		Book.Play(0.0f);
		this.hasAnimated = true;
	}
	
	public void Rewind()
	{
		Book.Play(0.0f);
		this.hasAnimated = true;
	}

	public void LoadPreviousChapter()
	{
		GlobalSceneController.ReturnToPreviousChapter();
	}
}
