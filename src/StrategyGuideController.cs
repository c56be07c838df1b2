/*
 * Shows a paged strategy guide. Each page has title and body strings, an optional ShowHide, and a
 * set of textures loaded from Resources into side renderers. The current page index is static and
 * saved with each assignment, so it persists across scenes and saves. Paging always goes through
 * GoToPage, which clamps the index, unloads the previous textures and loads the new ones. Side
 * hotspots open the matching texture in a larger picture view.
 */
using UnityEngine;
using System;

public class StrategyGuideController : MonoBehaviour
{
	public string 			BulletPoint 		= string.Empty;

	[Serializable]
	public class StrategyGuidePage
	{
		public ShowHide 			MainShowHide;
		public int[]				Pages;
		public Strings_t			Title;
		public Strings_t  			Body;

	}

	/// <summary>
	/// Starts at -1 (no page). Every assignment is also written to the global save.
	/// </summary>
	public static int _currentPage = -1;
	public static int currentPage
	{
		get{ return _currentPage; }
		set
		{
			_currentPage = value;
			GameSave.SetGlobalInt( "StrategyGuideController_Page", value );
		}
	}

	
	public StrategyGuidePage[]	Pages;
	public string				Folder		= "StrategyGuide";
	public string				AppendToLoad= string.Empty;
	public UnityEngine.Renderer[]SideRenderers;
	public HotSpot[]			SideHotspots;
	public ShowHide				PictureShowHide;
	public ShowHide				DefaultShowHide;
	public tk2dTextMesh 		textBox;
	public tk2dTextMesh 		titleBox;
	public tk2dTextMesh 		pageNumDisplay;
	public tk2dTextMesh 		totalNumDisplay;
	private ShowHide			upsell;
	public int					AddToPageTexture;
	public int					RequiredCharactersInNumber;
	
	void Start() {

		// Resumes at the saved page; the default 0 is the first page.
		int LoadPage = GameSave.GetGlobalInt( "StrategyGuideController_Page", 0 );
		
		GoToPage(LoadPage);

		// Side Hotspots
		for(int i=0; i < SideHotspots.Length; i++)
		{
			// Each hotspot passes its own index as a string, which is parsed to an int, so hotspot
			// i shows side renderer i.
			SideHotspots[i].ActionsOnClick.methodReflects.Add( new MethodReflects(this, "ShowPicture", i.ToString(), MethodReflects.ParseType.Int ) );
		}
	}

	
	void GoToPage(int newPage)
	{
		GoToPage( newPage, true );
	}
	
	/// <summary>
	/// Both indices are clamped first, so out-of-range calls from NextPage or PreviousPage stay on
	/// the end pages. For example, with 5 pages, 7 becomes 4. The old page is torn down only if the
	/// page changes or reload is set.
	/// </summary>
	void GoToPage(int newPage, bool reload)
	{
		currentPage = Mathf.Clamp(currentPage, 0, Pages.Length-1);
		newPage = Mathf.Clamp(newPage, 0, Pages.Length-1);
		
		if(currentPage != newPage || reload)
		{

			if(Pages[currentPage].MainShowHide != null)
				Pages[currentPage].MainShowHide.Hide(false, true);

			for(int i=0; i < SideRenderers.Length; i++)
			{
				if(SideRenderers[i].sharedMaterial.mainTexture != null)
					Resources.UnloadAsset(SideRenderers[i].sharedMaterial.mainTexture);
				SideRenderers[i].gameObject.SetActive(false);
			}

		}
		currentPage = newPage;

		// Assumes SideRenderers has at least as many entries as the page lists images.
		for(int i=0; i < Pages[currentPage].Pages.Length; i++)
		{
			SideRenderers[i].sharedMaterial.mainTexture = LoadTexture(Pages[currentPage].Pages[i]) as Texture;
			SideRenderers[i].gameObject.SetActive(true);
		}

		string Title = StringDictionary.GetString(Pages[currentPage].Title, Actions_t.Look);
		titleBox.text = Title;
		titleBox.Commit();

		string Instructions = StringDictionary.GetString(Pages[currentPage].Body, Actions_t.Look);
		// "@" in the body becomes BulletPoint, and "//n" is shortened to "/n".
		Instructions = Instructions.Replace("@", BulletPoint).Replace("//n", "/n");
		textBox.text = Instructions;
		textBox.Commit();
		

		if(Pages[currentPage].MainShowHide != null)
		{
			Pages[currentPage].MainShowHide.Show();
			if(DefaultShowHide != null)
				DefaultShowHide.Hide();
		}
		else if(DefaultShowHide != null)
		{
			Debug.Log(DefaultShowHide);
			DefaultShowHide.Show();
		}

		pageNumDisplay.text = (newPage+1).ToString();
		pageNumDisplay.Commit();
	}


	/// <summary>
	/// Offsets the page number and left-pads it with zeros. For example, page 3 with
	/// AddToPageTexture 1 and RequiredCharactersInNumber 3 gives "004", loaded from
	/// "StrategyGuide/004" with the default Folder and an empty AppendToLoad.
	/// </summary>
	Texture2D LoadTexture(int page = 0)
	{
		string ShowString = (page+AddToPageTexture).ToString();
		
		for(int i=ShowString.Length; i < RequiredCharactersInNumber; i++)
			ShowString = "0"+ShowString;	
		
		return Resources.Load( Folder+"/"+AppendToLoad+ShowString, typeof(Texture2D) ) as Texture2D;
	}

	public void ShowPicture(int i)
	{
		// The picture shares the renderer's material rather than a copy, so it shows whatever
		// texture that page loaded.
		PictureShowHide.renderer.sharedMaterial = SideRenderers[i].sharedMaterial;
		PictureShowHide.Show();
	}
	
	public void NextPage()
	{
		GoToPage(currentPage+1);
	}
	
	public void PreviousPage()
	{
		GoToPage(currentPage-1);
	}
	
	public void OnLoad()
	{
		Debug.Log("OnLoad");
		if(DBGlobal.IsUnlocked)
		{}
	}

	public void GoToPreviousLevel()
	{
		GlobalSceneController.ReturnToPreviousChapter();
	}
}
