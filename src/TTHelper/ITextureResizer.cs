/*
 * Declares resizing a Texture2D to given dimensions, optionally with a caller-supplied kernel
 * taking an int and float.
 */
using UnityEngine;
using System;

namespace TTHelper
{
	public interface ITextureResizer
	{

		Texture2D ExecuteImmediate(Texture2D source, int newWidth, int newHeight);

		Texture2D ExecuteImmediate(Texture2D source, int newWidth, int newHeight, Func<int, float, float> kernel);
	}
}
