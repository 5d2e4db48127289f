using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Module.Utility.Util;

namespace Module.Utility.CommonControls
{
    /// <summary>
    /// Data of the <see cref="MessageBoxHelper"/> window: its texts, the buttons the button option
    /// shows, the image, and one command per button that stores the result and closes the window.
    /// </summary>
    public class MessageBoxViewModel
    {
        /// <summary>
        /// The window that every button command writes its result to and closes.
        /// </summary>
        private readonly MessageBoxHelper _window;

        public MessageBoxViewModel(MessageBoxHelper window, string title, string message, string details, MessageBoxHelperButtons buttonOption, MessageBoxHelperImage helperImage)
        {
            _window = window;
            Title = title;
            Message = message;
            Details = details;
            // Null and empty details both hide the details area.
            DetailsVisibility = string.IsNullOrEmpty(details) ? Visibility.Collapsed : Visibility.Visible;

            YesVisibility = ButtonVisibility(buttonOption == MessageBoxHelperButtons.YesNo || buttonOption == MessageBoxHelperButtons.YesNoCancel);
            // Yes and No always appear together, only for YesNo and YesNoCancel.
            NoVisibility = YesVisibility;
            // Each button shows only for the options listed here. An option that matches none of
            // them leaves every button collapsed.
            OkVisibility = ButtonVisibility(buttonOption == MessageBoxHelperButtons.OK || buttonOption == MessageBoxHelperButtons.OKCancel || buttonOption == MessageBoxHelperButtons.OKClose);
            CancelVisibility = ButtonVisibility(buttonOption == MessageBoxHelperButtons.YesNoCancel || buttonOption == MessageBoxHelperButtons.OKCancel);
            CloseVisibility = ButtonVisibility(buttonOption == MessageBoxHelperButtons.OKClose || buttonOption == MessageBoxHelperButtons.Close);

            YesCommand = ResultCommand(MessageBoxHelperResult.Yes);
            NoCommand = ResultCommand(MessageBoxHelperResult.No);
            OkCommand = ResultCommand(MessageBoxHelperResult.Ok);
            CancelCommand = ResultCommand(MessageBoxHelperResult.Cancel);
            CloseCommand = ResultCommand(MessageBoxHelperResult.Close);

            Image = GetImage(helperImage);
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string Details { get; private set; }

        public Visibility DetailsVisibility { get; private set; }

        public Visibility YesVisibility { get; private set; }

        public Visibility NoVisibility { get; private set; }

        public Visibility OkVisibility { get; private set; }

        public Visibility CancelVisibility { get; private set; }

        public Visibility CloseVisibility { get; private set; }

        public ICommand YesCommand { get; private set; }

        public ICommand NoCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public ImageSource Image { get; private set; }

        private static Visibility ButtonVisibility(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Each call captures its own result, so every button reports its own value. The command
        /// parameter is ignored. HelperResult is stored before Close, so code that reads it once
        /// the window has closed sees the pressed button.
        /// </summary>
        private ICommand ResultCommand(MessageBoxHelperResult result)
        {
            return new SimpleCommand
            {
                ExecuteDelegate = o =>
                {
                    _window.HelperResult = result;
                    _window.Close();
                }
            };
        }

        /// <summary>
        /// Alert shows the warning icon, and Information and OK share the information icon. Any
        /// other value gives a null image, so no picture is shown.
        /// </summary>
        private static ImageSource GetImage(MessageBoxHelperImage helperImage)
        {
            Icon icon;
            switch (helperImage)
            {
                case MessageBoxHelperImage.Question:
                    icon = SystemIcons.Question;
                    break;
                case MessageBoxHelperImage.Error:
                    icon = SystemIcons.Error;
                    break;
                case MessageBoxHelperImage.Alert:
                    icon = SystemIcons.Warning;
                    break;
                case MessageBoxHelperImage.Information:
                case MessageBoxHelperImage.OK:
                    icon = SystemIcons.Information;
                    break;
                default:
                    return null;
            }

            // Int32Rect.Empty converts the whole icon, and FromEmptyOptions keeps the icon's own
            // size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
