// Stand-in for MahApps.Metro's MessageDialogStyle: which buttons a message dialog shows.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        /// <summary>One button (AffirmativeButtonText).</summary>
        Affirmative,
        /// <summary>Two buttons (AffirmativeButtonText and NegativeButtonText).</summary>
        AffirmativeAndNegative
    }
}
