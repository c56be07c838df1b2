using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide hint look and the global hints, held by DBGameGlobal. DefaultHintString is what
/// HintNav says when nothing else is left to point at; actions change it during play.
/// </summary>
[System.Serializable]
public class HintSettings
{
	public AudioClip HintSound;
	public ParticleSystem HOParticle;
	public ParticleSystem HintParticle;
	public float HintAnimationDuration = 1f;
	public float HintHangDuration = 1f;
	public bool ScrollThroughSceneHints;

	public List<GlobalHint> OtherHints = new List<GlobalHint>();
	public List<Strings_t> DefaultHintString = new List<Strings_t>();

	public void ChangeString(Strings_t String)
	{
		DefaultHintString.Clear();
		DefaultHintString.Add(String);
	}

	public void AddStrings(Strings_t[] Strings)
	{
		foreach (Strings_t String in Strings)
		{
			if (!DefaultHintString.Contains(String))
				DefaultHintString.Add(String);
		}
	}

	public void RemoveStrings(Strings_t[] Strings)
	{
		foreach (Strings_t String in Strings)
			DefaultHintString.Remove(String);
	}
}
