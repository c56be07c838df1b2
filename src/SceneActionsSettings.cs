/*
 * Holds the scene-wide switches and string lists that RunAction applies: camera, input and
 * back-button toggles, hint string changes, objective lists, and HUD and inventory bar visibility.
 */
using System;

[Serializable]
public class SceneActionSettings
{
	public ActionOnHelper.DisableEnableSetting CameraControls;
	
	public ActionOnHelper.DisableEnableSetting GlobalInput;

	public ActionOnHelper.DisableEnableSetting BackButton;
	
	public Strings_t ChangeGlobalHintString;
	
	public Strings_t[] AddGlobalHintStrings = new Strings_t[0];
	
	public Strings_t[] RemoveGlobalHintStrings = new Strings_t[0];
	
	public ObjectiveOptions ObjectiveOptions = new ObjectiveOptions();
	
	public ShowHideActionEnum HUDAction = ShowHideActionEnum.None;
	
	public ShowHideActionEnum InventoryBarAction = ShowHideActionEnum.None;
	
	public enum ShowHideActionEnum
	{
		None,
		Show,
		Hide
	};
}

[Serializable]
public class ObjectiveOptions
{
	/// <summary>
	/// Each array starts with one default entry, which RunAction still passes on.
	/// </summary>
	public Strings_t[] ObjectiveToAdd = new Strings_t[1];

	public Strings_t[] ObjectiveToRemove = new Strings_t[1];
}
