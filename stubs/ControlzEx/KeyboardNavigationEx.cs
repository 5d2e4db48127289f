// Stand-in for ControlzEx's KeyboardNavigationEx: gives an element keyboard focus, waiting for it to load when
// it is not loaded yet.
using System.Windows;
using System.Windows.Input;

namespace ControlzEx
{
    public static class KeyboardNavigationEx
    {
        /// <summary>Moves keyboard focus to <paramref name="element"/>.</summary>
        public static void Focus(UIElement element)
        {
            if (element == null)
            {
                return;
            }
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && !frameworkElement.IsLoaded)
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, e) =>
                {
                    frameworkElement.Loaded -= loaded;
                    frameworkElement.Focus();
                    Keyboard.Focus(frameworkElement);
                };
                frameworkElement.Loaded += loaded;
                return;
            }
            element.Focus();
            Keyboard.Focus(element);
        }
    }
}
