// Stand-in for MahApps.Metro's MetroProgressBar: a WPF ProgressBar (Value, Maximum, IsIndeterminate).
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroProgressBar : ProgressBar
    {
    }
}
