using System.Drawing;

namespace Xrw {
	/// <summary>
	/// The base of containers that lay out their children by constraints of their own.
	/// </summary>
	public class XrwConstraint : XrwCore {
		protected XrwConstraint (XrwCore parent, bool hasOwnWindow, ref Point assignedPosition, ref Size assignedSize) : base (parent, hasOwnWindow, ref assignedPosition, ref assignedSize) {
		}
	}
}
