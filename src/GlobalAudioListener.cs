/*
 * Keeps one persistent set of AudioSources registered on DBGlobal.audioListener and exposes static
 * helpers that reach them through that registration. The set holds music, three sfx-array slots
 * for effects, transitions and movies, and two environment slots. GetAudioSourceFromChannel maps
 * channels to sources, ChangeVolume scales a 0-1 level by static per-category maxima, and Clear
 * stops and empties sources. Fades run as coroutines on the registered component, one per channel,
 * moving volume by Time.deltaTime each frame, so a fade from 1 to 0 takes about a second.
 * Crossfade chains a fade out, Play and a fade in on one channel.
 */
using UnityEngine;
using System.Collections;

public class GlobalAudioListener : MonoBehaviour
{
    public AudioSource m_musicObject;
    /// <summary>
    /// Indexed by position: 0 is SFX, 1 Transition and 2 Movie, so the array needs at least three
    /// entries.
    /// </summary>
    public AudioSource[] m_sfxObject;

    /// <summary>
    /// Index 0 is Enviromental and 1 is EnviromentalSecond.
    /// </summary>
    public AudioSource[] m_enviromentObject;

    /// <summary>
    /// Ceilings multiplied into every ChangeVolume call. Movie and both environment channels use
    /// MaxEnviroVolume, and Transition uses MaxSFXVolume.
    /// </summary>
    public static float MaxMusicVolume = 1f;
    public static float MaxSFXVolume = 1f;
    public static float MaxEnviroVolume = 1f;
	
    /// <summary>
    /// Reads DBGlobal.audioListener, which loads DBGlobal first if it is not yet present.
    /// </summary>
    public static bool Exists{
        get { return DBGlobal.audioListener != null; }
    }

    public static AudioSource musicObject {
        get { return DBGlobal.audioListener.m_musicObject; }
        set { DBGlobal.audioListener.m_musicObject = value; }
    }

    public static AudioSource sfxObject {
        get { return DBGlobal.audioListener.m_sfxObject[0]; }
        set { DBGlobal.audioListener.m_sfxObject[0] = value; }
    }

    public static AudioSource transObject {
        get { return DBGlobal.audioListener.m_sfxObject[1]; }
        set { DBGlobal.audioListener.m_sfxObject[1] = value; }
    }

    public static AudioSource movieObject {
        get { return DBGlobal.audioListener.m_sfxObject[2]; }
        set { DBGlobal.audioListener.m_sfxObject[2] = value; }
    }

    public static AudioSource enviromentObject {
        get { return DBGlobal.audioListener.m_enviromentObject[0]; }
        set { DBGlobal.audioListener.m_enviromentObject[0] = value; }
    }

    public static AudioSource secondaryEnviromentObject {
        get { return DBGlobal.audioListener.m_enviromentObject[1]; }
        set { DBGlobal.audioListener.m_enviromentObject[1] = value; }
    }

    /// <summary>
    /// The first enabled listener registers itself. If a different one is already registered, this
    /// copy destroys its own GameObject.
    /// </summary>
    void OnEnable()
    {

        if(DBGlobal.audioListener != null && DBGlobal.audioListener != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            DBGlobal.audioListener = this;
        }
    }
	
	/// <summary>
	/// Clears the registration only if it still points here, so a destroyed duplicate does not
	/// unregister the surviving listener.
	/// </summary>
	void OnDisable()
    {
        if(DBGlobal.audioListener == this)
        {
            DBGlobal.audioListener = null;
        }
	}
	

    /// <summary>
    /// Uses the static accessors, so it acts on the sources of whichever listener is registered.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(gameObject);

