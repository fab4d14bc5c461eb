using System;
using System.Drawing;
using Xrw;

namespace UnleashListAndTree {
  /// <summary>
  /// The start: prints the sample grid's rows, then opens a window with a horizontal paned of two panes,
  /// the right one a vertical paned of two panes, until the window is closed.
  /// </summary>
  public static class Program {
    public static int Main(string[] args) {
      GridViewNodeData[] rows = {
        new GridViewNodeData("Alpha", true, ThreeState.True, TArrowOrientation.XrwLeft, "First row"),
        new GridViewNodeData("Beta", false, ThreeState.False, TArrowOrientation.XrwUp, "Second row"),
        new GridViewNodeData("Gamma", true, ThreeState.Indeterminate, TArrowOrientation.XrwRight, "Third row"),
        new GridViewNodeData("Delta", false, ThreeState.True, TArrowOrientation.XrwDown, null)
      };
      foreach (GridViewNodeData row in rows)
        Console.WriteLine(row.ToString());

      Point position = new Point(0, 0);
      Size size = new Size(640, 480);
      XrwApplicationShell shell = new XrwApplicationShell("UnleashListAndTree", ref position, ref size);
      XrwPaned hPaned = XrwPaned.NewHPanedWidget(shell);
      shell.AddChild(hPaned);
      hPaned.AddChild(NewPane(hPaned));
      XrwPaned vPaned = XrwPaned.NewVPanedWidget(hPaned);
      vPaned.ExpandToAvailableHeight = true;
      hPaned.AddChild(vPaned);
      vPaned.AddChild(NewPane(vPaned));
      vPaned.AddChild(NewPane(vPaned));

      shell.Run();
      return 0;
    }

    // A plain widget with a window of its own, expanding in both directions.
    private static XrwCore NewPane(XrwCore parent) {
      Point position = new Point(0, 0);
      Size size = new Size(-1, -1);
      XrwCore pane = new XrwCore(parent, true, ref position, ref size);
      pane.ExpandToAvailableWidth = true;
      pane.ExpandToAvailableHeight = true;
      return pane;
    }
  }
}
