// Stand-in for MahApps.Metro's BaseMetroDialog and CustomDialog: a content control shown by
// DialogManager.ShowMetroDialogAsync (in a window owned by the calling window) and removed by
// HideMetroDialogAsync. WaitUntilUnloadedAsync completes once the dialog has been removed.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public abstract class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(null));

        /// <summary>The window the dialog is shown in while it is open (set by DialogManager).</summary>
        internal Window Host { get; set; }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>Completes when the dialog is unloaded (hidden), or at once when it is not shown.</summary>
        public Task WaitUntilUnloadedAsync()
        {
            TaskCompletionSource<object> done = new TaskCompletionSource<object>();
            if (Host == null && !IsLoaded)
            {
                done.TrySetResult(null);
                return done.Task;
            }
            Window host = Host;
            RoutedEventHandler unloaded = null;
            System.EventHandler closed = null;
            unloaded = (sender, e) =>
            {
                Unloaded -= unloaded;
                done.TrySetResult(null);
            };
            Unloaded += unloaded;
            if (host != null)
            {
                // A host window closed before the dialog ever loaded raises no Unloaded.
                closed = (sender, e) =>
                {
                    host.Closed -= closed;
                    done.TrySetResult(null);
                };
                host.Closed += closed;
            }
            return done.Task;
        }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }
}