        if(musicObject.playOnAwake)
            musicObject.Play();
        if(enviromentObject.playOnAwake)
            enviromentObject.Play();
    }

    /// <summary>
    /// Fades the out.
    /// </summary>
    /// <param name='toValue'>
    /// To value.
    /// </param>
    /// <param name='channels'>
    /// The channels. Leave null for default
    /// </param>
    public static void FadeOut(float toValue = 0f, params AudioChannels[] channels)
    {
        DBGlobal.audioListener.FadeOutInternal(toValue, channels);
    }

    public void FadeOutInternal(float toValue = 0f, AudioChannels[] channels = null)
    {
        StartCoroutine(FadeOutRoutine(toValue, channels));
    }

    private IEnumerator FadeOutRoutine(float toValue = 0f, AudioChannels[] channels = null)
    {
		// A null or empty list becomes a single channel with enum value 0.
		if(channels == null || channels.Length == 0)
            channels = new AudioChannels[1];
        
        for(int i = 0; i < channels.Length; i++)
        {
            StartCoroutine(FadeOutRoutine(toValue, channels[i]));
            
        }
        yield break;
    }

    /// <summary>
    /// A channel without a source, such as All, starts from the SFX volume. From 0.8 at 60 fps the
    /// loop takes about 48 frames to pass 0, then makes one final clamped call.
    /// </summary>
    private IEnumerator FadeOutRoutine(float toValue, AudioChannels channel)
    {
		AudioSource Src = GetAudioSourceFromChannel(channel);
		
        float volume = (Src ==  null ? sfxObject : Src).volume;
        while(volume > toValue)
        {
            volume -= Time.deltaTime;
            ChangeVolume(Mathf.Clamp(volume, 0f, 1f), new AudioChannels[]{channel});
            yield return null;
        }

        ChangeVolume(Mathf.Clamp(volume, 0f, 1f), new AudioChannels[]{channel});
        yield return null;
    }

    /// <summary>
    /// Fades the in.
    /// </summary>
    /// <param name='toValue'>
    /// To value.
    /// </param>
    /// <param name='channels'>
    /// The channels. Leave null for default
    /// </param>
    public static void FadeIn(float toValue = 1f, params AudioChannels[] channels)
    {
        DBGlobal.audioListener.FadeInInternal(toValue, channels);
    }

    public void FadeInInternal(float toValue = 1f, AudioChannels[] channels = null)
    {
        StartCoroutine(FadeInRoutine(toValue, channels));

    }
    private IEnumerator FadeInRoutine(float toValue = 0f, AudioChannels[] channels = null)
    {
        if(channels == null || channels.Length == 0)
            channels = new AudioChannels[1];
        
        for(int i = 0; i < channels.Length; i++)
        {
            StartCoroutine(FadeInRoutine(toValue, channels[i]));
        }
        yield break;
    }
    /// <summary>
    /// Starts the music and every environment source that is not playing, whichever channel is
    /// being faded.
    /// </summary>
    private IEnumerator FadeInRoutine(float toValue, AudioChannels channel)
    {

        if(!m_musicObject.isPlaying)
        {
            m_musicObject.Play();
        }

        for(int i = 0; i < m_enviromentObject.Length; i++)
        {
            
            if(!m_enviromentObject[i].isPlaying)
            {
                m_enviromentObject[i].Play();
            }
        }
		
		AudioSource Src = GetAudioSourceFromChannel(channel);
		
        float volume = (Src == null ? sfxObject : Src).volume;

        // Volume is applied before it is raised, so the last in-loop value is below toValue. The
        // call after the loop applies the overshoot, clamped to 1.
        while(volume < toValue)
        {
            ChangeVolume(Mathf.Clamp(volume, 0f, 1f), new AudioChannels[]{channel});
            volume += Time.deltaTime;
            yield return null;
        }

        ChangeVolume(Mathf.Clamp(volume, 0f, 1f), new AudioChannels[]{channel});
        yield return null;
    }

    /// <summary>
    /// Volume 0.5 on SFX with MaxSFXVolume 0.8 sets 0.4. A maximum of 0 is replaced by 0.001,
    /// giving 0.0005 rather than true silence.
    /// </summary>
    public static void ChangeVolume(float volume, params AudioChannels[] channels)
    {
        if(channels == null || channels.Length == 0)
            channels = new AudioChannels[1];
        
        
        float musicVolume = MaxMusicVolume;
        if (musicVolume == 0f)
            musicVolume = .001f;
        float enviroVolume = MaxEnviroVolume;
        if (enviroVolume == 0f)
            enviroVolume = .001f;
        float sfxVolume = MaxSFXVolume;
        if (sfxVolume == 0f)
            sfxVolume = .001f;
        
        foreach(AudioChannels channel in channels)
        {
            // All does not change the music or transition sources here, although Clear does
            // stop them.
            if (channel == AudioChannels.Music)
                musicObject.volume = volume * (musicVolume);
            if (channel == AudioChannels.All || channel == AudioChannels.Movie)
                movieObject.volume = volume * (enviroVolume);
            if (channel == AudioChannels.All || channel == AudioChannels.Enviromental)
                enviromentObject.volume = volume * (enviroVolume);
            if (channel == AudioChannels.All || channel == AudioChannels.EnviromentalSecond)
                secondaryEnviromentObject.volume = volume * (enviroVolume);
            if (channel == AudioChannels.All || channel == AudioChannels.SFX)
                sfxObject.volume = volume * (sfxVolume);
            if (channel == AudioChannels.Transition)
                transObject.volume = volume * (sfxVolume);
        }
		
		
    }

    /// <summary>
    /// A null or empty list becomes one channel with enum value 0. Movie is also set back to not
    /// looping.
    /// </summary>
    public static void Clear(params AudioChannels[] channels)
    {
        if(channels == null || channels.Length == 0)
            channels = new AudioChannels[1];
        foreach(AudioChannels channel in channels)
        {
            if (channel == AudioChannels.Music || channel == AudioChannels.All)
            {
                musicObject.Stop();
                musicObject.clip = null;
    
            }
            if (channel == AudioChannels.Movie || channel == AudioChannels.All)
            {
                movieObject.Stop();
                movieObject.clip = null;
                movieObject.loop = false;
            }

            if (channel == AudioChannels.Enviromental || channel == AudioChannels.All)
            {
                enviromentObject.Stop();
                enviromentObject.clip = null;
            }
            if (channel == AudioChannels.EnviromentalSecond || channel == AudioChannels.All)
            {
                secondaryEnviromentObject.Stop();
                secondaryEnviromentObject.clip = null;
            }
            if (channel == AudioChannels.SFX || channel == AudioChannels.All)
            {
                sfxObject.Stop();
                sfxObject.clip = null;
            }
            if (channel == AudioChannels.Transition || channel == AudioChannels.All)
            {
                transObject.Stop();
                transObject.clip = null;
            }
            
        }
    }

    public static void Play(AudioClip clip, AudioChannels channel = AudioChannels.Music, bool loop = true)
    {
        // Resets the channel to its full volume before playing. Channels with no source, such as
        // All, throw on the next line.
        ChangeVolume(1, new AudioChannels[]{channel});
        
        AudioSource Source = GetAudioSourceFromChannel(channel);
        Source.clip = clip;
        // loop defaults to true, so a call that passes only a clip repeats it.
        Source.loop = loop;
        Source.Play();
        

    }

    /// <summary>
    /// The coroutine runs on the registered persistent listener, and PlayOneShot leaves the
    /// source's own clip in place, so overlapping one-shots can share it. A channel with no source
    /// throws once the delay ends.
    /// </summary>
    public static void PlayOnce(AudioClip clip, AudioChannels channel = AudioChannels.SFX, float Delay = 0.0f)
    {
        DBGlobal.audioListener.StartCoroutine(DBGlobal.audioListener.PlayOnceRoutine(clip, channel, Delay));
    }
    private IEnumerator PlayOnceRoutine(AudioClip clip, AudioChannels channel = AudioChannels.SFX, float Delay = 0.0f)
    {
        if (Delay > 0.0f)
        {
            yield return new WaitForSeconds(Delay);
        }
        GetAudioSourceFromChannel(channel).PlayOneShot(clip);
        yield break;
    }
	
	/// <summary>
	/// All, and any value without a branch, returns null. Only the fade routines fall back to the
	/// SFX source.
	/// </summary>
	public static AudioSource GetAudioSourceFromChannel(AudioChannels channel)
	{
		if(channel == AudioChannels.Enviromental)
		{
			return enviromentObject;
		}
		else if(channel == AudioChannels.EnviromentalSecond)
		{
			return secondaryEnviromentObject;
		}
		else if(channel == AudioChannels.Movie)
		{
			return movieObject;
		}
		else if(channel == AudioChannels.Music)
		{
			return musicObject;
		}
		else if(channel == AudioChannels.SFX)
		{
			return sfxObject;
		}
		else if(channel == AudioChannels.Transition)
		{
			return transObject;
		}
		
		return null;
	}

    /// <summary>
    /// Crossfades the playing music to a new track
    /// </summary>
    /// <param name='Clip'>
    /// Track.
    /// </param>
    /// <param name='FadeOutTime'>
    /// Fade out time.
    /// </param>
    /// <param name='FadeInTime'>
    /// Fade in time.
    /// </param>
    public IEnumerator Crossfade(AudioClip Clip, AudioChannels Channel = AudioChannels.Music, float FadeOutTime = 1f, float FadeInTime = 0f)
    {
        // Crossfade is a public IEnumerator and runs only when passed to StartCoroutine. Only the
        // sign of FadeOutTime and FadeInTime matters: a positive value runs the fixed-speed fade,
        // and zero or less sets the volume at once.
        if (FadeOutTime > 0f)
        {
            yield return StartCoroutine(FadeOutRoutine(0f, Channel));
        }
        else
        {
            ChangeVolume(0f, new AudioChannels[]{Channel});
        }
        Play(Clip, Channel);

        if (FadeInTime > 0f)
        {

            yield return StartCoroutine(FadeInRoutine(1f, Channel));
        }
        else
        {
            ChangeVolume(1f, new AudioChannels[]{Channel});
        }
        yield break;
    }

    /// <summary>
    /// Does nothing while DBGlobal is absent or shutting down. Reset below sets localPosition
    /// rather than the world position.
    /// </summary>
    public static void MoveTo(Vector3 Position)
    {
        if (DBGlobal.Exists && !DBGlobal.ShutdownInitiated)
            DBGlobal.audioListener.transform.position = Position;
    }

    public static void Reset()
    {
        if (DBGlobal.Exists && !DBGlobal.ShutdownInitiated)
            DBGlobal.audioListener.transform.localPosition = Vector3.zero;
    }
}
