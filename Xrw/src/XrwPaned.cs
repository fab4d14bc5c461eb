/*
 * Lays out child widgets in a row or column separated by divider gaps of PANE_WIDTH pixels, and
 * lets the user resize two neighbouring children by dragging the divider between them.
 * CalculateChildLayout places the children, leaves a PANE_WIDTH gap after each one, and then drops
 * the cached PannerData. OnExpose and the motion handler rebuild that cache from the children's
 * current geometry when they need it. The cache holds the divider rectangles and each child's area
 * and minimum size, and it drives the divider painting, the cursor switching and the drag
 * resizing. MinimumSize and PreferredSize add up the children along the split axis, take the
 * largest child across it, and add frame, border and divider widths.
 */
using System;
using System.Drawing;

using X11;

namespace Xrw {
	/// <summary>
	/// Paned container whose orientation is fixed by the factory method that built it:
	/// NewHPanedWidget keeps the horizontal default and NewVPanedWidget switches it to vertical.
	/// </summary>
	public class XrwPaned : XrwConstraint {
		public const string CLASS_NAME = "XrwPanned";

		/// <summary>
		/// Thickness in pixels of each divider gap. It is counted once for every pair of
		/// neighbouring children in layout, minimum size and preferred size.
		/// </summary>
		public const int PANE_WIDTH = 8;

		protected TOrientation _orientation = TOrientation.XrwHorizontalOrientation;
		/// <summary>
		/// Share of the spare space placed before the first child when no child expands along the
		/// split axis, kept in 0..1 by ChildAlign.
		/// </summary>
		protected float _childAlign = 0.5f;

		protected TPixel _panerBackgroundColorLight;
		protected TPixel _panerBackgroundColorMedium;
		protected TPixel _panerBackgroundColorDark;

		/// <summary>
		/// Pointer position from the previous motion event. A drag step moves the divider by the
		/// distance from this point to the new one.
		/// </summary>
		private Point _lastProcessedPointerPosition;
		/// <summary>
		/// True while this widget's window shows a double-arrow resize cursor, so the cursor is
		/// only redefined when hover state changes.
		/// </summary>
		private bool _cursorChanged = false;

		/// <summary>
		/// Lazily built divider cache. Null means stale; it is rebuilt on the next expose or motion
		/// event.
		/// </summary>
		private PannerData _pannerData = null;

		protected XrwPaned (XrwCore parent, bool hasOwnWindow, ref Point assignedPosition, ref Size assignedSize) : base (parent, hasOwnWindow, ref assignedPosition, ref assignedSize) {
			// Asks the parent to stretch this container horizontally; the vertical factory does
			// not change this.
			_expandToAvailableWidth = true;

			// All three plain background shades come from the theme's dark static colour, so the
			// container background is uniform; the dividers use the three paner colours instead.
			_backgroundColorLight = AllocateClosestColor (XrwTheme.StaticBackgroundColorDark);
			_backgroundColorMedium = AllocateClosestColor (XrwTheme.StaticBackgroundColorDark);
			_backgroundColorDark = AllocateClosestColor (XrwTheme.StaticBackgroundColorDark);

			_panerBackgroundColorLight = AllocateClosestColor (XrwTheme.PanerBackgroundColorLight);
			_panerBackgroundColorMedium = AllocateClosestColor (XrwTheme.PanerBackgroundColorMedium);
			_panerBackgroundColorDark = AllocateClosestColor (XrwTheme.PanerBackgroundColorDark);

			// Leave restores the arrow cursor, Motion handles hover and dragging, and ChildAdded
			// only logs warnings about child flags.
			Leave += HandleLeaveDefault;

			Motion += HandleMotionDefault;

			ChildAdded += HandleChildAddedDefault;
		}

		public static XrwPaned NewHPanedWidget (XrwCore parent) {
			Point assignedPosition = new Point (0, 0);
			// A negative assigned size leaves the real size to be worked out later by layout.
			Size assignedSize = new Size (-1, -1);
			return new XrwPaned (parent, true, ref assignedPosition, ref assignedSize);
		}

		public static XrwPaned NewVPanedWidget (XrwCore parent) {
			Point assignedPosition = new Point (0, 0);
			Size assignedSize = new Size (-1, -1);
			XrwPaned paned = new XrwPaned (parent, true, ref assignedPosition, ref assignedSize);

			// Set right after construction and before the caller can add children, so
			// HandleChildAddedDefault already checks against the vertical flag.
			paned._orientation = TOrientation.XrwVerticalOrientation;

			return paned;
		}

		// IDisposable implementation
		public override void Dispose () {
			SimpleLog.LogLine (System.Diagnostics.TraceEventType.Verbose, "XrwPanned::Dispose ()");

			// Runs the guarded teardown here, so finalization is suppressed afterwards.
			DisposeByParent (true);
			GC.SuppressFinalize (this);
		}

