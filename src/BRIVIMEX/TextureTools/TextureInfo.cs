/*
 * An empty class: it has no fields, methods or other members.
 */
namespace BRIVIMEX.TextureTools
{
	public class TextureInfo
	{
	}
}
