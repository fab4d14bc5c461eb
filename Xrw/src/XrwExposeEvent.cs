using X11;

namespace Xrw {
	/// <summary>
	/// An X Expose event handed to a widget; a handler sets Result to 1 when it has handled it.
	/// </summary>
	public class XrwExposeEvent {
		public X11lib.XExposeEvent Event;
		public int Result = 0;

		public XrwExposeEvent (X11lib.XExposeEvent evt) {
			Event = evt;
		}
	}
}
