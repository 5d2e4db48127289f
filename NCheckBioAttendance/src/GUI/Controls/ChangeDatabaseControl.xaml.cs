/*
 * WPF user control code-behind whose constructor just builds the layout defined in its XAML.
 */
namespace NCheckBioAttendance.GUI.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChangeDatabaseControl.xaml
    /// </summary>
    public partial class ChangeDatabaseControl : UserControl
    {
        public ChangeDatabaseControl()
        {
            // Loads the XAML markup; skipping it leaves the control without its declared child
            // elements.
            InitializeComponent();
        }

    }
}
