namespace Xrw {
	/// <summary>
	/// The direction an arrow points to.
	/// </summary>
	public enum TArrowOrientation {
		XrwLeft,
		XrwUp,
		XrwRight,
		XrwDown
	}
}
