/*
 * Builds a six-week month grid of Day objects for the XAML view, lets the host mark days with a
 * task status, and reports selection. BuildCalendar fills Days starting from the Sunday on or
 * before the first of the target month. AddEventLog then updates matching cells. A click or
 * MoveToLastDayWithEvent marks one day selected, updates CurrentDate and calls
 * SetEventListCallback. The host must assign that callback first, since it is invoked without a
 * null check. Changes to a day's property named by MetaData.EventList are re-raised as DayChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Module.Utility;
using NCheckBioAttendance.Shcedule;
using Module.Utility.Util;
using System.Windows.Controls.Primitives;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for CalendarCntrl.xaml
    /// </summary>
    public partial class CalendarCntrl : UserControl
    {
        ObservableCollection<Day> _days;
        public ObservableCollection<Day> Days
        {
            get { return _days; }
            set { _days = value; }
        }
        ObservableCollection<string> _dayNames;

        public ObservableCollection<string> DayNames
        {
            get { return _dayNames; }
            set { _dayNames = value; }
        }

        /// <summary>
        /// A dependency property, so XAML bindings see each change; Days and DayNames are plain
        /// properties whose references are set once in the constructor.
        /// </summary>
        private static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(CalendarCntrl));
        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        public event EventHandler<DayChangedEventArgs> DayChanged;
        public delegate void SetEditEventDelegate(EventLogModel eventLogs);

        public SetParameterValueDelegate SetEventListCallback;
        public delegate void SetParameterValueDelegate(DateTime date);

        public CalendarCntrl()
        {
            try
            {
                InitializeComponent();

                // The view binds directly to this control's Days, DayNames and CurrentDate.
                this.DataContext = this;

                CurrentDate = DateTime.Today;
                // Names start at Sunday to match the column offset from DayOfWeekNumber, where
                // Sunday is 0.
                DayNames = new ObservableCollection<string> { Module.Utility.Resources.Resources.Sun, Module.Utility.Resources.Resources.Mon, Module.Utility.Resources.Resources.Tue, Module.Utility.Resources.Resources.Wed, Module.Utility.Resources.Resources.Thu, Module.Utility.Resources.Resources.Fri, Module.Utility.Resources.Resources.Sat };

                Days = new ObservableCollection<Day>();
                BuildCalendar(DateTime.Today);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }

        public void BuildCalendar(DateTime targetDate)
        {
            try
            {
                Days.Clear();
                DateTime firstDayOfTargetMonth = new DateTime(targetDate.Year, targetDate.Month, 1);

                // Number of leading cells from the previous month, e.g. a month whose 1st is a
                // Wednesday gives 3, so the grid starts on the Sunday three days earlier.
                int FirstDay = DayOfWeekNumber(firstDayOfTargetMonth.DayOfWeek);

                DateTime startDateOfMonth = firstDayOfTargetMonth.AddDays(-FirstDay);

                // Six rows of seven cells always fit a month: at most 6 leading days plus 31 days
                // is 37, which is at most 42.
                for (int i = 1; i <= 42; i++)
                {
                    Day ds = new Day 
                    { 
                        Date = startDateOfMonth,
                        Enabled = true, 
                        IsTargetMonth = (targetDate.Month == startDateOfMonth.Month),
                    };
                    ds.PropertyChanged += Day_Changed;
                    // Both dates have a midnight time here, so plain equality marks today's cell.
                    ds.IsToday = startDateOfMonth == DateTime.Today;
                    ds.TaskStatus = TaskStatus.NoTask;
                    Days.Add(ds);

                    startDateOfMonth = startDateOfMonth.AddDays(1);

                    ds.CanExecute = true;
                }
                CurrentDate = targetDate;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Matches by exact DateTime equality, so date needs a midnight time to hit a cell; dates
        /// outside the grid are ignored.
        /// </summary>
        public void AddEventLog(DateTime date, TaskStatus taskStatus)
        {
            if (Days != null && Days.Count > 0)
            {
                Day day = Days.FirstOrDefault(x => x.Date == date);
                if (day != null)
                {
                    day.TaskStatus = taskStatus;
                    day.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Selects the cell for selectedDate, comparing year, month and day only; if that date is
        /// not in the grid it selects today's cell; if neither is shown it selects the first cell.
        /// </summary>
        public void MoveToLastDayWithEvent(DateTime selectedDate)
        {
            if (Days != null && Days.Count > 0)
            {
                Day day = Days.Where(x => x.Date.Year == selectedDate.Year && x.Date.Month == selectedDate.Month && x.Date.Day == selectedDate.Day).LastOrDefault();

                if (day == null)
                {
                    day = Days.Where(x => x.Date.Year == DateTime.Now.Year && x.Date.Month == DateTime.Now.Month && x.Date.Day == DateTime.Now.Day).LastOrDefault();
                }

                if (day != null)
                {
                    SetSelectedDate(day);
                    SetEventListCallback(day.Date);
                }
                else
                {
                    // The first cell is the Sunday that starts the grid.
                    SetSelectedDate(Days.First());
                    SetEventListCallback(Days.First().Date);
                }
            }
        }

        private static int DayOfWeekNumber(DayOfWeek day)
        {
            // Formatting a DayOfWeek with "D" yields its numeric value, Sunday 0 through Saturday
            // 6.
            return Convert.ToInt32(day.ToString("D"));
        }

        private void Day_Changed(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the property named by MetaData.EventList are forwarded; sender is
            // the Day that raised it.
            if (e.PropertyName != MetaData.EventList)
                return;
            
            if (DayChanged == null)
                return;
            
            DayChanged(this, new DayChangedEventArgs(sender as Day));
        }

        /// <summary>
        /// Shared by Border and DockPanel elements of a cell; the Day comes from the element's
        /// DataContext, and any other sender is ignored.
        /// </summary>
        private void Day_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Day day = null;
                Border border = sender as Border;
                if (border == null)
                {
                    DockPanel dockPanel = sender as DockPanel;
                    if (dockPanel != null)
                    {
                        day = dockPanel.DataContext as Day;
                    }
                }
                else
                {
                    day = border.DataContext as Day;
                }

                if (day == null)
                    return;

                SetSelectedDate(day);
                SetEventListCallback(day.Date);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Clearing every other day leaves selecteDay as the only selected one; CurrentDate may
        /// move outside the target month without the grid being rebuilt.
        /// </summary>
        private void SetSelectedDate(Day selecteDay)
        {
            foreach (Day day in Days)
            {
                if (day != selecteDay)
                {
                    day.SelectedTask = false;
                }
            }
            selecteDay.SelectedTask = true;
            CurrentDate = selecteDay.Date;
        }
    }
}
