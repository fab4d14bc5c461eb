/*
 * Lists the two directions, horizontal and vertical, that callers choose between.
 */
namespace Xrw {
	public enum TOrientation {
		XrwHorizontalOrientation,
		XrwVerticalOrientation
	}
}
