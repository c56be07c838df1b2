using UnityEngine;

/// <summary>
/// Plays the tracks of a named playlist one after another on GlobalAudioListener's Music channel.
/// The switch to the next track is an Invoke, so CancelInvoke (which GlobalSceneController invokes
/// by name when entering a non-managed scene) stops the jukebox, and Play starts it again.
/// </summary>
public class Jukebox : MonoBehaviour
{
	[System.Serializable]
	public class Playlist
	{
		public string Name = string.Empty;
		public AudioClip[] Tracks = new AudioClip[0];
	}

	public Playlist[] Playlists = new Playlist[0];

	public static Jukebox instance = null;

	int currentPlaylist = 0;
	int currentTrack = 0;

	public bool IsPlaying
	{
		get { return IsInvoking("NextTrack"); }
	}

	void Awake()
	{
		// The first jukebox stays; a later copy removes itself.
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// An unknown name, or the playlist already chosen, changes nothing; a new one starts from its
	/// first track at the next Play or track change.
	/// </summary>
	public void SetPlaylist(string name)
	{
		for (int i = 0; i < Playlists.Length; i++)
		{
			if (Playlists[i].Name == name && i != currentPlaylist)
			{
				currentPlaylist = i;
				currentTrack = -1;
			}
		}
	}

	public void Play()
	{
		CancelInvoke("NextTrack");
		if (currentPlaylist >= Playlists.Length || Playlists[currentPlaylist].Tracks.Length == 0)
			return;
		AudioClip[] tracks = Playlists[currentPlaylist].Tracks;
		currentTrack = Mathf.Clamp(currentTrack, 0, tracks.Length - 1);
		GlobalAudioListener.Play(tracks[currentTrack], AudioChannels.Music, false);
		Invoke("NextTrack", tracks[currentTrack].length);
	}

	public void NextTrack()
	{
		if (currentPlaylist < Playlists.Length && Playlists[currentPlaylist].Tracks.Length > 0)
			currentTrack = (currentTrack + 1) % Playlists[currentPlaylist].Tracks.Length;
		Play();
	}
}
