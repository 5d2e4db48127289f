using System.Windows;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// The message box the report panel shows its outcome in.
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