		// To be overridden by descendants that need to free unmanaged resources but are not called by @XrwCore.Dispose.
		protected override void DisposeByParent (bool disposing) {
			// The _disposed guard makes repeated calls do nothing after the first one reaches the
			// base class.
			if (_disposed == false) {
				if (disposing == true) {
				}

				base.DisposeByParent (true);

				_disposed = true;
			}
		}


		public float ChildAlign {
			get {
				return _childAlign;
			}
			set {
				// Clamps to 0..1; for example 1.7 becomes 1 and -0.2 becomes 0.
				_childAlign = Math.Min (1.0f, Math.Max (0.0f, value));
			}
		}

		public TOrientation Orientation {
			get {
				return _orientation;
			}
		}


		protected TPixel PanerBackgroundColorLight {
			get { return _panerBackgroundColorLight; }
			set { _panerBackgroundColorLight = value; }
		}

		protected TPixel PanerBackgroundColorMedium {
			get { return _panerBackgroundColorMedium; }
			set { _panerBackgroundColorMedium = value; }
		}

		protected TPixel PanerBackgroundColorDark {
			get { return _panerBackgroundColorDark; }
			set { _panerBackgroundColorDark = value; }
		}

		/// <summary>
		/// This rebuilds the cache of divider rectangles and child areas from the current child
		/// geometry. For n children there are n-1 dividers, and divider i lies between child i and
		/// child i+1. A divider spans the gap between its neighbours minus one pixel on each side.
		/// For example, a left child ending at x=99 and a right child starting at x=108 give a
		/// divider at x=100 with width 108-99-2=7.
		/// </summary>
		private void CalculatePannerData () {
			// With zero or one child this gives a cache with no divider areas, so painting and hit
			// testing find nothing.
			_pannerData = new PannerData (Math.Max (0, _children.Count - 1));
			for (int i = 0; i < _children.Count - 1; i++) {
				Rectangle left;
				// Only the first pass measures the left child; later passes reuse the right child
				// stored by the pass before.
				if (i == 0) {
					// For a child with its own window the position comes from the X window
					// attributes, but the size still comes from AssignedSize.
					if (_children[i].HasOwnWindow == true) {
						X11lib.XWindowAttributes leftAttributes = new X11lib.XWindowAttributes ();
						if (_children[i].GetWindowAttributes (ref leftAttributes) == true) {
							left = new Rectangle (leftAttributes.x, leftAttributes.y, _children[i].AssignedSize.Width, _children[i].AssignedSize.Height);
						}
						else {
							SimpleLog.LogLine (System.Diagnostics.TraceEventType.Error, "XrwPanned::CalculatePannerData () Unable to determine child " + (i + 1) + " window attributes.");
							// If the attributes cannot be read, a 16x16 rectangle at the origin is
							// used so the cache can still be built.
							left = new Rectangle (0, 0, 16, 16);
						}
					}
					else {
						left = new Rectangle (_children[i].AssignedPosition, _children[i].AssignedSize);
					}
					_pannerData.ChildrenArea[i] = left;
					_pannerData.ChildrenMinSize[i] = _children[i].MinimumSize ();
				}
				else {
					// Reuses the area stored as the right child of the previous pair, so each
					// child is measured once.
					left = _pannerData.ChildrenArea[i];
				}

				Rectangle right;
				if (_children[i + 1].HasOwnWindow == true) {
					X11lib.XWindowAttributes rightAttributes = new X11lib.XWindowAttributes ();
					if (_children[i + 1].GetWindowAttributes (ref rightAttributes) == true) {
						right = new Rectangle (rightAttributes.x, rightAttributes.y, _children[i + 1].AssignedSize.Width, _children[i + 1].AssignedSize.Height);
					}
					else {
						SimpleLog.LogLine (System.Diagnostics.TraceEventType.Error, "XrwPanned::CalculatePannerData () Unable to determine child " + (i + 2) + " window attributes.");
						right = new Rectangle (0, 0, 16, 16);
					}
				}
				else {
					right = new Rectangle (_children[i + 1].AssignedPosition, _children[i + 1].AssignedSize);
				}
				_pannerData.ChildrenArea[i + 1] = right;
				_pannerData.ChildrenMinSize[i + 1] = _children[i + 1].MinimumSize ();

				if (_orientation == TOrientation.XrwHorizontalOrientation) {
					// The divider takes the left child's top and height; the vertical case below
					// takes the left child's left edge and width.
					_pannerData.Areas[i] = new Rectangle (left.Right + 1, left.Top, right.Left - left.Right - 2, left.Height);
				}
				else {
					_pannerData.Areas[i] = new Rectangle (left.Left, left.Bottom + 1, left.Width, right.Top - left.Bottom - 2);
				}
			}
		}

