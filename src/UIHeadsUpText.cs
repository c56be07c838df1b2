/*
 * A ShowHide text banner that, when Global, registers itself as DBGameGlobal.headsUpText. ShowText
 * sets the text, plays HUDShowClip and shows the banner. Update then counts duration down and
 * hides it.
 */
using UnityEngine;

public class UIHeadsUpText : ShowHide 
{
	public tk2dTextMesh TextBox;
	public float duration = 5f;

	private float _timer;

	public bool Global = true;

	public AudioClip HUDShowClip;
	
	public static UIHeadsUpText instance
	{
		get { return DBGameGlobal.headsUpText; }
	}
	
	void Start () 
	{	
		if(Global)
		{
			DBGameGlobal.headsUpText = this;
		}
		
		if(TextBox == null)
		{
			TextBox = gameObject.GetComponentInChildren<tk2dTextMesh>();	
		}
		
		TextBox.text = string.Empty;
		TextBox.Commit();
		
		BaseStart();
	}
	
	void Update()
	{
		if(_timer > 0)
		{
			_timer -= Time.deltaTime;
			
			if( _timer <= 0 )
			{					
				Hide();
			}
		}
	}
	
	public void ShowText( string Text )
	{
		// The same text on a banner that is already visible is ignored, so repeated calls do not
		// restart the timer or replay the sound.
		if( Text != TextBox.text || visible == false)
		{	
			TextBox.text = Text;	
			TextBox.Commit();	
			
			if(TextBox.text != string.Empty)
			{
				if(HUDShowClip != null)
				{
					GlobalAudioListener.sfxObject.PlayOneShot(HUDShowClip);	
				}
				
				Show();

			}
			
			// The timer is restarted even for empty text, and that hides the banner once duration
			// runs out.
			_timer = duration;
		}
	}
	
	public void ClearText()
	{
		ShowText(string.Empty);
	}
	
	void OnDestroy()
	{
		// The global is cleared only if it still points here.
		if(DBGameGlobal.headsUpText == this)
			DBGameGlobal.headsUpText = null;
	}
}
