/*
 * Holds sound settings: clip, optional playing object, and playlist name.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioOptions
{
	public AudioClip playSound;

	public GameObject audioSource;
	
	public string ChangePlaylist = string.Empty;
}
