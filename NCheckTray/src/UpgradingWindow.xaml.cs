/*
 * A Metro-styled window whose code only loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows;
using Module.Utility.Util;
using MahApps.Metro.Controls;
using Module.Utility.Resources;

namespace NCheckTray
{
    /// <summary>
    /// Interaction logic for UpgradingWindow.xaml
    /// </summary>
    public partial class UpgradingWindows : MetroWindow
    {
        public UpgradingWindows()
        {
            InitializeComponent();
        }
    }
}
