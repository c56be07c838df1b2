/*
 * Enumerates texture interpolation modes: Lanczos, HQ2x, HQ4x, and a smoothed HQ4x variant.
 */
namespace BRIVIMEX.TextureTools
{
	public enum TextureInterpolationMode
	{
		LANCZOS,
		HQ2X,
		HQ4X,
		HQ4X_SMOOTH
	}
}
