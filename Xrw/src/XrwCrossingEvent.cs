using X11;

namespace Xrw {
	/// <summary>
	/// An X Crossing event handed to a widget; a handler sets Result to 1 when it has handled it.
	/// </summary>
	public class XrwCrossingEvent {
		public X11lib.XCrossingEvent Event;
		public int Result = 0;

		public XrwCrossingEvent (X11lib.XCrossingEvent evt) {
			Event = evt;
		}
	}
}
