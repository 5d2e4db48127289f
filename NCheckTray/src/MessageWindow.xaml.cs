/*
 * Closes the message window automatically five seconds after it is constructed. A Windows Forms
 * timer fires once, stops itself and closes the window, and any error during closing is ignored.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Threading;
using Module.Utility.Resources;

namespace NCheckTray
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : MetroWindow
    {

        #region Private Variables

        System.Windows.Forms.Timer timer;

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public MessageWindow()
        {
            InitializeComponent();
            timer = new System.Windows.Forms.Timer();
            // The interval is in milliseconds, so 5000 gives five seconds.
            timer.Interval = 5000;
            timer.Tick += Timer_Tick;
            timer.Start();
        }
        /// <summary>
        /// Timer tick event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped before closing so the tick cannot fire again on a closed
                // window.
                timer.Stop();
                this.Close();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
