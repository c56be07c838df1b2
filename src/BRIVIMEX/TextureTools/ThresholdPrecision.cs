/*
 * Enumerates threshold precision modes: none, light, dark, and blend.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools
{
	public enum ThresholdPrecision
	{
		NONE,
		LIGHT,
		DARK,
		BLEND
	}
}