		public override void CalculateChildLayout (Point assignedPosition, Size availableSize) {
			if (_orientation == TOrientation.XrwHorizontalOrientation)
				CalculateChildLayoutHPanned (assignedPosition, availableSize);
			else
				CalculateChildLayoutVPanned (assignedPosition, availableSize);

			// Children may have moved, so the divider cache is cleared and rebuilt later from the
			// new geometry.
			_pannerData = null;
		}

		private void CalculateChildLayoutHPanned (Point assignedPosition, Size availableSize)	{
			// Children start inside the frame, offset by the frame width on both axes.
			Point currentPoint = new Point (assignedPosition.X + _frameWidth, assignedPosition.Y + _frameWidth);
			var childrenSizes = new System.Collections.Generic.List<ChildData> ();
			int sizeContributors = 0, widestChild = 0, totalChildrenWidth = 0, totalSiblingsWidth = 0, expanderContributors = 0, totalExpandedWidth = 0, totalSlackWidth = 0;
			for (int i = 0; i < _children.Count; i++) {
				Size childSize = _children[i].AssignedSize;
				// A child's current assigned size is kept unless either side is zero or negative,
				// in which case its preferred size is used instead.
				if (childSize.Width <= 0 || childSize.Height <= 0) {
					childSize = _children[i].PreferredSize ();
				}
				childrenSizes.Add (new ChildData (_children[i], childSize));

				// Children that match the widest sibling are counted, so the space they need can
				// be reserved before the expanders are sized.
				if (_children[i].ExpandToMaxSiblingWidth == true) {
					++sizeContributors;
					totalSiblingsWidth += childSize.Width;
				}
				if (_children[i].ExpandToAvailableWidth == true) {
					++expanderContributors;
					totalExpandedWidth += childSize.Width;
					// Slack is how far an expander can shrink before reaching its minimum width;
					// it weights the shrinking below.
					totalSlackWidth += childSize.Width - _children[i].MinimumSize ().Width;
				}

				totalChildrenWidth += childSize.Width;
				if (i > 0)
					totalChildrenWidth += _horzSpacing;

				if (widestChild < childSize.Width)
					widestChild = childSize.Width;
			}

			// Spare width is zero when the children already fill the inner width or when no child
			// can grow. The dividers are then subtracted, so the result can go negative.
			int widthForExpanders = (availableSize.Width - _frameWidth - _frameWidth <= totalChildrenWidth) || (expanderContributors <= 0 && totalSiblingsWidth <= 0) ? 0 : (availableSize.Width - totalChildrenWidth - _frameWidth - _frameWidth);
			widthForExpanders -= PANE_WIDTH * (_children.Count - 1);
			// For example, with the widest child at 100 and two siblings at 100 and 60, the
			// siblings need 100*2-160=40 pixels, capped by the spare width and floored at zero.
			int spaceForExpandMaxSiblings = Math.Min (widthForExpanders, widestChild * sizeContributors - totalSiblingsWidth);
			if (spaceForExpandMaxSiblings < 0) {
				spaceForExpandMaxSiblings = 0;
			}
			int remainingSpaceForAvailableWidth = widthForExpanders - spaceForExpandMaxSiblings;
			// When children plus dividers overflow the inner width, the remainder becomes negative
			// and tells the expanders to shrink.
			if (availableSize.Width - _frameWidth - _frameWidth - (PANE_WIDTH * (_children.Count - 1)) < totalChildrenWidth) {
				remainingSpaceForAvailableWidth = availableSize.Width - _frameWidth - _frameWidth - totalChildrenWidth - (PANE_WIDTH * (_children.Count - 1));
			}
			int remainingSpaceForExpanders = remainingSpaceForAvailableWidth;
			// With no expanders, spare width shifts the row by ChildAlign; for example 40 spare
			// pixels at 0.5 move the first child 20 pixels right.
			if (expanderContributors == 0 && remainingSpaceForAvailableWidth > 0) {
				currentPoint.X += (int)(remainingSpaceForAvailableWidth * _childAlign);
			}
			for (int i = 0; i < childrenSizes.Count; i++) {
				ChildData childData = childrenSizes[i];

				if (childData.Widget.ExpandToMaxSiblingWidth == true) {
					// Each sibling grows toward the widest child until the reserved sibling space
					// runs out.
					int increase = Math.Min (spaceForExpandMaxSiblings, widestChild - childData.PreferredSize.Width);
					childData.PreferredSize.Width += increase;
					spaceForExpandMaxSiblings -= increase;
				}
				if (childData.Widget.ExpandToAvailableWidth == true) {
					int minWidth = childData.Widget.MinimumSize ().Width;

					// Example: inner width 296, children 100 and 80, no spacing. Spare is
					// 296-180-8=108; the first expander gets 108*100/180=60 and becomes 160, and
					// the last takes the remaining 48 and becomes 128.
					if (remainingSpaceForAvailableWidth > 0 && totalExpandedWidth > 0) {
						int increase = 0;
						// expanderContributors counts down as expanders are handled, so the last
						// one takes whatever is left and integer rounding leaves no gap.
						if (expanderContributors == 1) {
							increase = remainingSpaceForExpanders;
						}
						else {
							increase = remainingSpaceForAvailableWidth * childData.PreferredSize.Width / totalExpandedWidth;
						}
						childData.PreferredSize.Width += increase;
						remainingSpaceForExpanders -= increase;
					}
					// Example: width 150, children 100 and 80 with minimums 50 and 40. Remainder
					// is 150-180-8=-38; the first loses -38*50/90, which truncates to -21, and the
					// last takes the remaining -17.
					if (remainingSpaceForAvailableWidth < 0 && totalSlackWidth > 0) {
						int decrease = 0;
						if (expanderContributors == 1) {
							decrease = remainingSpaceForExpanders;
						}
						else {
							decrease = remainingSpaceForAvailableWidth * (childData.PreferredSize.Width - minWidth) / totalSlackWidth;
						}
						// A share that would push the child below its minimum width is reduced so
						// the child stops exactly at that minimum.
						if (childData.PreferredSize.Width + decrease < minWidth)
							decrease = minWidth - childData.PreferredSize.Width;
						childData.PreferredSize.Width += decrease;
						remainingSpaceForExpanders -= decrease;
					}

					--expanderContributors;
				}

				// Across the split axis, children that ask to stretch are widened to the full
				// inner height, and every child is then capped at it.
				if (childData.Widget.ExpandToAvailableHeight || childData.Widget.ExpandToMaxSiblingHeight) {
					if (childData.PreferredSize.Height < availableSize.Height - _frameWidth - _frameWidth)
						childData.PreferredSize.Height = availableSize.Height - _frameWidth - _frameWidth;
				}
				if (childData.PreferredSize.Height > availableSize.Height - _frameWidth - _frameWidth) {
					childData.PreferredSize.Height = availableSize.Height - _frameWidth - _frameWidth;
				}

				GeometryManagerAccess.SetAssignedGeometry (childData.Widget, currentPoint, childData.PreferredSize);
				// Each step advances by the spacing plus PANE_WIDTH, which leaves the gap that
				// CalculatePannerData later treats as the divider.
				currentPoint.X += childData.PreferredSize.Width + _horzSpacing + PANE_WIDTH;
			}
		}

