/*
 * Lists a customer's shifts in a grid, with add, edit, delete, filter, CSV export and import.
 * Shifts load on background tasks through LoadData, and OnLoadDataFinished hands the results back
 * to the UI thread to refill TaskList. Each change to TaskList re-runs the selection handler,
 * which recomputes which buttons are enabled. Add and edit hide the main grid and host a ShiftForm
 * in secondPage. When that form raises CloseDialog, the grid comes back and reloads. The
 * remembered row index is re-selected after every reload.
 */
namespace NCheckBioAttendance.GUI.Controls
{
	using MahApps.Metro.Controls;
	using MahApps.Metro.Controls.Dialogs;
	using System.Windows.Controls.Primitives;
	using Microsoft.Win32;
	using Module.Utility.Util;
	using NCheck.Core;
	using NCheck.Core.Model;
	using NCheck.Core.Model.Custom;
	using NCheck.Core.Services;
	using NCheck.Core.Util;
	using NCheck.Infastructure.Util;
	using NCheckBioAttendance.GUI.Forms;
	using NCheckBioAttendance.Properties;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using Task = System.Threading.Tasks.Task;
	using UtilityResources = Module.Utility.Resources.Resources;
	using Settings = NCheckBioAttendance.Properties.Settings;

	public partial class ShiftControl : INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Row to re-select after the next reload. It starts at -1, is set by Add and Edit, and is
		/// applied at the end of OnLoadDataFinished.
		/// </summary>
		private int selectedindex;

		/// <summary>
		/// Bound through DataContext; the constructor subscribes to CollectionChanged, so the
		/// instance is filled in place and never replaced.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<TaskWithGroups> _taskList;

		/// <summary>
		/// Guard against overlapping loads; BtnExport_Click also sets it while the save dialog and
		/// export run.
		/// </summary>
		private bool _isLoadingTasks;

		private bool _hasError;

		private string _errorMessage;

		#endregion

		#region Properties

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies the handler to a local first, so a listener removed on another thread between the
		/// null check and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void RaisePropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<TaskWithGroups> TaskList
		{
			get
			{
				return this._taskList;
			}
			set
			{
				this._taskList = value;
				this.RaisePropertyChanged("TaskList");
			}
		}

		public bool IsLoadingTasks
		{
			get
			{
				return this._isLoadingTasks;
			}
			set
			{
				this._isLoadingTasks = value;
				this.RaisePropertyChanged("IsLoadingTasks");
			}
		}

		public bool HasError
		{
			get
			{
				return this._hasError;
			}
			set
			{
				this._hasError = value;
				this.RaisePropertyChanged("HasError");
			}
		}

