/*
 * A WPF switch control that shows one of two panels, gridIn or gridOut, according to a boolean
 * dependency property, and shows two label strings in matching text blocks. Each property change
 * runs a static callback that casts the sender back to the control and updates the named XAML
 * elements directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace NCheckBioAttendance.GUI.Controls {
    public partial class NToggleSwitch : UserControl {
        /// <summary>
        /// With no default value given, UserStatus starts as false. Its callback runs only when the
        /// value actually changes, so the XAML alone decides which panel shows until the first
        /// change.
        /// </summary>
        public static readonly DependencyProperty UserStatusProperty =
            DependencyProperty.Register("UserStatus", typeof(bool), typeof(NToggleSwitch),
                new FrameworkPropertyMetadata(OnOnlinePropertyChanged));
        public static readonly DependencyProperty OnLableProperty =
            DependencyProperty.Register("OnLable", typeof(string), typeof(NToggleSwitch),
                new FrameworkPropertyMetadata(OnOnLablePropertyChanged));
        public static readonly DependencyProperty OffLableProperty =
            DependencyProperty.Register("OffLable", typeof(string), typeof(NToggleSwitch),
                new FrameworkPropertyMetadata(OnOffLablePropertyChanged));
        public bool UserStatus {
            get => (bool)GetValue(UserStatusProperty);
            set => SetValue(UserStatusProperty, value);
        }
        public string OnLable {
            get => (string)GetValue(OnLableProperty);
            set => SetValue(OnLableProperty, value);
        }
        public string OffLable {
            get => (string)GetValue(OffLableProperty);
            set => SetValue(OffLableProperty, value);
        }
        static void OnOnlinePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
            NToggleSwitch _this = (NToggleSwitch)dependencyObject;
            // Setting true shows the in panel. Setting false shows the out panel.
            _this.UpdateUI((bool)eventArgs.NewValue);
        }
        static void OnOnLablePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
            NToggleSwitch _this = (NToggleSwitch)dependencyObject;
            // Until OnLable is set, tbIn keeps whatever text the XAML gives it.
            _this.tbIn.Text = (string)eventArgs.NewValue;
        }
        static void OnOffLablePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
            NToggleSwitch _this = (NToggleSwitch)dependencyObject;
            _this.tbOut.Text = (string)eventArgs.NewValue;
        }
        /// <summary>
        /// After each call exactly one of the two grids is visible. Collapsed also frees the hidden
        /// grid's layout space.
        /// </summary>
        void UpdateUI(bool online) {
            if (online) {
                gridOut.Visibility = Visibility.Collapsed;
                gridIn.Visibility = Visibility.Visible;
            }
            else {
                gridOut.Visibility = Visibility.Visible;
                gridIn.Visibility = Visibility.Collapsed;
            }
        }

        public NToggleSwitch() {
            InitializeComponent();
        }
    }
}
