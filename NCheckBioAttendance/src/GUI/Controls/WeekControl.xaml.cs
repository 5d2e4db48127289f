/*
 * Shows a calendar that highlights the whole week around a date, with the week starting on the day
 * given to the constructor, and on a mouse press passes the selected date to SetWeeklyCallback
 * before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for WeekControl.xaml
    /// </summary>
    public partial class WeekControl
    {
        private readonly DayOfWeek _firstdayofweek;

        public delegate void SetParameterWeeklyDelegate(DateTime startDate);

        /// <summary>
        /// Receives the calendar's selected date as clicked, not the computed week start.
        /// </summary>
        public SetParameterWeeklyDelegate SetWeeklyCallback;

        public WeekControl(DayOfWeek firstdayofweek, DateTime selectedDate)
        {
            _firstdayofweek = firstdayofweek;
            InitializeComponent();
            SetselectedDates(selectedDate);
        }

        private void WeeklyCalandar_OnSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (WeeklyCalandar.SelectedDate != null)
                {
                    var date = WeeklyCalandar.SelectedDate.Value;
                    SetselectedDates(date);
                }
            }
            catch (Exception)
            {
                
            }
        }

        private void WeeklyCalandar_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (WeeklyCalandar.SelectedDate != null)
                {
                    SetWeeklyCallback?.Invoke(WeeklyCalandar.SelectedDate.Value);
                }

                Close();
            }
            catch (Exception)
            {
                
            }
        }

public void SetselectedDates(DateTime date)
{
    var dates = new List<DateTime>();
    var firstday = (int)date.DayOfWeek;
    var firdate = (int)_firstdayofweek;
    // Counts the days back to the week start: Wednesday (3) with Monday (1) first gives 2,
    // Saturday (6) with Sunday (0) first gives 6, and the +7 keeps the value non-negative before
    // the modulo.
    var delt = (firstday - firdate + 7) % 7;
    var weekStart = date.AddDays(-delt);
    dates.Add(weekStart);
    dates.AddRange(new[] { weekStart.AddDays(1), weekStart.AddDays(2), weekStart.AddDays(3), weekStart.AddDays(4), weekStart.AddDays(5), weekStart.AddDays(6) });
    // The seven dates are added to the existing selection without clearing it first.
    foreach (var dt in dates)
    {
        WeeklyCalandar.SelectedDates.Add(dt);
    }
}
    }
}
