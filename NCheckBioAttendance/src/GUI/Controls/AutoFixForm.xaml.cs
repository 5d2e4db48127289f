/*
 * A WPF user control that collects options for automatically fixing attendance event logs and
 * sends them to the administrator service. The host sets the date range through From and To and
 * binds a CalendarBase as DataContext, which the control caches so the Select methods can set the
 * selected shift, user and group on it. On Apply, Validate checks the dates and any custom-time
 * choice, the Log property builds an AutoFixOptions from the combo boxes, pickers and radio
 * buttons, and the options are posted with the customer id from settings. A failed call shows a
 * dialog in the parent MetroWindow, a successful one raises OnLogUpdated, and the close button
 * raises OnClose.
 */
namespace NCheckBioAttendance.GUI.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Infastructure.Util;
    using Resources = Module.Utility.Resources.Resources;

    public partial class AutoFixForm : UserControl
    {
        /// <summary>
        /// Raised with this control when the close button is clicked, so the host can dismiss it.
        /// </summary>
        public event Action<AutoFixForm> OnClose;
        /// <summary>
        /// Raised only after the service reports Ok with a true return value, so the host can
        /// reload the fixed log.
        /// </summary>
        public event Action<AutoFixForm> OnLogUpdated;
        /// <summary>
        /// Null when the DataContext is not a CalendarBase, and then SelectShift, SelectUser and
        /// SelectUserGroup do nothing.
        /// </summary>
        private CalendarBase _ctx;

        /// <summary>
        /// Write-only: setting the range start also presets the date for a custom missing-in time.
        /// </summary>
        public DateTime From
        {
            set
            {
                this.FromTimestampPicker.SelectedDate = value;
                this.StartTimestampPicker.SelectedDate = value;
            }
        }

        /// <summary>
        /// Write-only: setting the range end also presets the date for a custom missing-out time.
        /// </summary>
        public DateTime To
        {
            set
            {
                this.ToTimestampPicker.SelectedDate = value;
                this.EndTimestampPicker.SelectedDate = value;
            }
        }

        /// <summary>
        /// Adds the time of day from the up-down to the picked date, e.g. a date at midnight plus
        /// 08:30:15 gives 08:30:15 on that day, with milliseconds dropped. Both values must be set,
        /// as .Value throws otherwise; Validate checks this when the custom in option is checked,
        /// and Log reads it only then.
        /// </summary>
        private DateTime CustomStartTime
        {
            get
            {
                DateTime tm = this.StartTimestampTimeUpDown.Value.Value;
                DateTime date = this.StartTimestampPicker.SelectedDate.Value;
                return date.AddHours(tm.Hour).AddMinutes(tm.Minute).AddSeconds(tm.Second);
            }
        }

        /// <summary>
        /// Same combination as CustomStartTime for the end date and time, read by Log only for the
        /// custom out option after Validate has checked both values.
        /// </summary>
        private DateTime CustomEndTime
        {
            get
            {
                DateTime tm = this.EndTimestampTimeUpDown.Value.Value;
                DateTime date = this.EndTimestampPicker.SelectedDate.Value;
                return date.AddHours(tm.Hour).AddMinutes(tm.Minute).AddSeconds(tm.Second);
            }
        }

        public AutoFixForm()
        {
            this.InitializeComponent();
            // Gives the custom out time a starting value of the current time.
            this.EndTimestampTimeUpDown.Value = DateTime.Now;
            // Keeps _ctx in step with every later DataContext change.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Event call when data context is set on controls
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The as cast yields null instead of throwing for any other type.
                this._ctx = this.DataContext as CalendarBase;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error in OnDataContextChanged", ex);
            }
        }

        /// <summary>
        /// Picks the task with the given id, falling back to the first task, or null when the list
        /// is empty.
        /// </summary>
        private void SelectShift(long id)
        {
            if (this._ctx != null)
            {
                TaskWithGroups match = this._ctx.TaskList.FirstOrDefault(x => x.TaskId == id);
                this._ctx.SelectedShift = match ?? this._ctx.TaskList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Picks the user with the given id, falling back to the first user, or null when the list
        /// is empty.
        /// </summary>
        private void SelectUser(long id)
        {
            if (this._ctx != null)
            {
                User match = this._ctx.UserList.FirstOrDefault(x => x.UserId == id);
                this._ctx.SelectedUser = match ?? this._ctx.UserList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Picks the group with the given id, falling back to the first group, or null when the
        /// list is empty.
        /// </summary>
        private void SelectUserGroup(long id)
        {
            if (this._ctx != null)
            {
                UserGroupWithTasks match = this._ctx.AttendanceGroupList.FirstOrDefault(x => x.UserGroupId == id);
                this._ctx.SelectedUserGroup = match ?? this._ctx.AttendanceGroupList.FirstOrDefault();
            }
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.OnClose(this);
        }

        private async void ButtonApply_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // On failure Validate has already set the error text and focused the control at
                // fault, so nothing is sent.
                if (this.Validate())
                {
                    // The service call is synchronous and runs on the UI thread; only the message
                    // box is awaited.
                    NCheckServiceReturnValueBool result = ServiceManager
                        .AdministratorService
                        .AutoFixEventLog(Properties.Settings.Default.CustomerId.ToString(), this.Log);
                    // A call counts as failed if either the code is not Ok or the returned flag is
                    // false.
                    if (result.Code != ReturnCode.Ok || !result.ReturnValue)
                    {
                        await this.ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
                    }
                    else
                    {
                        this.OnLogUpdated(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // The handler is async void, so any exception is logged and swallowed here rather
                // than left unhandled.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            MetroDialogSettings settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                MaximumBodyHeight = 60
            };

            // The dialog needs a MetroWindow ancestor; without one the message is silently not
            // shown.
            MetroWindow window = TreeHelper.TryFindParent<MetroWindow>(this);
            if (window != null)
            {
                await MahApps.Metro.Controls.Dialogs.DialogManager
                    .ShowMessageAsync(window, title, message, MessageDialogStyle.Affirmative, settings);
            }
        }

        /// <summary>
        /// Builds a fresh options object on every read from the current state of the controls.
        /// </summary>
        private AutoFixOptions Log
        {
            get
            {
                AutoFixOptions logData = new AutoFixOptions();
                var user = this.cboUser.SelectedItem as ActiveUserView;
                // A missing selection, or one of another type, is sent as -1.
                logData.UserId = user != null ? user.UserId : -1;

                var task = this.cboShift.SelectedItem as TaskWithGroups;
                logData.ShiftId = task != null ? task.TaskId : -1;

                var userGroup = this.CboUserGroup.SelectedItem as UserGroupWithTasks;
                logData.UserGroupId = userGroup != null ? userGroup.UserGroupId : -1;

                // The fallback to now only matters if Validate was skipped, since it rejects empty
                // dates.
                logData.From = this.FromTimestampPicker.SelectedDate ?? DateTime.Now;
                logData.To = this.ToTimestampPicker.SelectedDate ?? DateTime.Now;

                // The checks run in order, so if several buttons in a group were checked the last
                // one wins; if none is checked the option keeps the default of AutoFixOptions.
                if (RadioButtonMissingInShiftIgnore.IsChecked != null
                    && (bool)RadioButtonMissingInShiftIgnore.IsChecked)
                {
                    logData.InFixOption = EventFixOption.Ignore;
                }

                if (RadioButtonMissingInShiftStart.IsChecked != null
                    && ((bool)RadioButtonMissingInShiftStart.IsChecked))
                {
                    logData.InFixOption = EventFixOption.ShiftStart;
                }

                if (RadioButtonMissingInCustom.IsChecked != null
                    && ((bool)RadioButtonMissingInCustom.IsChecked))
                {
                    logData.InFixOption = EventFixOption.Custom;
                    // A custom date is filled in only for the custom choice.
                    logData.InFixCustomDate = this.CustomStartTime;
                }

                if (RadioButtonMissingOutShiftIgnore.IsChecked != null
                    && ((bool)RadioButtonMissingOutShiftIgnore.IsChecked))
                {
                    logData.OutFixOption = EventFixOption.Ignore;
                }

                if (RadioButtonMissingOutShiftEnd.IsChecked != null
                    && ((bool)RadioButtonMissingOutShiftEnd.IsChecked))
                {
                    logData.OutFixOption = EventFixOption.ShiftEnd;
                }

                if (RadioButtonMissingOutCustom.IsChecked != null
                    && ((bool)RadioButtonMissingOutCustom.IsChecked))
                {
                    logData.OutFixOption = EventFixOption.Custom;
                    logData.OutFixCustomDate = this.CustomEndTime;
                }

                return logData;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which sets the error text and focuses
        /// the offending control.
        /// </summary>
        private bool Validate()
        {
            if (this.FromTimestampPicker.SelectedDate == null)
            {
                this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidDate;
                this.FromTimestampPicker.Focus();
                return false;
            }

            if (this.ToTimestampPicker.SelectedDate == null)
            {
                this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidDate;
                this.ToTimestampPicker.Focus();
                return false;
            }

            // Both dates are non-null here, so this compares the actual values.
            if (this.FromTimestampPicker.SelectedDate > this.ToTimestampPicker.SelectedDate)
            {
                this.ErrorLabel.Text = Module.Utility.Resources.Resources.FromMustSmallerThanTo;
                this.ToTimestampPicker.Focus();
                return false;
            }

            // Time and date for a custom in fix are checked only when that option is chosen.
            if (this.RadioButtonMissingInCustom.IsChecked != null
                && ((bool)this.RadioButtonMissingInCustom.IsChecked))
            {
                if (this.StartTimestampTimeUpDown.Value == null)
                {
                    this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidTime;
                    this.StartTimestampTimeUpDown.Focus();
                    return false;
                }
                // DateTime.MinValue is rejected as well as an empty selection.
                if (this.StartTimestampPicker.SelectedDate == null
                    || this.StartTimestampPicker.SelectedDate == DateTime.MinValue)
                {
                    this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidDate;
                    this.StartTimestampPicker.Focus();
                    return false;
                }
            }

            if (this.RadioButtonMissingOutCustom.IsChecked != null
                && ((bool)this.RadioButtonMissingOutCustom.IsChecked))
            {
                if (this.EndTimestampTimeUpDown.Value == null)
                {
                    this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidTime;
                    this.EndTimestampTimeUpDown.Focus();
                    return false;
                }
                if (this.EndTimestampPicker.SelectedDate == null
                    || this.EndTimestampPicker.SelectedDate == DateTime.MinValue)
                {
                    this.ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidDate;
                    this.EndTimestampPicker.Focus();
                    return false;
                }
            }

            // No problem
            return true;
        }
    }
}
