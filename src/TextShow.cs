/*
 * String and action to display, with an optional explicit text mesh.
 */
using System;

[Serializable]
public class TextShow
{
	public Strings_t String;

	public Actions_t Action;

	public tk2dTextMesh OptionalTarget;
}
