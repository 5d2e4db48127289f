/*
 * WPF attached property that, when set to true on a TextBox, clears the box's text when the Escape
 * key is released. Setting the property runs the change callback, which hooks the KeyUp handler
 * onto the TextBox. That handler then resets Text on Escape. A null target makes the setter do
 * nothing and the getter return false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class TextBoxBehavior
    {
        public static readonly DependencyProperty EscapeClearsTextProperty = 
            DependencyProperty.RegisterAttached("EscapeClearsText", typeof(bool), typeof(TextBoxBehavior), 
                new FrameworkPropertyMetadata(false, OnEscapeClearsTextChanged));

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnEscapeClearsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                var txtBox = d as TextBox;
                if (txtBox != null)
                {
                    // Removing the handler before adding it keeps a single subscription when the
                    // property is set to true more than once, so one Escape press runs the handler
                    // only once.
                    txtBox.KeyUp -= OnTxtBoxEscapeUp;
                    txtBox.KeyUp += OnTxtBoxEscapeUp;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnTxtBoxEscapeUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The cast holds because the change callback attaches this handler only to TextBox
                // instances.
                var txtBox = (TextBox)sender;
                txtBox.Text = string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetEscapeClearsText(DependencyObject dependencyObject, bool escapeClearsText)
        {
            if (dependencyObject != null)
                dependencyObject.SetValue(EscapeClearsTextProperty, escapeClearsText);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetEscapeClearsText(DependencyObject dependencyObject)
        {
            return dependencyObject != null && (bool)dependencyObject.GetValue(EscapeClearsTextProperty);
        }
    }
}
