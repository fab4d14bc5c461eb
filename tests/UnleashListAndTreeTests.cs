/*
 * Runs the sample program as a separate process and, over a display connection of the test's own,
 * checks its window tree, a resize and its exit on the window manager's close. The later tests
 * check a grid row's text and its property descriptors. The window tree is found by its name and
 * walked with XrwPanedTests.Children, so an X server must be reachable through DISPLAY.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using UnleashListAndTree;
using X11;
using Xrw;
using Xunit;

namespace Tests {
  public class UnleashListAndTreeTests {
    [DllImport("libX11.so.6")]
    private static extern int XFetchName(IntPtr display, IntPtr window, out string name);

    [DllImport("libX11.so.6")]
    private static extern int XResizeWindow(IntPtr display, IntPtr window, uint width, uint height);

    [DllImport("libX11.so.6")]
    private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, long mask, long[] e);

    [DllImport("libX11.so.6")]
    private static extern int XSync(IntPtr display, bool discard);

    // Polls until the condition holds, for at most 20 seconds.
    private static void WaitFor(Func<bool> condition) {
      for (int i = 0; i < 200 && !condition(); i++)
        Thread.Sleep(100);
      // The condition is checked once more, so the test fails only if it still does not hold after
      // the last wait.
      Assert.True(condition());
    }

    [Fact]
    public void TheProgramPrintsItsRowsShowsThePanesAndEndsOnTheWindowManagersClose() {
      // The program runs in a process of its own because Run blocks until the window closes; its
      // output is kept for the row checks at the end.
      ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location);
      start.RedirectStandardOutput = true;
      Process program = Process.Start(start);
      IntPtr display = X11lib.XOpenDisplay(null);
      Func<IntPtr, IntPtr[]> children = window => XrwPanedTests.Children(display, window);
      IntPtr top = IntPtr.Zero, hPaned = IntPtr.Zero;
      // A horizontal paned of two panes, the right one a vertical paned of two panes.
      WaitFor(() => {
        // The shell names its window with XStoreName, so the top-level window is found among the
        // root's children by that name.
        foreach (IntPtr window in children(X11lib.XDefaultRootWindow(display)))
          if (XFetchName(display, window, out string name) != 0 && name == "UnleashListAndTree")
            top = window;
        // hPaned is assigned inside the check, so it names the shell's only child window once the
        // whole tree exists, and the resize below uses it.
        return top != IntPtr.Zero && children(top).Length == 1 && children(hPaned = children(top)[0]).Length == 2 && children(children(hPaned)[1]).Length == 2;
      });

      // A resize of the window lays the paned out again.
      XResizeWindow(display, top, 300, 200);
      X11lib.XWindowAttributes attributes = new X11lib.XWindowAttributes();
      // On the shell's ConfigureNotify, Run stores 300x200 and lays its child out again, and the
      // base layout gives that child the whole area.
      WaitFor(() => X11lib.XGetWindowAttributes(display, hPaned, ref attributes) != 0 && attributes.width == 300 && attributes.height == 200);

      // The window manager's close: an XClientMessageEvent, WM_PROTOCOLS of format 32 naming WM_DELETE_WINDOW.
      long[] close = new long[24];
      // On a 64-bit build each event field takes one long: type, serial, send_event and display
      // come first, then window, message type, format and the first data word.
      close[0] = X11lib.ClientMessage;
      close[4] = (long) top;
      close[5] = (long) X11lib.XInternAtom(display, "WM_PROTOCOLS", false);
      close[6] = 32;
      close[7] = (long) X11lib.XInternAtom(display, "WM_DELETE_WINDOW", false);
      // With an empty event mask the event goes to the client that created the window, which is
      // the program.
      XSendEvent(display, top, false, 0, close);
      // XSync flushes the request so that the wait below starts after the server has it.
      XSync(display, false);
      Assert.True(program.WaitForExit(20000));
      Assert.Equal(0, program.ExitCode);
      string[] rows = program.StandardOutput.ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
      Assert.Equal(4, rows.Length);
      // Delta's null text leaves nothing after the last separator.
      Assert.Equal("Delta;False;True;XrwDown;", rows[3]);
    }

    [Fact]
    public void ToStringJoinsTheValuesANullStringGivingNothing() {
      GridViewNodeData row = new GridViewNodeData(null, true, ThreeState.Indeterminate, TArrowOrientation.XrwUp, "Five");
      Assert.Equal(";True;Indeterminate;XrwUp;Five", row.ToString());
    }

    [Fact]
    public void PropertyEditorsSeeCategoryDisplayNameAndDescription() {
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(GridViewNodeData));
      // The framework names the well-known category Default "Misc", as property grids show it.
      Assert.Equal(new[] { "Misc", "Name", "The display name." }, new[] { properties["Name"].Category, properties["Name"].DisplayName, properties["Name"].Description });
      Assert.Equal(new[] { "Demonstration", "Col4", "A fourth property to demonstarate a fourth column." }, new[] { properties["Col4"].Category, properties["Col4"].DisplayName, properties["Col4"].Description });
    }
  }
}
