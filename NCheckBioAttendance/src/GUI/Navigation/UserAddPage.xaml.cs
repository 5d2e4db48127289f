/*
 * A WPF page whose only behaviour is its Close button, which tells subscribers of CloseEvent
 * through a parameterless Action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NCheck.Core.Model;

namespace NCheckBioAttendance.GUI.Navigation
{
    /// <summary>
    /// Interaction logic for UserAddPage.xaml
    /// </summary>
    public partial class UserAddPage : UserControl
    {
        #region Class member variables
        /// <summary>
        /// Backing delegate for CloseEvent.
        /// </summary>
        private Action _closeEvent;
        #endregion

        #region Class events
        public event Action CloseEvent
        {
            add
            {
                _closeEvent += value;
            }
            remove
            {
                _closeEvent -= value;
            }
        }
        #endregion

        #region Class constructor
        public UserAddPage()
        {
            InitializeComponent();
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers are called with no arguments; the page does not hide or remove itself.
            _closeEvent();
        }
    }
}
