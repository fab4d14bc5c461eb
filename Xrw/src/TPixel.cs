namespace X11 {
	/// <summary>
	/// An X pixel value, Xlib's unsigned long.
	/// </summary>
	public struct TPixel {
		public ulong Value;

		public TPixel (ulong value) {
			Value = value;
		}
	}
}
