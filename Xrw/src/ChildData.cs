using System.Drawing;

namespace Xrw {
	/// <summary>
	/// A child and the size that the layout works out for it; PreferredSize is changed in place.
	/// </summary>
	public class ChildData {
		public XrwCore Widget;
		public Size PreferredSize;

		public ChildData (XrwCore widget, Size preferredSize) {
			Widget = widget;
			PreferredSize = preferredSize;
		}
	}
}
