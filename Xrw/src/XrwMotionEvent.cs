using X11;

namespace Xrw {
	/// <summary>
	/// An X Motion event handed to a widget; a handler sets Result to 1 when it has handled it.
	/// </summary>
	public class XrwMotionEvent {
		public X11lib.XMotionEvent Event;
		public int Result = 0;

		public XrwMotionEvent (X11lib.XMotionEvent evt) {
			Event = evt;
		}
	}
}
