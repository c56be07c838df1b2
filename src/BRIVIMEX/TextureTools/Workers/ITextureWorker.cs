/*
 * Declares a texture worker with stepwise Begin, Update and End calls, a one-shot
 * ExecuteImmediate, and a Progress value.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers
{
	public interface ITextureWorker
	{
		void Begin(Texture2D target, BRIVIMEX.TextureTools.TextureInfo info);

		bool Update();

		Texture2D End();

		Texture2D ExecuteImmediate(Texture2D target, BRIVIMEX.TextureTools.TextureInfo info);

		float Progress
		{
			get;
		}
	}
}
