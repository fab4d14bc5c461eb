using System;
using System.Collections.Generic;
using System.Drawing;

using X11;

namespace Xrw {
	/// <summary>
	/// A widget with an X window of its own, or drawing on its parent's window.
	/// </summary>
	public class XrwCore : XrwRectObj, IDisposable {
		protected internal (IntPtr Display, IntPtr Window) _surface;
		protected IntPtr _gc;

		protected TPixel _backgroundColorLight;
		protected TPixel _backgroundColorMedium;
		protected TPixel _backgroundColorDark;

		protected List<XrwCore> _children = new List<XrwCore> ();

		protected bool _hasOwnWindow;
		protected bool _realized = false;
		protected bool _disposed = false;

		protected internal Point _assignedPosition;
		protected internal Size _assignedSize;

		protected bool _expandToAvailableWidth = false;
		protected bool _expandToAvailableHeight = false;
		protected bool _expandToMaxSiblingWidth = false;
		protected bool _expandToMaxSiblingHeight = false;

		protected int _frameWidth = 0;
		protected int _borderWidth = 0;
		protected int _horzSpacing = 0;
		protected int _vertSpacing = 0;
		protected Size _fixedSize = new Size (0, 0);

		public event Action<XrwCore, XrwCore> ChildAdded;

		/// <summary>
		/// A widget without a parent is a top-level one and opens the display that DISPLAY names.
		/// Positions are relative to the parent's window.
		/// </summary>
		public XrwCore (XrwCore parent, bool hasOwnWindow, ref Point assignedPosition, ref Size assignedSize) {
			_hasOwnWindow = hasOwnWindow;
			_assignedPosition = assignedPosition;
			_assignedSize = assignedSize;

			if (parent != null) {
				_surface = parent._surface;
				_gc = parent._gc;
			}
			else {
				_surface.Display = X11lib.XOpenDisplay (null);
				if (_surface.Display == IntPtr.Zero)
					throw new InvalidOperationException ("Unable to open the X display.");
				_surface.Window = X11lib.XDefaultRootWindow (_surface.Display);
			}

			if (hasOwnWindow == true) {
				_surface.Window = X11lib.XCreateSimpleWindow (_surface.Display, _surface.Window, assignedPosition.X, assignedPosition.Y,
				                                              (uint) Math.Max (1, assignedSize.Width), (uint) Math.Max (1, assignedSize.Height), 0, 0, 0);
				X11lib.XSelectInput (_surface.Display, _surface.Window, X11lib.ExposureMask | X11lib.ButtonPressMask | X11lib.PointerMotionMask | X11lib.LeaveWindowMask);
				_gc = X11lib.XCreateGC (_surface.Display, _surface.Window, 0, IntPtr.Zero);
			}

			_backgroundColorLight = AllocateClosestColor (XrwTheme.StaticBackgroundColorLight);
			_backgroundColorMedium = AllocateClosestColor (XrwTheme.StaticBackgroundColorMedium);
			_backgroundColorDark = AllocateClosestColor (XrwTheme.StaticBackgroundColorDark);
		}

