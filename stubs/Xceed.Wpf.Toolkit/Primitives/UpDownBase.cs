// Stand-in for the Extended WPF Toolkit's up-down base: a text box with up and down buttons that holds a
// nullable Value, keeps it within Minimum/Maximum when those are set, and raises ValueChanged when it changes.
// Up/down buttons and arrow keys step the value; typed text is read when Enter is pressed or focus leaves.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : Control where T : struct, System.IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(T?), typeof(UpDownBase<T>),
                new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(T?), typeof(UpDownBase<T>),
                new PropertyMetadata(null, OnRangeChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private TextBox _textBox;

        protected UpDownBase()
        {
            Template = CreateTemplate(GetType());
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>The value one step above <paramref name="value"/>.</summary>
        protected abstract T Increment(T value);

        /// <summary>The value one step below <paramref name="value"/>.</summary>
        protected abstract T Decrement(T value);

        /// <summary>The value shown for <paramref name="value"/>.</summary>
        protected abstract string ConvertValueToText(T value);

        /// <summary>Reads typed text; false when it is not a value.</summary>
        protected abstract bool TryConvertTextToValue(string text, out T value);

        /// <summary>The value a step starts from when none is set.</summary>
        protected virtual T DefaultValue
        {
            get { return default(T); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_textBox != null)
            {
                _textBox.LostFocus -= TextBox_LostFocus;
                _textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
            }
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.LostFocus += TextBox_LostFocus;
                _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            }
            RepeatButton up = GetTemplateChild("PART_IncreaseButton") as RepeatButton;
            if (up != null)
            {
                up.Click += (sender, e) => Step(true);
            }
            RepeatButton down = GetTemplateChild("PART_DecreaseButton") as RepeatButton;
            if (down != null)
            {
                down.Click += (sender, e) => Step(false);
            }
            UpdateText();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus given to the control goes on to its text box.
            if (ReferenceEquals(e.NewFocus, this) && _textBox != null)
            {
                _textBox.Focus();
            }
        }

        /// <summary>Shows the value again (a derived control calls it when its display format changes).</summary>
        protected void UpdateText()
        {
            if (_textBox != null)
            {
                _textBox.Text = Value.HasValue ? ConvertValueToText(Value.Value) : string.Empty;
            }
        }

        private void Step(bool up)
        {
            if (!IsEnabled)
            {
                return;
            }
            CommitText();
            T current = Value ?? DefaultValue;
            SetCurrentValue(ValueProperty, up ? Increment(current) : Decrement(current));
        }

        /// <summary>
        /// Typed text reaches Value only here, on Enter or when focus leaves. By default the
        /// toolkit's up-down updates Value as the text changes.
        /// </summary>
        private void CommitText()
        {
            if (_textBox == null)
            {
                return;
            }
            string text = _textBox.Text;
            T value;
            if (string.IsNullOrWhiteSpace(text))
            {
                SetCurrentValue(ValueProperty, null);
            }
            else if (TryConvertTextToValue(text.Trim(), out value))
            {
                SetCurrentValue(ValueProperty, value);
            }
            UpdateText();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CommitText();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    break;
                case Key.Up:
                    Step(true);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(false);
                    e.Handled = true;
                    break;
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            UpDownBase<T> upDown = (UpDownBase<T>)d;
            T? value = (T?)baseValue;
            if (!value.HasValue)
            {
                return baseValue;
            }
            T result = value.Value;
            if (upDown.Minimum.HasValue && result.CompareTo(upDown.Minimum.Value) < 0)
            {
                result = upDown.Minimum.Value;
            }
            if (upDown.Maximum.HasValue && result.CompareTo(upDown.Maximum.Value) > 0)
            {
                result = upDown.Maximum.Value;
            }
            return result;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDownBase<T> upDown = (UpDownBase<T>)d;
            upDown.UpdateText();
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static ControlTemplate CreateTemplate(System.Type ownerType)
        {
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));

            FrameworkElementFactory buttons = new FrameworkElementFactory(typeof(UniformGrid));
            buttons.SetValue(UniformGrid.ColumnsProperty, 1);
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            FrameworkElementFactory up = new FrameworkElementFactory(typeof(RepeatButton), "PART_IncreaseButton");
            up.SetValue(ContentControl.ContentProperty, "\u25B2");
            up.SetValue(Control.FontSizeProperty, 7.0);
            up.SetValue(UIElement.FocusableProperty, false);
            FrameworkElementFactory down = new FrameworkElementFactory(typeof(RepeatButton), "PART_DecreaseButton");
            down.SetValue(ContentControl.ContentProperty, "\u25BC");
            down.SetValue(Control.FontSizeProperty, 7.0);
            down.SetValue(UIElement.FocusableProperty, false);
            buttons.AppendChild(up);
            buttons.AppendChild(down);

            FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            textBox.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);

            root.AppendChild(buttons);
            root.AppendChild(textBox);
            return new ControlTemplate(ownerType) { VisualTree = root };
        }
    }
}
