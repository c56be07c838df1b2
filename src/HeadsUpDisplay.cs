/*
 * A ShowHide that registers itself as the global "HeadsUpDisplay" while enabled and forwards Show
 * and Hide to each listed element; with OnlyUseElements it moves only the elements and not itself.
 */
using UnityEngine;

public class HeadsUpDisplay : ShowHide 
{
	public ShowHide[] HeadsUpElements;
	public bool OnlyUseElements;

	public static HeadsUpDisplay instance
	{
		get { return DBGameGlobal.GetGlobal("HeadsUpDisplay").GetComponent<HeadsUpDisplay>(); }
	}

	void OnEnable()
	{
		DBGameGlobal.SetGlobal( "HeadsUpDisplay", this );
	}

	void OnDisable()
	{
		// The registration is removed only if it still points here, so disabling an older instance
		// does not remove a newer one that registered over it.
		if( DBGameGlobal.GetGlobal( "HeadsUpDisplay" ) == this )
		{
			DBGameGlobal.RemoveGlobal( "HeadsUpDisplay" );
		}
	}

	public override void Show( bool interpolate, bool runActions )
	{
		if( OnlyUseElements == false )
		{
			base.Show( interpolate, runActions );
		}
		
		for( int i = 0; i < HeadsUpElements.Length; i++ )
		{
			HeadsUpElements[i].Show( interpolate, runActions );
		}
	}

	public override void Hide( bool interpolate, bool runActions )
	{
		if( OnlyUseElements == false )
		{
			base.Hide( interpolate, runActions );
		}
		for( int i = 0; i < HeadsUpElements.Length; i++ )
		{
			HeadsUpElements[i].Hide( interpolate, runActions );
		}
	}
}
