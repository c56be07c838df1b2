/*
 * Builds an ordered list of journal pages as ShowHide objects and shows one at a time with a
 * page-number label. Pages are added without duplicates, in this order: pages for StartingStates
 * the player lacks, then CameraImages[0], then one page per saved journal entry in save order.
 * Each saved entry is matched through HintStates to the CameraImages element at the same index.
 * The view opens on the last page. Journal textures are also swapped for French, Spanish or German
 * versions loaded from Resources.
 */
using UnityEngine;
using System.Collections.Generic;

public class JournalPageController : MonoBehaviour
{
	/// <summary>
	/// Index-aligned with CameraImages: StartingStates[i] and HintStates[i] both select
	/// CameraImages[i].
	/// </summary>
	public	States_t[]	StartingStates;
	public	States_t[]	HintStates;
	public	ShowHide[]	CameraImages;
	public	ActionOnHelper CameraAction;
	public	tk2dTextMesh	pageNumberDisplay;
	public	Renderer[]	localizationObjects;

	[HideInInspector]
	public List<ShowHide> OrderedPages = new List<ShowHide>();
	
	[HideInInspector]
	public int currentPageNumber;
	
	public void Start()
	{
		for ( int i = 0 ; i < StartingStates.Length; i++ )
		{
			if( CurrentGameData.instance.HasState(StartingStates[i]) == false )
			{
				AddToOrderedPages( CameraImages[i] );
			}
		}
		
		Localize();
		StartCamera();
	}

	/* The new JournalPage workflow - need to prepare the images beforehand (in the editor) */
	public void StartCamera()
	{
		InventoryController.instance.HideInventory( false );

		int numEntries = GameSave.GetGlobalInt( "JournalEntriesCount", 0 );
		AddToOrderedPages( CameraImages[0] );

		for( int i = 0; i < numEntries; i ++ )
		{
			States_t state = (States_t)GameSave.GetGlobalInt( "JournalEntriesOrder_" + i.ToString(), 0 );

			if( state != States_t.NONE && FindStateInt(state) != -1 )
			{
				// Entries that are NONE or not found in HintStates are skipped, and
				// AddToOrderedPages drops pages already listed.
				AddToOrderedPages( CameraImages[ FindStateInt(state) ] );
			}
		}

		// Example: with ordered pages A, B and C, this shows C and labels it page 3.
		GoToImage( OrderedPages.Count - 1 );
	}

	/* Go to a specific page (not an index into the camera images) */
	public void GoToImage( int pageIndex )
	{
		for ( int i = 0; i < CameraImages.Length; i++)
		{
			if(CameraImages[i] != OrderedPages[pageIndex])
			{
				CameraImages[i].Hide(true,true);
			}
		}

		OrderedPages[pageIndex].Show(true,true);

		currentPageNumber = pageIndex;

		pageNumberDisplay.text = (pageIndex + 1).ToString();
		pageNumberDisplay.Commit();
	}

	public void nextImage()
	{
		// The clamp keeps the index inside the list; at the last page newPage equals
		// currentPageNumber and nothing is redrawn.
		int newPage = Mathf.Clamp( currentPageNumber + 1, 0, OrderedPages.Count - 1 );

		if( newPage != currentPageNumber )
		{
			GoToImage( newPage );
		}
	}
	
	public void prevImage()
	{
		int newPage = Mathf.Clamp( currentPageNumber - 1, 0, OrderedPages.Count - 1 );

		if( newPage != currentPageNumber )
		{
			GoToImage( newPage );
		}
	}

	private void AddToOrderedPages( ShowHide sh )
	{
		if( sh != null && OrderedPages.Contains( sh ) == false )
		{
			OrderedPages.Add( sh );
		}
	}

	private int FindStateInt( States_t state )
	{
		// Returns the last matching index when a state appears more than once, or -1 when it is
		// absent.
		int index = -1;

		for( int i = 0; i < HintStates.Length; i++ )
		{
			if( HintStates[i] == state )
			{
				index = i;
			}
		}

		return index;
	}
	
	public void moveCamera()
	{
		CameraAction.RunAction( gameObject );
	}
	
	public void Localize()
	{
		string language = string.Empty;
		
		if( Utils.IsFrench() == true )
		{
			language = "fr";
		}
		else if(Utils.IsSpanish() == true )
		{
			language = "es";
		}
		else if(Utils.IsGerman() == true )
		{
			language = "de";
		}
		
		if( language != string.Empty )
		{
			// Collects each distinct shared texture once, so each one is looked up and replaced
			// only once.
			List<Texture> orig_textures = new List<Texture>();
			for( int i = 0; i < localizationObjects.Length; i ++ )
			{
				if( orig_textures.Contains( localizationObjects[i].sharedMaterial.mainTexture ) == false )
				{
					orig_textures.Add( localizationObjects[i].sharedMaterial.mainTexture );
				}
			}
			
			foreach( Texture orig_tex in orig_textures )
			{
				Debug.Log("JournalLocalization/"+language+"/"+orig_tex.name+language);
				// Example: a texture named page1 under French loads
				// JournalLocalization/fr/page1fr.
				Texture loc_img = Resources.Load("JournalLocalization/"+language+"/"+orig_tex.name+language, typeof(Texture)) as Texture;
				if( loc_img != null )
				{
					for( int i = 0; i < localizationObjects.Length; i ++ )
					{
						if( localizationObjects[i].sharedMaterial.mainTexture == orig_tex )
						{
							// Assigning to sharedMaterial changes that material for every renderer
							// using it, not only this one.
							localizationObjects[i].sharedMaterial.mainTexture = loc_img;
						}
					}
					
					Resources.UnloadAsset( orig_tex );
				}
			}
		}
	}
}
