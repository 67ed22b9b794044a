using System.Windows.Forms;

namespace AtomMediaVisualizer
{
    /// <summary>
    /// The options window. The options button that would open it stays disabled.
    /// </summary>
    public class OptionsForm : Form
    {
    }
}
