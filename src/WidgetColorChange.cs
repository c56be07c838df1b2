/*
 * Begin sets the renderer's material to startColor and tweens that color to endColor over
 * transitionSeconds, with the configured iterations, loop, easing and delay, calling OnComplete
 * when the tween ends.
 */
using UnityEngine;

public class WidgetColorChange : Widget {
	public Color startColor = Color.white;
	public Color endColor = Color.white;
	public float transitionSeconds = 1.0f;
	public int numberOfIterations = -1;
	public GoLoopType loopType;
	public GoEaseType easeType;
	public GoMaterialColorType materialType;
	public float delay = 0f;
	
	public override void Begin()
	{
		base.Begin();
		
		renderer.material.color = startColor;
		Go.to(transform,transitionSeconds,new GoTweenConfig().materialColor(endColor,materialType).setIterations(numberOfIterations,loopType).setEaseType(easeType).onComplete(OnComplete).setDelay(delay));
	}
}
