// Stand-in for the WPF Toolkit's AutoCompleteBox: a text box that, while the user types, drops down the items
// of ItemsSource whose text (the ValueMemberPath property, else ToString) starts with the typed text, ignoring
// case. Picking one (click, or Enter on the highlighted one) sets SelectedItem and the text; Escape closes the
// list. Text typed that equals an item's text selects that item, other text clears the selection; setting
// SelectedItem shows the item's text. TextChanged is raised whenever Text changes.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly RoutedEvent TextChangedEvent =
            EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

        private static readonly ControlTemplate BoxTemplate = CreateTemplate();

        private TextBox _textBox;
        private Popup _popup;
        private ListBox _list;
        private bool _updating;

        public AutoCompleteBox()
        {
            Template = BoxTemplate;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>Property path of the item text that is matched and shown in the box.</summary>
        public string ValueMemberPath
        {
            get { return (string)GetValue(ValueMemberPathProperty); }
            set { SetValue(ValueMemberPathProperty, value); }
        }

        /// <summary>Template of the items in the drop-down list.</summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            _popup = GetTemplateChild("PART_Popup") as Popup;
            _list = GetTemplateChild("PART_SelectionAdapter") as ListBox;
            if (_textBox != null)
            {
                _textBox.Text = Text;
                _textBox.TextChanged += (sender, e) =>
                {
                    if (!_updating)
                    {
                        SetCurrentValue(TextProperty, _textBox.Text);
                        OpenMatches();
                    }
                };
                _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
                _textBox.LostKeyboardFocus += (sender, e) =>
                {
                    if (_popup != null && !IsKeyboardFocusWithin)
                    {
                        _popup.IsOpen = false;
                    }
                };
            }
            if (_list != null)
            {
                // Picked on the button press, before the list could take focus from the text box.
                _list.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    ListBoxItem item = ItemsControl.ContainerFromElement(_list, e.OriginalSource as DependencyObject) as ListBoxItem;
                    if (item != null)
                    {
                        Pick(_list.ItemContainerGenerator.ItemFromContainer(item));
                        e.Handled = true;
                    }
                };
            }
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

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_popup == null || _list == null || !_popup.IsOpen)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Down:
                    _list.SelectedIndex = Math.Min(_list.SelectedIndex + 1, _list.Items.Count - 1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    _list.SelectedIndex = Math.Max(_list.SelectedIndex - 1, 0);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    if (_list.SelectedItem != null)
                    {
                        Pick(_list.SelectedItem);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    _popup.IsOpen = false;
                    e.Handled = true;
                    break;
            }
        }

        private void OpenMatches()
        {
            if (_popup == null || _list == null)
            {
                return;
            }
            string text = Text ?? string.Empty;
            List<object> matches = new List<object>();
            if (text.Length > 0 && ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    // The match is always this case-ignoring prefix test. The toolkit's
                    // AutoCompleteBox instead lets its FilterMode, ItemFilter or TextFilter
                    // properties choose the test, and none of them exist in this stub.
                    if (GetItemText(item).StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        matches.Add(item);
                    }
                }
            }
            _list.ItemsSource = matches;
            _popup.IsOpen = matches.Count > 0 && IsKeyboardFocusWithin;
        }

        private void Pick(object item)
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
            SetCurrentValue(SelectedItemProperty, item);
            SetText(GetItemText(item));
            if (_textBox != null)
            {
                _textBox.CaretIndex = _textBox.Text.Length;
            }
        }

        private void SetText(string text)
        {
            _updating = true;
            try
            {
                SetCurrentValue(TextProperty, text);
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>The text of <paramref name="item"/>: its ValueMemberPath value, else ToString().</summary>
        private string GetItemText(object item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            object value = item;
            if (!string.IsNullOrEmpty(ValueMemberPath))
            {
                foreach (string name in ValueMemberPath.Split('.'))
                {
                    if (value == null)
                    {
                        break;
                    }
                    PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    value = property != null ? property.GetValue(value, null) : null;
                }
            }
            return value != null ? value.ToString() : string.Empty;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (box._textBox != null && box._textBox.Text != text)
            {
                bool updating = box._updating;
                box._updating = true;
                box._textBox.Text = text;
                box._updating = updating;
            }
            if (!box._updating)
            {
                // Typed or set text selects the item whose text it equals, and clears the selection otherwise.
                object match = null;
                if (box.ItemsSource != null && text.Length > 0)
                {
                    foreach (object item in box.ItemsSource)
                    {
                        if (string.Equals(box.GetItemText(item), text, StringComparison.CurrentCultureIgnoreCase))
                        {
                            match = item;
                            break;
                        }
                    }
                }
                box._updating = true;
                box.SetCurrentValue(SelectedItemProperty, match);
                box._updating = false;
            }
            box.RaiseEvent(new RoutedEventArgs(TextChangedEvent, box));
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if (!box._updating && e.NewValue != null)
            {
                box.SetText(box.GetItemText(e.NewValue));
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));

            FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            textBox.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory popup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetBinding(FrameworkElement.MinWidthProperty,
                new Binding("ActualWidth") { RelativeSource = RelativeSource.TemplatedParent });

            FrameworkElementFactory list = new FrameworkElementFactory(typeof(ListBox), "PART_SelectionAdapter");
            list.SetValue(FrameworkElement.MaxHeightProperty, 240.0);
            list.SetValue(UIElement.FocusableProperty, false);
            list.SetBinding(ItemsControl.ItemTemplateProperty,
                new Binding("ItemTemplate") { RelativeSource = RelativeSource.TemplatedParent });

            popup.AppendChild(list);
            root.AppendChild(textBox);
            root.AppendChild(popup);
            return new ControlTemplate(typeof(AutoCompleteBox)) { VisualTree = root };
        }
    }
}