		private void CalculateChildLayoutVPanned (Point assignedPosition, Size availableSize)	{
			// Mirrors the horizontal layout with the axes swapped: heights are shared out along
			// the column and widths are stretched or capped across it.
			Point currentPoint = new Point (assignedPosition.X + _frameWidth, assignedPosition.Y + _frameWidth);
			var childrenSizes = new System.Collections.Generic.List<ChildData> ();
			int sizeContributors = 0, tallestChild = 0, totalChildrenHeight = 0, totalSiblingsHeight = 0, expanderContributors = 0, totalExpandedHeight = 0, totalSlackHeight = 0;
			for (int i = 0; i < _children.Count; i++) {
				Size childSize = _children[i].AssignedSize;
				if (childSize.Width <= 0 || childSize.Height <= 0) {
					childSize = _children[i].PreferredSize ();
				}
				childrenSizes.Add (new ChildData (_children[i], childSize));

				if (_children[i].ExpandToMaxSiblingHeight == true) {
					++sizeContributors;
					totalSiblingsHeight += childSize.Height;
				}
				if (_children[i].ExpandToAvailableHeight == true) {
					++expanderContributors;
					totalExpandedHeight += childSize.Height;
					totalSlackHeight += childSize.Height - _children[i].MinimumSize ().Height;
				}

				totalChildrenHeight += childSize.Height;
				if (i > 0)
					totalChildrenHeight += _vertSpacing;

				if (tallestChild < childSize.Height)
					tallestChild = childSize.Height;
			}

			// Spare height is zero when children already fill the inner height or nothing can
			// grow, then divider gaps are subtracted and the value may go negative.
			int heightForExpanders = (availableSize.Height - _frameWidth - _frameWidth <= totalChildrenHeight) || (expanderContributors <= 0 && totalSiblingsHeight <= 0) ? 0 : availableSize.Height - _frameWidth - _frameWidth - totalChildrenHeight;
			heightForExpanders -= PANE_WIDTH * (_children.Count - 1);
			int spaceForExpandMaxSiblings = Math.Min (heightForExpanders, tallestChild * sizeContributors - totalSiblingsHeight);
			if (spaceForExpandMaxSiblings < 0) {
				spaceForExpandMaxSiblings = 0;
			}
			int remainingSpaceForAvailableHeight = heightForExpanders - spaceForExpandMaxSiblings;
			// Overflowing children plus dividers turn the remainder negative so expanders shrink
			// toward their minimum heights.
			if (availableSize.Height - _frameWidth - _frameWidth - (PANE_WIDTH * (_children.Count - 1)) < totalChildrenHeight) {
				remainingSpaceForAvailableHeight = availableSize.Height - _frameWidth - _frameWidth - totalChildrenHeight - (PANE_WIDTH * (_children.Count - 1));
			}
			int remainingSpaceForExpanders = remainingSpaceForAvailableHeight;
			if (expanderContributors == 0 && remainingSpaceForAvailableHeight > 0) {
				currentPoint.Y += (int)(remainingSpaceForAvailableHeight * _childAlign);
			}
			for (int i = 0; i < childrenSizes.Count; i++) {
				ChildData childData = childrenSizes[i];

				if (childData.Widget.ExpandToMaxSiblingHeight == true) {
					int increase = Math.Min (spaceForExpandMaxSiblings, tallestChild - childData.PreferredSize.Height);
					childData.PreferredSize.Height += increase;
					spaceForExpandMaxSiblings -= increase;
				}
				if (childData.Widget.ExpandToAvailableHeight == true) {
					int minHeight = childData.Widget.MinimumSize ().Height;

					if (remainingSpaceForAvailableHeight > 0 && totalExpandedHeight > 0) {
						int increase = 0;
						// As in the horizontal case, the last remaining expander absorbs the
						// rounding remainder.
						if (expanderContributors == 1) {
							increase = remainingSpaceForExpanders;
						}
						else {
							increase = remainingSpaceForAvailableHeight * childData.PreferredSize.Height / totalExpandedHeight;
						}
						childData.PreferredSize.Height += increase;
						remainingSpaceForExpanders -= increase;
					}
					if (remainingSpaceForAvailableHeight < 0 && totalSlackHeight > 0) {
						int decrease = 0;
						if (expanderContributors == 1) {
							decrease = remainingSpaceForExpanders;
						}
						else {
							decrease = remainingSpaceForAvailableHeight * (childData.PreferredSize.Height - minHeight) / totalSlackHeight;
						}
						// Keeps the shrunk height at or above the child's minimum height.
						if (childData.PreferredSize.Height + decrease < minHeight)
							decrease = minHeight - childData.PreferredSize.Height;
						childData.PreferredSize.Height += decrease;
						remainingSpaceForExpanders -= decrease;
					}

					--expanderContributors;
				}

				// Across the column, stretching children get the full inner width and all children
				// are capped at it.
				if (childData.Widget.ExpandToAvailableWidth || childData.Widget.ExpandToMaxSiblingWidth) {
					if (childData.PreferredSize.Width < availableSize.Width - _frameWidth - _frameWidth)
						childData.PreferredSize.Width = availableSize.Width - _frameWidth - _frameWidth;
				}
				if (childData.PreferredSize.Width > availableSize.Width - _frameWidth - _frameWidth) {
					childData.PreferredSize.Width = availableSize.Width - _frameWidth - _frameWidth;
				}

				GeometryManagerAccess.SetAssignedGeometry (childData.Widget, currentPoint, childData.PreferredSize);
				// Leaves a PANE_WIDTH gap below each child for the divider.
				currentPoint.Y += childData.PreferredSize.Height + _vertSpacing + PANE_WIDTH;
			}
		}

