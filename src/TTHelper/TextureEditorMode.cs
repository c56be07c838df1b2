/*
 * Enumerates texture editor modes: default, loading, and editing to resize an image.
 */
namespace TTHelper
{
	public enum TextureEditorMode
	{
		DEFAULT,
		LOAD,
		EDIT_RESIZE_IMAGE
	}
}
