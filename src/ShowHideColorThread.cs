/*
 * Fades a renderer's material color between the color it had at construction and the ShowHide's
 * HideColor. Setting t clamps it to 0..1 and applies the lerp at once. For a show the color runs
 * from HideColor to the cached color, and for a hide it runs the other way; hiding at t 0.5 gives
 * the midpoint.
 */
using UnityEngine;

public class ShowHideColorThread : ShowHidePropertyThread
{
	private Renderer renderer;

	private ShowHide showHide;

	private bool show;

	public Color cacheColor;

	public float t_value;

	public Color originalColor
	{
		get
		{
			return (!show) ? cacheColor : showHide.HideColor;
		}
	}

	public Color newColor
	{
		get
		{
			return (!show) ? showHide.HideColor : cacheColor;
		}
	}

	public ShowHideColorThread(GameObject gameObject, ShowHide showHide, bool show)
	{
		renderer = gameObject.renderer;
		this.showHide = showHide;
		this.show = show;
		cacheColor = renderer.material.color;
	}

	/// <summary>
	/// Only fade-type reveals on a renderer whose material has _Color qualify.
	/// </summary>
	public new static bool Valid(GameObject gameObject, ShowHideProperties properties)
	{
		return (properties.reveal == ShowHideRevealType.Fade || properties.reveal == ShowHideRevealType.FadeShrink || properties.reveal == ShowHideRevealType.FadeSlide || properties.reveal == ShowHideRevealType.SlowFade) && gameObject.renderer != null && gameObject.renderer.material != null && gameObject.renderer.material.HasProperty("_Color");
	}

	public float t
	{
		get
		{
			return t_value;
		}
		set
		{
			t_value = Mathf.Clamp(value, 0f, 1f);
			renderer.material.color = Color.Lerp(originalColor, newColor, t_value);
		}
	}

	public bool valid
	{
		get
		{
			return renderer != null;
		}
	}

	public GameObject target
	{
		get
		{
			return renderer.gameObject;
		}
	}
}