		public override Size MinimumSize ()	{
			if (_orientation == TOrientation.XrwHorizontalOrientation)
				return MinimumSizeHPanned ();
			else
				return MinimumSizeVPanned ();
		}

		private Size MinimumSizeHPanned ()	{
			Size minimumSize = new Size (0, 0);

			for (int i = 0; i < _children.Count; i++) {
				Size childMinSize = _children[i].MinimumSize ();
				// Zero or negative child minimums add nothing; spacing is still added between
				// every pair.
				if (childMinSize.Width > 0)
					minimumSize.Width += childMinSize.Width;
				if (childMinSize.Height > 0)
					minimumSize.Height = Math.Max (minimumSize.Height, childMinSize.Height);
				if (i > 0)
					minimumSize.Width += _horzSpacing;
			}

			minimumSize.Add (ref minimumSize, _borderWidth * 2 + _frameWidth * 2, _borderWidth * 2 + _frameWidth * 2);

			// One divider per neighbouring pair adds to the width; with no children this adds a
			// negative amount, which the 16-pixel floor below corrects.
			minimumSize.Add (ref minimumSize, PANE_WIDTH * (_children.Count - 1), 0);

			// override the minimumSize with the fixedSize if it's greater than the calculated minimum
			if (_fixedSize.Width > 0 && _fixedSize.Width > minimumSize.Width)
				minimumSize.Width = _fixedSize.Width + _borderWidth * 2;
			// A fixed size larger than the computed minimum replaces it, plus the border on both
			// sides.
			if (_fixedSize.Height > 0 && _fixedSize.Height > minimumSize.Height)
				minimumSize.Height = _fixedSize.Height + _borderWidth * 2;

			// Every minimum is at least 16x16.
			if (minimumSize.Width < 16)
				minimumSize.Width = 16;
			if (minimumSize.Height < 16)
				minimumSize.Height = 16;

			return minimumSize;
		}