		public string ErrorMessage
		{
			get
			{
				return this._errorMessage;
			}
			set
			{
				this._errorMessage = value;
				this.RaisePropertyChanged("ErrorMessage");
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Subscriptions are made before the first RefreshButtons, so later selection and
		/// collection changes update the buttons. The initial load runs off the UI thread.
		/// </summary>
		public ShiftControl()
		{
			this.selectedindex = -1;
			this._taskList = new System.Collections.ObjectModel.ObservableCollection<TaskWithGroups>();
			this.InitializeComponent();
			// Binds the XAML to this control's own properties, such as TaskList, IsLoadingTasks,
			// HasError and ErrorMessage.
			this.DataContext = this;
			this.ShiftDataGrid.SelectionChanged += this.ShiftDataGrid_SelectionChanged;
			this.TaskList.CollectionChanged += this.TaskList_CollectionChanged;
			this.RefreshButtons();
			Task.Factory.StartNew(this.LoadData);
		}
		#endregion

		#region Events

		#region Load Events

		/// <summary>
		/// Task List changed event.Handles the data grid refreshing.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void TaskList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Passes null arguments, so the selection handler skips marking an event as handled.
			// Because OnLoadDataFinished adds rows one by one, this runs once per added row plus
			// once for the Clear.
			this.ShiftDataGrid_SelectionChanged(null, null);
		}
		/// <summary>
		/// Button Add Click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void ButtonAdd_Click(object sender, RoutedEventArgs e)
		{
			var form = new ShiftForm(null);
			form.CloseDialog += this.CloseShiftDialog;
			this.MainGrid.Visibility = Visibility.Hidden;
			this.secondPage.Visibility = Visibility.Visible;
			this.secondPage.Children.Add(form);
			// Remembers the current row count as the index to select after reload. For example,
			// with 3 rows the index becomes 3, which is the fourth row if the reload returns one
			// more shift.
			this.selectedindex = this.ShiftDataGrid.Items.Count;
		}

		/// <summary>
		/// Called when the hosted ShiftForm closes. It restores the grid, discards the form and
		/// reloads whether the form saved or not.
		/// </summary>
		private void CloseShiftDialog(object sender, RoutedEventArgs e)
		{
			try
			{
				this.MainGrid.Visibility = Visibility.Visible;
				this.secondPage.Visibility = Visibility.Hidden;
				this.secondPage.Children.Clear();
				Task.Factory.StartNew(this.LoadData);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogException(ex);
			}
		}

		/// <summary>
		/// Button Edit Click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void ButtonEdit_Click(object sender, RoutedEventArgs e)
		{
			// Stored before the null check, so a double-click with nothing selected still updates
			// the row re-selected on the next reload.
			this.selectedindex = ShiftDataGrid.SelectedIndex;
			var task = this.ShiftDataGrid.SelectedItem as NCheck.Core.Model.Custom.TaskWithGroups;
			if (task != null)
			{
				var form = new ShiftForm(task);
				form.CloseDialog += this.CloseShiftDialog;
				this.MainGrid.Visibility = Visibility.Hidden;
				this.secondPage.Visibility = Visibility.Visible;
				this.secondPage.Children.Add(form);
			}
		}

		/// <summary>
		/// Button Delete Click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private async void ButtonDelete_Click(object sender, RoutedEventArgs e)
		{
			var settings = new MetroDialogSettings { AffirmativeButtonText = UtilityResources.Yes, NegativeButtonText = UtilityResources.No, MaximumBodyHeight = 60 };
			// Any result other than Negative proceeds with the delete.
			if (await this.TryFindParent<MetroWindow>().ShowMessageAsync(UtilityResources.NCheckBioAttendance, UtilityResources.DoYouWantToDeleteShift, MessageDialogStyle.AffirmativeAndNegative, settings) != MessageDialogResult.Negative)
			{
				var info = (NCheck.Core.Model.Task)this.ShiftDataGrid.SelectedItem;
				string customerId = Settings.Default.CustomerId.ToString();
				string taskId = info.TaskId.ToString();
				// The service call runs synchronously on the UI thread, and the result code
				// decides the outcome. Ok reloads the list, EndpointNotFound reports a connection
				// problem, and any other code reports that the shift could not be deleted.
				var result = ServiceManager.AdministratorService.DeleteTask(customerId, taskId);

				if (result.Code == ReturnCode.Ok)
				{
					Task.Factory.StartNew(this.LoadData);
				}
				else if (result.Code == ReturnCode.EndpointNotFound)
				{
					await this.ShowMessageBox(UtilityResources.NCheckBioAttendance, UtilityResources.CannotConnectToServer);
				}
				else
				{
					await this.ShowMessageBox(UtilityResources.NCheckBioAttendance, UtilityResources.ShiftCannotBeDeteted);
				}
			}
		}

		/// <summary>
		/// Shift Data Grid Selection Changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void ShiftDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Reached from background reloads through TaskList changes, so it re-posts itself to
			// the dispatcher with the same arguments and returns.
			if (!CheckAccess())
			{
				// Execute the same method on the UI thread instead
				Dispatcher.BeginInvoke(new Action<object, SelectionChangedEventArgs>(this.ShiftDataGrid_SelectionChanged), sender, e);
				return;
			}
			try
			{
				this.RefreshButtons();
				if (e != null)
				{
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogError("Error", ex);
			}
		}

		/// <summary>
		/// Refreshes the buttons.
		/// </summary>
		private void RefreshButtons()
		{
			try
			{
				// BtnAdd is only ever enabled here, never disabled.
				if (this.ShiftDataGrid.SelectedItems.Count > 0)
				{
					this.BtnAdd.IsEnabled = true;
					this.BtnEdit.IsEnabled = true;
				}
				else
				{
					this.BtnEdit.IsEnabled = false;
				}

				if (this.ShiftDataGrid.Items.Count > 0)
				{
					// Auto-selects the first row when rows exist but none is selected. This
					// selection change re-enters the handler, which calls this method again.
					if (this.ShiftDataGrid.SelectedIndex == -1)
					{
						this.ShiftDataGrid.SelectedIndex = 0;
					}
					this.BtnExport.IsEnabled = true;
				}
				else
				{
					this.BtnExport.IsEnabled = false;
				}

				// Delete needs a selection and at least two shifts, so the last remaining shift
				// cannot be deleted here. With one task, Delete stays disabled.
				this.BtnDelete.IsEnabled = this.ShiftDataGrid.SelectedItems.Count > 0 && this.TaskList.Count > 1;
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogError("Error", ex);
			}
		}

		/// <summary>
		/// Client Filter Text Changed event.	
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
		private void FilterClientText_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				var view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.ShiftDataGrid.ItemsSource);
				if (view != null)
				{
					// With an empty filter and no selection, the first row is re-selected so the
					// buttons have something to act on.
					if (string.IsNullOrEmpty(this.FilterClientText.Text.Trim()) && this.ShiftDataGrid.SelectedItem == null)
					{
						if (this.ShiftDataGrid.Items.Count > 0)
						{
							this.ShiftDataGrid.SelectedIndex = 0;
						}
					}
					// Clearing and then reassigning the predicate makes the view run FilterItems
					// again against the current text.
					view.Filter = null;
					view.Filter = this.FilterItems;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Filters the items.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns>Boolean value</returns>
		private bool FilterItems(object obj)
		{
			try
			{
				// Rows that are not TaskWithGroups, or that have a null Description, are hidden
				// even when the filter box is empty.
				var taskModel = obj as TaskWithGroups;
				if (taskModel == null)
				{
					return false;
				}
				if (taskModel.Description == null)
				{
					return false;
				}

				string userFilterText = this.FilterClientText.Text;
				if (userFilterText.Trim().Length == 0)  // if textbox is empty, show everything
				{
					return true;
				}

				// Case-insensitive substring match: the filter "night" matches a description of
				// "Night Shift".
				if (taskModel.Description.ToLower().Contains(userFilterText.ToLower()))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Loads the data.
		/// </summary>
		private void LoadData()
		{
			try
			{
				// If a load is already running, this call is dropped rather than queued.
				if (this.IsLoadingTasks)
				{
					return;
				}
				this.IsLoadingTasks = true;
				this.HasError = false;
				this.ErrorMessage = string.Empty;

				// Runs on a worker thread; the property setters above therefore raise
				// PropertyChanged from that thread.
				var results = ServiceManager.AdministratorService.GetAttachedTasksFromCustomer(Settings.Default.CustomerId.ToString());
				if (results != null && results.Code == ReturnCode.Ok)
				{
					// Only a non-null result with an Ok code fills the list. Any other code sets
					// HasError and leaves the previous rows in place.
					this.OnLoadDataFinished(results.ReturnValue.ToList());
				}
				else
				{
					this.HasError = true;
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogError("Error", ex);
			}
			finally
			{
				// Cleared as soon as the service call ends, while the refill posted by
				// OnLoadDataFinished may still be waiting on the dispatcher. The error message is
				// set only when HasError is true, so exceptions caught above do not produce it.
				this.IsLoadingTasks = false;
				if (this.HasError)
				{
					this.ErrorMessage = UtilityResources.RefreshFilters;
				}
			}
		}

		/// <summary>
		/// Called when [load data finished].
		/// </summary>
		/// <param name="taskList">The task list.</param>
		private void OnLoadDataFinished(List<TaskWithGroups> taskList)
		{
			if (!CheckAccess())
			{
				// Execute the same method on the UI thread instead
				this.Dispatcher.BeginInvoke(new Action<List<TaskWithGroups>>(this.OnLoadDataFinished), taskList);
				return;
			}

			try
			{
				// The collection is refilled in place because the constructor's CollectionChanged
				// subscription is tied to this instance.
				this.TaskList.Clear();
				taskList.ForEach(item => this.TaskList.Add(item));
				this.RefreshButtons();
				// Overrides any first-row auto-selection made by RefreshButtons. While
				// selectedindex is still -1 from the constructor, this clears the selection.
				this.ShiftDataGrid.SelectedIndex = this.selectedindex;
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Show message box.
		/// </summary>
		/// <param name="title">The Title.</param>
		/// <param name="message">The Message.</param>
		/// <returns>Task.</returns>
		private async Task ShowMessageBox(string title, string message)
		{
			var settings = new MetroDialogSettings { AffirmativeButtonText = UtilityResources.OK, MaximumBodyHeight = 60 };
			// When the control has no MetroWindow ancestor, no message is shown and the task
			// completes at once.
			MetroWindow window = this.TryFindParent<MetroWindow>();
			if (window != null)
			{
				await window.ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, settings);
			}
		}

		private void ShiftDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DependencyObject dep = (DependencyObject)e.OriginalSource;

			// Walks up the visual tree from the clicked element until it reaches a cell, a column
			// header or the root.
			while ((dep != null) && !(dep is DataGridCell) && !(dep is DataGridColumnHeader))
			{
				dep = VisualTreeHelper.GetParent(dep);
			}
			if (dep == null)
			{
				return;
			}
			// Only double-clicks on a cell open the editor; double-clicks on a header are ignored.
			if (dep is DataGridCell)
			{
				this.ButtonEdit_Click(null, null);
			}
		}

		#endregion

		/// <summary>
		/// Entry point for a parent to trigger a background reload, for example when its tab is
		/// shown again.
		/// </summary>
		public void RefreshOnTabCange()
		{
			try
			{
				Task.Factory.StartNew(this.LoadData);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogException(ex);
			}
		}
		#endregion

		/// <summary>
		/// Reload Button Click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void ReloadButton_Click(object sender, RoutedEventArgs e)
		{
			Task.Factory.StartNew(this.LoadData);
		}
		#region Export To CSV

		/// <summary>
		/// Button Export Click event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void BtnExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Set for the duration of the export, so a LoadData started meanwhile returns
				// without reloading.
				this.IsLoadingTasks = true;
				var newFile = new SaveFileDialog();
				newFile.Filter = "CSV Files (.csv)|*.csv";
				bool? fileResult = newFile.ShowDialog();

				if (fileResult != null && fileResult.Value)
				{
					string dirName = newFile.FileName;
					// A missing file is created and logged first. The StreamWriter below opens it
					// with append set to false, which overwrites any existing content.
					if (!System.IO.File.Exists(dirName))
					{
						using (File.Create(dirName))
						{
							NLogger.GetLogger().LogInfoMessage(string.Format(" Created file at :{0} for shift data export", dirName));
						}
					}
					using (var csvFile = new StreamWriter(dirName, false))
					{
						var name = UtilityResources.Name;
						var start = UtilityResources.Start;
						var end = UtilityResources.End;
						var customTime = UtilityResources.SpecifyWorkHrs;
						var restrictedIn = UtilityResources.RestrictedIn;
						var restrictedInStart = string.Format("{0} {1}", UtilityResources.RestrictedIn, UtilityResources.Start);
						var restrictedInEnd = string.Format("{0} {1}", UtilityResources.RestrictedIn, UtilityResources.End);
						var restrictedOut = UtilityResources.RestrictedOut;
						var restrictedOutStart = UtilityResources.RestrictedOut + " " + UtilityResources.Start;
						var restrictedOutEnd = UtilityResources.RestrictedOut + " " + UtilityResources.End;
						var restrictedOt = UtilityResources.RestrictedOt;
						var restrictedOtStart = UtilityResources.RestrictedOt + " " + UtilityResources.Start;
						var restrictedOtEnd = UtilityResources.RestrictedOt + " " + UtilityResources.End;
						var weeklyOt = UtilityResources.UseWeeklyOtRate;
						var hoursInWeek = UtilityResources.HoursPerWeek;
						var monthlyOT = UtilityResources.UseMonthlyOtRate;
						var hoursInMonth = UtilityResources.HoursPerMonth;


						byte[] bom = { 0xEF, 0xBB, 0xBF };
						// These three bytes go straight to the underlying stream before the
						// header, so they sit at the very start of the file.
						csvFile.BaseStream.Write(bom, 0, bom.Length);


						// Seventeen columns, matching the seventeen values written for each row
						// below.
						string header = string.Format("{0}, {1}, {2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16}", name, start, end, customTime, restrictedIn, restrictedInStart, restrictedInEnd,
								restrictedOut, restrictedOutStart, restrictedOutEnd, restrictedOt, restrictedOtStart, restrictedOtEnd, weeklyOt, hoursInWeek, monthlyOT, hoursInMonth);
						csvFile.WriteLine(header);
						csvFile.Flush();
						// Rows are written in TaskId order, not in the grid's current sort or
						// filter order.
						foreach (TaskWithGroups task in this.TaskList.OrderBy(x => x.TaskId))
						{
							// The span returned by DateTimeUtil.GetEndHour is added to midnight of
							// DateTime's default value, so only its time of day appears in the
							// output.
							string StartTime = new DateTime().Add(DateTimeUtil.GetEndHour(task.RestrictedInStartInSeconds, task.RestrictedInEndInSeconds)).ToString("hh:mm:ss tt");
							string EndTime = new DateTime().Add(DateTimeUtil.GetEndHour(task.RestrictedOutStartInSeconds, task.RestrictedOutEndInSeconds)).ToString("hh:mm:ss tt");
							string OTEndTime = new DateTime().Add(DateTimeUtil.GetEndHour(task.OTStartInSeconds, task.OTEndInSeconds)).ToString("hh:mm:ss tt");
							// The weekly and monthly overtime flags are derived from LongField1
							// and LongField2 being positive, and each flag is followed by the raw
							// field value.
							string line = string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}",
								task.Description, this.ToCurrentDay(task.StartTimeSeconds), this.AddToDayStart(task.StartTimeSeconds, task.SpanTimeSeconds),
								this.TimeSpanToHourString(task.WorkTmeInSeconds), task.RestrictedIn, this.ToCurrentDay(task.RestrictedInStartInSeconds), StartTime,
								task.RestrictedOut, this.ToCurrentDay(task.RestrictedOutStartInSeconds), EndTime, task.EnableOT, this.ToCurrentDay(task.OTStartInSeconds), OTEndTime,
								task.LongField1 > 0, task.LongField1, task.LongField2 > 0, task.LongField2);
							csvFile.WriteLine(line);
							csvFile.Flush();
						}

						csvFile.Close();
					}
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger().LogException(ex);
			}
			finally
			{
				this.IsLoadingTasks = false;
			}
		}

		/// <summary>
		/// Today's midnight plus the offset, in 12-hour form: 30600 seconds gives "08:30:00 AM".
		/// Offsets past a day wrap to the next day's clock time.
		/// </summary>
		private string ToCurrentDay(long timeInSeconds)
		{
			return DateTime.Now.Date.AddSeconds(timeInSeconds).ToString("hh:mm:ss tt");
		}

		/// <summary>
		/// Start plus span, showing only the time of day: 79200 plus 28800 seconds gives "06:00:00
		/// AM" of the following day.
		/// </summary>
		private string AddToDayStart(long startTimeInSeconds, long span)
		{
			return DateTime.Now.Date.AddSeconds(startTimeInSeconds).AddSeconds(span).ToString("hh:mm:ss tt");
		}

		private string TimeSpanToHourString(long timespan)
		{
			// The hh specifier shows only the hours component, so whole days are dropped: 27000
			// seconds gives "07:30:00", and 90000 seconds gives "01:00:00".
			return TimeSpan.FromSeconds(timespan).ToString(@"hh\:mm\:ss");
		}

		#endregion

		#region Import
		/// <summary>
		/// Raised on a worker thread, so handlers that touch the UI must marshal to the dispatcher
		/// themselves.
		/// </summary>
		public event Action RequestShiftImport;

		private void BtnImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{

				// Only exceptions thrown while scheduling the task reach this catch. Exceptions
				// inside ImportShifts stay on the task.
				Task.Factory.StartNew(() => this.ImportShifts());
			}
			catch (ArgumentNullException ex)
			{
				NLogger.GetLogger().LogException(ex);
			}
		}

		private void ImportShifts()
		{
			this.RequestShiftImport();
		}
		#endregion
	}
}
