// Stand-in for MahApps.Metro's MetroDialogSettings: button texts, body height and colour scheme of a dialog.
namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "OK";
            NegativeButtonText = "Cancel";
            MaximumBodyHeight = double.NaN;
            ColorScheme = MetroDialogColorScheme.Theme;
        }

        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        /// <summary>Largest height of the message text (it scrolls beyond); NaN for no limit.</summary>
        public double MaximumBodyHeight { get; set; }

        /// <summary>Colour scheme of the dialog; callers copy it from the window's MetroDialogOptions.</summary>
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    /// <summary>Stand-in for the dialog colour scheme type; the stand-in draws every dialog with the system colours.</summary>
    public enum MetroDialogColorScheme
    {
        Theme
    }
}