		private Size MinimumSizeVPanned ()	{
			// Same rules as the horizontal case with axes swapped: heights add up plus vertical
			// spacing and dividers, and widths take the largest child.
			Size minimumSize = new Size (0, 0);

			for (int i = 0; i < _children.Count; i++) {
				Size childMinSize = _children[i].MinimumSize ();
				if (childMinSize.Width > 0)
					minimumSize.Width = Math.Max (minimumSize.Width, childMinSize.Width);
				if (childMinSize.Height > 0)
					minimumSize.Height += childMinSize.Height;
				if (i > 0)
					minimumSize.Height += _vertSpacing;
			}

			minimumSize.Add (ref minimumSize, _borderWidth * 2 + _frameWidth * 2, _borderWidth * 2 + _frameWidth * 2);

			minimumSize.Add (ref minimumSize, 0, PANE_WIDTH * (_children.Count - 1));

			// override the minimumSize with the fixedSize if it's greater than the calculated minimum
			if (_fixedSize.Width > 0 && _fixedSize.Width > minimumSize.Width)
				minimumSize.Width = _fixedSize.Width + _borderWidth * 2;
			if (_fixedSize.Height > 0 && _fixedSize.Height > minimumSize.Height)
				minimumSize.Height = _fixedSize.Height + _borderWidth * 2;

			if (minimumSize.Width < 16)
				minimumSize.Width = 16;
			if (minimumSize.Height < 16)
				minimumSize.Height = 16;

			return minimumSize;
		}

		public override Size PreferredSize () {
			if (_orientation == TOrientation.XrwHorizontalOrientation)
				return PreferredSizeHPanned ();
			else
				return PreferredSizeVPanned ();
		}

		/// <summary>
		/// Adds up child preferred widths plus spacing, frame, border and dividers, and takes the
		/// tallest child's height.
		/// </summary>
		private Size PreferredSizeHPanned () {
			Size requiredSize = new Size (0, 0);

			for (int i = 0; i < _children.Count; i++) {
				Size childPrefSize = _children[i].PreferredSize ();
				if (childPrefSize.Width > 0)
					requiredSize.Width += childPrefSize.Width;
				if (childPrefSize.Height > 0)
					requiredSize.Height = Math.Max (requiredSize.Height, childPrefSize.Height);
				if (i > 0)
					requiredSize.Width += _horzSpacing;
			}

			requiredSize.Add (ref requiredSize, _borderWidth * 2 + _frameWidth * 2, _borderWidth * 2 + _frameWidth * 2);

			requiredSize.Add (ref requiredSize, PANE_WIDTH * (_children.Count - 1), 0);

			// override the requiredSize with the fixedSize if it's greater than the calculated minimum
			Size minSize = MinimumSizeHPanned ();
			// The preferred size never falls below the minimum size.
			requiredSize.Width = Math.Max (requiredSize.Width, minSize.Width);
			requiredSize.Height = Math.Max (requiredSize.Height, minSize.Height);
			// A fixed width wins when it is at least the minimum; a smaller fixed width is raised
			// to the minimum instead.
			if (_fixedSize.Width > 0 && _fixedSize.Width >= minSize.Width)
				requiredSize.Width = _fixedSize.Width;
			else if (_fixedSize.Width > 0)
				requiredSize.Width = minSize.Width;
			if (_fixedSize.Height > 0 && _fixedSize.Height >= minSize.Height)
				requiredSize.Height = _fixedSize.Height;
			else if (_fixedSize.Height > 0)
				requiredSize.Height = minSize.Height;

			return requiredSize;
		}

		private Size PreferredSizeVPanned () {
			// Vertical form of PreferredSizeHPanned: heights add up along the column and the
			// widest child sets the width.
			Size requiredSize = new Size (0, 0);

			for (int i = 0; i < _children.Count; i++) {
				Size childPrefSize = _children[i].PreferredSize ();
				if (childPrefSize.Width > 0)
					requiredSize.Width = Math.Max (requiredSize.Width, childPrefSize.Width);
				if (childPrefSize.Height > 0)
					requiredSize.Height += childPrefSize.Height;
				if (i > 0)
					requiredSize.Height += _vertSpacing;
			}

			requiredSize.Add (ref requiredSize, _borderWidth * 2 + _frameWidth * 2, _borderWidth * 2 + _frameWidth * 2);

			requiredSize.Add (ref requiredSize, 0, PANE_WIDTH * (_children.Count - 1));

			// override the requiredSize with the fixedSize if it's greater than the calculated minimum
			Size minSize = MinimumSizeVPanned ();
			requiredSize.Width = Math.Max (requiredSize.Width, minSize.Width);
			requiredSize.Height = Math.Max (requiredSize.Height, minSize.Height);
			if (_fixedSize.Width > 0 && _fixedSize.Width >= minSize.Width)
				requiredSize.Width = _fixedSize.Width;
			else if (_fixedSize.Width > 0)
				requiredSize.Width = minSize.Width;
			if (_fixedSize.Height > 0 && _fixedSize.Height >= minSize.Height)
				requiredSize.Height = _fixedSize.Height;
			else if (_fixedSize.Height > 0)
				requiredSize.Height = minSize.Height;

			return requiredSize;
		}

