// Stand-in for MahApps.Metro's DropDownButton: a button that, when clicked, drops down a menu of its items
// (ItemsSource), each menu item styled by ItemContainerStyle.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    public class DropDownButton : Button
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(DropDownButton), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            ContextMenu menu = new ContextMenu
            {
                ItemsSource = ItemsSource,
                ItemContainerStyle = ItemContainerStyle,
                PlacementTarget = this,
                Placement = PlacementMode.Bottom
            };
            menu.IsOpen = true;
        }
    }
}