		public virtual void Dispose () {
			DisposeByParent (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Frees the children first, then the own GC and window, once.
		/// </summary>
		protected virtual void DisposeByParent (bool disposing) {
			if (_disposed == false) {
				foreach (XrwCore child in _children)
					child.DisposeByParent (disposing);

				if (_hasOwnWindow == true) {
					X11lib.XFreeGC (_surface.Display, _gc);
					X11lib.XDestroyWindow (_surface.Display, _surface.Window);
				}
				_disposed = true;
			}
		}

		public bool HasOwnWindow {
			get { return _hasOwnWindow; }
		}

		public bool IsRealized {
			get { return _realized; }
		}

		public Point AssignedPosition {
			get { return _assignedPosition; }
		}

		public Size AssignedSize {
			get { return _assignedSize; }
		}

		public bool ExpandToAvailableWidth {
			get { return _expandToAvailableWidth; }
			set { _expandToAvailableWidth = value; }
		}

		public bool ExpandToAvailableHeight {
			get { return _expandToAvailableHeight; }
			set { _expandToAvailableHeight = value; }
		}

		public bool ExpandToMaxSiblingWidth {
			get { return _expandToMaxSiblingWidth; }
			set { _expandToMaxSiblingWidth = value; }
		}

		public bool ExpandToMaxSiblingHeight {
			get { return _expandToMaxSiblingHeight; }
			set { _expandToMaxSiblingHeight = value; }
		}

		/// <summary>
		/// Adds the child and raises ChildAdded; set the child's properties before.
		/// </summary>
		public void AddChild (XrwCore child) {
			_children.Add (child);
			if (ChildAdded != null)
				ChildAdded (this, child);
		}

		/// <summary>
		/// The fixed size where one is set, at least 16x16.
		/// </summary>
		public virtual Size MinimumSize () {
			return new Size (Math.Max (16, _fixedSize.Width), Math.Max (16, _fixedSize.Height));
		}

		public virtual Size PreferredSize () {
			return MinimumSize ();
		}

		/// <summary>
		/// Each child fills the whole area.
		/// </summary>
		public virtual void CalculateChildLayout (Point assignedPosition, Size availableSize) {
			foreach (XrwCore child in _children)
				GeometryManagerAccess.SetAssignedGeometry (child, assignedPosition, availableSize);
		}

		/// <summary>
		/// Maps the windows of the widget tree, the children first.
		/// </summary>
		public void Realize () {
			foreach (XrwCore child in _children)
				child.Realize ();
			if (_hasOwnWindow == true)
				X11lib.XMapWindow (_surface.Display, _surface.Window);
			_realized = true;
		}

		/// <summary>
		/// Fills the widget's area with its background.
		/// </summary>
		public virtual void OnExpose (XrwExposeEvent e) {
			Point origin = (_hasOwnWindow == true ? new Point (0, 0) : _assignedPosition);
			X11lib.XSetForeground (_surface.Display, _gc, _backgroundColorMedium.Value);
			X11lib.XFillRectangle (_surface.Display, _surface.Window, _gc, origin.X, origin.Y, (uint) Math.Max (0, _assignedSize.Width), (uint) Math.Max (0, _assignedSize.Height));
		}

		/// <summary>
		/// Has the X server expose the window again.
		/// </summary>
		public void InvokeRedraw () {
			X11lib.XClearArea (_surface.Display, _surface.Window, 0, 0, 0, 0, true);
		}

		public bool GetWindowAttributes (ref X11lib.XWindowAttributes attributes) {
			return X11lib.XGetWindowAttributes (_surface.Display, _surface.Window, ref attributes) != 0;
		}

		/// <summary>
		/// Allocates the closest colour that the default colormap offers.
		/// </summary>
		protected TPixel AllocateClosestColor (Color color) {
			X11lib.XColor xColor = new X11lib.XColor ();
			xColor.red = (ushort) (color.R * 257);
			xColor.green = (ushort) (color.G * 257);
			xColor.blue = (ushort) (color.B * 257);
			X11lib.XAllocColor (_surface.Display, X11lib.XDefaultColormap (_surface.Display, X11lib.XDefaultScreen (_surface.Display)), ref xColor);
			return new TPixel (xColor.pixel);
		}

		/// <summary>
		/// Fills the area column by column: dark at both edges, through medium, light in the middle.
		/// </summary>
		protected void DrawBackgroundHMirrorGradient (IntPtr display, IntPtr drawable, IntPtr gc, Rectangle area, TPixel dark, TPixel medium, TPixel light) {
			for (int i = 0; i < area.Width; i++) {
				X11lib.XSetForeground (display, gc, MirrorGradientPixel (i, area.Width, dark, medium, light).Value);
				X11lib.XFillRectangle (display, drawable, gc, area.X + i, area.Y, 1, (uint) Math.Max (0, area.Height));
			}
		}

		/// <summary>
		/// Fills the area row by row: dark at both edges, through medium, light in the middle.
		/// </summary>
		protected void DrawBackgroundVMirrorGradient (IntPtr display, IntPtr drawable, IntPtr gc, Rectangle area, TPixel dark, TPixel medium, TPixel light) {
			for (int i = 0; i < area.Height; i++) {
				X11lib.XSetForeground (display, gc, MirrorGradientPixel (i, area.Height, dark, medium, light).Value);
				X11lib.XFillRectangle (display, drawable, gc, area.X, area.Y + i, (uint) Math.Max (0, area.Width), 1);
			}
		}

		// Of the distance from the middle, the inner third is light, the next medium, the outer dark.
		private static TPixel MirrorGradientPixel (int index, int count, TPixel dark, TPixel medium, TPixel light) {
			int distance = Math.Abs (2 * index + 1 - count);
			if (distance * 3 < count)
				return light;
			if (distance * 3 < 2 * count)
				return medium;
			return dark;
		}

		/// <summary>
		/// The widget of the tree that owns the window, or null.
		/// </summary>
		protected XrwCore WidgetOfWindow (IntPtr window) {
			if (_hasOwnWindow == true && _surface.Window == window)
				return this;
			foreach (XrwCore child in _children) {
				XrwCore found = child.WidgetOfWindow (window);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
