/*
 * Shows a modal message window and returns the result held on it once the window closes. Every
 * public Show overload fills in defaults (empty title or details, the OK button set, the Default
 * image) and passes them to the five-argument Show. That method creates the window and presets a
 * result that matches the button set. It then attaches a MessageBoxViewModel built from the window
 * and the texts, and blocks in ShowDialog. When the dialog closes, it returns whatever
 * HelperResult holds at that point.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Module.Utility.CommonControls
{
    public partial class MessageBoxHelper : Window
    {
        /// <summary>
        /// Backing value for HelperResult; the five-argument Show sets it before the dialog opens
        /// and reads it after the dialog closes.
        /// </summary>
        private MessageBoxHelperResult _messageBoxHelperResult;

        /// <summary>
        /// Each thread keeps its own reference to the window it most recently created in Show, so
        /// dialogs opened on different threads do not share it.
        /// </summary>
        [ThreadStatic]
        private static MessageBoxHelper _me;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MessageBoxHelper()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read by Show once ShowDialog returns; its setter is public, so code holding the window
        /// can change the answer before the dialog closes.
        /// </summary>
        public MessageBoxHelperResult HelperResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _messageBoxHelperResult; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _messageBoxHelperResult = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string message)
        {
            // With only a message, the title and details are empty and a single OK button is used.
            return MessageBoxHelper.Show(string.Empty, message, string.Empty, MessageBoxHelperButtons.OK, MessageBoxHelperImage.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message)
        {
            return MessageBoxHelper.Show(title, message, string.Empty, MessageBoxHelperButtons.OK, MessageBoxHelperImage.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, string details)
        {
            return MessageBoxHelper.Show(title, message, details, MessageBoxHelperButtons.OK, MessageBoxHelperImage.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, MessageBoxHelperButtons buttonOption)
        {
            return MessageBoxHelper.Show(title, message, string.Empty, buttonOption, MessageBoxHelperImage.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, string details, MessageBoxHelperButtons buttonOption)
        {
            return MessageBoxHelper.Show(title, message, details, buttonOption, MessageBoxHelperImage.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, MessageBoxHelperImage helperImage)
        {
            return MessageBoxHelper.Show(title, message, string.Empty, MessageBoxHelperButtons.OK, helperImage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, string details, MessageBoxHelperImage helperImage)
        {
            return MessageBoxHelper.Show(title, message, details, MessageBoxHelperButtons.OK, helperImage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, MessageBoxHelperButtons buttonOption, MessageBoxHelperImage helperImage)
        {
            return MessageBoxHelper.Show(title, message, string.Empty, buttonOption, helperImage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxHelperResult Show(string title, string message, string details, MessageBoxHelperButtons buttonOption, MessageBoxHelperImage helperImage)
        {
            // A new window is made on every call, because a WPF window cannot be shown again once
            // it has been closed.
            _me = new MessageBoxHelper();
            
            // Presets the answer returned if nothing changes HelperResult before the window
            // closes. For example, YesNo gives No, and both YesNoCancel and OKCancel give Cancel.
            // Any other value leaves the field at its default.
            switch (buttonOption)
            {
                case MessageBoxHelperButtons.YesNo:
                    _me.HelperResult = MessageBoxHelperResult.No;
                    break;
                case MessageBoxHelperButtons.YesNoCancel:
                    _me.HelperResult = MessageBoxHelperResult.Cancel;
                    break;
                case MessageBoxHelperButtons.OKCancel:
                    _me.HelperResult = MessageBoxHelperResult.Cancel;
                    break;
                case MessageBoxHelperButtons.OKClose:
                    _me.HelperResult = MessageBoxHelperResult.Close;
                    break;
                case MessageBoxHelperButtons.OK:
                    _me.HelperResult = MessageBoxHelperResult.Ok;
                    break;
                case MessageBoxHelperButtons.Close:
                    _me.HelperResult = MessageBoxHelperResult.Close;
                    break;
                default:
                    break;
            }

            // The view model receives the window itself together with the texts and the button and
            // image options.
            MessageBoxViewModel mbo = new MessageBoxViewModel(_me, title, message, details, buttonOption, helperImage);
            // Topmost keeps the box above other windows while it waits for input.
            _me.Topmost = true;
            _me.DataContext = mbo;
            // ShowDialog blocks until the window closes, so the read on the next line sees the
            // final answer.
            _me.ShowDialog();
            return _me.HelperResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window handle exists, which is the point at which its icon can
            // be taken off.
            IconHelper.RemoveIcon(this);
        }
    }
}
