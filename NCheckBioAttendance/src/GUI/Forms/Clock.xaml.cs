/*
 * Shows today's date and the current long-form time in two text blocks and keeps both current with
 * a one-second timer that runs on this control's dispatcher.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for Clock.xaml
    /// </summary>
    public partial class Clock : UserControl
    {
        #region Constructor

        public Clock()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because it writes to TxtDate and TxtTime,
            // which exist only once the XAML has loaded.
            InitializeTime();
        }

        #endregion

        #region Methods

        private void InitializeTime()
        {
            // The text is filled in right away so it is not blank during the first second before
            // the timer ticks.
            this.TxtDate.Text = DateTime.Today.Date.ToLocalTime().ToShortDateString().ToString(CultureInfo.CurrentCulture);
            this.TxtTime.Text = DateTime.Now.ToLongTimeString();
            // The timer is tied to this control's Dispatcher, so the tick delegate runs on the UI
            // thread and can set the text directly.
            var dispatcherTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
                                                                                                             {
                                                                                                                 // The date is rewritten on every tick as well, so it
                                                                                                                 // rolls over at midnight without the control being
                                                                                                                 // rebuilt.
                                                                                                                 this.TxtDate.Text = DateTime.Today.Date.ToLocalTime().ToShortDateString().ToString(CultureInfo.CurrentCulture);
                                                                                                                 this.TxtTime.Text = DateTime.Now.ToLongTimeString().ToString(CultureInfo.CurrentCulture);
                                                                                                             }, Dispatcher);
            dispatcherTimer.Start();
        }

        #endregion
    }
}
