/*
 * A WPF control that lists rosters (schedules) from the administrator service and lets the user
 * create, edit, delete, export and import them. The control is its own DataContext, and every
 * bound property raises PropertyChanged. LoadRosters runs on background tasks, is gated by IsBusy,
 * and passes results to the UI thread through OnLoadItemsFinished. A new roster goes from
 * NewRosterButton_Click to the popup, then BtnContinue_Click, then AddNewRoster, which opens an
 * EditRosterForm in secondPage; closing that form shows firstPage and reloads. ExportRosters
 * writes a CSV layout that ImportFiles reads back: a schedule block, a "#" line, a day header,
 * then one row per user or group.
 */
using ControlzEx;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Task = System.Threading.Tasks.Task;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for RosterMainTab.xaml
    /// </summary>
    public partial class RosterMainTab : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list for the roster grid. Items are cleared and re-added in place rather than
        /// the collection being replaced, so existing bindings keep tracking the same instance.
        /// </summary>
        private ObservableCollection<Schedule> _schedules = new ObservableCollection<Schedule>();
        public ObservableCollection<Schedule> Schedules
        {
            get { return _schedules; }
            set
            {
                // Assigning the same instance raises no notification; every setter below follows
                // this pattern.
                if (value == _schedules) return;
                _schedules = value;
                OnPropertyChanged();
            }
        }

        private string _currentDateString = string.Empty;
        public string CurrentDateString
        {
            get { return _currentDateString; }
            set
            {
                if (value == _currentDateString) return;
                _currentDateString = value;
                OnPropertyChanged();
            }
        }

        private Schedule _newSchedule;
        /// <summary>
        /// The roster being filled in by the new-roster popup.
        /// </summary>
        public Schedule NewSchedule
        {
            get { return _newSchedule; }
            set
            {
                if (value == _newSchedule) return;
                _newSchedule = value;
                // Subscribing here lets edits to the schedule in the popup recompute EndDate
                // through _newSchedule_PropertyChanged. The handler is attached to whichever
                // instance is assigned.
                _newSchedule.PropertyChanged += _newSchedule_PropertyChanged;
                OnPropertyChanged();
            }
        }

        private bool _isPopUpOpen;
        public bool IsPopUpOpen
        {
            get { return _isPopUpOpen; }
            set
            {
                if (value == _isPopUpOpen) return;
                _isPopUpOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gates LoadRosters so only one load runs at a time. NewRosterButton_Click also sets it
        /// while the popup is open, so any reload requested during that time returns at once until
        /// ClosePopup clears it.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        private bool _showExpired = false;
        /// <summary>
        /// Passed to the service when loading. Changing it triggers a reload through
        /// RosterMainTab_PropertyChanged.
        /// </summary>
        public bool ShowExpired
        {
            get { return _showExpired; }
            set
            {
                if (value == _showExpired) return;
                _showExpired = value;
                OnPropertyChanged();
            }
        }

        private bool _hasError;
        /// <summary>
        /// Error state for the roster list. HasNewRosterError and NewRosterErrorText are the
        /// separate pair shown inside the new-roster popup.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (value == _hasError) return;
                _hasError = value;
                OnPropertyChanged();
            }
        }

        private string _errorText;
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                if (value == _errorText) return;
                _errorText = value;
                OnPropertyChanged();
            }
        }

        private bool _hasNewRosterError;
        public bool HasNewRosterError
        {
            get { return _hasNewRosterError; }
            set
            {
                if (value == _hasNewRosterError) return;
                _hasNewRosterError = value;
                OnPropertyChanged();
            }
        }

        private string _newRosterErrorText;
        public string NewRosterErrorText
        {
            get { return _newRosterErrorText; }
            set
            {
                if (value == _newRosterErrorText) return;
                _newRosterErrorText = value;
                OnPropertyChanged();
            }
        }

        private bool _newPopupOpen;
        /// <summary>
        /// Set together with IsPopUpOpen by NewRosterButton_Click and cleared together by
        /// ClosePopup.
        /// </summary>
        public bool NewPopupOpen
        {
            get
            {
                return _newPopupOpen;
            }
            set
            {
                if (value == _newPopupOpen) return;
                _newPopupOpen = value;
                OnPropertyChanged();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _newSchedule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to start, length or the repeat flag can move the end date. An EndDate
            // change just re-notifies NewSchedule so bindings on the whole object refresh.
            if (e.PropertyName.Equals("StartDate") || e.PropertyName.Equals("Repeatition") || e.PropertyName.Equals("RepeatedRoster"))
            {
                //Update endDate                
                if (_newSchedule != null)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("New schedule: From-" + _newSchedule.StartDate + " To-" + _newSchedule.EndDate + " Rpt-" + _newSchedule.Repeatition);
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("New schedule: NULL");
                }

                // A repeating roster has no end, so EndDate is cleared.
                if (_newSchedule.RepeatedRoster)
                {
                    _newSchedule.EndDate = null;
                }
                else
                {
                    // The minimum end is InstanceStart plus Repeatition weeks, minus one day. For
                    // example, Repeatition 2 gives InstanceStart + 13 days, which spans 14 days
                    // inclusive.
                    if (_newSchedule.EndDate == null)
                    {
                        _newSchedule.EndDate = _newSchedule.InstanceStart.AddDays(_newSchedule.Repeatition * 7 - 1);
                    }
                    else
                    {
                        // A later end date chosen by the user is kept. Only an end date before the
                        // minimum is pulled forward to it.
                        if (_newSchedule.EndDate < _newSchedule.InstanceStart.AddDays(_newSchedule.Repeatition * 7 - 1))
                        {
                            _newSchedule.EndDate = _newSchedule.InstanceStart.AddDays(_newSchedule.Repeatition * 7 - 1);
                        }
                    }
                }

                // Raising NewSchedule by name makes bindings on NewSchedule refresh, which does
                // not happen when only inner properties change.
                OnPropertyChanged("NewSchedule");
            }
            else if (e.PropertyName.Equals("EndDate"))
            {
                OnPropertyChanged("NewSchedule");
            }
        }

        /// <summary>
        /// Raised from both UI and background threads, because LoadRosters and AddNewRoster set
        /// bound properties off the UI thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The CallerMemberName attribute fills propertyName with the calling setter's name, so
            // setters call this without arguments.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RosterMainTab()
        {
            // DataContext is this control, so XAML bindings resolve directly to the properties
            // above.
            InitializeComponent();
            DataContext = this;
            // The control listens to its own notifications so it can react to ShowExpired.
            PropertyChanged += RosterMainTab_PropertyChanged;

            // The field is set directly because no binding is attached to it yet. The timer
            // replaces the value each minute, so the date rolls over after midnight.
            _currentDateString = $"{Module.Utility.Resources.Resources.Today} {DateTime.Today.ToShortDateString()}";

            // A Windows Forms timer raises Tick on the thread that created it, which here is the
            // UI thread. The 60000 ms interval is one minute.
            System.Windows.Forms.Timer timerClock = new System.Windows.Forms.Timer
            {
                Interval = (60000)
            };
            timerClock.Tick += TimerClockTick;
            timerClock.Start();
            
            // The first load runs off the UI thread so the service call does not block
            // construction.
            Task.Factory.StartNew(LoadRosters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RosterMainTab_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Each toggle starts a new load. If a load is already running, IsBusy makes the
                // new one return without fetching.
                if (e.PropertyName.Equals("ShowExpired"))
                {
                    Task.Factory.StartNew(LoadRosters);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadRosters()
        {
            try
            {
                // This check and the assignment below are not atomic, so two tasks starting
                // together can both pass it.
                if (IsBusy) return;

                IsBusy = true;
                HasError = false;
                ErrorText = string.Empty;

                // On a null result or a non-Ok code, the list is left unchanged and the error text
                // is shown instead.
                NCheckServiceReturnValue<IList<Schedule>> serviceReturn = ServiceManager.AdministratorService.GetScheduleRange(-1,-1, ShowExpired);
                if (serviceReturn != null && serviceReturn.Code == ReturnCode.Ok)
                {
                    OnLoadItemsFinished(serviceReturn.ReturnValue);
                }
                else
                {
                    HasError = true;
                    ErrorText = Module.Utility.Resources.Resources.RosterLoadError;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasError = true;
                ErrorText = Module.Utility.Resources.Resources.RosterLoadError;
            }
            finally
            {
                // The Dispatcher.Invoke in OnLoadItemsFinished is synchronous, so IsBusy stays
                // true until the grid has been refilled.
                IsBusy = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoadItemsFinished(IList<Schedule> returnValue)
        {
            // An ObservableCollection bound to the UI must be changed on the dispatcher thread.
            // Calls from LoadRosters re-enter this method there and return.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<IList<Schedule>>(OnLoadItemsFinished), returnValue);
                return;
            }

            try
            {
                // The list is fully replaced each time, so rosters deleted on the server disappear
                // from the grid.
                Schedules.Clear();

                foreach (Schedule schedule in returnValue)
                {
                    Schedules.Add(schedule);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each row's button carries its Schedule in Tag. A button without one passes null
                // to ShowEditRosterPage.
                Schedule schedule = ((Button)sender).Tag as Schedule;
                ShowEditRosterPage(schedule);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            var schedule = ((Button)sender).Tag as Schedule;
            // The export, including its save dialog, runs on a thread-pool thread, and this
            // handler resumes on the UI thread to show the result.
            ScheduleExportResult result = await Task.Run(() => ExportRosters(schedule));

            MetroWindow parentWindow = MahApps.Metro.Controls.TreeHelper.TryFindParent<MetroWindow>(this);

            string messageText = string.Empty;
            // UserCancelled maps to no text, so cancelling the save dialog shows no message.
            if (result == ScheduleExportResult.Ok)
            {
                messageText = Module.Utility.Resources.Resources.ExportDone;
            }
            else if (result == ScheduleExportResult.Failed)
            {
                messageText = Module.Utility.Resources.Resources.OperationFailed;
            }

            if (!string.IsNullOrEmpty(messageText))
            {
                await DialogManager.ShowMessageAsync(
                    parentWindow,
                    Module.Utility.Resources.Resources.NCheckBioAttendance,
                    messageText,
                    MessageDialogStyle.Affirmative);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ScheduleExportResult ExportRosters(Schedule schedule)
        {
            // Defaults to Ok. Only a null service result, a cancelled dialog or an exception
            // changes it.
            var returnResult = ScheduleExportResult.Ok;

            try
            {
                NCheckServiceReturnValue<IList<ExportableScheduleItem>> serviceResult;

                serviceResult = ServiceManager.AdministratorService.GetExportRosterItems(schedule.ScheduleId);

                // A successful call with an empty list still exports, giving a file with the
                // header blocks and no user rows.
                if (serviceResult == null || serviceResult.ReturnValue == null)
                {
                    returnResult = ScheduleExportResult.Failed;
                }
                else
                {
                    var saveFileDialog = new SaveFileDialog
                    {
                        Filter = "CSV Files (.csv)|*.csv"
                    };

                    bool? result = saveFileDialog.ShowDialog();
                    if (result.HasValue && result.Value == true)
                    {
                        string fileName = saveFileDialog.FileName;

                        // If the file is missing it is created and closed straight away. The
                        // StreamWriter below opens it with append false, which overwrites any
                        // existing content.
                        if (!File.Exists(fileName))
                        {
                            using (FileStream fs = File.Create(fileName))
                            {
                                NLogger.
                                    GetLogger(ModuleName.ControlPanel).LogInfoMessage(String.Format(" Created file at :{0} for roster data export", fileName));
                            }
                        }

                        using (StreamWriter sw = new StreamWriter(fileName, false))
                        {
                            // Add BOM format for UTF8 format from saveFileDialog.FileName
                            byte[] preamble = Encoding.UTF8.GetPreamble();
                            // The preamble is written straight to the base stream because a
                            // StreamWriter built from a path alone uses UTF-8 without a BOM.
                            sw.BaseStream.Write(preamble, 0, preamble.Length);

                            //write schedule header
                            string scheduleHeader = $"{Module.Utility.Resources.Resources.Name}, {Module.Utility.Resources.Resources.StartDate}, {Module.Utility.Resources.Resources.EndDate}, {Module.Utility.Resources.Resources.Interval}, {Module.Utility.Resources.Resources.Length}";
                            // The first line uses ", " separators with localized labels.
                            // ImportFiles skips this line unread, so its wording does not affect
                            // import.
                            sw.WriteLine(scheduleHeader);
                            sw.Flush();

                            // The field order (name, start, end, type, length) matches what
                            // ImportFiles reads from columns 0 to 4. A null EndDate becomes an
                            // empty field, which the importer turns back into null. ScheduleType
                            // is written by enum name, such as Weekly, which the importer matches
                            // case-insensitively.
                            string scheduleDetails = $"{schedule.ScheduleName},{schedule.StartDate},{(schedule.EndDate==null?string.Empty:schedule.EndDate.ToString())},{schedule.ScheduleType},{schedule.Repeatition}";
                            sw.WriteLine(scheduleDetails);
                            sw.Flush();

                            // The "#" line ends the schedule block. ImportFiles switches to user
                            // rows when it meets this line.
                            sw.WriteLine("#");
                            sw.Flush();


                            //write header
                            string header = $"{Module.Utility.Resources.Resources.User},{Module.Utility.Resources.Resources.UserGroup}";
                            // One column is written per day of the roster length. For example,
                            // Repeatition 2 gives Day0 to Day13. ImportFiles discards this line.
                            for (int i = 0; i < schedule.Repeatition * 7; i++)
                            {
                                header += $",{Module.Utility.Resources.Resources.Day}{i}";
                            }
                            sw.WriteLine(header);
                            sw.Flush();

                            foreach (ExportableScheduleItem item in serviceResult.ReturnValue)
                            {
                                string outPut = $"{item.UserName},{item.UserGroupName}";
                                // Cells follow the enumeration order of DayItems. Their count
                                // comes from the item's DayItems, while the header count comes
                                // from Repeatition.
                                foreach (var dayData in item.DayItems)
                                {
                                    // Task ids for one day are joined with "|" and quoted. The
                                    // importer splits the row on commas only and then strips
                                    // these quotes.
                                    outPut += $",\"{string.Join("|", dayData.Value.ToArray())}\"";
                                }
                                sw.WriteLine(outPut);
                                sw.Flush();
                            }
                            sw.Close();
                        }
                    }
                    else
                    {
                        returnResult = ScheduleExportResult.UserCancelled;
                    }
                }
            }
            catch (Exception ex)
            {
                returnResult = ScheduleExportResult.Failed;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            return returnResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ImporttButton_Click(object sender, RoutedEventArgs e)
        {
            // The file dialog and parsing run on a thread-pool thread, and this handler resumes on
            // the UI thread for the message.
            ScheduleImportResult result = await Task.Run(() => ImportUsers());

            // ImportUsers folds every per-file error into Failed, so InvalidElements here only
            // means the open dialog was cancelled, and no message is shown.
            if (ScheduleImportResult.InvalidElements != result)
            {
                MetroWindow parentWindow = MahApps.Metro.Controls.TreeHelper.TryFindParent<MetroWindow>(this);

                string messageText = Module.Utility.Resources.Resources.OperationFailed;
                switch (result)
                {
                    case ScheduleImportResult.Ok:
                        messageText = Module.Utility.Resources.Resources.ImportDone;
                        break;
                    case ScheduleImportResult.InvalidElements:
                        messageText = Module.Utility.Resources.Resources.ImportFailure;
                        break;
                    case ScheduleImportResult.Failed:
                        messageText = Module.Utility.Resources.Resources.OperationFailed;
                        break;
                    case ScheduleImportResult.DoesNotStartFromMonday:
                        messageText = Module.Utility.Resources.Resources.RosterShouldStartFromMonday;
                        break;
                    case ScheduleImportResult.DuplicateRosterName:
                        messageText = Module.Utility.Resources.Resources.DuplicateRosterName;
                        break;
                    case ScheduleImportResult.UserNotFound:
                        messageText = Module.Utility.Resources.Resources.InvalidLoginName;
                        break;
                    case ScheduleImportResult.UserGroupNotFound:
                        messageText = Module.Utility.Resources.Resources.InvalidUserGroupName;
                        break;
                    case ScheduleImportResult.UserOrGroupNotSpecified:
                        messageText = Module.Utility.Resources.Resources.UserOrGroupRequired;
                        break;
                    case ScheduleImportResult.TaskNotFound:
                        messageText = Module.Utility.Resources.Resources.TaskNotFound;
                        break;
                }
                await DialogManager.ShowMessageAsync(
                    parentWindow,
                    Module.Utility.Resources.Resources.NCheckBioAttendance,
                    messageText,
                    MessageDialogStyle.Affirmative);

                // A reload happens only after a fully successful import, once the user has
                // dismissed the message.
                if (result == ScheduleImportResult.Ok)
                {
                    Task.Factory.StartNew(LoadRosters);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ScheduleImportResult ImportUsers()
        {
            var returnResult = ScheduleImportResult.Ok;

            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "CSV Files (.csv)|*.csv",
                    Multiselect = true
                };

                // Several files may be chosen, and each becomes its own roster through
                // ImportFiles.
                bool? result = openFileDialog.ShowDialog();
                bool isChanged = false;
                if (result.HasValue && result.Value == true)
                {
                    // Every file is processed even after one fails, so files that imported before
                    // a failure stay imported.
                    foreach (string fileName in openFileDialog.FileNames)
                    {
                        returnResult = ImportFiles(fileName);
                        // The flag records whether any file failed. A single failure turns the
                        // overall result into Failed, so the caller only ever sees Ok, Failed or
                        // InvalidElements.
                        if (returnResult != ScheduleImportResult.Ok)
                        {
                            isChanged = true;
                        }
                    }

                    if (isChanged)
                    {
                        returnResult = ScheduleImportResult.Failed;
                    }
                }
                else
                {
                    returnResult = ScheduleImportResult.InvalidElements;
                }

            }
            catch (Exception ex)
            {
                returnResult = ScheduleImportResult.Failed;
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return returnResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ScheduleImportResult ImportFiles(string fileName)
        {
            var returnResult = ScheduleImportResult.Ok;

            // A new Schedule is filled from the block above the "#" line. Its CustomerId comes
            // from settings, while each user row is given CustomerId 1.
            var schedule = new Schedule();

            var heaferForUsersFound = false;
            schedule.CustomerId = Settings.Default.CustomerId;

            var csvRowItems = new List<ExportableScheduleItem>();

            using (StreamReader reader = new StreamReader(fileName))
            {
                // The first line is the localized header written by ExportRosters, so it is
                // skipped without checking.
                if (!reader.EndOfStream)
                    reader.ReadLine();

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // Splitting on commas only means a name or group containing a comma shifts
                    // every later column. A blank line gives a single empty field, which fails the
                    // column-count checks below.
                    string[] rowItems = line.Split(',');
                    if (rowItems != null && rowItems.Length > 0)
                    {
                        if (rowItems[0].Equals("#"))
                        {
                            heaferForUsersFound = true;
                            // The line after "#" is the DayN header and is read and discarded
                            // here.
                            reader.ReadLine();
                            continue;
                        }

                        if (!heaferForUsersFound)
                        {
                            // Each schedule line needs at least five fields (name, start, end,
                            // type, length). Any further line before "#" overwrites the values
                            // read from the previous one.
                            if (rowItems.Length < 5)
                            {
                                returnResult = ScheduleImportResult.InvalidElements;
                                break;
                            }
                            schedule.ScheduleName = rowItems[0];
                            DateTime startDate = DateTime.Now;
                            // The result is ignored. TryParse sets its out value to
                            // DateTime.MinValue on failure, so an unreadable start date becomes
                            // MinValue rather than now.
                            DateTime.TryParse(rowItems[1], out startDate);
                            schedule.StartDate = startDate;

                            DateTime endDate = DateTime.Now;
                            // An empty or unreadable end field gives a null EndDate, which matches
                            // how the export writes open-ended rosters.
                            if (DateTime.TryParse(rowItems[2], out endDate))
                            {
                                schedule.EndDate = endDate;
                            }
                            else
                            {
                                schedule.EndDate = null;
                            }
                            // A type text other than daily, weekly or monthly leaves ScheduleType
                            // at the Schedule default.
                            if (rowItems[3].Equals("daily", StringComparison.InvariantCultureIgnoreCase))
                                schedule.ScheduleType = ScheduleTypesEnum.Daily;
                            if (rowItems[3].Equals("weekly", StringComparison.InvariantCultureIgnoreCase))
                                schedule.ScheduleType = ScheduleTypesEnum.Weekly;
                            if (rowItems[3].Equals("monthly", StringComparison.InvariantCultureIgnoreCase))
                                schedule.ScheduleType = ScheduleTypesEnum.Monthly;
                            int weeks = 1;
                            // A non-integer length stops reading, and the file is not sent to the
                            // server.
                            if (int.TryParse(rowItems[4], out weeks))
                            {
                                schedule.Repeatition = weeks;
                            }
                            else
                            {
                                returnResult = ScheduleImportResult.InvalidElements;
                                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Invalid schedule length. Expecting integer. File name:" + fileName);
                                break;
                            }
                            continue;
                        }

                        // User rows need at least the user and group columns. A row with only
                        // those two gives an empty DayItems.
                        if (rowItems.Length < 2)
                        {
                            returnResult = ScheduleImportResult.InvalidElements;
                            NLogger.GetLogger(ModuleName.ControlPanel).LogError("Missing madatory fields. File name:" + fileName);
                            break;
                        }

                        var row = new ExportableScheduleItem
                        {
                            CustomerId = 1,
                            UserName = rowItems[0],
                            UserGroupName = rowItems[1],
                            DayItems = new Dictionary<Int32, List<String>>()
                        };

                        // Columns from the third onward are day indexes 0, 1, 2 and so on. The
                        // quotes the export puts around each cell are dropped, and an empty cell
                        // gives an empty task list rather than a missing day.
                        for (int i = 2; i < rowItems.Length; i++)
                        {
                            var currentItem = rowItems[i].Trim('"');

                            var taskList = new List<string>();
                            if (!string.IsNullOrEmpty(currentItem))
                            {
                                foreach (string taskId in currentItem.Split('|'))
                                {
                                    taskList.Add(taskId);
                                }
                            }

                            // The day index is the column position minus two. For example, the row
                            // alice,Staff,"3|7","" gives day 0 = [3, 7] and day 1 = [].
                            row.DayItems.Add(i - 2, taskList);
                        }

                        csvRowItems.Add(row);
                    }                    
                }

                // Only a file parsed without error is sent. If the file had no "#" line, the
                // schedule is sent with an empty row list.
                if (returnResult == ScheduleImportResult.Ok)
                {
                    var serverResult = ServiceManager.AdministratorService.ImportRosterItems(schedule.ScheduleName, schedule, csvRowItems);
                    if (serverResult != null)
                    {
                        if (serverResult.Code == ReturnCode.Ok)
                        {
                            // The server's integer is cast straight to ScheduleImportResult, so
                            // the numeric values must match on both sides.
                            if (serverResult.ReturnValue != (int)ScheduleImportResult.Ok)
                            {
                                returnResult = (ScheduleImportResult)serverResult.ReturnValue;
                                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Import roster failed. Server returned error. File name:" + fileName + " Error:" + serverResult.ReturnValue);
                                return returnResult;
                            }
                        }
                        else
                        {
                            returnResult = ScheduleImportResult.Failed;
                            NLogger.GetLogger(ModuleName.ControlPanel).LogError("Import roster failed. Server connection failed. File name:" + fileName);
                            return returnResult;
                        }
                    }
                    else
                    {
                        returnResult = ScheduleImportResult.Failed;
                    }
                }
            }
            return returnResult;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditForm_ClosePage(object sender, RoutedEventArgs e)
        {
            try
            {
                // This returns from the edit form to the list. Clearing the children means the
                // next ShowEditRosterPage adds a fresh form as the only child.
                firstPage.Visibility = Visibility.Visible;
                secondPage.Visibility = Visibility.Collapsed;
                secondPage.Children.Clear();

                Task.Factory.StartNew(LoadRosters);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = Module.Utility.Resources.Resources.Yes,
                    NegativeButtonText = Module.Utility.Resources.Resources.No,
                    MaximumBodyHeight = 60
                };
                var result = await DialogManager.ShowMessageAsync(MahApps.Metro.Controls.TreeHelper.TryFindParent<MetroWindow>(this),
                    Module.Utility.Resources.Resources.NCheckBioAttendance,
                     Module.Utility.Resources.Resources.DeleteRoster,
                    MessageDialogStyle.AffirmativeAndNegative, mySettings);
                // Any result other than Negative counts as confirmation.
                if (result != MessageDialogResult.Negative)
                {
                    HasError = false;
                    ErrorText = string.Empty;

                    var schedule = ((Button)sender).Tag as Schedule;

                    // The delete call runs synchronously on the UI thread after the dialog closes.
                    var returnValue = ServiceManager.AdministratorService.DeleteSchedule(Settings.Default.CustomerId.ToString(), schedule.ScheduleId.ToString());
                    if (returnValue.Code == ReturnCode.Ok)
                    {
                        // On success, the row is removed locally rather than by reloading the
                        // whole list.
                        Schedules.Remove(schedule);
                    }
                    else
                    {
                        HasError = true;
                        ErrorText = Module.Utility.Resources.Resources.ErrorOccurred;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasError = true;
                ErrorText = Module.Utility.Resources.Resources.ErrorOccurred;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewRosterButton_Click(object sender, RoutedEventArgs e)
        {
            // Properties set in the initializer run before the setter subscribes the change
            // handler, so EndDate stays unset until the user edits the start, the length or the
            // repeat flag.
            NewSchedule = new Schedule
            {
                ScheduleType = ScheduleTypesEnum.Weekly,
                Repeatition =1,
                StartDate = DateTime.Now
            };

            NewPopupOpen = true;
            // Setting IsBusy keeps background reloads from running while the popup is open.
            // ClosePopup clears it again.
            IsBusy = true;
            IsPopUpOpen = true;

            KeyboardNavigationEx.Focus(TextBoxName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HasNewRosterError = false;
                NewRosterErrorText = string.Empty;
                // Validation errors keep the popup open and move focus to the field at fault.
                if (string.IsNullOrEmpty(NewSchedule.ScheduleName))
                {
                    HasNewRosterError = true;
                    NewRosterErrorText = Module.Utility.Resources.Resources.PleaseEnterName;
                    KeyboardNavigationEx.Focus(TextBoxName);
                    return;
                }

                if (!NewSchedule.RepeatedRoster)
                {
                    var startDate = NewSchedule.StartDate;
                    var endDate = NewSchedule.EndDate;

                    // If EndDate is null, the lifted comparison is false, so a missing end date
                    // passes this check.
                    if (startDate > endDate)
                    {
                        HasNewRosterError = true;
                        NewRosterErrorText = Module.Utility.Resources.Resources.InvalidDate;
                        KeyboardNavigationEx.Focus(UpDownEndDate);
                        return;
                    }
                }

                // Saving runs off the UI thread. AddNewRoster closes the popup itself on success
                // and leaves it open on a server error.
                Task.Factory.StartNew(AddNewRoster);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasNewRosterError = true;
                NewRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
                ClosePopup();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClosePopup()
        {
            // Clearing IsBusy here is what lets LoadRosters run again after the popup.
            NewPopupOpen = false;
            IsBusy = false;
            IsPopUpOpen = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddNewRoster()
        {
            try
            {
                // CustomerId is stamped just before saving.
                NewSchedule.CustomerId = Settings.Default.CustomerId;
                NCheckServiceReturnValueLong serverResult = ServiceManager.AdministratorService.PutSchedule(Settings.Default.CustomerId.ToString(), "-1", NewSchedule);
                if (serverResult != null && serverResult.Code == ReturnCode.Ok)
                {
                    // The saved roster is fetched again by the id the server returned, so the edit
                    // page works on the server's copy.
                    NCheckServiceReturnValue<Schedule> scheduleFetchResult = ServiceManager.AdministratorService.GetSchedule(serverResult.ReturnValue.ToString());
                    if (scheduleFetchResult != null && scheduleFetchResult.Code == ReturnCode.Ok)
                    {
                        ClosePopup();

                        // This call is made from the background task, so ShowEditRosterPage
                        // marshals itself onto the UI thread.
                        ShowEditRosterPage(scheduleFetchResult.ReturnValue);
                    }
                    else
                    {
                        ClosePopup();
                        // If the saved roster cannot be fetched, the list is reloaded so the new
                        // entry still appears.
                        Task.Factory.StartNew(LoadRosters);
                    }
                }
                else
                {
                    // The popup stays open so the user can change the name and try again. A
                    // duplicate name gets its own message.
                    HasNewRosterError = true;
                    if (serverResult.Code == ReturnCode.DuplicateRecord)
                    {
                        NewRosterErrorText = Module.Utility.Resources.Resources.DuplicateRosterName;
                    }
                    else
                    {
                        NewRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasNewRosterError = true;
                NewRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
                ClosePopup();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowEditRosterPage(Schedule schedule)
        {
            // Callers on background threads, such as AddNewRoster, are re-dispatched synchronously
            // to the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Schedule>(ShowEditRosterPage), schedule);
                return;
            }

            var page = new Forms.EditRosterForm(schedule);
            // EditForm_ClosePage swaps the pages back and reloads the list when the form closes.
            page.ClosePage += EditForm_ClosePage;
            firstPage.Visibility = Visibility.Collapsed;
            secondPage.Visibility = Visibility.Visible;            
            secondPage.Children.Add(page);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(LoadRosters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimerClockTick(Object sender, EventArgs args)
        {
            // Runs each minute on the UI thread and rebuilds the text from the current date.
            CurrentDateString = $"{Module.Utility.Resources.Resources.Today} - {DateTime.Today.ToShortDateString()}";
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshOnTabCange()
        {
            try
            {
                if (secondPage != null && secondPage.Visibility == Visibility.Collapsed)
                {
                    Task.Factory.StartNew(LoadRosters);
                }
                else if (secondPage.Children.Count > 0)
                {
                    Forms.EditRosterForm editFrm = secondPage.Children[0] as Forms.EditRosterForm;
                    if (editFrm != null)
                    {
                        editFrm.RefreshOnTabCange();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewRosterPopup_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // The two key checks are independent: Escape closes the popup and Return
                    // submits it.
                    if (e.Key == Key.Escape)
                    {
                        ClosePopup();
                    }

                    if (e.Key == Key.Return)
                    {
                        // Null is passed for the event args because BtnContinue_Click does not
                        // read them.
                        BtnContinue_Click(sender, null);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
