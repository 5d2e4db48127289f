/*
 * Code-behind for a MahApps MetroWindow whose constructor only loads its XAML layout, adding no
 * fields, handlers or other logic.
 */
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for UpgradingWindows.xaml
    /// </summary>
    public partial class UpgradingWindows: MetroWindow
    {
        public UpgradingWindows()
        {
            InitializeComponent();
        }
    }
}
