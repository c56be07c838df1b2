using UnityEngine;

public class SimplePlayFullscreenMovie : MonoBehaviour 
{	
	public bool autoPlay = true;
	
	public string objGUID = System.Guid.NewGuid().ToString();
	public FullscreenMovieAutoplayType autoplayType;

	public string movieToPlay = "Chapter_01/L21_Manor_Grave/hubIntroStage.mp4";
	public FullScreenMovieScalingMode scaleType;
	public FullScreenMovieControlMode playbackControls = FullScreenMovieControlMode.Hidden;
	
	public ActionOnHelper actionAfterPlay;
	
	void Start()
	{
		if( autoPlay )
		{
			Play();
		}
	}
	
	public void Play()
	{
		// With PlayOnce, the movie plays only while no play flag is saved for this chapter,
		// which defaults to -1. Other types play on every call.
		if( ( autoplayType != FullscreenMovieAutoplayType.PlayOnce ) || ( GameSave.GetChapterInt( objGUID +"_Movie_Played", -1 ) < 0 ) )
		{
			string movieToPlayRightLanguage = movieToPlay;
			string languageExt = Utils.LanguageExtension("");
			
			// The language suffix goes before the extension. For example, "intro.mp4" with "de"
			// becomes "intro_de.mp4", and an empty extension leaves the name unchanged.
			if(languageExt != "")
				languageExt = "_" + languageExt;
			
			movieToPlayRightLanguage = movieToPlayRightLanguage.Replace(".mp4", languageExt + ".mp4");
			
			
			Debug.Log( "Currently Playing Fullscreen Movie" );
			Handheld.PlayFullScreenMovie( movieToPlayRightLanguage, Color.black, playbackControls, scaleType );

			//Since the fullscreen movie has played, we can now mark that it has been played
			GameSave.SetChapterInt(objGUID +"_Movie_Played", 1);
			
			actionAfterPlay.RunAction( gameObject, null );
		}
		else if( autoplayType == FullscreenMovieAutoplayType.PlayOnce )
		{
			// When the movie was already played, the follow-up action still runs so the scene
			// continues.
			actionAfterPlay.RunAction( gameObject, null );
		}
	}
}
