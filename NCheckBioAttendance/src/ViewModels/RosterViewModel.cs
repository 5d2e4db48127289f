/*
 * Backs a roster editing screen for one schedule. It expands the schedule into week-long instances
 * of seven day slots, loads each day's schedule items from the administrator service, and adds,
 * edits or deletes items through that service. Service calls run on thread-pool tasks, and IsBusy
 * acts as a shared gate: FetchServerData returns at once while it is set, and the popup commands
 * set it until their action ends. FetchServerData loads shifts, users and groups once, then
 * RefreshInstances rebuilds the weeks and FetchDataFinished publishes fresh collections. Edits to
 * the schedule itself are compared against a clone taken whenever SelectedSchedule is assigned.
 */
using Module.Utility.CommonControls.Commands;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Models;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Task = NCheck.Core.Model.Task;

namespace NCheckBioAttendance.ViewModels
{
    public class RosterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Lookup and roster collections bound by the view; FetchDataFinished replaces each one
        /// with a new instance rather than editing it.
        /// </summary>
        private ObservableCollection<ScheduleInstance> _scheduleInstances;
        private ObservableCollection<UserGroup> _userGroups;
        private ObservableCollection<User> _users;
        private ObservableCollection<UserAndUserGroupView> _usersAndGroups;
        private ObservableCollection<Task> _tasks;
        /// <summary>
        /// The schedule being edited; its setter also retakes _originalSchedule and hooks the
        /// change handler.
        /// </summary>
        private Schedule _selectedSchedule;
        /// <summary>
        /// Baseline clone taken in the SelectedSchedule setter; HasScheduleChanged compares EndDate
        /// and ScheduleName against it, and ResetScheduleAction restores a clone of it.
        /// </summary>
        private Schedule _originalSchedule;
        /// <summary>
        /// Invoked at the end of FetchDataFinished with SelectedTabIndex, which may still be -1
        /// when no day matched today; if nothing is assigned the call throws and the surrounding
        /// catch logs it.
        /// </summary>
        public Action<int> OnTabFocusRequest;
        private bool _hasScheduleChnaged;
        private bool _hasError;
        private string _errorText;
        private bool _hasEditRosterError;
        private string _editRosterErrorText;
        private bool _hasPopupError;
        private string _popupErrorMsg;
        private int _selectedTabIndex;
        private bool _isBusy;
        private bool _isAddInstancePopupOpen;
        private bool _isEditRosterPopupOpen;
        /// <summary>
        /// The Current* values hold the selection used by the add/edit popup, while the Filter*
        /// values narrow the items RefreshInstances requests; setting a filter also copies it into
        /// the matching Current* value.
        /// </summary>
        private UserAndUserGroupView _currentUserOrGroup;
        private UserAndUserGroupView _filterUserOrGroup;
        private Task _filterTask;
        private Task _currentTask;
        /// <summary>
        /// Null means the add popup creates a new item in DayInstance; non-null means it rewrites
        /// this item, keeping its id, cycle and day.
        /// </summary>
        private ScheduleItem _currentEditInstance;
        /// <summary>
        /// The day slot the add/edit popup targets: set directly by showPopupAdd, or looked up by
        /// SetDayInstance in edit mode.
        /// </summary>
        private ScheduleDayInstance _dayInstance;

