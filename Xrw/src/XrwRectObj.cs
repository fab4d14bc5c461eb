using System;

namespace Xrw {
	/// <summary>
	/// The base of all widgets: it raises the pointer events that the event loop hands on.
	/// </summary>
	public class XrwRectObj {
		public event Action<XrwRectObj, XrwMotionEvent> Motion;

		public event Action<XrwRectObj, XrwCrossingEvent> Leave;

		public void OnMotion (XrwMotionEvent e) {
			if (Motion != null)
				Motion (this, e);
		}

		public void OnLeave (XrwCrossingEvent e) {
			if (Leave != null)
				Leave (this, e);
		}
	}
}
