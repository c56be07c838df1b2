/*
 * Moves a sliced-sprite highlight to a world or screen point, fading and shrinking it in, and
 * animating it out before resetting it. Start records the original position, scale, colour and
 * sort order, and the other methods restore these, so Start must run first. The Showing flag stops
 * repeated shows from restarting the intro tween. It also makes a delayed FinishHide do nothing if
 * the pointer was shown again.
 */
using UnityEngine;

public class VignettePointer : MonoBehaviour {
	public Camera ReferenceCamera;
	
	public float FadeTime = 0.5f;
	public float FromScaleAmount = 3.0f;
	public GoEaseType ScaleEaseType = GoEaseType.BackOut;
	public bool LockY = true;
	public bool LockX = false;
	public bool LockZ = false;
	
	public Vector2 ImageSize = new Vector2(512, 512);
	
	tk2dSlicedSprite BaseSprite;
	Vector3 OrigPos;
	Vector3 OrigScale;
	Color OrigColor;
	int OrigSort;
	bool Showing = false;
	
	void Start () {
		BaseSprite = GetComponent<tk2dSlicedSprite>();
		OrigPos = transform.position;
		OrigScale = transform.localScale;
		OrigColor = BaseSprite.color;
		OrigSort = BaseSprite.SortingOrder;
	}
	
	public void ShowAtScreenPoint(Vector3 ScreenPoint) {
		ShowAtPoint(ReferenceCamera.ScreenToWorldPoint(ScreenPoint));
	}
	
	public void SetScale(float XScale, float YScale) {
		// Border fractions are pixel sizes divided by the image size: on a 512-pixel image, 128
		// gives 0.25 on both sides of that axis.
		BaseSprite.SetBorder((XScale / ImageSize.x), (YScale / ImageSize.y), (XScale / ImageSize.x), (YScale / ImageSize.y));
	}
	
	public void SetSort(int Sort = -1) {
		BaseSprite.SortingOrder = Sort == -1 ? OrigSort : Sort;
	}
	
	public void ShowAtPoint(Vector3 WorldPoint) {
		renderer.enabled = true;
		if(!Showing && FadeTime > 0) {
			ClearCoroutines();
			BaseSprite.color = Color.clear;
			transform.localScale = OrigScale * FromScaleAmount;
			Go.to(BaseSprite, FadeTime, new GoTweenConfig().colorProp("color", OrigColor));
			Go.to(transform, FadeTime, new GoTweenConfig().setEaseType(ScaleEaseType).scale(OrigScale));
		}
		
		Showing = true;
		// Locked axes keep the pointer's current coordinate.
		if (LockX) {
			WorldPoint.x = transform.position.x;
		}
		if (LockY) {
			WorldPoint.y = transform.position.y;
		}
		if (LockZ) {
			WorldPoint.z = transform.position.z;
		}
		transform.position = WorldPoint;
	}
	
	public void Hide() {
		if(!Showing) {
			return;
		}
		Showing = false;
		if(FadeTime > 0) {
			ClearCoroutines();
			Go.to(BaseSprite, FadeTime, new GoTweenConfig().colorProp("color", Color.clear).setId(1011));
			Go.to(transform, FadeTime, new GoTweenConfig().scale(OrigScale).setId(1012));
		}
		// The reset is scheduled 0.5 seconds later, whatever FadeTime is.
		Invoke("FinishHide", 0.5f);
	}
	
	void ClearCoroutines() {
		Go.killAllTweensWithTarget(BaseSprite);
		Go.killAllTweensWithTarget(transform);
		CancelInvoke("FinishHide");
	}
	
	void FinishHide() {
		if(!Showing) {
			transform.position = OrigPos;
			transform.localScale = OrigScale;
			renderer.enabled = false;
		}
	}
}
