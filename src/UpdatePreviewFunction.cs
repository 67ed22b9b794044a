/*
 * Declares a parameterless, void-returning delegate type, the same signature as
 * ResetColorsFunction.
 */
using System.Windows.Forms;

namespace AtomMediaVisualizer {
	public delegate void UpdatePreviewFunction();
}
