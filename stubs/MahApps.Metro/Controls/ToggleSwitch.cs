// Stand-in for MahApps.Metro's ToggleSwitch: an on/off switch; IsChecked, Checked and Unchecked come from
// ToggleButton.
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    public class ToggleSwitch : ToggleButton
    {
    }
}
