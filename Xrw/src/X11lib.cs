/*
 * Binds the parts of libX11 that Xrw uses: event-mask and event-type constants, struct layouts
 * with Xlib's 64-bit field offsets, and extern entry points. XOpenDisplay yields the display
 * handle that every later call takes. Windows created on that display are passed to XSelectInput
 * and XMapWindow. XNextEvent then fills an XEvent, whose type decides which overlaid member holds
 * valid data.
 */
using System;
using System.Runtime.InteropServices;

namespace X11 {
	/// <summary>
	/// The libX11 calls that Xrw makes. Structs keep Xlib's 64-bit offsets for the fields read.
	/// </summary>
	public static class X11lib {
		/// <summary>
		/// Resolved by the runtime loader when the first extern is called, so a host without
		/// libX11.so.6 fails only at that point.
		/// </summary>
		private const string LIB = "libX11.so.6";

		// Event masks (X.h).
		public const long ButtonPressMask = 1L << 2;
		/// <summary>
		/// Masks are single bits combined with | for XSelectInput, e.g. ButtonPressMask |
		/// ExposureMask = 4 | 32768 = 32772.
		/// </summary>
		public const long LeaveWindowMask = 1L << 5;
		public const long PointerMotionMask = 1L << 6;
		public const long ExposureMask = 1L << 15;
		/// <summary>
		/// Selecting this bit is what delivers ConfigureNotify after a window is resized or moved.
		/// </summary>
		public const long StructureNotifyMask = 1L << 17;

		// Event types (X.h).
		public const int MotionNotify = 6;
		/// <summary>
		/// These are compared against XEvent.type to pick which overlaid member to read.
		/// </summary>
		public const int LeaveNotify = 8;
		public const int Expose = 12;
		public const int ConfigureNotify = 22;
		/// <summary>
		/// Sent without any mask bit, e.g. for an atom registered through XSetWMProtocols; its atom
		/// sits in ClientMessageData.
		/// </summary>
		public const int ClientMessage = 33;

		/// <summary>
		/// The shapes of cursorfont.h.
		/// </summary>
		public enum CursorFontShape : uint {
			/// <summary>
			/// Glyph indices from cursorfont.h, passed unchanged to XCreateFontCursor.
			/// </summary>
			XC_arrow = 2,
			XC_sb_h_double_arrow = 108,
			XC_sb_v_double_arrow = 116
		}

		/// <summary>
		/// Size 136 reserves the whole native struct, so XGetWindowAttributes can write every field
		/// in bounds although only the first four ints are declared.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Size = 136)]
		public struct XWindowAttributes {
			public int x;
			public int y;
			public int width;
			public int height;
		}

		/// <summary>
		/// Sequential packing gives 8 + 2 + 2 + 2 + 1 + 1 = 16 bytes. The channels are 16-bit, so
		/// an 8-bit 0xE8 has to be widened to something like 0xE8E8 before allocation.
		/// </summary>
		[StructLayout (LayoutKind.Sequential)]
		public struct XColor {
			public ulong pixel;
			public ushort red;
			public ushort green;
			public ushort blue;
			public byte flags;
			public byte pad;
		}

		[StructLayout (LayoutKind.Explicit)]
		public struct XExposeEvent {
			/// <summary>
			/// 32 is reached by type (4, padded to 8), serial (8), send_event (4, padded to 8) and
			/// display (8).
			/// </summary>
			[FieldOffset (32)] public IntPtr window;
		}

		[StructLayout (LayoutKind.Explicit)]
		public struct XMotionEvent {
			[FieldOffset (32)] public IntPtr window;
			/// <summary>
			/// window at 32 is followed by root, subwindow and time at 8 bytes each, so x lands at
			/// 64, y at 68, x_root and y_root at 72 and 76, and state at 80.
			/// </summary>
			[FieldOffset (64)] public int x;
			[FieldOffset (68)] public int y;
			[FieldOffset (80)] public uint state;
		}

		[StructLayout (LayoutKind.Explicit)]
		public struct XCrossingEvent {
			[FieldOffset (32)] public IntPtr window;
		}

