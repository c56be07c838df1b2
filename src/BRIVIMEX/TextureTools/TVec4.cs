namespace BRIVIMEX.TextureTools
{
	/// <summary>
	/// TVec4 is a struct to use as equivalent of Vector4 for 
	/// integer values.
	/// </summary>
	public struct TVec4
	{
		/// <summary>
		/// X componant of the Vector.
		/// </summary>
		public int X;

		/// <summary>
		/// Y componant of the Vector.
		/// </summary>
		public int Y;

        /// <summary>
        /// Z componant of the Vector.
        /// </summary>
        public int Z;

        /// <summary>
        /// W componant of the Vector.
        /// </summary>
        public int W;
	}
}
