// Stand-in for MahApps.Metro's MessageDialogResult: the button that closed a message dialog.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
        /// <summary>The negative button, or the dialog was closed without a button.</summary>
        Negative,
        /// <summary>The affirmative button.</summary>
        Affirmative
    }
}