		public override void OnExpose (XrwExposeEvent e) {
			// Nothing is drawn before realization or while the assigned size is empty.
			if (_realized == false)
				return ;

			if (_assignedSize.Width < 1 || _assignedSize.Height < 1) {
				return ;
			}

			// The base draw comes first so the dividers are painted on top of it.
			base.OnExpose (e);

			// The cache is rebuilt here if a layout or drag has cleared it.
			if (_pannerData == null) {
				CalculatePannerData ();
			}

			for (int i = 0; i < _pannerData.Areas.Length; i++) {
				if (_orientation == TOrientation.XrwHorizontalOrientation) {
					// Each divider is filled with a mirrored gradient through the dark, medium and
					// light paner colours, running across the divider.
					DrawBackgroundHMirrorGradient (_surface.Display, _surface.Window, _gc, _pannerData.Areas[i], PanerBackgroundColorDark, PanerBackgroundColorMedium, PanerBackgroundColorLight);
				}
				else {
					DrawBackgroundVMirrorGradient (_surface.Display, _surface.Window, _gc, _pannerData.Areas[i], PanerBackgroundColorDark, PanerBackgroundColorMedium, PanerBackgroundColorLight);
				}
			}

			// Windowless children share this window, so they are exposed here; children with their
			// own window get their own expose events.
			foreach (XrwCore child in _children) {
				if (child.HasOwnWindow == false && child.IsRealized == true) {
					child.OnExpose (e);
				}
			}

			e.Result = 1;
		}

		private void HandleLeaveDefault (XrwRectObj source, XrwCrossingEvent e) {
			if (_cursorChanged == true) {
				// The arrow cursor is restored only when a resize cursor was set. The cursor
				// handle is freed right after defining it, because the X server keeps it alive
				// while the window uses it.
				IntPtr cursor = X11lib.XCreateFontCursor (_surface.Display, X11lib.CursorFontShape.XC_arrow);
				X11lib.XDefineCursor (_surface.Display, _surface.Window, cursor);
				X11lib.XFreeCursor (_surface.Display, cursor);
				_cursorChanged = false;
			}

			e.Result = 1;
		}

