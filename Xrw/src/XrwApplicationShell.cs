using System;
using System.Drawing;

using X11;

namespace Xrw {
	/// <summary>
	/// The top-level window of an application: it opens the display, lays its child out to fill it
	/// and runs the event loop.
	/// </summary>
	public class XrwApplicationShell : XrwCore {
		private IntPtr _deleteWindowAtom;

		public XrwApplicationShell (string title, ref Point assignedPosition, ref Size assignedSize) : base (null, true, ref assignedPosition, ref assignedSize) {
			X11lib.XStoreName (_surface.Display, _surface.Window, title);
			X11lib.XSelectInput (_surface.Display, _surface.Window, X11lib.ExposureMask | X11lib.StructureNotifyMask);
			// Asks the window manager for a WM_DELETE_WINDOW message rather than a kill on close.
			_deleteWindowAtom = X11lib.XInternAtom (_surface.Display, "WM_DELETE_WINDOW", false);
			X11lib.XSetWMProtocols (_surface.Display, _surface.Window, ref _deleteWindowAtom, 1);
		}

		/// <summary>
		/// Lays out and maps the widget tree, then hands each X event to the widget whose window it
		/// names, until the window manager closes the window: then the widget tree is disposed and the
		/// display closed.
		/// </summary>
		public void Run () {
			CalculateChildLayout (new Point (0, 0), _assignedSize);
			Realize ();

			X11lib.XEvent e = new X11lib.XEvent ();
			while (true) {
				X11lib.XNextEvent (_surface.Display, ref e);
				if (e.type == X11lib.ClientMessage && e.ClientMessageData == _deleteWindowAtom) {
					IntPtr display = _surface.Display;
					Dispose ();
					X11lib.XCloseDisplay (display);
					return;
				}
				if (e.type == X11lib.ConfigureNotify && e.window == _surface.Window) {
					_assignedSize = new Size (e.ConfigureWidth, e.ConfigureHeight);
					CalculateChildLayout (new Point (0, 0), _assignedSize);
					continue;
				}

				XrwCore widget = WidgetOfWindow (e.window);
				if (widget == null)
					continue;
				if (e.type == X11lib.Expose)
					widget.OnExpose (new XrwExposeEvent (e.ExposeEvent));
				else if (e.type == X11lib.MotionNotify)
					widget.OnMotion (new XrwMotionEvent (e.MotionEvent));
				else if (e.type == X11lib.LeaveNotify)
					widget.OnLeave (new XrwCrossingEvent (e.CrossingEvent));
			}
		}
	}
}
