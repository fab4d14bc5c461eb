using System;
using System.Drawing;

using X11;

namespace Xrw {
	public static class GeometryManagerAccess {
		/// <summary>
		/// Stores the widget's position and size, moves and resizes its own window, then lays out its
		/// children, which are placed relative to that window.
		/// </summary>
		public static void SetAssignedGeometry (XrwCore widget, Point position, Size size) {
			widget._assignedPosition = position;
			widget._assignedSize = size;
			if (widget.HasOwnWindow == true) {
				X11lib.XMoveResizeWindow (widget._surface.Display, widget._surface.Window, position.X, position.Y, (uint) Math.Max (1, size.Width), (uint) Math.Max (1, size.Height));
				position = new Point (0, 0);
			}
			widget.CalculateChildLayout (position, size);
		}
	}
}