		protected void HandleMotionDefault (XrwRectObj source, XrwMotionEvent e) {
			// Event coordinates are compared directly with the cached divider rectangles, which
			// hold child positions in this widget's coordinates.
			Point eventPoint = new Point (e.Event.x, e.Event.y);

			int foundInPanner = -1;
			if (_pannerData == null) {
				CalculatePannerData ();
			}

			// The tolerance passed to FuzzyContained is 16 pixels along the split axis and zero
			// across it.
			Size epsilon;
			if (_orientation == TOrientation.XrwHorizontalOrientation) {
				epsilon = new Size (16, 0);
			}
			else {
				epsilon = new Size (0, 16);
			}
			// The first divider that matches wins; its index also names the child before it, and
			// index+1 names the child after it.
			for (int i = 0; i < _pannerData.Areas.Length; i++) {
				if (_pannerData.Areas[i].FuzzyContained (eventPoint, epsilon)) {
					foundInPanner = i;
					break;
				}
			}

			if (foundInPanner >= 0) {
				// The cursor is redefined only on the change from off a divider to on one, not on
				// every motion event.
				if (_cursorChanged == false) {
					IntPtr cursor = IntPtr.Zero;
					if (_orientation == TOrientation.XrwHorizontalOrientation) {
						cursor = X11lib.XCreateFontCursor (_surface.Display, X11lib.CursorFontShape.XC_sb_h_double_arrow);
					}
					else {
						cursor = X11lib.XCreateFontCursor (_surface.Display, X11lib.CursorFontShape.XC_sb_v_double_arrow);
					}
					X11lib.XDefineCursor (_surface.Display, _surface.Window, cursor);
					X11lib.XFreeCursor (_surface.Display, cursor);
					_cursorChanged = true;
				}
			}
			else if (_cursorChanged == true) {
				IntPtr cursor = X11lib.XCreateFontCursor (_surface.Display, X11lib.CursorFontShape.XC_arrow);
				X11lib.XDefineCursor (_surface.Display, _surface.Window, cursor);
				X11lib.XFreeCursor (_surface.Display, cursor);
				_cursorChanged = false;
			}

			// Dragging happens only over a divider and only when the event state equals 256.
			if (foundInPanner >= 0 && e.Event.state == 256) {
				if (_orientation == TOrientation.XrwHorizontalOrientation) {
					int deltaX = eventPoint.X - _lastProcessedPointerPosition.X;
					// Both children must stay strictly larger than their cached minimums. For
					// example, left 160 (min 50) and right 128 (min 40) with deltaX 5 give left
					// 165 and right 123, with the right child moved 5 to the right.
					if (_pannerData.ChildrenMinSize[foundInPanner].Width < _pannerData.ChildrenArea[foundInPanner].Width + deltaX
					&&  _pannerData.ChildrenMinSize[foundInPanner + 1].Width < _pannerData.ChildrenArea[foundInPanner + 1].Width - deltaX
					) {
						Size leftSize = _pannerData.ChildrenArea[foundInPanner].Size;
						leftSize.Width += deltaX;
						Point leftPosition = _pannerData.ChildrenArea[foundInPanner].Position ();
						GeometryManagerAccess.SetAssignedGeometry (_children[foundInPanner], leftPosition, leftSize);

						Size rightSize = _pannerData.ChildrenArea[foundInPanner + 1].Size;
						rightSize.Width -= deltaX;
						Point rightPosition = _pannerData.ChildrenArea[foundInPanner + 1].Position ();
						rightPosition.X += deltaX;
						GeometryManagerAccess.SetAssignedGeometry (_children[foundInPanner + 1], rightPosition, rightSize);

						// The children changed, so the cache is cleared and the redraw rebuilds
						// dividers in their new places.
						_pannerData = null;
						InvokeRedraw ();
					}
				}
				else {
					// The vertical drag mirrors the horizontal one: the upper child grows by
					// deltaY while the lower child shrinks and moves down by the same amount.
					int deltaY = eventPoint.Y - _lastProcessedPointerPosition.Y;
					if (_pannerData.ChildrenMinSize[foundInPanner].Height < _pannerData.ChildrenArea[foundInPanner].Height + deltaY
					&&  _pannerData.ChildrenMinSize[foundInPanner + 1].Height < _pannerData.ChildrenArea[foundInPanner + 1].Height - deltaY
					) {
						Size leftSize = _pannerData.ChildrenArea[foundInPanner].Size;
						leftSize.Height += deltaY;
						Point leftPosition = _pannerData.ChildrenArea[foundInPanner].Position ();
						GeometryManagerAccess.SetAssignedGeometry (_children[foundInPanner], leftPosition, leftSize);

						Size rightSize = _pannerData.ChildrenArea[foundInPanner + 1].Size;
						rightSize.Height -= deltaY;
						Point rightPosition = _pannerData.ChildrenArea[foundInPanner + 1].Position ();
						rightPosition.Y += deltaY;
						GeometryManagerAccess.SetAssignedGeometry (_children[foundInPanner + 1], rightPosition, rightSize);

						_pannerData = null;
						InvokeRedraw ();
					}
				}
			}

			// Updated on every motion event, even off a divider or when the move was refused, so
			// the next delta measures only the latest movement.
			_lastProcessedPointerPosition = eventPoint;

			e.Result = 1;
		}

		private void HandleChildAddedDefault (XrwCore source, XrwCore added) {
			// Only logs a warning; the child is still added unchanged, even when it lacks the
			// expand flag matching the orientation.
			if (_orientation == TOrientation.XrwHorizontalOrientation && !added.ExpandToAvailableWidth) {
				SimpleLog.LogLine (System.Diagnostics.TraceEventType.Warning, "XrwPanned::AddChild () Child of a horizontal panner should always have ExpandToAvailableWidth set to true.");
			}
			if (_orientation == TOrientation.XrwVerticalOrientation && !added.ExpandToAvailableHeight) {
				SimpleLog.LogLine (System.Diagnostics.TraceEventType.Warning, "XrwPanned::AddChild () Child of a vertical panner should always have ExpandToAvailableHeight set to true.");
			}
		}

		/// <summary>
		/// Snapshot of geometry for n dividers. Areas holds n rectangles, and the per-child arrays
		/// hold n+1 entries, indexed so divider i lies between child i and child i+1.
		/// </summary>
		protected class PannerData {
			public Rectangle[] Areas;
			public Size[] ChildrenMinSize;
			public Rectangle[] ChildrenArea;

			private PannerData () {
			}

			/// <summary>
			/// numberOfPanners may be zero, which gives an empty Areas array and one-slot child
			/// arrays.
			/// </summary>
			public PannerData (int numberOfPanners) {
				Areas = new Rectangle[numberOfPanners];
				ChildrenMinSize = new Size[numberOfPanners + 1];
				ChildrenArea = new Rectangle[numberOfPanners + 1];
			}
		}
	}
}
