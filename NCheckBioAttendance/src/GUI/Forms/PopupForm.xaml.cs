using System.Windows;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    ///     Interaction logic for PopupForm.xaml
    /// </summary>
    public partial class PopupForm
    {
        /// <summary>
        /// Empty shell window; callers put their own views into the DockMain panel.
        /// </summary>
        public PopupForm()
        {
            InitializeComponent();
        }
    }
}
