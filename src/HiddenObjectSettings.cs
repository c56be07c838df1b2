/*
 * Serializable settings data for hidden-object rounds, with no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// Scene-wide look and feel of the hidden-object rounds, held by DBGameGlobal.
/// </summary>
[System.Serializable]
public class HiddenObjectSettings
{
	public ShowHide TextContainer;
	/// <summary>
	/// Defaults to an empty array rather than null, so code iterating it needs no null check when
	/// nothing is assigned.
	/// </summary>
	public tk2dTextMesh[] TextObjects = new tk2dTextMesh[0];
	public Color TextObjectInactiveColor = Color.gray;
	public GameObject TextObjectStrikethrough;
	public float ShowStrikethroughTime = 1f;
	public tk2dTextMesh GameTitleTextObject;

	public bool HideInventoryBarOnStart;

	public AudioClip WinSound;
	public AudioClip[] PickupSounds = new AudioClip[0];
	public ActionOnHelper SpamAction;

	public Transform PickupAnimateToPosition;
	public float StallTime;
	public float ScaleFactorOnStall = 1.2f;
	public float AnimationTime = 1f;
}
