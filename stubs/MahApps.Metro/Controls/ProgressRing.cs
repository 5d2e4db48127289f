// Stand-in for MahApps.Metro's ProgressRing: a busy indicator (an indeterminate progress bar) that shows while
// IsActive is true.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MahApps.Metro.Controls
{
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly ControlTemplate RingTemplate = CreateTemplate();

        public ProgressRing()
        {
            Template = RingTemplate;
            MinWidth = 20;
            MinHeight = 4;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetBinding(UIElement.VisibilityProperty, new Binding("IsActive")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            return new ControlTemplate(typeof(ProgressRing)) { VisualTree = bar };
        }
    }
}
