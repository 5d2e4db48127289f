using MahApps.Metro.Controls.Dialogs;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Dialog settings the window's information and exit messages are shown with.
    /// </summary>
    public static class MessageDialogStyle
    {
        public static MetroDialogSettings MessageInfo = new MetroDialogSettings();
    }
}
