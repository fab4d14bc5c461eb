using System.Drawing;

namespace Xrw {
	public static class DrawingExtensions {
		/// <summary>
		/// Stores the size grown by width and height in result.
		/// </summary>
		public static void Add (this Size size, ref Size result, int width, int height) {
			result = new Size (size.Width + width, size.Height + height);
		}

		/// <summary>
		/// Tells whether the point lies in the rectangle grown by epsilon on each side.
		/// </summary>
		public static bool FuzzyContained (this Rectangle rectangle, Point point, Size epsilon) {
			rectangle.Inflate (epsilon);
			return rectangle.Contains (point);
		}

		public static Point Position (this Rectangle rectangle) {
			return rectangle.Location;
		}
	}
}