        public Schedule SelectedSchedule
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _selectedSchedule; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Reference comparison: assigning the same object again does nothing, so the
                // baseline is not retaken and the handler is not attached a second time.
                if (value == _selectedSchedule) return;
                _selectedSchedule = value;
                // The value must be non-null, as Clone is called on it. The baseline is retaken on
                // each new assignment, so after UpdateSchedule or ResetScheduleAction the
                // unchanged state is whatever was just assigned.
                _originalSchedule = value.Clone();
                // Changes to StartDate, Repeatition, RepeatedRoster and EndDate flow through this
                // handler, which adjusts EndDate and recomputes HasScheduleChanged.
                _selectedSchedule.PropertyChanged += _selectedSchedule_PropertyChanged;
                OnPropertyChanged("SelectedSchedule");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RosterViewModel(Schedule schedule)
        {
            _scheduleInstances = new ObservableCollection<ScheduleInstance>();
            _userGroups = new ObservableCollection<UserGroup>();
            _users = new ObservableCollection<User>();
			_usersAndGroups = new ObservableCollection<UserAndUserGroupView>();
			_tasks = new ObservableCollection<Task>();

            // Goes through the setter so the baseline clone and change handler are in place before
            // anything reads them.
            SelectedSchedule = schedule;
            // -1 tells RefreshInstances that no tab has been chosen yet, so the first build
            // selects the week holding a day that matches today's day of month.
            SelectedTabIndex = -1;
            // Makes the first FetchServerData load shifts, users and groups; it clears the flag
            // after all three succeed, so later refreshes only rebuild the weeks.
            FetchUsersGroupsAndShifts = true;
            // Not awaited: the constructor returns at once, and results arrive later through
            // FetchDataFinished and property notifications.
            System.Threading.Tasks.Task.Factory.StartNew(FetchServerData);

            // CanSaveAction doubles as a validator, because each CanExecute query sets or clears
            // the popup error text.
            AddDelegateAction = new DelegateCommand(AddCommandAction, CanSaveAction);
            DeleteDelegateAction = new DelegateCommand<ScheduleItem>(DeleteScheduleItem);
            ShowPopupEditSchedule = new DelegateCommand(showPopupEditSchedule);
            EditDelegateAction = new DelegateCommand<ScheduleItem>(EditScheduleItem);
            ShowPopupAdd = new DelegateCommand<ScheduleDayInstance>(showPopupAdd);
            ShowPopupEdit = new DelegateCommand<ScheduleItem>(showPopupEdit);
            UpdateScheduleDelegateAction = new DelegateCommand(UpdateScheduleAction);
            ResetScheduleDelegateAction = new DelegateCommand(ResetScheduleAction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh()
        {
            // Fire-and-forget; if IsBusy is set when the task runs, FetchServerData returns
            // without fetching.
            System.Threading.Tasks.Task.Factory.StartNew(FetchServerData);
        }

        public DelegateCommand ShowPopupEditSchedule { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showPopupEditSchedule()
        {
            // Set while the roster popup is open; ResetScheduleAction or UpdateSchedule clears it,
            // and FetchServerData skips its work while it stays set.
            this.IsBusy = true;
            IsEditRosterPopupOpen = true;
        }

        public DelegateCommand<ScheduleItem> ShowPopupEdit { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showPopupEdit(ScheduleItem instance)
        {
            try
            {
                // Marks edit mode for AddScheduleItem, which then reuses this item's id, cycle and
                // day number.
                CurrentEditInstance = instance;
                // Matches the item's ShiftId against the loaded shifts; if they have not loaded
                // yet this yields null, and CanSaveAction then reports the missing shift.
                CurrentTask = Shifts.FirstOrDefault(x => x.TaskId == instance.ShiftId);

                // An item carries either a user or a group. When User is null the group branch
                // reads instance.UserGroup, so an item with neither throws here; the catch logs it
                // and the popup stays closed.
                if (instance.User != null) 
                    CurrentUserOrGroup =
                        UsersAndGroups.FirstOrDefault(x => x.User != null && x.User.UserId == instance.User.UserId);
                else
                    CurrentUserOrGroup =
                        UsersAndGroups.FirstOrDefault(x => x.UserGroup != null && x.UserGroup.UserGroupId == instance.UserGroup.UserGroupId);

                // Finds the day slot that holds this item, so the popup has a DayInstance in edit
                // mode too.
                SetDayInstance(instance);
                IsBusy = true;
                IsAddInstancePopupOpen = true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDayInstance(ScheduleItem instance)
        { 
            // Cleared first so the outer loop's null check works and a miss leaves DayInstance
            // null.
            DayInstance = null;
            foreach (ScheduleInstance sInstance in ScheduleInstances)
            {
                // The inner break only leaves the day loop; this check stops the week loop once a
                // match is found, so the first matching day in week order wins.
                if (DayInstance != null) break;
                foreach (ScheduleDayInstance scheduleDayInstance in sInstance.DayInstances)
                {
                    if (scheduleDayInstance.ScheduleItems.FirstOrDefault(x=>x.ScheduleItemId == instance.ScheduleItemId) != null)
                    {
                        DayInstance = scheduleDayInstance; break;
                    }
                }
            }
        }

        public DelegateCommand<ScheduleDayInstance> ShowPopupAdd { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showPopupAdd(ScheduleDayInstance instance)
        {
            // Null switches AddScheduleItem to add mode, which takes the cycle and day number from
            // this day slot.
            CurrentEditInstance = null;
            DayInstance = instance;
            IsBusy = true;
            IsAddInstancePopupOpen = true;
        }

        public DelegateCommand<ScheduleItem> EditDelegateAction { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditScheduleItem(ScheduleItem item)
        {
            // Runs the service call off the dispatcher thread, so the IsBusy changes inside
            // EditItem are raised from that worker thread.
            System.Threading.Tasks.Task.Factory.StartNew(() => EditItem(item));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditItem(ScheduleItem item)
        {
            try
            {
                IsBusy = true;
                // The item id is sent both as a string argument and inside the item itself.
                var editRetVal =
                    ServiceManager.AdministratorService.PutScheduleItem(Settings.Default.CustomerId.ToString(),
                        item.ScheduleItemId.ToString(), item);
                // Called for every return value, failures included; OnEditFinished only touches
                // the local weeks when the code is Ok.
                OnEditFinished(editRetVal, item);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEditFinished(NCheckServiceReturnValue deleteRetVal, ScheduleItem item)
        {
            try
            {
                // Invoke blocks the worker until the lambda has run on the UI thread, which owns
                // the bound ScheduleItems collections.
                Application.Current.Dispatcher.Invoke(() =>
                {

                    if (deleteRetVal != null && deleteRetVal.Code == ReturnCode.Ok)
                    {
                        foreach (var scheduleInstance in ScheduleInstances)
                        {
                            foreach (var dayInstance in scheduleInstance.DayInstances)
                            {
                                var foundInstance =
                                    dayInstance.ScheduleItems.FirstOrDefault(x => x.ScheduleItemId == item.ScheduleItemId);
                                if (foundInstance != null)
                                {
                                    // Indexed assignment replaces the item in place, so it keeps
                                    // its position and the view sees one replacement rather than a
                                    // remove and an add.
                                    dayInstance.ScheduleItems[dayInstance.ScheduleItems.IndexOf(foundInstance)] = item;
                                    // Leaves the lambda after the first match, searching week by
                                    // week and day by day.
                                    return;
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        public DelegateCommand<ScheduleItem> DeleteDelegateAction { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteScheduleItem(ScheduleItem item)
        {
            // Fire-and-forget like EditScheduleItem; failures are only logged, and the local weeks
            // stay unchanged unless the service returns Ok.
            System.Threading.Tasks.Task.Factory.StartNew(() => DeleteItem(item));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteItem(ScheduleItem item)
        {
            try
            {
                IsBusy = true;
                var deleteRetVal =
                    ServiceManager.AdministratorService.DeleteScheduleItem(Settings.Default.CustomerId.ToString(),
                        item.ScheduleItemId.ToString());
                OnDeleteFinished(deleteRetVal, item);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeleteFinished(NCheckServiceReturnValue deleteRetVal, ScheduleItem item)
        {
            try
            {
                // Marshalled to the dispatcher because the collection losing the item is bound to
                // the view.
                Application.Current.Dispatcher.Invoke(() =>
                {

                    if (deleteRetVal != null && deleteRetVal.Code == ReturnCode.Ok)
                    {
                        foreach (var scheduleInstance in ScheduleInstances)
                        {
                            foreach (var dayInstance in scheduleInstance.DayInstances)
                            {
                                var foundInstance =
                                    dayInstance.ScheduleItems.FirstOrDefault(x=>x.ScheduleItemId == item.ScheduleItemId);
                                if (foundInstance != null)
                                {
                                    // Only the first match is removed; the return ends the search
                                    // over the remaining weeks and days.
                                    dayInstance.ScheduleItems.Remove(foundInstance); return;
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        public DelegateCommand UpdateScheduleDelegateAction { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public DelegateCommand ResetScheduleDelegateAction { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetScheduleAction()
        {
            try
            {
                // Clears the roster popup error before restoring, so a cancelled edit leaves no
                // stale message.
                HasEditRosterError = false;
                EditRosterErrorText = string.Empty;

                if (SelectedSchedule != null && _originalSchedule != null)
                {
                    // A clone is assigned so the restored schedule is not the baseline object
                    // itself; the setter then retakes the baseline from it and subscribes the
                    // handler to the new object.
                    SelectedSchedule = _originalSchedule.Clone();
                    // Recomputed here because replacing SelectedSchedule does not raise the
                    // schedule's own PropertyChanged, so the handler that normally keeps this flag
                    // current does not run.
                    HasScheduleChanged = (_selectedSchedule.EndDate != _originalSchedule.EndDate || !_selectedSchedule.ScheduleName.Equals(_originalSchedule.ScheduleName));
                }

                // Pairs with showPopupEditSchedule, which set IsBusy when the popup opened.
                IsBusy = false;
                IsEditRosterPopupOpen = false;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasEditRosterError = true;
                EditRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateScheduleAction()
        {
            // The save runs on a worker thread; HasEditRosterError and EditRosterErrorText report
            // its result to the popup.
            System.Threading.Tasks.Task.Factory.StartNew(UpdateSchedule);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSchedule()
        {
            try
            {
                IsBusy = true;
                HasEditRosterError = false;
                EditRosterErrorText = string.Empty;

                // Sends the edited schedule; on success the returned value is used as the id to
                // read the stored schedule back.
                var retVal = ServiceManager.AdministratorService.PutSchedule(Settings.Default.CustomerId.ToString(),
                    SelectedSchedule.ScheduleId.ToString(), SelectedSchedule);
                if (retVal != null && retVal.Code == ReturnCode.Ok)
                {
                    var obj = ServiceManager.AdministratorService.GetSchedule(retVal.ReturnValue.ToString());
                    if (obj != null && obj.Code == ReturnCode.Ok)
                    {
                        // Cleared before the refresh below is started, because FetchServerData
                        // returns without fetching while IsBusy is set.
                        IsBusy = false;
                        IsEditRosterPopupOpen = false;
                        // Replacing the schedule with the server copy also retakes the baseline
                        // clone, so later edits are compared against what was saved.
                        SelectedSchedule = obj.ReturnValue;

                        HasScheduleChanged = (_selectedSchedule.EndDate != _originalSchedule.EndDate || !_selectedSchedule.ScheduleName.Equals(_originalSchedule.ScheduleName));
                        // Rebuilds the weeks, because RefreshInstances derives their count and
                        // dates from Repeatition and InstanceStart on the saved schedule.
                        System.Threading.Tasks.Task.Factory.StartNew(FetchServerData);
                    }
                    else
                    {
                        HasEditRosterError = true;
                        EditRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
                    }
                }
                else
                {
                    HasEditRosterError = true;
                    // A duplicate-record code gets its own roster-name message; every other
                    // failure code shows the generic text.
                    if (retVal.Code == ReturnCode.DuplicateRecord)
                        EditRosterErrorText = Module.Utility.Resources.Resources.DuplicateRosterName;
                    else
                        EditRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasEditRosterError = true;
                EditRosterErrorText = Module.Utility.Resources.Resources.OperationFailed;
            }
            finally
            {
                // Runs on every path, so the busy state ends even when the save failed and the
                // popup stays open showing its error.
                IsBusy = false;
            }
        }

        public DelegateCommand AddDelegateAction { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanSaveAction()
        {
            // The shift is checked first, so with neither a shift nor a user or group chosen the
            // message asks for the shift.
            if (CurrentTask == null)
            {
                HasPopupError = true;
                PopupErrorMsg = Module.Utility.Resources.Resources.TypeShift;
                return false;
            }

            if (CurrentUserOrGroup == null)
            {
                HasPopupError = true;
                PopupErrorMsg = Module.Utility.Resources.Resources.TypeUserOrGroup;
                return false;
            }

            // Clearing here removes the error as soon as both choices are made, the next time the
            // command queries CanExecute.
            HasPopupError = false;
            PopupErrorMsg = string.Empty;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCommandAction()
        {
            // CanSaveAction has already validated the shift and user or group before the command
            // could run.
            System.Threading.Tasks.Task.Factory.StartNew(AddScheduleItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddScheduleItem()
        {
            try
            {
                IsBusy = true;
                HasPopupError = false;
                PopupErrorMsg = string.Empty;

                // A fresh item is built in both modes; only one of User and UserGroup is filled,
                // according to IsUser.
                ScheduleItem item = new ScheduleItem();
                item.Shift = CurrentTask;
                item.Schedule = SelectedSchedule;
                item.CustomerId = Settings.Default.CustomerId;
                if (CurrentUserOrGroup.IsUser)
                    item.User = CurrentUserOrGroup.User;
                else
                    item.UserGroup = CurrentUserOrGroup.UserGroup;

                //NEW ITEM
                if (CurrentEditInstance == null)
                {
                    // Add mode depends on DayInstance, set by showPopupAdd; a null here throws and
                    // is reported as a failed operation.
                    item.CycleNumber = DayInstance.CycleNumber;
                    item.DayNumber = DayInstance.DayNumber;
                }
                //EDIT MODE
                else
                {
                    // Edit mode keeps the stored item's id and its place in the roster, so only
                    // the shift and the user or group can change.
                    item.ScheduleItemId = CurrentEditInstance.ScheduleItemId;
                    item.CycleNumber = CurrentEditInstance.CycleNumber;
                    item.DayNumber = CurrentEditInstance.DayNumber;
                }

                // One PutScheduleItem call serves both modes; in add mode ScheduleItemId is
                // whatever a new ScheduleItem holds.
                var retVal =
                    ServiceManager.AdministratorService.PutScheduleItem(Settings.Default.CustomerId.ToString(),
                        item.ScheduleItemId.ToString(), item);
                if (retVal != null && retVal.Code == ReturnCode.Ok)
                {
                    // Cleared before Refresh so the fetch it starts is not turned away by the busy
                    // check.
                    IsBusy = false;
                    IsAddInstancePopupOpen = false;
                    this.Refresh();
                }
                else
                {
                    // On failure the popup stays open with this message, and IsBusy is left set.
                    HasPopupError = true;
                    PopupErrorMsg = Module.Utility.Resources.Resources.OperationFailed;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                HasPopupError = true;
                PopupErrorMsg = Module.Utility.Resources.Resources.OperationFailed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAddScheduleItemFinished(ScheduleItem item)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Acts as an upsert into the current day slot: any item with the same id is
                    // removed, and then the new one is added at the end.
                    var previousInstance = DayInstance.ScheduleItems.FirstOrDefault(x => x.ScheduleItemId == item.ScheduleItemId);
                    if (previousInstance != null) DayInstance.ScheduleItems.Remove(previousInstance);
                    DayInstance.ScheduleItems.Add(item);
                });
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _selectedSchedule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three inputs decide EndDate; a change to EndDate alone just re-notifies
            // the view, and every property change rechecks HasScheduleChanged below.
            if (e.PropertyName.Equals("StartDate") || e.PropertyName.Equals("Repeatition") || e.PropertyName.Equals("RepeatedRoster"))
            {
                if (SelectedSchedule.RepeatedRoster)
                {
                    // A repeated roster has no end date.
                    SelectedSchedule.EndDate = null;
                }
                else
                {
                    if (SelectedSchedule.EndDate == null)
                    {
                        // A finite roster must cover all its weeks. With Repeatition 2 the minimum
                        // is InstanceStart plus 13 days, the last day of the second week. A
                        // missing EndDate is set to that day, and an earlier one is raised to it.
                        SelectedSchedule.EndDate =
                            SelectedSchedule.InstanceStart.AddDays(SelectedSchedule.Repeatition*7 - 1);
                    }
                    else if (SelectedSchedule.EndDate <
                             SelectedSchedule.InstanceStart.AddDays(SelectedSchedule.Repeatition*7 - 1))
                    {
                        // An EndDate already at or past the minimum is kept as entered.
                        SelectedSchedule.EndDate =
                            SelectedSchedule.InstanceStart.AddDays(SelectedSchedule.Repeatition*7 - 1);
                    }
                }
                // Raised on the view model so bindings to SelectedSchedule refresh after EndDate
                // was adjusted.
                OnPropertyChanged("SelectedSchedule");
            }else if (e.PropertyName.Equals("EndDate"))
            {
                OnPropertyChanged("SelectedSchedule");
            }

            if (_selectedSchedule != null && _originalSchedule != null)
            {
                // Only EndDate and ScheduleName count as changes; edits to any other property do
                // not set the flag.
                HasScheduleChanged = (_selectedSchedule.EndDate != _originalSchedule.EndDate || !_selectedSchedule.ScheduleName.Equals(_originalSchedule.ScheduleName));
            }
        }

        public bool HasScheduleChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _hasScheduleChnaged; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The guard keeps repeated assignments from raising PropertyChanged; many
                // properties below use the same pattern.
                if (value == _hasScheduleChnaged) return;
                _hasScheduleChnaged = value;
                OnPropertyChanged("HasScheduleChanged");
            }
        }

        /// <summary>
        /// Set by FetchDataFinished when a server load fails, and cleared at the start of each
        /// fetch.
        /// </summary>
        public bool HasError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _hasError; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _hasError) return;
                _hasError = value;
                OnPropertyChanged("HasError");
            }
        }

        public string ErrorText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _errorText; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _errorText) return;
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Error state of the roster-edit popup, written by UpdateSchedule and ResetScheduleAction.
        /// </summary>
        public bool HasEditRosterError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _hasEditRosterError; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _hasEditRosterError) return;
                _hasEditRosterError = value;
                OnPropertyChanged("HasEditRosterError");
            }
        }

        public string EditRosterErrorText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _editRosterErrorText; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _editRosterErrorText) return;
                _editRosterErrorText = value;
                OnPropertyChanged("EditRosterErrorText");
            }
        }

        /// <summary>
        /// Error state of the add/edit item popup, written by CanSaveAction and AddScheduleItem.
        /// </summary>
        public bool HasPopupError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _hasPopupError; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_hasPopupError != value)
                {
                    _hasPopupError = value;
                    OnPropertyChanged("HasPopupError");
                }
            }
        }

        public string PopupErrorMsg
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _popupErrorMsg; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_popupErrorMsg != value)
                {
                    _popupErrorMsg = value;
                    OnPropertyChanged("PopupErrorMsg");
                }
            }
        }

        public int SelectedTabIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _selectedTabIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // No equality check: every assignment notifies, so assigning the same index again
                // still reaches the view.
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        public bool IsBusy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isBusy; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Written from worker threads by the fetch and save methods, so this notification
                // can be raised off the dispatcher thread.
                if (value == _isBusy) return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool IsAddInstancePopupOpen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isAddInstancePopupOpen; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _isAddInstancePopupOpen) return;
                _isAddInstancePopupOpen = value;
                OnPropertyChanged("IsAddInstancePopupOpen");
            }
        }

        public bool IsEditRosterPopupOpen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isEditRosterPopupOpen; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == _isEditRosterPopupOpen) return;
                _isEditRosterPopupOpen = value;
                OnPropertyChanged("IsEditRosterPopupOpen");
            }
        }

        public ObservableCollection<ScheduleInstance> ScheduleInstances
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _scheduleInstances; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replaced as a whole by FetchDataFinished; item edits and deletes change the
                // inner ScheduleItems collections instead.
                _scheduleInstances = value;
                OnPropertyChanged("ScheduleInstances");
            }
        }

        public ObservableCollection<User> Users
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _users; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _users = value;
                OnPropertyChanged("Users");
            }
        }

        public ObservableCollection<UserGroup> UserGroups
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _userGroups; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _userGroups = value;
                OnPropertyChanged("UserGroups");
            }
        }

        public ObservableCollection<UserAndUserGroupView> UsersAndGroups
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _usersAndGroups; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _usersAndGroups = value;
                OnPropertyChanged("UsersAndGroups");
            }
        }

        /// <summary>
        /// Holds Task items; CurrentTask and FilterTask are chosen from this list, and
        /// showPopupEdit matches ShiftId against TaskId here.
        /// </summary>
        public ObservableCollection<Task> Shifts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _tasks; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _tasks = value;
                OnPropertyChanged("Shifts");
            }
        }

        public UserAndUserGroupView CurrentUserOrGroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentUserOrGroup; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_currentUserOrGroup != value)
                {
                    _currentUserOrGroup = value;
                    OnPropertyChanged("CurrentUserOrGroup");
                }
            }
        }

        public UserAndUserGroupView FilterUserOrGroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _filterUserOrGroup; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_filterUserOrGroup != value)
                {
                    _filterUserOrGroup = value;
                    OnPropertyChanged("FilterUserOrGroup");
                    // Choosing a filter also preselects it for the add popup; clearing the filter
                    // clears that choice too.
                    CurrentUserOrGroup = value;
                }
            }
        }

        public Task FilterTask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _filterTask; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_filterTask != value)
                {
                    _filterTask = value;
                    OnPropertyChanged("FilterTask");
                    // Same coupling as FilterUserOrGroup: the filter task becomes the popup's
                    // current task.
                    CurrentTask = value;
                }
            }
        }

        public Task CurrentTask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentTask; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_currentTask != value)
                {
                    _currentTask = value;
                    OnPropertyChanged("CurrentTask");
                }
            }
        }

        public ScheduleItem CurrentEditInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _currentEditInstance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_currentEditInstance != value)
                {
                    _currentEditInstance = value;
                    OnPropertyChanged("CurrentEditInstance");
                }
            }
        }

        public ScheduleDayInstance DayInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dayInstance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_dayInstance != value)
                {
                    _dayInstance = value;
                    OnPropertyChanged("DayInstance");
                }
            }
        }

        public AutoCompleteFilterPredicate<object> ShiftFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // Matches when the description starts with the text in any case, or contains
                    // it with exact case. For search text "day", a description beginning "Day"
                    // matches by prefix and one ending "Sunday" matches by containment; "DAY"
                    // matches only the first.
                    return (searchText, obj) =>
                        (obj as Task).Description.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)
                        || (obj as Task).Description.Contains(searchText);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public AutoCompleteFilterPredicate<object> UserGroupFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // Users match when the first name, last name, login name or StringField1
                    // starts with the text, ignoring case, and null fields are skipped; groups
                    // match on a prefix of Description or Name.
                    return (searchText, obj) =>
                        (obj as UserAndUserGroupView).IsUser &&
                        (((obj as UserAndUserGroupView).User.FirstName != null &&
                         (obj as UserAndUserGroupView).User.FirstName.StartsWith(searchText,
                             StringComparison.InvariantCultureIgnoreCase))
                        || ((obj as UserAndUserGroupView).User.LastName != null &&
                         (obj as UserAndUserGroupView).User.LastName.StartsWith(searchText,
                             StringComparison.InvariantCultureIgnoreCase))
                        || ((obj as UserAndUserGroupView).User.LoginName != null &&
                         (obj as UserAndUserGroupView).User.LoginName.StartsWith(searchText,
                             StringComparison.InvariantCultureIgnoreCase))
                        || ((obj as UserAndUserGroupView).User.StringField1 != null &&
                         (obj as UserAndUserGroupView).User.StringField1.StartsWith(searchText,
                             StringComparison.InvariantCultureIgnoreCase)))
                        ||
                        (!(obj as UserAndUserGroupView).IsUser &&
                        ((obj as UserAndUserGroupView).UserGroup.Description.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase)
                        || (obj as UserAndUserGroupView).UserGroup.Name.StartsWith(searchText,
                            StringComparison.InvariantCultureIgnoreCase)));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Set true by the constructor and cleared by FetchServerData once shifts, users and groups
        /// have all loaded; setting it true again makes the next fetch reload them.
        /// </summary>
        public bool FetchUsersGroupsAndShifts { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        #region Fetch Data

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FetchServerData()
        {
            try
            {
                // Placeholders for fetches that skip the lookups; their ReturnValue is passed on
                // as is, and FetchDataFinished only replaces the lists that are non-null.
                var tasksRetVal = new NCheckServiceReturnValue<System.Collections.Generic.IList<Task>>();
                var usersRetVal = new NCheckServiceReturnValue<System.Collections.Generic.IList<User>>();
                var groupsRetVal = new NCheckServiceReturnValue<System.Collections.Generic.IList<UserGroup>>();

                // Stops overlapping fetches and fetches while a popup holds IsBusy; the methods
                // that start a fetch clear IsBusy first.
                if (IsBusy) return;

                #region Init
                IsBusy = true;
                HasError = false;
                ErrorText = string.Empty;

                #endregion
                
                #region Fetch users, groups and shifts
                if (FetchUsersGroupsAndShifts)
                {
                    // The three lookups load in order, and the first failure stops the rest.
                    // FetchDataFinished then gets success false and null lists, so HasError is set
                    // and the existing collections are kept.
                    tasksRetVal = ServiceManager.AdministratorService.GetTaskRange(-1,-1);
                    if (tasksRetVal == null || tasksRetVal.Code != ReturnCode.Ok)
                    {
                        FetchDataFinished(false, null, null, null, null); return;
                    }
                    usersRetVal = ServiceManager.AdministratorService.GetUserRangeWithParams(Settings.Default.CustomerId.ToString(), -1, -1, false, false, false, false);
                    if (usersRetVal == null || usersRetVal.Code != ReturnCode.Ok)
                    {
                        FetchDataFinished(false, null, null, null, null); return;
                    }
                    // Groups are requested by the ClientAdmin role name, passed as a string.
                    groupsRetVal = ServiceManager.AdministratorService.GetUserGroupRangeWithRole(Settings.Default.CustomerId.ToString(), -1, -1, UserGroupRole.ClientAdmin.ToString());
                    if (groupsRetVal == null || groupsRetVal.Code != ReturnCode.Ok)
                    {
                        FetchDataFinished(false, null, null, null, null); return;
                    }
                    // Cleared only after all three succeed, so a partial failure retries every
                    // lookup on the next fetch.
                    FetchUsersGroupsAndShifts = false;
                }
                #endregion

                #region Fetch instances
                // Built on this worker thread, one service call per day, before anything is
                // published.
                var instances = RefreshInstances();
                #endregion

                // Also reached when RefreshInstances caught an error, with however many weeks it
                // had finished.
                FetchDataFinished(true, usersRetVal.ReturnValue, groupsRetVal.ReturnValue, tasksRetVal.ReturnValue, instances);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ScheduleInstance> RefreshInstances()
        {
            // Filled in week order; a service exception stops the build, and the weeks completed
            // so far are returned.
            var instances = new List<ScheduleInstance>();
            try
            {
                if (SelectedSchedule != null)
                {
                    // One ScheduleInstance per week. With Repeatition 3 this yields weeks starting
                    // at InstanceStart, plus 7 and plus 14 days, with CycleNumber 0 to 2 and
                    // RepeatitionInstance 1 to 3, each holding day slots numbered 0 to 6.
                    for (int i = 0; i < SelectedSchedule.Repeatition; i++)
                    {
                        ScheduleInstance instance = new ScheduleInstance();
                        instance.Schedule = SelectedSchedule;
                        if (i > 0)
                        {
                            instance.From = SelectedSchedule.InstanceStart.AddDays(i * 7);
                        }
                        else
                        {
                            instance.From = SelectedSchedule.InstanceStart;
                        }
                        // Each week spans seven calendar days, From through From plus six.
                        instance.To = instance.From.AddDays(6);
                        instance.RepeatitionInstance = i + 1;
                        instance.CycleNumber = i;
                        var inst = new ObservableCollection<ScheduleDayInstance>();
                        var currentDate = instance.From;
                        var dayNumber = 0;
                        // Compared by date only, so a time of day on From or To does not add or
                        // drop a slot.
                        while (currentDate.Date <= instance.To.Date)
                        {
                            var sDayInst = new ScheduleDayInstance();
                            sDayInst.Day = currentDate;
                            sDayInst.CycleNumber = i;
                            sDayInst.DayNumber = dayNumber++;
                            sDayInst.CurrentShedule = SelectedSchedule;

                            // Each id stays -1 unless the matching filter supplies a value.
                            long userId = -1;
                            long userGroupId = -1;
                            long taskId = -1;

                            if (FilterUserOrGroup != null)
                            {
                                if (FilterUserOrGroup.IsUser)
                                {
                                    if (FilterUserOrGroup.User != null)
                                    {
                                        userId = FilterUserOrGroup.User.UserId;
                                    }
                                }
                                else
                                {
                                    if (FilterUserOrGroup.UserGroup != null)
                                    {
                                        userGroupId = FilterUserOrGroup.UserGroup.UserGroupId;
                                    }
                                }
                            }

                            if (FilterTask != null)
                            {
                                taskId = FilterTask.TaskId;
                            }

                            // One request per day slot, narrowed by schedule, cycle, day number
                            // and the active filters, so a roster of n weeks makes 7n calls per
                            // refresh.
                            var scheduleItems = ServiceManager.AdministratorService.GetScheduleItemsRange(-1,-1,sDayInst.CurrentShedule.ScheduleId, sDayInst.CycleNumber, sDayInst.DayNumber, userId, userGroupId, taskId);
                            if (scheduleItems != null && scheduleItems.Code == ReturnCode.Ok)
                            {
                                foreach (var item in scheduleItems.ReturnValue)
                                {
                                    sDayInst.ScheduleItems.Add(item);
                                }
                            }

                            // Days after InstanceEnd stay in the grid but are flagged inactive.
                            if (SelectedSchedule.InstanceEnd < sDayInst.Day)
                            {
                                sDayInst.IsInactive = true;
                            }

                            inst.Add(sDayInst);

                            // Only while no tab is chosen: the first day whose day of month equals
                            // today's picks this week. Only the day number is compared, so on the
                            // 5th any week containing a 5th qualifies, and the earliest such week
                            // wins.
                            if (SelectedTabIndex == -1)
                            {
                                if (currentDate.Day == DateTime.Now.Day)
                                {
                                    SelectedTabIndex = i;
                                }
                            }
                            currentDate = currentDate.AddDays(1);
                        }

                        instance.DayInstances = inst;
                        // Inserting at i equals an append here, since i matches the list's count
                        // on each pass.
                        instances.Insert(i, instance);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return instances;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FetchDataFinished(bool success, IList<User> users, IList<UserGroup> groups,
            IList<Task> tasks, IList<ScheduleInstance> instances)
        {
            try
            {
                // Set before the collections are touched, so the message stands whatever happens
                // below.
                if (!success)
                {
                    HasError = true;
                    ErrorText = Module.Utility.Resources.Resources.ErrorLoadingFormServer;
                }
                else
                {
                    HasError = false;
                    ErrorText = string.Empty;
                }

				//Set users and groups collections
				var userAndGroupView = new ObservableCollection<UserAndUserGroupView>();
				// Users and groups go into one combined list for the picker, users first and then
				// groups, each wrapped with IsUser marking which field is filled.
				var tmpUsers = new ObservableCollection<User>();
				if (users != null)
				{
	                foreach (var u in users)
	                {
	                    tmpUsers.Add(u);
						userAndGroupView.Add(new UserAndUserGroupView { IsUser = true, User = u });
	                }
					// Published only when a list arrived; a null list leaves the current Users in
					// place.
					this.Users = tmpUsers;
				}

                var tmpGroups = new ObservableCollection<UserGroup>();
                if (groups != null)
                {
					foreach (var ug in groups)
					{
						tmpGroups.Add(ug);
						userAndGroupView.Add(new UserAndUserGroupView { IsUser = false, UserGroup = ug });
					}
					this.UserGroups = tmpGroups;
					// The combined list is published only inside the groups branch, so when groups
					// is null the picker keeps its old list even if users arrived.
					this.UsersAndGroups = userAndGroupView; 
				}

				//Set tasks collection
				var tmpTasks = new ObservableCollection<Task>();
				if (tasks != null)
				{
	                foreach (var t in tasks)
	                {
	                    tmpTasks.Add(t);
	                }
					// New collections are swapped in rather than cleared and refilled, so a bound
					// view receives one property change per list.
					this.Shifts = tmpTasks;
				}

                //Set schedule instance collection
                // The collection is filled before it is published, so a view bound to it never
                // sees it change off the dispatcher thread. If instances is null, this loop throws
                // and the exception is only logged. That leaves ScheduleInstances as it was.
                var tmpInstances = new ObservableCollection<ScheduleInstance>();
                foreach (var instance in instances)
                {
                    tmpInstances.Add(instance);
                }
                ScheduleInstances = tmpInstances;
                // Lets the view focus the chosen week; SelectedTabIndex stays -1 if no day matched
                // today.
                OnTabFocusRequest.Invoke(SelectedTabIndex);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Callers pass property names explicitly; the CallerMemberName default applies only
            // when a name is omitted.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
