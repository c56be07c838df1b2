/*
 * Minigame settings for RunAction; InstantiatedObject holds the spawned prefab instance.
 */
using System;
using UnityEngine;

[Serializable]
public class MinigameOptions
{
	public MiniGame InstantiateFromPrefab;

	[HideInInspector]
	public MiniGame InstantiatedObject;

	public bool HideCurrentMinigame;

	public GameObject DestroyObject;
}
