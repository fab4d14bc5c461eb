/*
 * Holds the colours that widgets allocate, given as 8-bit RGB through Color.FromArgb: three grey
 * shades for static backgrounds and three warmer shades for Paner backgrounds, each ranging from
 * light to dark.
 */
using System.Drawing;

namespace Xrw {
	/// <summary>
	/// The colours that widgets allocate for their backgrounds and dividers.
	/// </summary>
	public static class XrwTheme {
		public static Color StaticBackgroundColorLight = Color.FromArgb (0xE8, 0xE8, 0xE8);
		public static Color StaticBackgroundColorMedium = Color.FromArgb (0xD4, 0xD4, 0xD4);
		public static Color StaticBackgroundColorDark = Color.FromArgb (0xA8, 0xA8, 0xA8);

		public static Color PanerBackgroundColorLight = Color.FromArgb (0xF4, 0xF0, 0xE0);
		public static Color PanerBackgroundColorMedium = Color.FromArgb (0xC8, 0xC0, 0xA8);
		public static Color PanerBackgroundColorDark = Color.FromArgb (0x80, 0x78, 0x68);
	}
}
