/*
 * Declares a delegate type for any method that takes no arguments and returns nothing.
 */
using System.Windows.Forms;

namespace AtomMediaVisualizer {
	public delegate void ResetColorsFunction ();
}
