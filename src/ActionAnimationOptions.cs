/*
 * Holds the animation settings that ActionOnHelper.RunAction reads; a -1 in either index field
 * skips that step.
 */
using System;
using UnityEngine;

[Serializable]
public class ActionAnimationOptions
{
	public int PlayAnimation = -1;

	public int PlayAnimatedSequence = -1;
	
	public tk2dAnimatedSprite[] AdditionalSprites;

	public SwitchExtention SwitchExt;

	public Animation[] PlayOtherAnimation;

	public string[] OtherAnimName;

	public ManagedSpriteEntry SwitchSprite = new ManagedSpriteEntry();
}
