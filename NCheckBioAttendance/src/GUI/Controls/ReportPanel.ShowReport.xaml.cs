/*
 * Builds a report handler from the panel's current selections and starts loading it in the
 * background. ShowReport first reads the template combo, the user, group and shift combos and the
 * range radio buttons into shared fields. A switch on the template key then picks one handler
 * class and passes it those fields, the dates and the page size. GetWorkDetailsGroupBy supplies
 * the grouping for the grouped reports. The new handler is left in _reportHandeler, and LoadReport
 * is then started on a pool task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheckBioAttendance.Util;
using Xceed.Wpf.Toolkit;

namespace NCheckBioAttendance.GUI.Controls
{
	/// <summary>
	/// Interaction logic for ReportPanel.xaml
	/// </summary>
    public partial class ReportPanel : INotifyPropertyChanged
	{
		#region Private Methods

		private void ShowReport()
		{
			try
			{
				// While _isLoadingReport is set, a repeated request returns here, so only one
				// build can run at a time. Nothing happens at all until a template is chosen.
				if (_isLoadingReport || reportTemplatesComboBox.SelectedItem == null)
				{
					return;
				}

				ProgressMessage.Text = string.Empty;

				// The flag is cleared in this method only when setup throws; on success it is
				// still set when the method returns.
				_isLoadingReport = true;

				// The combo items must be KeyValuePair<int, string>, otherwise this cast throws
				// and the catch clears the flag.
				var reportOption = (KeyValuePair<int, string>)reportTemplatesComboBox.SelectedItem;

				StartProgress();

                // With no user or group selected, an id of -1 is used instead, so the handlers
                // below always get a number.
                _user = CboUser.SelectedItem as User ?? new User() {UserId = -1};
				_userGroup = CboUserGroup.SelectedItem as UserGroupWithTasks ?? new UserGroupWithTasks(new UserGroup(-1));
				_task = CboShift.SelectedItem as TaskWithGroups;
				// Daily is the default; a checked Weekly, Monthly or Range radio button overrides
				// it, tested in that order.
				_rptRange = ReportRange.Daily;

				if (WeeklyRadioButton.IsChecked != null && WeeklyRadioButton.IsChecked.Value)
				{
					_rptRange = ReportRange.Weekly;
				}
				else if (MonthlyRadioButton.IsChecked != null && MonthlyRadioButton.IsChecked.Value)
				{
					_rptRange = ReportRange.Monthly;
				}
				else if (RangeRadioButton.IsChecked != null && RangeRadioButton.IsChecked.Value)
				{
					_rptRange = ReportRange.Custom;
				}

				// With no shift selected, a task with id -1 is wrapped so that handlers never
				// receive a null task.
				if (_task == null)
				{
					var task = new NCheck.Core.Model.Task {TaskId = -1};
					_task = new TaskWithGroups(task);
				}

				if (_userGroup == null)
				{
					_userGroup = new UserGroupWithTasks(new UserGroup(-1));
				}

				// A key with no case here assigns no handler, so the handler from an earlier call
				// stays in place and LoadReport still starts.
				switch (reportOption.Key)
				{
					case 1:

						_user = new User
						{
							UserId = -1
						};

						_reportHandeler = new ReportUserDetailHandler(NCheck.Core.Model.ReportType.EmployeeDetail,
																_user == null ? -1 : _user.UserId, _userGroup.UserGroupId, _pageSize);
						break;
					case 3:

						// Empty date pickers fall back to the current date and time.
						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						_reportHandeler = new ReportLogDetailWithAddressHandler(NCheck.Core.Model.ReportType.LogDetailsWithLocation, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
														_task, _firstDate, _endDate, _pageSize, true);

						break;
					case 4:

						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						var groupBy = GetWorkDetailsGroupBy();

						_reportHandeler = new ReportWorkingDetailHandler(NCheck.Core.Model.ReportType.EmployeeWorkingDetails, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
														_task, _rptRange, _firstDate, _endDate, _pageSize, groupBy);

						break;
					case 7:

						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						_reportHandeler = new ReportProductivityDetailHandler(NCheck.Core.Model.ReportType.ProductivityDetails, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
														_task, _rptRange, _firstDate, _endDate, _pageSize,
                                                        MaxIn.Value.HasValue ? (MaxIn.Value.Value * 60) : 0, MaxOut.Value.HasValue ? (MaxOut.Value.Value * 60) : 0, IsFlexibleHourReportCheckBox.IsChecked ?? false);

						break;
					case 5:

						// The monthly summary always uses its own month, whatever range radio
						// button is checked: a custom range from its first to its last day.
						_rptRange = ReportRange.Custom;

						var month = (KeyValuePair<int, int>)CboYear.SelectedItem;
						var mnth = (KeyValuePair<int, string>)CboMonth.SelectedItem;

						// Day 15 exists in every month, so any year and month from the combos give
						// a valid date to find that month's first and last days.
						var currentMonthMidDate = new DateTime(month.Value, mnth.Key, 15);

						NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Monthly report mid:" + currentMonthMidDate);

						_firstDate = FirstDayOfMonth(currentMonthMidDate);
						_endDate = LastDayOfMonth(currentMonthMidDate);

						// The handler takes a work-only flag, so the "show only working details"
						// checkbox is passed as it is. Value throws if IsChecked is null.
						var hideWorkingDateWithZeroHourse = cbShowonlyWorkingDetails.IsChecked.Value;

						_reportHandeler = new ReportMonthlySummaryDetailHandler(NCheck.Core.Model.ReportType.MonthlySummary, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
																_task, _rptRange, _firstDate, _endDate, _pageSize, hideWorkingDateWithZeroHourse);
						break;
					case 6:
						// This summary is always built as Daily, whatever radio button is checked,
						// and it takes its dates from the summary pickers, not the main ones.
						_rptRange = ReportRange.Daily;

						_firstDate = SummaryFromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = SummaryToDatePicker.SelectedDate ?? DateTime.Now;

						// The flag is the inverse of the checkbox: checked gives false, unchecked
						// gives true. Value throws if IsChecked is null.
						var includeOtInSummaryRangeReport = !(cbCalculateSummaryOt.IsChecked.Value);
						_reportHandeler = new ReportSummaryOverRangeHandler(NCheck.Core.Model.ReportType.DailySummaryForRange, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
																_task, _rptRange, _firstDate, _endDate, _pageSize, includeOtInSummaryRangeReport);

						break;

					case 8:
						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						var groupBy1 = GetWorkDetailsGroupBy();

						_reportHandeler = new ReportAbsenteeHandler(NCheck.Core.Model.ReportType.AbsenteeDetails, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
													   _task, _firstDate, _endDate, _pageSize, groupBy1);

						break;

					case 9:
						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						var groupBy2 = GetWorkDetailsGroupBy();

						_reportHandeler = new ReportLateCheckoutHandler(NCheck.Core.Model.ReportType.LateCheckout, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
													   _task, _firstDate, _endDate, _pageSize, groupBy2);

						break;

					case 10:
						_firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
						_endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

						var groupBy3 = GetWorkDetailsGroupBy();

						_reportHandeler = new ReportLateCheckinHandler(NCheck.Core.Model.ReportType.LateCheckin, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
													   _task, _firstDate, _endDate, _pageSize, groupBy3);

						break;

                    case 11:

                        _firstDate = FromDatePicker.SelectedDate ?? DateTime.Now;
                        _endDate = ToDatePicker.SelectedDate ?? DateTime.Now;

                        _reportHandeler = new ReportUserWorkSheetHandler(NCheck.Core.Model.ReportType.UserWorkSheet, _user == null ? -1 : _user.UserId, _userGroup.UserGroupId,
                                                        _task, _firstDate, _endDate, _pageSize, WorkingDetailsGroupBy.User);

                        break;
				}

				// LoadReport runs on a thread-pool task. Exceptions thrown there do not reach the
				// catch below.
				System.Threading.Tasks.Task.Factory.StartNew(LoadReport);

			}
			catch (Exception)
			{
				
				// Any failure while building the handler is swallowed, and clearing the flag lets
				// the next request through.
				_isLoadingReport = false;
			}
		}

		private WorkingDetailsGroupBy GetWorkDetailsGroupBy()
		{
			// User is the grouping whenever nothing is selected in the group-by combo.
			var groupBy = WorkingDetailsGroupBy.User;

			if (CboGroupby.SelectedItem != null)
			{
				// The combo items must be KeyValuePair<WorkingDetailsGroupBy, string> for this
				// cast to succeed.
				groupBy = ((KeyValuePair<WorkingDetailsGroupBy, string>)CboGroupby.SelectedItem).Key;
			};
			return groupBy;
		}


		#endregion Private Methods
	}

	
}
