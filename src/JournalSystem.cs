/*
 * Shows a journal of pages whose entries unlock as game states are gained, and keeps the open page
 * in a global save value. Start picks the page set, restores the saved page and hides everything.
 * Next, Previous and GoToPage pick a valid page, save it and call OnShow, which hides the HUD,
 * sets up the camera and shows the page; OnHide reverses that. A state-change event can move the
 * saved page to the one that just gained an entry.
 */
using UnityEngine;

public class JournalSystem : MonoBehaviour
{
	public JournalPage[]	Pages;

	public ShowHide OtherContent;

	public bool StartOnLatestPage = true;
	public bool CameraEnabledBool = true;

	public GameObject[] DisableOnCE;
	public GameObject[] EnableOnCE;

	public JournalPage[] PagesCE;
	
	public ActionOnHelper OnNewPage;
	public ActionOnHelper OnReadPage;

	[HideInInspector]
	public int CurrentPage;
	[HideInInspector]
	public int PreviousPage;
	
	void Start()
	{
		// In the epilogue save, an alternate page set and object states replace the normal ones.
		if (GameSave.SubSave == "Epilogue"){
			for (int j = 0; j < DisableOnCE.Length; j++){
				DisableOnCE[j].SetActive(false);
			}
			for (int j = 0; j < EnableOnCE.Length; j++){
				EnableOnCE[j].SetActive(true);
			}
			Pages = PagesCE;
		}

		for (int i = 0; i < Pages.Length; i++)
		{
			for (int j = 0; j < Pages[i].Entries.Length; j++)
			{
				// Every entry object is activated here; after that, visibility is driven only by
				// the Show and Hide calls.
				Pages[i].Entries[j].EntryContent.gameObject.SetActive(true);
			}
		}
		
		CurrentPage = GameSave.GetGlobalInt("JournalPage", CurrentPage);
		PreviousPage = CurrentPage;
		OnHide();
	}
	

	public virtual void Next()
	{
		PreviousPage = CurrentPage;
		
		// Scans forward to the first valid page. For example, from page 1, with page 2 locked and
		// page 3 valid, it lands on 3. If no later page is valid, it returns before saving or
		// showing.
		for (int i =  CurrentPage+1; i < Pages.Length; ++i)
		{
			CurrentPage = i;
			
			if (Pages[CurrentPage].IsValid)
			{
				break;
			}
			
			if (i == Pages.Length-1)
			{
				return;
			}
		}
		
		GameSave.SetGlobalInt("JournalPage", CurrentPage);

				
		if (CurrentPage != PreviousPage)
		{
			OnShow();
		}
	}
	

	public virtual void Previous()
	{
		PreviousPage = CurrentPage;

		// Mirrors Next, scanning backward; reaching page 0 without a valid page returns without
		// saving.
		for (int i =  CurrentPage-1; i >= 0; --i)
		{
			CurrentPage = i;
			
			if (Pages[CurrentPage].IsValid)
			{
				break;
			}
			
			if (i == 0)
			{
				return;
			}
		}


		GameSave.SetGlobalInt("JournalPage", CurrentPage);

				
		if (CurrentPage != PreviousPage)
		{
			OnShow();
		}
	}

	public virtual void GoToPage(int NewPage){
		if (!Pages[NewPage].IsValid)
		{
			return;
		}
		
		PreviousPage = CurrentPage;
		CurrentPage = Mathf.Clamp(NewPage, 0, Pages.Length-1);
		GameSave.SetGlobalInt ("JournalPage", CurrentPage);
		OnShow();
	}
	
	public virtual void OnShow()
	{
		DBGameGlobal.GetGlobal("HeadsUpDisplay").GetComponent<ShowHide>().Hide(false, true);
		if (CameraControls.instance != null)
		{
			// Remembers whether the camera was enabled so OnHide can disable it again, and enables
			// it for the journal if it was off.
			CameraEnabledBool = CameraControls.instance.IsEnabled();
			CameraControls.instance.Reset();
			if (!CameraEnabledBool)
			{
				CameraControls.instance.Enable();
			}
		}
		
		if (ShowHide.CurrentVignette != null)
		{
			ShowHide.CurrentVignette.Hide(false, true);
		}
		
		if (OtherContent != null && !OtherContent.visible)
		{
			OtherContent.Show();
		}
		
		for (int i = 0; i < Pages.Length; i++)
		{
			// Pages other than the old and new ones are hidden at once; only the old page fades
			// out.
			if (i != PreviousPage && i != CurrentPage)
			{
				Pages[i].Hide(false);			
			}
		}
		
		PreviousPage = Mathf.Clamp(PreviousPage, 0, Pages.Length-1);
		Pages[PreviousPage].Hide(true);
		
		CurrentPage = Mathf.Clamp(CurrentPage, 0, Pages.Length-1);
		
		// Shows the latest valid page at or before the current one. If none is valid, nothing is
		// shown and OnReadPage does not run.
		for (int i = CurrentPage; i >= 0; --i)
		{
			if (Pages[i].IsValid)
			{
				Pages[i].Show(true);
				OnReadPage.RunAction(gameObject);
				return;
			}
		}
	}
	
