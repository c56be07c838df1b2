/*
 * Drives a lightning flash by tweening the alpha of this object's tk2d sprite, or of its material
 * colour, and plays a random thunder clip when a flash sequence ends. Update starts one coroutine
 * at a time: delayOver is cleared before each start and only the coroutine's last step sets it
 * again, so sequences never overlap. The strobe and looping flags pick the sequence, and with both
 * true no branch matches and nothing runs. Every fade and wait except the last strobe wait is
 * lengthened by slowItDown.
 */
using UnityEngine;
using System.Collections;
using System;

public class Lightning : MonoBehaviour {

	private float randomDelay;
	private bool delayOver;
	public GameObject theObject;
    public bool strobe;
    public bool looping;
	public float delayMaxTime = 5;
	public float toneItDown = 1;
	public float maxiumumAlpha =1;
    public AudioClip[] Thunder;
    public float slowItDown;
    public float minimumAlpha;

	void Start () {
		// Overwrites any object set in the inspector, so the material fade always tweens this
		// object's own transform.
		theObject = this.gameObject;
		delayOver = true;
		randomDelay = delayMaxTime;
	}
	
	IEnumerator StartDelay(float delayTime)
	{
		// With slowItDown 0 and delayTime 2, the flash rises over 0.05 s, starts fading at 0.15 s,
		// and thunder plays at 2.15 s.
		FadeTo(maxiumumAlpha, 0.05f + slowItDown);
		yield return new WaitForSeconds(0.15f + slowItDown);
		FadeTo(minimumAlpha, 0.25f + slowItDown);
		yield return new WaitForSeconds(delayTime + slowItDown);
        PlaySound();
		delayOver = true;
	}

	IEnumerator LoopingFade() {
		// The fade-in takes half of delayMaxTime but the wait is the full value, so with 5 one
		// cycle lasts 10 s and plays no sound.
		FadeTo(maxiumumAlpha, delayMaxTime/2.0f);
		yield return new WaitForSeconds(delayMaxTime);
		FadeTo(minimumAlpha, delayMaxTime);
		yield return new WaitForSeconds(delayMaxTime);
		delayOver = true;
	}

	/// <summary>
	/// Three quick flashes, each scaled by toneItDown, then thunder after thunderDelay seconds.
	/// </summary>
	IEnumerator Strobe (float thunderDelay) {
		FadeTo(maxiumumAlpha*toneItDown, 0.01f + slowItDown);
		yield return new WaitForSeconds(0.02f + slowItDown);
		FadeTo(minimumAlpha, 0.02f + slowItDown);
		yield return new WaitForSeconds(0.03f + slowItDown);	
		FadeTo(maxiumumAlpha*toneItDown, 0.01f + slowItDown);
		yield return new WaitForSeconds(0.02f + slowItDown);
		FadeTo(minimumAlpha, 0.02f + slowItDown);
		yield return new WaitForSeconds(0.03f + slowItDown);
		FadeTo(maxiumumAlpha*toneItDown, 0.01f + slowItDown);
		yield return new WaitForSeconds(0.05f + slowItDown);
		FadeTo(minimumAlpha, 0.05f + slowItDown);
		yield return new WaitForSeconds(thunderDelay);
        PlaySound();
		delayOver = true;
	}

	void FadeTo(float opacity, float duration)
	{
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if(sprite != null)
		{
			// Only alpha is replaced, so the tint keeps its RGB.
			Color tintColor = sprite.color;
			tintColor.a = opacity;
			Go.to(sprite, duration, new GoTweenConfig().colorProp("color", tintColor));
		}
		else
		{
			Color tintColor = this.renderer.material.color;
			tintColor.a = opacity;
			Go.to(theObject.transform, duration, new GoTweenConfig().materialColor(tintColor));
		}
	}

	void Update () {
		if(delayOver == true && strobe == false && looping == false) 
		{
			delayOver = false;
			// The float overload is used, so the delay can be any value from 0 to delayMaxTime.
			randomDelay = UnityEngine.Random.Range(0,delayMaxTime);
			StartCoroutine(StartDelay(randomDelay));
		} 
		else if(delayOver == true && strobe == true && looping == false) 
		{
			delayOver = false;
			randomDelay = UnityEngine.Random.Range(0,delayMaxTime);
			StartCoroutine(Strobe(randomDelay));
		} 
		else if(delayOver == true && strobe == false && looping == true) 
		{
			delayOver = false;
			StartCoroutine(LoopingFade());
		}
        
	}

    int GetRandomSoundIndex(int MaxIndex)
    {
        return UnityEngine.Random.Range(0,MaxIndex);
    }

    void PlaySound()
    {
        if(Thunder != null && Thunder.Length > 0)
        {
            int soundIndex = GetRandomSoundIndex(Thunder.Length);
            GlobalAudioListener.sfxObject.audio.PlayOneShot(Thunder[soundIndex]);
        }
    }

}
