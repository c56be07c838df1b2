using UnityEngine;

/// <summary>
/// A chapter (parent) scene's controller: names the child scene the chapter starts in when nothing
/// is saved, and fades the screen in when GlobalSceneController has finished loading.
/// </summary>
public class ChapterController : MonoBehaviour
{
	public string StartingScene = string.Empty;
	public ShowHide ScreenCover;

	public static ChapterController instance = null;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Hides the cover in front of the loaded scene.
	/// </summary>
	public void FadeScreenIn()
	{
		if (ScreenCover != null)
			ScreenCover.Hide();
	}
}
