/*
 * Provides the code-behind for a form that creates a new attendance event log or edits an existing
 * one for a chosen user and shift. Passing an EventLogView to the constructor switches the form
 * into edit mode; passing null creates a new entry. Once the DataContext is set to a CalendarBase,
 * the form picks the user and shift and loads any stored images. Changing the user rebuilds the
 * shift list. On save, the input is checked, an EventLog is built from the controls and sent to
 * the administrator service. Any rejection status is shown in a dialog, and a duplicate-record
 * result raises OnLogUpdated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ControlzEx;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckDefaultEvents = NCheck.Infastructure.Repositories.Ef.SQLite.NCheckDefaultEvents;

namespace NCheckBioAttendance.GUI.Controls
{
    public partial class EventLogForm
    {
        public event Action<EventLogForm> OnLogUpdated;
        public event Action<EventLogForm> OnClose;

        /// <summary>
        /// Set once in the constructor: true exactly when a model was passed in. It locks both
        /// combo boxes and limits the shift list to the model's own task.
        /// </summary>
        private readonly bool _editMode;
        private readonly EventLogView _model;
        /// <summary>
        /// Holds the CalendarBase taken from DataContext, and stays null until the first
        /// DataContext change. The selection helpers do nothing while it is null.
        /// </summary>
        private CalendarBase ctx;
        private User _user;
        /// <summary>
        /// In edit mode this is replaced by the model's TimeStamp, so the pickers show the stored
        /// event time rather than the calendar date that was passed in.
        /// </summary>
        private DateTime _calenderDate;

        public EventLogForm(User user, EventLogView model, DateTime calenderDate)
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            _model = model;
            _user = user;
            _calenderDate = calenderDate;
            
            if (model != null)
            {
                _editMode = true;
                lblCreatedDate.Content = _model.CreatedDate;
                lblModifiedDate.Content = _model.ModifiedDate;
                ButtonSave.Content = Module.Utility.Resources.Resources.Change;
                DescriptionText.Text = model.Description;
                _calenderDate = _model.TimeStamp;

                // An EventId of 1 selects the check-in radio button; any other value selects
                // check-out.
                if(_model.EventId == 1)
                    CheckInRadioButton.IsChecked = true;
                else
                {
                    CheckOutRadioButton.IsChecked = true;
                }
            }
            else
            {
                stackCreatedDate.Visibility = Visibility.Collapsed;
                _editMode = false;
                ButtonSave.Content = Module.Utility.Resources.Resources.Create;
            }

            // Both pickers start from the same DateTime. Log later takes only the date part of
            // DatePicker and only the time of day from TimePicker.
            TimePicker.Value = _calenderDate;
            DatePicker.Value = _calenderDate;
            CurrentDaTextBlock.Text = _calenderDate.ToLongDateString();

            SplitButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the EventLog to save from the current control values. It requires both pickers to
        /// have values and both combo boxes to have selections; ButtonSave_OnClick calls Validate
        /// first so these hold.
        /// </summary>
        EventLog Log
        {
            get
            {
                long taskStartSeconds = 0;
                var log = GetCommonLog(out taskStartSeconds);
                // Combines the date part of one picker with the time of day of the other. For
                // example, a DatePicker on day D and a TimePicker showing 14:15 give D at 14:15.
                log.TimeStamp = DatePicker.Value.Value.Date + TimePicker.Value.Value.TimeOfDay;
                // The shift start is midnight of the event's day plus the task's start offset. For
                // example, taskStartSeconds of 28800 gives 08:00 on that day.
                log.TaskStart = log.TimeStamp.Date.AddSeconds(taskStartSeconds);

                var user = cboUser.SelectedItem as User;
                log.UserId = user.UserId;

                var task = cboShift.SelectedItem as TaskWithGroups;
                log.TaskId = task.TaskId;

                // A radio button with no checked state falls through to check-out, so EventId is
                // set in every case.
                if (CheckInRadioButton.IsChecked.HasValue)
                {
                    log.EventId = CheckInRadioButton.IsChecked.Value ? (long) NCheckDefaultEvents.CheckIn : (long) NCheckDefaultEvents.CheckOut;

                }
                else
                {
                    log.EventId = (long) NCheckDefaultEvents.CheckOut;
                }

                return log;
            }
        }

        /// <summary>
        /// Fills the fields shared by every saved log. These are fixed marker values (SystemId
        /// "-1", AttendantId -1, coordinates "0", Admin log type) plus the shift timing copied from
        /// the selected task. The task's start offset goes back through the out parameter, and Log
        /// turns it into an absolute TaskStart.
        /// </summary>
        private EventLog GetCommonLog(out long taskStartSeconds)
        {
            var log = new EventLog(_model)
            {
                CustomerId = Settings.Default.CustomerId,
                SystemId = "-1",
                AttendantId = -1,
                ModifiedDate = DateTime.Now,
                CreatedDate = DateTime.Now,
                Description = DescriptionText.Text,

            };

            var user = cboUser.SelectedItem as User;
            log.UserId = user.UserId;
            log.LogType = EventLogType.Admin;

            var task = cboShift.SelectedItem as TaskWithGroups;
            log.TaskId = task.TaskId;
            log.WorkTimeInSeconds = task.WorkTmeInSeconds;
            taskStartSeconds = task.StartTimeSeconds;
            log.TaskEndInSeconds = task.SpanTimeSeconds;
            log.OTStartInSeconds = task.OTStartInSeconds;
            log.OTEndInSeconds = task.OTEndInSeconds;

            log.Lat = "0";
            log.Lon = "0";

            return log;
        }

        /// <summary>
        /// Runs each time the DataContext changes. In edit mode it selects the model's user and
        /// loads the model's images. Otherwise it selects the supplied user, or the first user,
        /// selects the first shift and clears leftover images. It then sets the combo boxes'
        /// enabled state from _editMode. Any exception is logged and not rethrown.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            try
            {
                ctx = DataContext as CalendarBase;
                if (ctx != null)
                {
                    if (_model != null)
                    {                        
                        SelectUser(_model.UserId);
                        LoadEventLogImage(_model.EventLogId);
                    }
                    else
                    {
                        if (_user != null)
                            SelectUser(_user.UserId);
                        else
                            SelectUser(-1);

                        SelectShift(-1);

                        if (ctx.ImageInOut != null)
                        {
                            ctx.ImageInOut.Clear();
                        }
                    }
                }

                if (_editMode)
                {
                    cboUser.IsEnabled = false;
                    cboShift.IsEnabled = false;
                }
                else
                {
                    cboUser.IsEnabled = true;
                    cboShift.IsEnabled = true;
                }

                cboUser.SelectionChanged += CboUser_SelectionChanged;


            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Error in OnDataContextChanged", ex);
            }

        }


        /// <summary>
        /// Rebuilds ctx.UserTaskList whenever the user selection changes. In edit mode the list
        /// holds only the model's task. Otherwise it holds every non-null entry of ctx.TaskList,
        /// keeping the first entry for each TaskId.
        /// </summary>
        private void CboUser_SelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                var list = new ObservableCollection<TaskWithGroups>();

                // The previous collection is cleared before it is replaced, so anything still
                // bound to the old instance also ends up empty.
                if (ctx.UserTaskList != null)
                    ctx.UserTaskList.Clear();

                if (_editMode)
                {
                    var tt = ctx.TaskList.FirstOrDefault(x => x.TaskId == _model.TaskId);
                    if (tt != null)
                        list.Add(tt);
                }
                else
                {
                    foreach (var item in ctx.TaskList)
                    {
                        var tsk = item;
                        if (tsk != null && list.FirstOrDefault(x => x.TaskId == tsk.TaskId) == null)
                        {
                            list.Add(item);
                        }
                    }
                }

                ctx.UserTaskList = list;
                // An empty list shows the no-shift label and leaves the shift selection unchanged.
                if (list.Count < 1)
                    LblNoShift.Visibility = Visibility.Visible;
                else
                {
                    LblNoShift.Visibility = Visibility.Collapsed;

                    if (_editMode)
                    {
                        SelectShift(_model.TaskId);
                    }
                    else
                    {
                        SelectShift(list.First().TaskId);
                    }

                    // After the shift is chosen through the context, the combo box is also forced
                    // to its first item.
                    cboShift.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogError("Error in CboUser_SelectionChanged", ex);
            }
        }

        /// <summary>
        /// Picks the task whose TaskId matches, or falls back to the first task; the result is null
        /// only when TaskList is empty.
        /// </summary>
        private void SelectShift(long id)
        {
            if (ctx != null)
            {
                var task = ctx.TaskList.FirstOrDefault(x => x.TaskId == id);
                ctx.SelectedEventLogShift = task ?? ctx.TaskList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Same lookup-with-fallback as SelectShift, applied to UserList.
        /// </summary>
        private void SelectUser(long id)
        {
            if (ctx != null)
            {
                var user = ctx.UserList.FirstOrDefault(x => x.UserId == id);
                ctx.SelectedEventLogUser = user ?? ctx.UserList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Replaces ctx.ImageInOut with a new collection of the loaded images. When nothing is
        /// loaded, the existing collection is cleared instead of being set to null.
        /// </summary>
        private void LoadEventLogImage(long eventId)
        {
            if (ctx != null)
            {
                var images = LoadImages(eventId);
                if (images != null)
                {
                    ctx.ImageInOut = new ObservableCollection<EventLogDataModel>(images);
                }
                else
                {
                    if(ctx.ImageInOut != null)
                        ctx.ImageInOut.Clear();
                }
            }
        }

        /// <summary>
        /// Returns null for the -1 id, for a null service result, for a null ReturnValue, or when
        /// the service call throws; the exception is logged first.
        /// </summary>
        private IList<EventLogDataModel> LoadImages(long eventId)
        {
            try
            {
                if (eventId != -1)
                {
                    var d = ServiceManager.AdministratorService.GetEventLogData(eventId.ToString(CultureInfo.InvariantCulture));
                    if (d != null)
                    {
                        if (d.ReturnValue == null)
                        {
                            return null;
                        }
                        
                        return d.ReturnValue;
                    }
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger().LogException(e);
            }

            return null;
        }

        private void SplitButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The service call passes the validate checkbox (unchecked or indeterminate counts as
        /// false) and a fixed false as the third argument. A result with code Ok and status
        /// DuplicateRecord raises OnLogUpdated and returns without showing any dialog. Every other
        /// status is mapped to an error message. Statuses not listed, Undefined included, use the
        /// default branch.
        /// </summary>
        private async void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Validate())
                    return;


                // Reading Log here builds the EventLog, which depends on Validate having passed
                // just above.
                var result = ServiceManager.AdministratorService.UpdateEventLog(Log, chkValidate.IsChecked ?? false, false);
                bool skip = false;


                var code = TaskEnrollmentStatusCode.Undefined;

                if (result.Code == ReturnCode.Ok && result.ReturnValue.Status == TaskEnrollmentStatusCode.DuplicateRecord)
                {
                    skip = true;
                }
                else
                {
                    code = result.ReturnValue.Status;
                }

                if (skip)
                {
                    OnLogUpdated.Invoke(this);
                    return;
                }

                switch (code)
                {
                    case TaskEnrollmentStatusCode.EventOrderMismatch:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.EventOrderMismatch);
                        break;
                    case TaskEnrollmentStatusCode.TaskIterationsOverlapping:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.OverlappingTimeInterval);
                        break;
                    case TaskEnrollmentStatusCode.Error:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                        break;
                    case TaskEnrollmentStatusCode.RestrictedTimestamp:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.InvalidTimeForShift);
                        break;
                    case TaskEnrollmentStatusCode.StartEndInDifferentShifts:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.StartEndNotInSameShift);

                        break;
                    default:
                        await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
         
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing is left to whoever subscribes to OnClose; the form does not remove itself.
            OnClose.Invoke(this);
        }


        /// <summary>
        /// Checks the inputs in a fixed order: shift, user, date, then time. Only the first failure
        /// is reported; its message goes into ErrorLabel and focus moves to that control.
        /// </summary>
        private bool Validate()
        {
            if (cboShift.SelectedIndex == -1)
            {
                ErrorLabel.Text = Module.Utility.Resources.Resources.SelectShift;
                KeyboardNavigationEx.Focus(cboShift);
                return false;
            }

            if (cboUser.SelectedIndex == -1)
            {
                ErrorLabel.Text = Module.Utility.Resources.Resources.SelectUser;
                KeyboardNavigationEx.Focus(cboUser);
                return false;
            }

            if (DatePicker.Value == null)
            {
                ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidDate;
                KeyboardNavigationEx.Focus(DatePicker);
                return false;
            }

            if (TimePicker.Value == null)
            {
                ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidTime;
                KeyboardNavigationEx.Focus(TimePicker);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the dialog on the nearest MetroWindow ancestor. If there is none, nothing is shown
        /// and the task completes at once.
        /// </summary>
        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            var settings = new MetroDialogSettings { AffirmativeButtonText = Module.Utility.Resources.Resources.OK, MaximumBodyHeight = 60.0 };
            var window = TreeHelper.TryFindParent<MetroWindow>(this);
            if (window != null)
                await DialogManager.ShowMessageAsync(window, title, message, MessageDialogStyle.Affirmative, settings);
        }

        /// <summary>
        /// Puts initial keyboard focus on the time picker; a failure is only logged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                KeyboardNavigationEx.Focus(TimePicker);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger().LogException(ex);
            }
        }
    }


}