	public virtual void OnHide()
	{
		DBGameGlobal.GetGlobal("HeadsUpDisplay").GetComponent<ShowHide>().Show(false, true);
		if (CameraControls.instance != null)
		{
			CameraControls.instance.Reset();
		}
		
		if (OtherContent != null && OtherContent.visible)
		{
			OtherContent.Hide();
		}
		
		for (int i = 0; i < Pages.Length; i++)
		{
			Pages[i].Hide(false);
		}

		// Restores the camera's disabled state recorded by the last OnShow. CameraEnabledBool
		// starts true, so without an OnShow the camera is left as it is.
		if (CameraControls.instance != null && !CameraEnabledBool)
		{
			CameraControls.instance.Disable();
		}
		
	}
	
	void OnEnable()
	{
		if (CurrentGameData.instance != null)
		{
			CurrentGameData.instance.onStateChange += OnStateChange;
		}
	}
	
	void OnDisable()
	{
		if (CurrentGameData.instance != null)
		{
			CurrentGameData.instance.onStateChange -= OnStateChange;
		}
	}
	
	void OnStateChange(States_t stateThatChanged, bool added)
	{
		// Only gained states matter. When StartOnLatestPage is set, the first page with an entry
		// needing that state becomes the saved page, and OnNewPage runs once either way.
		if (added)
		{
			for (int i = 0; i < Pages.Length; i++)
			{
				for (int j = 0; j < Pages[i].Entries.Length; j++)
				{
					if (Pages[i].Entries[j].RequiredState == stateThatChanged)
					{
						if (StartOnLatestPage)
						{
							PreviousPage = CurrentPage;
							CurrentPage = Mathf.Clamp(i, 0, Pages.Length-1);
							GameSave.SetGlobalInt("JournalPage", CurrentPage);
						}
						
						OnNewPage.RunAction(gameObject);
						return;
					}
				}
			}
		}
	}
}

[System.Serializable]
public class JournalPage
{
	public JournalEntry[] Entries;
	public ShowHide[] ShowContent;
	public ShowHide[] HideContent;
	
	public bool IsValid
	{
		// A page is valid if any of its entries is, so a page with no entries is never valid.
		get
		{
			for (int i = 0; i < Entries.Length; i++)
			{
				if (Entries[i].IsValid)
					return true;
			}
			return false;
		}
	}
	
	public void Show(bool interpolate=true)
	{
		for (int i = 0; i < Entries.Length; i++)
		{
			if (Entries[i].IsValid)
			{
				Entries[i].Show(interpolate);			
			}
		}
		
		// ShowContent and HideContent are toggled in opposite directions, and Hide below inverts
		// both.
		for (int i = 0; i < ShowContent.Length; i++)
		{
			ShowContent[i].Show(false, true);
		}
		
		for (int i = 0; i < HideContent.Length; i++)
		{
			HideContent[i].Hide(false, true);
		}
	}
	
	public void Hide(bool interpolate=false)
	{
		for (int i = 0; i < Entries.Length; i++)
		{
			Entries[i].Hide(interpolate);			
		}
		
		for (int i = 0; i < ShowContent.Length; i++)
		{
			ShowContent[i].Hide(false, true);			
		}
		
		for (int i = 0; i < HideContent.Length; i++)
		{
			HideContent[i].Show(false, true);
		}
	}
}

[System.Serializable]
public class JournalEntry
{
	public ShowHide EntryContent;
	public States_t RequiredState;
	
	public bool IsValid
	{
		get
		{
			// NONE marks an entry that is always unlocked.
			return (RequiredState == States_t.NONE || CurrentGameData.instance.HasState(RequiredState));
		}
	}
	
	public float Duration
	{
		get
		{
			return 1.0f;
		}
	}
	
	public void Show(bool interpolate)
	{
		if (EntryContent != null)
		{
			EntryContent.Show(interpolate, true);
		}
	}
	
	public void Hide(bool interpolate)
	{
		if (EntryContent != null)
		{
			EntryContent.Hide(interpolate, true);
		}
	}
}