		/// <summary>
		/// The XEvent union: the common header and the members that Xrw reads.
		/// </summary>
		[StructLayout (LayoutKind.Explicit, Size = 192)]
		public struct XEvent {
			/// <summary>
			/// Size 192 matches Xlib's padding of 24 longs. The type at offset 0 is shared by every
			/// member.
			/// </summary>
			[FieldOffset (0)] public int type;
			[FieldOffset (32)] public IntPtr window;
			[FieldOffset (0)] public XExposeEvent ExposeEvent;
			[FieldOffset (0)] public XMotionEvent MotionEvent;
			[FieldOffset (0)] public XCrossingEvent CrossingEvent;
			// XConfigureEvent's width and height.
			[FieldOffset (56)] public int ConfigureWidth;
			[FieldOffset (60)] public int ConfigureHeight;
			// XClientMessageEvent's data.l[0].
			[FieldOffset (56)] public IntPtr ClientMessageData;
		}

		/// <summary>
		/// Returns IntPtr.Zero when the display cannot be opened.
		/// </summary>
		[DllImport (LIB)]
		public static extern IntPtr XOpenDisplay (string displayName);

		[DllImport (LIB)]
		public static extern int XCloseDisplay (IntPtr display);

		[DllImport (LIB)]
		public static extern IntPtr XDefaultRootWindow (IntPtr display);

		[DllImport (LIB)]
		public static extern int XDefaultScreen (IntPtr display);

		[DllImport (LIB)]
		public static extern IntPtr XDefaultColormap (IntPtr display, int screen);

		[DllImport (LIB)]
		public static extern IntPtr XCreateSimpleWindow (IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint borderWidth, ulong border, ulong background);

		[DllImport (LIB)]
		public static extern int XDestroyWindow (IntPtr display, IntPtr window);

		[DllImport (LIB)]
		public static extern int XSelectInput (IntPtr display, IntPtr window, long eventMask);

		[DllImport (LIB)]
		public static extern int XMapWindow (IntPtr display, IntPtr window);

		[DllImport (LIB)]
		public static extern int XMoveResizeWindow (IntPtr display, IntPtr window, int x, int y, uint width, uint height);

		[DllImport (LIB)]
		public static extern int XGetWindowAttributes (IntPtr display, IntPtr window, ref XWindowAttributes attributes);

		[DllImport (LIB)]
		public static extern int XStoreName (IntPtr display, IntPtr window, string name);

		/// <summary>
		/// With onlyIfExists false, the atom is created if the server lacks it.
		/// </summary>
		[DllImport (LIB)]
		public static extern IntPtr XInternAtom (IntPtr display, string name, bool onlyIfExists);

		/// <summary>
		/// A ref to one IntPtr with count 1 passes a single-element atom array.
		/// </summary>
		[DllImport (LIB)]
		public static extern int XSetWMProtocols (IntPtr display, IntPtr window, ref IntPtr protocols, int count);

		[DllImport (LIB)]
		public static extern IntPtr XCreateGC (IntPtr display, IntPtr drawable, ulong valueMask, IntPtr values);

		[DllImport (LIB)]
		public static extern int XFreeGC (IntPtr display, IntPtr gc);

		/// <summary>
		/// Fills pixel with the allocated value and returns zero on failure.
		/// </summary>
		[DllImport (LIB)]
		public static extern int XAllocColor (IntPtr display, IntPtr colormap, ref XColor color);

		[DllImport (LIB)]
		public static extern int XSetForeground (IntPtr display, IntPtr gc, ulong pixel);

		[DllImport (LIB)]
		public static extern int XFillRectangle (IntPtr display, IntPtr drawable, IntPtr gc, int x, int y, uint width, uint height);

		/// <summary>
		/// When exposures is true, the server queues Expose events for the cleared area.
		/// </summary>
		[DllImport (LIB)]
		public static extern int XClearArea (IntPtr display, IntPtr window, int x, int y, uint width, uint height, bool exposures);

		[DllImport (LIB)]
		public static extern IntPtr XCreateFontCursor (IntPtr display, CursorFontShape shape);

		[DllImport (LIB)]
		public static extern int XDefineCursor (IntPtr display, IntPtr window, IntPtr cursor);

		[DllImport (LIB)]
		public static extern int XFreeCursor (IntPtr display, IntPtr cursor);

		/// <summary>
		/// Blocks until an event arrives, then overwrites e.
		/// </summary>
		[DllImport (LIB)]
		public static extern int XNextEvent (IntPtr display, ref XEvent e);
	}
}
