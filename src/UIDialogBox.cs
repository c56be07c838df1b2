/*
 * Shows a text message in a ShowHide box for ShowSeconds and then hides it; the static ShowText
 * falls back to the global heads-up text when no box is given.
 */
using UnityEngine;

public class UIDialogBox : MonoBehaviour 
{
	public float ShowSeconds = 5f;
	
	private bool m_currentlyShowing = false;
	
	private ShowHide m_showHide;
	private tk2dTextMesh m_textObj;

	void Start () 
	{
		m_showHide = GetComponent<ShowHide>();
		m_textObj = GetComponentInChildren<tk2dTextMesh>();
	}
	
	public void ShowObjText( string s )
	{					
		// Empty text, and any message sent while one is already showing, is dropped rather than
		// queued.
		if( s.Length == 0 || m_currentlyShowing )
		{
			return;	
		}
		
		m_textObj.text = s;
		m_textObj.Commit();
			
		m_currentlyShowing = true;
		
		if( m_showHide.visible == false )
		{
			m_showHide.Show( true, true );
		}

		// A negative ShowSeconds schedules the hide at infinity, so the box stays up until
		// HideText is called.
		Invoke( "HideText", ShowSeconds < 0 ? Mathf.Infinity : ShowSeconds );
	}

	public void HideText()
	{
		CancelInvoke( "HideText" );
		m_showHide.Hide( true, true );	
		m_currentlyShowing = false;
	}
	
	public static void ShowText( string s, UIDialogBox theBox = null )
	{
		if( theBox == null )
		{
			UIHeadsUpText.instance.ShowText( s );
		}
		else
		{
			theBox.ShowObjText( s );
		}
	}
}
