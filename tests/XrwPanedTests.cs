/*
 * Builds a paned inside a mapped shell and checks its layout, sizes, painting, pointer handling,
 * warnings and disposal. The checks go through assigned geometry, real windows, a private field
 * and the console. The event loop is never run, so each test drives the paned by calling
 * SetAssignedGeometry, CalculateChildLayout, OnExpose, OnMotion or OnLeave itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using X11;
using Xrw;
using Xunit;

// Tests capture the console, so they run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {
	/// <summary>
	/// XrwPaned on real windows of the X server that DISPLAY names.
	/// </summary>
	public class XrwPanedTests {
		[DllImport ("libX11.so.6")]
		private static extern int XQueryTree (IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

		[DllImport ("libX11.so.6")]
		private static extern IntPtr XGetImage (IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, ulong planeMask, int format);

		[DllImport ("libX11.so.6")]
		private static extern ulong XGetPixel (IntPtr image, int x, int y);

		/// <summary>
		/// The display and window of a widget.
		/// </summary>
		public static (IntPtr Display, IntPtr Window) Surface (XrwCore widget) {
			// _surface is protected internal, so reflection reads it from this assembly; the boxed
			// tuple unboxes to the named form.
			return ((IntPtr, IntPtr)) typeof (XrwCore).GetField ("_surface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (widget);
		}

		public static IntPtr[] Children (IntPtr display, IntPtr window) {
			XQueryTree (display, window, out IntPtr root, out IntPtr parent, out IntPtr list, out uint count);
			IntPtr[] children = new IntPtr[count];
			// With no children the copy is skipped and the array stays empty.
			if (count > 0)
				Marshal.Copy (list, children, 0, (int) count);
			return children;
		}

		/// <summary>
		/// A paned in a mapped 400x300 shell, with a child of its own window for each size given.
		/// </summary>
		private static XrwPaned NewPaned (TOrientation orientation, bool expand, out XrwCore[] children, params Size[] sizes) {
			Point position = new Point (0, 0);
			Size shellSize = new Size (400, 300);
			XrwApplicationShell shell = new XrwApplicationShell ("XrwPanedTests", ref position, ref shellSize);
			XrwPaned paned = (orientation == TOrientation.XrwHorizontalOrientation ? XrwPaned.NewHPanedWidget (shell) : XrwPaned.NewVPanedWidget (shell));
			shell.AddChild (paned);
			children = new XrwCore[sizes.Length];
			for (int i = 0; i < sizes.Length; i++) {
				// Every child gets its own window at the origin; the given size is only its
				// assigned size, and its MinimumSize stays 16x16 because no fixed size is set.
				children[i] = new XrwCore (paned, true, ref position, ref sizes[i]);
				children[i].ExpandToAvailableWidth = expand;
				children[i].ExpandToAvailableHeight = expand;
				paned.AddChild (children[i]);
			}
			// Realize maps the whole tree, but no events are read, so layout and events come only
			// from the tests' own calls.
			shell.Realize ();
			return paned;
		}

		private static XrwMotionEvent Motion (int x, int y, uint state) {
			X11lib.XMotionEvent motion = new X11lib.XMotionEvent ();
			motion.x = x;
			motion.y = y;
			// Only x, y and state are set; the other fields stay zero.
			motion.state = state;
			return new XrwMotionEvent (motion);
		}

		private static void AssertGeometry (XrwCore widget, int x, int y, int width, int height) {
			Assert.Equal (new Rectangle (x, y, width, height), new Rectangle (widget.AssignedPosition, widget.AssignedSize));
		}

		private static string CaptureConsole (Action action) {
			TextWriter console = Console.Out;
			StringWriter writer = new StringWriter ();
			Console.SetOut (writer);
			try {
				action ();
			}
			finally {
				// Console.Out is restored even when the action throws, so later tests do not write
				// into this writer.
				Console.SetOut (console);
			}
			return writer.ToString ();
		}

		[Fact]
		public void HorizontalExpandersShareTheSpareWidthTheLastTakingTheRest () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (50, 20), new Size (100, 20));
			GeometryManagerAccess.SetAssignedGeometry (paned, new Point (0, 0), new Size (300, 80));

			// 142 spare pixels: 142 * 50 / 150 = 47 to the first, the other 95 to the last.
			AssertGeometry (children[0], 0, 0, 97, 80);
			AssertGeometry (children[1], 97 + XrwPaned.PANE_WIDTH, 0, 195, 80);
		}

		[Fact]
		public void HorizontalExpandersShrinkBySlackButNotBelowTheMinimum () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (200, 20), new Size (20, 20));

			// An overflow of 78 is taken by slack: 184 and 4 above the minimum of 16.
			paned.CalculateChildLayout (new Point (0, 0), new Size (150, 80));
			// Of the 78 pixels, 78 * 184 / 188 = 76 come off the first child (200 to 124) and the
			// other 2 off the last (20 to 18).
			Assert.Equal (124, children[0].AssignedSize.Width);
			Assert.Equal (18, children[1].AssignedSize.Width);

			paned.CalculateChildLayout (new Point (0, 0), new Size (30, 80));
			// Here the overflow exceeds all the slack, so both children stop at 16.
			Assert.Equal (16, children[0].AssignedSize.Width);
			Assert.Equal (16, children[1].AssignedSize.Width);
		}

		[Fact]
		public void ChildAlignPlacesTheSpareWidthBeforeChildrenThatDoNotExpand () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, false, out XrwCore[] children, new Size (50, 20), new Size (50, 20));
			children[0].ExpandToMaxSiblingWidth = true;
			children[1].ExpandToMaxSiblingWidth = true;
			paned.ChildAlign = 1.0f;
			paned.CalculateChildLayout (new Point (0, 0), new Size (300, 80));

			// Neither child expands, so both keep 50x20; 300 - 50 - 8 - 50 = 192 spare pixels all
			// go before the first child at ChildAlign 1.0, and the second follows at 192 + 50 + 8.
			AssertGeometry (children[0], 192, 0, 50, 20);
			AssertGeometry (children[1], 250, 0, 50, 20);
		}

		[Fact]
		public void VerticalExpandersShareTheSpareHeight () {
			XrwPaned paned = NewPaned (TOrientation.XrwVerticalOrientation, true, out XrwCore[] children, new Size (20, 50), new Size (20, 100));
			paned.CalculateChildLayout (new Point (0, 0), new Size (80, 300));

			// The horizontal split again, on heights: 97 and 195.
			AssertGeometry (children[0], 0, 0, 80, 97);
			AssertGeometry (children[1], 0, 97 + XrwPaned.PANE_WIDTH, 80, 195);
		}

		[Fact]
		public void SizesCountChildrenAndDividersWithA16PixelFloor () {
			XrwPaned hPaned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (50, 20));
			Point position = new Point (0, 0);
			Size size = new Size (-1, -1);
			XrwPaned vPaned = XrwPaned.NewVPanedWidget (hPaned);
			// With no children the paned falls back to the 16x16 floor.
			Assert.Equal (new Size (16, 16), vPaned.MinimumSize ());
			vPaned.AddChild (new XrwCore (vPaned, true, ref position, ref size));
			vPaned.AddChild (new XrwCore (vPaned, true, ref position, ref size));
			hPaned.AddChild (vPaned);

			// Two children of 16 each plus one 8-pixel divider give 40 along the stack and 16
			// across it.
			Assert.Equal (new Size (16, 40), vPaned.MinimumSize ());
			Assert.Equal (new Size (16, 40), vPaned.PreferredSize ());
			// The assigned 50x20 does not count: that child's minimum is 16x16, so hPaned needs 16
			// + 8 + 16 = 40 wide and vPaned's 40 high.
			Assert.Equal (new Size (40, 40), hPaned.MinimumSize ());
			Assert.Equal (new Size (40, 40), hPaned.PreferredSize ());
		}

		[Fact]
		public void ExposePaintsDividersAndWindowlessChildren () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (100, 50));
			Point position = new Point (0, 0);
			Size size = new Size (100, 50);
			XrwCore windowless = new XrwCore (paned, false, ref position, ref size);
			windowless.ExpandToAvailableWidth = true;
			paned.AddChild (windowless);
			// 100 for the windowed child, 8 for the divider and 100 for the windowless child make
			// up 208.
			GeometryManagerAccess.SetAssignedGeometry (paned, new Point (0, 0), new Size (208, 50));
			paned.Realize ();
			// Column 150 lies in the windowless child, which draws on the paned's window, so its
			// background shows there after the paned's expose.
			paned.OnExpose (new XrwExposeEvent (new X11lib.XExposeEvent ()));

			// The divider spans x = 101..106: dark, medium, light, light, medium, dark.
			(IntPtr display, IntPtr window) = Surface (paned);
			// Format 2 is ZPixmap, so XGetPixel returns pixel values.
			IntPtr image = XGetImage (display, window, 0, 0, 208, 50, ulong.MaxValue, 2);
			Color[] expected = { XrwTheme.PanerBackgroundColorDark, XrwTheme.PanerBackgroundColorMedium, XrwTheme.PanerBackgroundColorLight, XrwTheme.StaticBackgroundColorMedium };
			int[] columns = { 101, 102, 103, 150 };
			// Masking off the alpha compares the colour's RGB with the pixel, which matches on a
			// 24-bit TrueColor visual.
			for (int i = 0; i < columns.Length; i++)
				Assert.Equal ((ulong) expected[i].ToArgb () & 0xFFFFFF, XGetPixel (image, columns[i], 10));
		}

		[Fact]
		public void HoveringADividerChangesTheCursorAndLeavingRestoresIt () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (100, 50), new Size (100, 50));
			GeometryManagerAccess.SetAssignedGeometry (paned, new Point (0, 0), new Size (208, 50));
			FieldInfo changed = typeof (XrwPaned).GetField ("_cursorChanged", BindingFlags.NonPublic | BindingFlags.Instance);

			// x = 104 lies between the first child's 100 pixels and the second child's start at
			// 108.
			paned.OnMotion (Motion (104, 10, 0));
			Assert.True ((bool) changed.GetValue (paned));
			paned.OnMotion (Motion (150, 10, 0));
			Assert.False ((bool) changed.GetValue (paned));
			paned.OnMotion (Motion (104, 10, 0));
			// Leaving resets the cursor even though the pointer was last over the divider.
			paned.OnLeave (new XrwCrossingEvent (new X11lib.XCrossingEvent ()));
			Assert.False ((bool) changed.GetValue (paned));
		}

		[Fact]
		public void DraggingWithButton1MovesTheDividerUnlessAMinimumIsReached () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (100, 50), new Size (30, 50));
			GeometryManagerAccess.SetAssignedGeometry (paned, new Point (0, 0), new Size (138, 50));

			// Without a button this motion only hovers the divider; the drags below set state 256,
			// which is Button1Mask.
			paned.OnMotion (Motion (104, 10, 0));
			// 14 pixels to the right would leave the right pane at its minimum of 16: skipped.
			paned.OnMotion (Motion (118, 10, 256));
			AssertGeometry (children[0], 0, 0, 100, 50);
			AssertGeometry (children[1], 108, 0, 30, 50);

			paned.OnMotion (Motion (110, 10, 256));
			AssertGeometry (children[0], 0, 0, 92, 50);
			AssertGeometry (children[1], 100, 0, 38, 50);
		}

		[Fact]
		public void ChildrenThatDoNotExpandAlongThePanesAreWarnedOf () {
			string log = CaptureConsole (() => {
				// The horizontal and vertical panes with non-expanding children each warn once;
				// the vertical one with expanding children logs nothing.
				NewPaned (TOrientation.XrwHorizontalOrientation, false, out XrwCore[] children, new Size (50, 20));
				NewPaned (TOrientation.XrwVerticalOrientation, false, out children, new Size (50, 20));
				NewPaned (TOrientation.XrwVerticalOrientation, true, out children, new Size (50, 20));
			});

			Assert.Equal ("Warning: XrwPanned::AddChild () Child of a horizontal panner should always have ExpandToAvailableWidth set to true." + Environment.NewLine
			            + "Warning: XrwPanned::AddChild () Child of a vertical panner should always have ExpandToAvailableHeight set to true." + Environment.NewLine, log);
		}

		[Fact]
		public void DisposeLogsAndFreesThePanedAndItsChildrenOnce () {
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children, new Size (50, 20));
			(IntPtr display, IntPtr panedWindow) = Surface (paned);
			// The paned's parent is the shell's window, which the check after disposal uses.
			XQueryTree (display, panedWindow, out IntPtr root, out IntPtr shellWindow, out IntPtr list, out uint count);

			string log = CaptureConsole (() => {
				paned.Dispose ();
				// Both calls log, as the assertion below expects, and the round trip after them
				// shows whether a window was freed twice.
				paned.Dispose ();
			});

			Assert.Equal ("Verbose: XrwPanned::Dispose ()" + Environment.NewLine + "Verbose: XrwPanned::Dispose ()" + Environment.NewLine, log);
			// A window freed twice would end the process with an X error on this round trip.
			Assert.Empty (Children (display, shellWindow));
		}

		[Fact]
		public void APanedWithoutChildrenCanBeExposedAndHovered () {
			// No sizes means no children, so there is no divider to draw or hover.
			XrwPaned paned = NewPaned (TOrientation.XrwHorizontalOrientation, true, out XrwCore[] children);
			GeometryManagerAccess.SetAssignedGeometry (paned, new Point (0, 0), new Size (100, 50));

			paned.OnExpose (new XrwExposeEvent (new X11lib.XExposeEvent ()));
			// The test passes if neither call throws, even with Button1Mask set as in a drag.
			paned.OnMotion (Motion (50, 10, 256));
		}
	}
}
