/*
 * WPF dialog content that edits an existing shift (a TaskWithGroups) or creates a new one and
 * saves it through ServiceManager.AdministratorService. SetShift copies the shift's
 * seconds-since-midnight fields into date-time pickers anchored on today's date, or fills defaults
 * when no shift is given. The stored _shift then decides on save whether to update that record or
 * create one with id -1. Saving runs Validate first, then AddOrEditShift reads the controls back
 * into seconds, calls PutTask and, if requested, ReArrangeTaskStartTime. The host listens to
 * CloseDialog, which fires after a successful save or on cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using MahApps.Metro.Controls;
using System.Threading.Tasks;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using Module.Utility.Resources;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheckBioAttendance.GUI;

namespace NCheckBioAttendance.GUI.Forms
{
  /// <summary>
  /// Interaction logic for ShiftForm.xaml
  /// </summary>
  public partial class ShiftForm
  {
    #region Private Variables

    #region Creating Instance Variable

    /// <summary>
    /// Shift being edited; null means the form creates a new shift. ButtonSave_Click and
    /// AddOrEditShift both branch on it.
    /// </summary>
    private NCheck.Core.Model.Custom.TaskWithGroups _shift;

    #endregion

    #endregion


    #region Constructor


    public ShiftForm(NCheck.Core.Model.Custom.TaskWithGroups shift)
    {
      InitializeComponent();
      // Cleared before SetShift so that a null argument leaves the form in create mode, because
      // SetShift's null branch never assigns _shift.
      _shift = null;
      SetShift(shift);
      // Date passed to ReArrangeTaskStartTime when the apply-history option is checked on save.
      HistoryStart.Value = DateTime.Now;

      // Allowed work hours run from 0 to 86399 seconds, which is 23:59:59, one second short of a
      // full day.
      WorkhoursUpDown.Minimum = TimeSpan.FromSeconds(0);
      WorkhoursUpDown.Maximum = TimeSpan.FromSeconds(86399);
    }

    #endregion

    #region Custom dialog events

    /// <summary>
    /// Raised with null event args after a successful save or on cancel; the host uses it to close
    /// the dialog.
    /// </summary>
    public event EventHandler<RoutedEventArgs> CloseDialog;

    public void SetShift(TaskWithGroups shift)
    {


      if (shift != null)
      {
        _shift = shift;
        NameTextBox.Text = _shift.Description;

        // Times are stored as seconds since midnight, and adding them to today's date lets the
        // DateTime pickers show them. For example, 30600 shows as 08:30 today.
        FromUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(_shift.StartTimeSeconds));
        // The shift stores a start and a span rather than an end, so the end shown here is
        // computed from both by DateTimeUtil.GetEndHour.
        ShiftEndUpDown.Value =
          DateTime.Now.Date.Add(DateTimeUtil.GetEndHour(_shift.StartTimeSeconds, _shift.SpanTimeSeconds));
        WorkhoursUpDown.Value = TimeSpan.FromSeconds(_shift.WorkTmeInSeconds);

        RestrictedInCheckBox.IsChecked = _shift.RestrictedIn;
        RestrictInStartUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(_shift.RestrictedInStartInSeconds));
        // As with the shift end, the displayed end comes from GetEndHour applied to the stored
        // start and end fields. The restricted-out and OT windows below follow the same pattern.
        RestrictInEndUpDown.Value = DateTime.Now.Date.Add(DateTimeUtil.GetEndHour(_shift.RestrictedInStartInSeconds,
          _shift.RestrictedInEndInSeconds));

        RestrictedOutCheckBox.IsChecked = _shift.RestrictedOut;
        RestrictOutStartUpDown.Value =
          DateTime.Now.Date.Add(TimeSpan.FromSeconds(_shift.RestrictedOutStartInSeconds));
        RestrictOutEndUpDown.Value = DateTime.Now.Date.Add(DateTimeUtil.GetEndHour(_shift.RestrictedOutStartInSeconds,
          _shift.RestrictedOutEndInSeconds));

        RestrictOtCheckBox.IsChecked = _shift.EnableOT;
        OtStartUpDown.Value =
          DateTime.Now.Date.Add(TimeSpan.FromSeconds(_shift.OTStartInSeconds));
        OtEndUpDown.Value = DateTime.Now.Date.Add(DateTimeUtil.GetEndHour(_shift.OTStartInSeconds,
          _shift.OTEndInSeconds));

        // LongField1 holds the weekly OT value and LongField2 the monthly one. A value of 0 or
        // less leaves the checkbox and panel as they were; AddOrEditShift writes 0 when the box is
        // unchecked, so 0 round-trips as off.
        if (shift.LongField1 > 0)
        {
          WeeklyOtCheckBox.IsChecked = true;
          WeeklyOtPanel.IsEnabled = true;
          WeeklyOtUpDown.Value = (int)shift.LongField1;
        }

        if (shift.LongField2 > 0)
        {
          MonthlyOtCheckBox.IsChecked = true;
          MonthlyOtPanel.IsEnabled = true;
          MonthlyOtUpDown.Value = (int)shift.LongField2;
        }

      }
      else
      {
        // Re-arranging history needs an existing shift id, so the option is disabled for a new
        // shift and the user can't toggle it.
        ApplyHistory.IsEnabled = false;
        ApplyHistoryPanel.IsEnabled = false;

        WeeklyOtPanel.IsEnabled = false;
        MonthlyOtPanel.IsEnabled = false;



        // New shifts default to a whole-day window, 00:00:00 to 23:59:59 (86399 s), with 28800 s,
        // which is 8 hours, of work.
        FromUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(0));
        ShiftEndUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(86399));
        WorkhoursUpDown.Value = TimeSpan.FromSeconds(28800);
        WorkhoursUpDown.Minimum = TimeSpan.FromSeconds(0);
        WorkhoursUpDown.Maximum = TimeSpan.FromSeconds(86399);

        RestrictInStartUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(0));
        RestrictInEndUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(86399));

        RestrictOutStartUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(0));
        RestrictOutEndUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(86399));

        OtStartUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(0));
        OtEndUpDown.Value = DateTime.Now.Date.Add(TimeSpan.FromSeconds(86399));


      }
    }
    #endregion

    #region Event-handlers
    private void ButtonSave_Click(object sender, RoutedEventArgs e)
    {



      // No shift was passed to SetShift, so the record is created rather than updated.
      if (_shift == null)
      {
        CreateNewShift();
        return;
      }

      UpdateShift();

    }


    private async void UpdateShift()
    {
      if (!Validate())
      {
        return;
      }

      // Passes the existing TaskId. CloseDialog is raised only when AddOrEditShift reports
      // success, so on failure the form stays open showing its message.
      if (await AddOrEditShift(_shift.TaskId))
      {
        CloseDialog.Invoke(this, null);
      }
    }

    private async void CreateNewShift()
    {
      if (!Validate())
      {
        return;
      }

      // -1 is the id used for a new record, matching the TaskId set on the new Task in
      // AddOrEditShift.
      if (await AddOrEditShift(-1))
      {
        CloseDialog.Invoke(this, null);
      }
    }

    /// <summary>
    /// Builds a Task from the form controls, sends it with PutTask and returns true only when the
    /// save, plus the optional history re-arrangement, succeeds. Error messages are shown here for
    /// a duplicate or a failed save.
    /// </summary>
    private async Task<bool> AddOrEditShift(long shiftId)
    {
      NCheck.Core.Model.Task shift = null;

      if (_shift == null)
      {
        // A fresh shift starts with these fixed defaults: id -1, daily occurrence, random-access
        // event policy and attendance off. The copy branch keeps whatever _shift already holds.
        shift = new NCheck.Core.Model.Task()
        {
          TaskId = -1,
          CreatedDate = DateTime.Now,
          EventPolicy = EventExecutionPolicy.RandomAccess,
          IsAttanedantEnabled = false,
          ModifiedDate = DateTime.Now,
          Occurrence = OccurenceType.Daily,

        };
      }
      else
      {
        shift = new NCheck.Core.Model.Task(_shift);
      }

      shift.Description = NameTextBox.Text;
      // Validate has already rejected null work-hours, start and end values, so these .Value.Value
      // reads do not meet null.
      shift.WorkTmeInSeconds = (long)WorkhoursUpDown.Value.Value.TotalSeconds;

      // Only the time of day is kept; the date part of each picker is dropped when converting to
      // seconds.
      shift.StartTimeSeconds = (long)FromUpDown.Value.Value.TimeOfDay.TotalSeconds;
      shift.SpanTimeSeconds = DateTimeUtil.GetSpanBreakByDay(
          shift.StartTimeSeconds, (long)ShiftEndUpDown.Value.Value.TimeOfDay.TotalSeconds);

      // Each optional section is read only when its checkbox is checked, the same condition under
      // which Validate checked its pickers. When unchecked, the flag is cleared and both times are
      // zeroed.
      if (RestrictedInCheckBox.IsChecked != null && RestrictedInCheckBox.IsChecked.Value)
      {
        shift.RestrictedIn = true;
        shift.RestrictedInStartInSeconds = (long)RestrictInStartUpDown.Value.Value.TimeOfDay.TotalSeconds;
        shift.RestrictedInEndInSeconds = DateTimeUtil.GetSpanBreakByDay(
          shift.RestrictedInStartInSeconds, (long)RestrictInEndUpDown.Value.Value.TimeOfDay.TotalSeconds);

      }
      else
      {
        shift.RestrictedIn = false;
        shift.RestrictedInStartInSeconds = 0;
        shift.RestrictedInEndInSeconds = 0;
      }




      if (RestrictedOutCheckBox.IsChecked != null && RestrictedOutCheckBox.IsChecked.Value)
      {
        shift.RestrictedOut = true;
        shift.RestrictedOutStartInSeconds = (long)RestrictOutStartUpDown.Value.Value.TimeOfDay.TotalSeconds;
        shift.RestrictedOutEndInSeconds = DateTimeUtil.GetSpanBreakByDay(
          shift.RestrictedOutStartInSeconds, (long)RestrictOutEndUpDown.Value.Value.TimeOfDay.TotalSeconds);
      }
      else
      {
        shift.RestrictedOut = false;
        shift.RestrictedOutStartInSeconds = 0;
        shift.RestrictedOutEndInSeconds = 0;
      }

      if (RestrictOtCheckBox.IsChecked != null && RestrictOtCheckBox.IsChecked.Value)
      {
        shift.EnableOT = true;
        shift.OTStartInSeconds = (long)OtStartUpDown.Value.Value.TimeOfDay.TotalSeconds;
        shift.OTEndInSeconds = DateTimeUtil.GetSpanBreakByDay(
          shift.OTStartInSeconds, (long)OtEndUpDown.Value.Value.TimeOfDay.TotalSeconds);

      }
      else
      {
        shift.EnableOT = false;
        shift.OTStartInSeconds = 0;
        shift.OTEndInSeconds = 0;
      }

      // The weekly and monthly values were validated to be at least 1 when checked, so a stored
      // nonzero value always means enabled for SetShift.
      if (WeeklyOtCheckBox.IsChecked != null && WeeklyOtCheckBox.IsChecked.Value)
      {
        shift.LongField1 = WeeklyOtUpDown.Value.Value;
      }
      else
      {
        shift.LongField1 = 0;
      }

      if (MonthlyOtCheckBox.IsChecked != null && MonthlyOtCheckBox.IsChecked.Value)
      {
        shift.LongField2 = MonthlyOtUpDown.Value.Value;
      }
      else
      {
        shift.LongField2 = 0;
      }


      var value = false;
      // Customer id and shift id are passed as strings. A shiftId of -1 is sent for a new shift.
      var response = ServiceManager.AdministratorService.
        PutTask(Settings.Default.CustomerId.ToString(), shiftId.ToString(), shift);

      if (response.Code == NCheck.Core.Model.ReturnCode.Ok)
      {
        value = true;

        //if user check Apply history option then re-arrange the user shift
        if (ApplyHistory.IsChecked != null && ApplyHistory.IsChecked.Value)
        {
          // Gets the HistoryStart date, the new start seconds and the task id. If it returns null
          // or false, value becomes false, so the dialog stays open with no message even though
          // PutTask already succeeded.
          var reArrangeTaskResponse = ServiceManager.AdministratorService.ReArrangeTaskStartTime(
            HistoryStart.Value.Value,
            shift.StartTimeSeconds,
            shift.TaskId.ToString());

          if (reArrangeTaskResponse != null && reArrangeTaskResponse.ReturnValue)
          {
            value = true;
          }
          else
          {
            value = false;
          }
        }


      }
      else if (response.Code == ReturnCode.DuplicateRecord)
      {
        // A duplicate shows its own message; any other non-Ok code falls to the generic one below.
        await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance,
          Module.Utility.Resources.Resources.DuplicateValueExists);
      }
      else
      {

        await ShowMessageBox(Module.Utility.Resources.Resources.NCheckBioAttendance,
          Module.Utility.Resources.Resources.UnableToAddShift);
      }

      return value;
    }



    /// <summary>
    /// Runs checks in a fixed order: name, start, end, work hours, span, then each checked optional
    /// section. The first failure puts its message in ErrorLabel, focuses the offending control and
    /// returns false, and later checks are skipped.
    /// </summary>
    private bool Validate()
    {

      if (string.IsNullOrEmpty(NameTextBox.Text))
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.PleaseEnterName;
        NameTextBox.Focus();
        return false;
      }
      if (FromUpDown.Value == null || FromUpDown.Value.Equals(TimeSpan.MinValue))
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.PleaseEnterStartTime;
        FromUpDown.Focus();
        return false;
      }
      if (ShiftEndUpDown.Value == null || ShiftEndUpDown.Value.Equals(TimeSpan.MinValue))
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.PleaseEnterDuration;
        ShiftEndUpDown.Focus();
        return false;
      }
      // Compares the full DateTime values, date included, so identical times of day on different
      // dates pass this check.
      if (FromUpDown.Value.Equals(ShiftEndUpDown.Value))
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.ShiftStartEndSame;
        ShiftEndUpDown.Focus();
        return false;
      }
      // Zero work hours is rejected even though the picker minimum allows 0.
      if (WorkhoursUpDown.Value == null || WorkhoursUpDown.Value.Equals(TimeSpan.MinValue) ||
          WorkhoursUpDown.Value.Value.TotalSeconds == 0)
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.EnterWorkingHrs;
        WorkhoursUpDown.Focus();
        return false;
      }

      var start = (long)FromUpDown.Value.Value.TimeOfDay.TotalSeconds;
      var end = (long)ShiftEndUpDown.Value.Value.TimeOfDay.TotalSeconds;
      // The shift span must cover the work hours. For example, with the default 28800 s of work,
      // any start/end pair whose span from GetSpanBreakByDay is below 28800 is rejected.
      var shiftSpan = DateTimeUtil.GetSpanBreakByDay(start, end);
      if (shiftSpan < WorkhoursUpDown.Value.Value.TotalSeconds)
      {
        ErrorLabel.Text = Module.Utility.Resources.Resources.ShiftSmallerThanWorkHrs;
        WorkhoursUpDown.Focus();
        return false;
      }


      if (RestrictedInCheckBox.IsChecked != null && RestrictedInCheckBox.IsChecked.Value)
      {
        if (RestrictInStartUpDown.Value == null || RestrictInStartUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterRestrictedInStart;
          RestrictInStartUpDown.Focus();
          return false;
        }
        if (RestrictInEndUpDown.Value == null || RestrictInEndUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterRestrictedInEnd;
          RestrictInEndUpDown.Focus();
          return false;
        }
        // Requires start strictly before end within one day, so a window crossing midnight, such
        // as 22:00 to 02:00, is rejected here.
        if (RestrictInStartUpDown.Value.Value.TimeOfDay >= RestrictInEndUpDown.Value.Value.TimeOfDay)
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidRestrictedInInterval;
          RestrictInStartUpDown.Focus();
          return false;
        }
      }

      if (RestrictedOutCheckBox.IsChecked != null && RestrictedOutCheckBox.IsChecked.Value)
      {

        if (RestrictOutStartUpDown.Value == null || RestrictOutStartUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterRestrictedOutStart;
          RestrictOutStartUpDown.Focus();
          return false;
        }
        if (RestrictOutEndUpDown.Value == null || RestrictOutEndUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterRestrictedOutEnd;
          RestrictOutEndUpDown.Focus();
          return false;
        }
        if (RestrictOutStartUpDown.Value.Value.TimeOfDay >= RestrictOutEndUpDown.Value.Value.TimeOfDay)
        {

          ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidRestrictedInOutInterval;
          RestrictOutStartUpDown.Focus();
          return false;
        }
      }

      if (RestrictOtCheckBox.IsChecked != null && RestrictOtCheckBox.IsChecked.Value)
      {
        if (OtStartUpDown.Value == null || OtStartUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterOtStart;
          OtStartUpDown.Focus();
          return false;
        }
        if (OtEndUpDown.Value == null || OtEndUpDown.Value.Equals(TimeSpan.MinValue))
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterOtEnd;
          OtEndUpDown.Focus();
          return false;
        }
        // Unlike the restricted checks, this compares the whole nullable DateTime values, date
        // part included, not only TimeOfDay.
        if (OtStartUpDown.Value >= OtEndUpDown.Value)
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.InvalidOtInterval;
          OtStartUpDown.Focus();
          return false;
        }
      }

      if (WeeklyOtCheckBox.IsChecked != null && WeeklyOtCheckBox.IsChecked.Value)
      {
        // A checked weekly OT box needs a value of at least 1; the monthly check below follows the
        // same rule.
        if (WeeklyOtUpDown.Value == null || WeeklyOtUpDown.Value < 1)
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterWeeklyOtHrs;
          WeeklyOtUpDown.Focus();
          return false;
        }
      }

      if (MonthlyOtCheckBox.IsChecked != null && MonthlyOtCheckBox.IsChecked.Value)
      {
        if (MonthlyOtUpDown.Value == null || MonthlyOtUpDown.Value < 1)
        {
          ErrorLabel.Text = Module.Utility.Resources.Resources.EnterMonthlyOtHrs;
          MonthlyOtUpDown.Focus();
          return false;
        }

      }

      return true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      CloseDialog.Invoke(this, null);
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Shows a single-button Metro message dialog on the enclosing MetroWindow. If no such ancestor
    /// is found, it returns without showing anything.
    /// </summary>
    private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
    {
      var metroDialogSettings = new MetroDialogSettings
      {
        AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
        MaximumBodyHeight = 60
      };

      var window = MahApps.Metro.Controls.TreeHelper.TryFindParent<MetroWindow>(this);
      if (window != null)
      {
        await DialogManager.ShowMessageAsync(window, title,
         message, MessageDialogStyle.Affirmative, metroDialogSettings);
      }
    }

    private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
    {
      NameTextBox.Focus();
    }

    /// <summary>
    /// Keeps the weekly OT panel's enabled state in step with its checkbox: enabled when checked,
    /// disabled when unchecked or indeterminate.
    /// </summary>
    private void WeeklyOtCheckBox_OnChecked(object sender, RoutedEventArgs e)
    {
      if (WeeklyOtCheckBox.IsChecked != null && WeeklyOtCheckBox.IsChecked.Value == true)
      {
        WeeklyOtPanel.IsEnabled = true;
      }
      else
      {
        WeeklyOtPanel.IsEnabled = false;
      }
    }

    /// <summary>
    /// Same as the weekly handler, for the monthly OT panel.
    /// </summary>
    private void MonthlyOtCheckBox_OnChecked(object sender, RoutedEventArgs e)
    {
      if (MonthlyOtCheckBox.IsChecked != null && MonthlyOtCheckBox.IsChecked.Value == true)
      {
        MonthlyOtPanel.IsEnabled = true;
      }
      else
      {
        MonthlyOtPanel.IsEnabled = false;
      }
    }
    #endregion
  }
}
