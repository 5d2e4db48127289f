using System.Windows.Controls;

namespace NCheckBioAttendance.GUI.Controls
{
	/// <summary>
	/// Interaction logic for DatabaseControl.xaml
	/// </summary>
	public partial class DatabaseControl : UserControl
	{
		/// <summary>
		/// Loads the XAML-defined TextBlockCurrent; it holds the status text.
		/// </summary>
		public DatabaseControl()
		{
			InitializeComponent();
		}
	}
}
