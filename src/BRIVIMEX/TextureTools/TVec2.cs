namespace BRIVIMEX.TextureTools
{
	/// <summary>
	/// TVec2 is a struct to use as equivalent of Vector2 for 
	/// integer values.
	/// </summary>
	public struct TVec2
	{
		/// <summary>
		/// X componant of the Vector.
		/// </summary>
		public int X;

		/// <summary>
		/// Y componant of the Vector.
		/// </summary>
		public int Y;
	}
}
