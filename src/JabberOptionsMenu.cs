/*
 * Binds three tk2d scrollbars to music, effects and environment volume. On Start each assigned
 * scrollbar is set from its PlayerPrefs value, with DefaultVolume as the fallback, and then
 * subscribed. Each scroll saves the new value under the same key and passes it to
 * GlobalAudioListener for that slider's channels.
 */
using UnityEngine;

public class JabberOptionsMenu : MonoBehaviour 
{
	public float DefaultVolume = 0.6f;

	/// <summary>
	/// These keys are shared by the reads in Start and the writes in the Adjust methods; renaming
	/// one loses previously saved settings.
	/// </summary>
	public const string MusicVolumeName = "MusicVolume";
	public const string FXVolumeName 	= "FXVolume";
	public const string EnviroVolumeName= "EnviroVolume";

	public tk2dUIScrollbar MusicVolumeReader;
	public tk2dUIScrollbar SoundVolumeReader;
	public tk2dUIScrollbar EnvironmentReader;
	public ShowHide HandidnessCheck;

	public tk2dTextMesh subtitlesTextObj;
	public ToggleText subtitlesText;

	// Use this for initialization
	void Start () 
	{
		if(MusicVolumeReader != null)
		{
			// The value is assigned before the handler is attached, so restoring the saved volume
			// cannot call AdjustMusicVolume.
			MusicVolumeReader.Value = PlayerPrefs.GetFloat(MusicVolumeName, DefaultVolume);
			MusicVolumeReader.OnScroll += AdjustMusicVolume;
		}
		
		if(SoundVolumeReader != null)
		{
			SoundVolumeReader.Value = PlayerPrefs.GetFloat(FXVolumeName, DefaultVolume);
			SoundVolumeReader.OnScroll += AdjustSFXVolume;
		}

		if(EnvironmentReader != null)
		{
			EnvironmentReader.Value = PlayerPrefs.GetFloat(EnviroVolumeName, DefaultVolume);
			EnvironmentReader.OnScroll += AdjustEnviroVolume;
		}
	}

	/// <summary>
	/// Detaches the handlers so the scrollbars stop calling into this menu once it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if(MusicVolumeReader != null)
			MusicVolumeReader.OnScroll -= AdjustMusicVolume;
		if(SoundVolumeReader != null)
			SoundVolumeReader.OnScroll -= AdjustSFXVolume;
		if(EnvironmentReader != null)
			EnvironmentReader.OnScroll -= AdjustEnviroVolume;
	}

	public void AdjustMusicVolume( tk2dUIScrollbar scrollbar )
	{
		PlayerPrefs.SetFloat( MusicVolumeName, scrollbar.Value );
		
		GlobalAudioListener.ChangeVolume( scrollbar.Value, AudioChannels.Music );
	}
	
	public void AdjustSFXVolume( tk2dUIScrollbar scrollbar )
	{
		PlayerPrefs.SetFloat( FXVolumeName, scrollbar.Value );

		// The effects slider also drives the Transition and Movie channels, so one value sets all
		// three.
		GlobalAudioListener.ChangeVolume( scrollbar.Value, AudioChannels.SFX, AudioChannels.Transition, AudioChannels.Movie );
	}

	public void AdjustEnviroVolume( tk2dUIScrollbar scrollbar )
	{
		PlayerPrefs.SetFloat( EnviroVolumeName, scrollbar.Value );
		
		// One environment value sets both environmental channels.
		GlobalAudioListener.ChangeVolume( scrollbar.Value, AudioChannels.Enviromental, AudioChannels.EnviromentalSecond );
	}
}
