// Stand-in for MahApps.Metro's DialogManager: shows message dialogs and metro dialogs for a MetroWindow.
// A message dialog is a modal window owned by the calling window; its task gives the button pressed. A metro
// dialog (CustomDialog) is shown in a window owned by the calling window until HideMetroDialogAsync removes it.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        /// <summary>Shows <paramref name="message"/> with the buttons of <paramref name="style"/>; the task gives the button pressed.</summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            settings = settings ?? window.MetroDialogOptions ?? new MetroDialogSettings();
            Func<MessageDialogResult> show = () => ShowMessage(window, title, message, style, settings);
            MessageDialogResult result = window.Dispatcher.CheckAccess() ? show() : window.Dispatcher.Invoke(show);
            return Task.FromResult(result);
        }

        /// <summary>Shows <paramref name="dialog"/> on top of <paramref name="window"/>.</summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            Action show = () =>
            {
                if (dialog.Host != null)
                {
                    throw new InvalidOperationException("The dialog is already shown.");
                }
                MetroWindow host = new MetroWindow
                {
                    Title = dialog.Title ?? window.Title,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    MetroDialogOptions = window.MetroDialogOptions
                };
                SetOwner(host, window);
                dialog.Host = host;
                host.Content = dialog;
                host.Closed += (sender, e) =>
                {
                    // Closing the host window (also by its close box) removes the dialog, which unloads it.
                    host.Content = null;
                    dialog.Host = null;
                };
                host.Show();
            };
            if (window.Dispatcher.CheckAccess())
            {
                show();
            }
            else
            {
                window.Dispatcher.Invoke(show);
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>Removes <paramref name="dialog"/> shown by ShowMetroDialogAsync; it then unloads.</summary>
        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            Action hide = () =>
            {
                Window host = dialog.Host;
                if (host == null)
                {
                    throw new InvalidOperationException("The dialog is not shown.");
                }
                host.Close();
            };
            if (dialog.Dispatcher.CheckAccess())
            {
                hide();
            }
            else
            {
                dialog.Dispatcher.Invoke(hide);
            }
            return Task.FromResult<object>(null);
        }

        private static MessageDialogResult ShowMessage(MetroWindow window, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            MessageDialogResult result = MessageDialogResult.Negative;
            Window dialogWindow = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 300,
                MaxWidth = 700
            };
            SetOwner(dialogWindow, window);

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            ScrollViewer body = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }
            };
            if (!double.IsNaN(settings.MaximumBodyHeight) && settings.MaximumBodyHeight > 0)
            {
                body.MaxHeight = settings.MaximumBodyHeight;
            }
            panel.Children.Add(body);

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            Button affirmative = new Button
            {
                Content = settings.AffirmativeButtonText,
                IsDefault = true,
                MinWidth = 80,
                Margin = new Thickness(4, 0, 0, 0)
            };
            affirmative.Click += (sender, e) =>
            {
                result = MessageDialogResult.Affirmative;
                dialogWindow.Close();
            };
            buttons.Children.Add(affirmative);
            if (style == MessageDialogStyle.AffirmativeAndNegative)
            {
                Button negative = new Button
                {
                    Content = settings.NegativeButtonText,
                    IsCancel = true,
                    MinWidth = 80,
                    Margin = new Thickness(4, 0, 0, 0)
                };
                negative.Click += (sender, e) =>
                {
                    result = MessageDialogResult.Negative;
                    dialogWindow.Close();
                };
                buttons.Children.Add(negative);
            }
            panel.Children.Add(buttons);
            dialogWindow.Content = panel;

            dialogWindow.ShowDialog();
            return result;
        }

        private static void SetOwner(Window window, Window owner)
        {
            // A window can own others only once it has been shown (it has a handle).
            if (new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
