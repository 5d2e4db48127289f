/*
 * Lets the user step through weeks and shows the chosen week as a start-to-end date range.
 * SelectedDate drives everything: Refresh derives SelectedWeekStart, SelectedWeekEnd six days
 * later, and DisplayText from it, counting the week from WeekStartDay. Previous and Next move it
 * by seven days. With UserCurrentWeekAsLowerBound set, moving back stops at the current week and
 * clears CanMoveBack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Module.Utility.Util;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class WeekPickerControl
    {
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(WeekPickerControl), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Stored as an int matching DayOfWeek, where Sunday is 0, so it can be used directly in
        /// the offset arithmetic.
        /// </summary>
        public static readonly DependencyProperty WeekStartDayProperty =
            DependencyProperty.Register("WeekStartDay", typeof(int), typeof(WeekPickerControl), new FrameworkPropertyMetadata((int)DayOfWeek.Monday));
        /// <summary>
        /// These DateTime.Now defaults are read once when the type is initialized, so every
        /// instance starts from that same moment rather than from its own creation time.
        /// </summary>
        public static readonly DependencyProperty SelectedWeekStartProperty =
            DependencyProperty.Register("SelectedWeekStart", typeof(DateTime), typeof(WeekPickerControl), new UIPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty SelectedWeekEndProperty =
            DependencyProperty.Register("SelectedWeekEnd", typeof(DateTime), typeof(WeekPickerControl), new UIPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(WeekPickerControl), new UIPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty UserCurrentWeekAsLowerBoundProperty =
            DependencyProperty.Register("UserCurrentWeekAsLowerBound", typeof(bool), typeof(WeekPickerControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CanMoveBackProperty =
            DependencyProperty.Register("CanMoveBack", typeof(bool), typeof(WeekPickerControl), new UIPropertyMetadata(true));

        private DateTime _lowerBound;

       
        public string DisplayText
        {
            get{return (string) GetValue(DisplayTextProperty);}
            set{SetValue(DisplayTextProperty, value);} 
        }
        public int WeekStartDay        {
            get { return (int)GetValue(WeekStartDayProperty); }
            set { SetValue(WeekStartDayProperty, value); }}  
        public DateTime SelectedWeekStart
        {
            get { return (DateTime)GetValue(SelectedWeekStartProperty); }
            set { SetValue(SelectedWeekStartProperty, value); }}   
        public DateTime SelectedWeekEnd
        {
            get { return (DateTime)GetValue(SelectedWeekEndProperty); }
            set { SetValue(SelectedWeekEndProperty, value); }  
        }
        public DateTime SelectedDate{get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }}  
        public bool UserCurrentWeekAsLowerBound
        {
            get { return (bool)GetValue(UserCurrentWeekAsLowerBoundProperty); }
            set { SetValue(UserCurrentWeekAsLowerBoundProperty, value); }}   
        public bool CanMoveBack
        {
            get { return (bool)GetValue(CanMoveBackProperty); }
            set { SetValue(CanMoveBackProperty, value); }}

        public WeekPickerControl()
        {
            InitializeComponent();
            // The bound is the day before the current week's start, using SelectedDate's default
            // weekday: on a Thursday with Monday as WeekStartDay, an offset of 3 reaches Monday
            // and one more day gives Sunday.
            _lowerBound = DateTime.Now.Date
                                .AddDays(-(((int)SelectedDate.DayOfWeek - WeekStartDay + 7) % 7))
                                .AddDays(-1);
            // Blacking out everything up to the bound keeps the DatePicker from selecting any day
            // before the current week.
            var blackout = new CalendarDateRange(DateTime.MinValue, _lowerBound);
            DatePicker.BlackoutDates.Add(blackout);
            (Content as FrameworkElement).DataContext = this;
        }

        private void Refresh()
        {
            try
            {
                // The modulo offset steps back to WeekStartDay, so a Sunday with Monday as the
                // start goes back 6 days; Date drops the time of day.
                SelectedWeekStart = SelectedDate.Date
                    .AddDays(-(((int) SelectedDate.DayOfWeek - WeekStartDay + 7) % 7));
                SelectedWeekEnd = SelectedWeekStart.AddDays(6);
                DisplayText = SelectedWeekStart.ToShortDateString() + " - " + SelectedWeekEnd.ToShortDateString();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            Refresh();
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            var date = SelectedDate.AddDays(-7);

            if (UserCurrentWeekAsLowerBound)
            {
                // With the bound on, the earlier date is snapped to its week start; because it is
                // exactly seven days back, SelectedDate's weekday gives the right offset.
                date = date.Date.AddDays(-(((int) SelectedDate.DayOfWeek - WeekStartDay + 7) % 7));

                // From inside the current week, the snapped date falls seven days before the week
                // start, below the bound, so SelectedDate stays put and only CanMoveBack turns
                // off.
                if (date >= _lowerBound)
                {
                    SelectedDate = date;
                    Refresh();
                }
                else
                {
                    CanMoveBack = false;
                }
            }
            else
            {
                SelectedDate = date;
                Refresh();
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedDate = SelectedDate.AddDays(7);
            Refresh();
            // Any forward step re-enables moving back, even if it was turned off before.
            CanMoveBack = true;
        }
    }
}
