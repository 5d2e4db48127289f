/*
 * Backs the editor for one roster entry on one schedule day: it holds the chosen shift and the
 * chosen user or user group, works out whether the entry is new or an existing item being edited,
 * and exposes save and cancel commands. Changing either selection reruns RefreshFlags, and
 * CanSaveAction reads the flags it sets to decide whether saving is allowed. Saving fills the item
 * from the day and from the parent view model's selected schedule, then sends it to the
 * administrator service on a background task. The item is then reloaded by the returned id, and
 * the reloaded copy goes into the day's ScheduleItems. Cancel restores the stored selections or
 * clears them.
 */
using Module.Utility.CommonControls.Commands;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Models;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NCheckBioAttendance.ViewModels
{
    /// <summary>
    /// Each instance pairs one ScheduleDayInstance with one ScheduleItem. ParentVM supplies the
    /// Shifts and UsersAndGroups lists that selections are matched against, and the schedule that
    /// saved items belong to.
    /// </summary>
    public class RosterDayInstanceViewModel : INotifyPropertyChanged
    {

        #region instance properties

        private RosterViewModel _parentVM;
        public RosterViewModel ParentVM
        {
            get { return _parentVM; }
            set
            {
                if (_parentVM != value)
                {
                    _parentVM = value;
                    OnPropertyChanged();
                }
            }
        }


        private ScheduleDayInstance _dayInstance;
        public ScheduleDayInstance DayInstance
        {
            get { return _dayInstance; }
            set
            {
                if (_dayInstance != value)
                {
                    _dayInstance = value;
                    OnPropertyChanged();
                }
            }
        }

        private NCheck.Core.Model.ScheduleItem _scheduleItem;
        public NCheck.Core.Model.ScheduleItem ScheduleItem
        {
            get { return _scheduleItem; }
            set
            {
                if (_scheduleItem != value)
                {
                    _scheduleItem = value;
                    OnPropertyChanged();
                }
            }
        }

        private UserAndUserGroupView _currentUserOrGroup;
        /// <summary>
        /// As with CurrentTask, setting a different value reruns RefreshFlags, so the edit and new
        /// flags follow the selection.
        /// </summary>
        public UserAndUserGroupView CurrentUserOrGroup
        {
            get
            {
                return _currentUserOrGroup;
            }
            set
            {
                if (_currentUserOrGroup != value)
                {
                    _currentUserOrGroup = value;
                    OnPropertyChanged();

                    RefreshFlags();
                }
            }
        }


        private NCheck.Core.Model.Task _currentTask;
        public NCheck.Core.Model.Task CurrentTask
        {
            get
            {
                return _currentTask;
            }
            set
            {
                if (_currentTask != value)
                {
                    _currentTask = value;
                    OnPropertyChanged();

                    RefreshFlags();
                }
            }
        }

        /// <summary>
        /// Within this class only RefreshFlags assigns this. It is true when ScheduleItem is
        /// non-null and its ScheduleItemId is not -1.
        /// </summary>
        private bool _isEditMode = false;
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Marks that the selections differ from the stored item's shift or assignee. CanSaveAction
        /// blocks saving an edited item while this is false, and AddScheduleItem copies the
        /// selections into the item only when this is true or the item is new.
        /// </summary>
        private bool _hasEditModeChanged = false;
        public bool HasEditModeChanged
        {
            get
            {
                return _hasEditModeChanged;
            }
            set
            {
                if (_hasEditModeChanged != value)
                {
                    _hasEditModeChanged = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// For new items, this is true once a shift or an assignee has been chosen.
        /// </summary>
        private bool _hasNewModeChanged = false;
        public bool HasNewModeChanged
        {
            get
            {
                return _hasNewModeChanged;
            }
            set
            {
                if (_hasNewModeChanged != value)
                {
                    _hasNewModeChanged = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Set by CanSaveAction when a selection is missing, and by AddScheduleItem when saving
        /// throws.
        /// </summary>
        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _errorMsg;
        public string ErrorMessage
        {
            get { return _errorMsg; }
            set
            {
                if (_errorMsg != value)
                {
                    _errorMsg = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Recomputes the mode flags from the stored item and the current selections. In edit mode
        /// the shift is compared first, by TaskId, and then the assignee. For a stored user,
        /// selecting a group or a different UserId counts as a change; for a stored group,
        /// selecting a user or a different UserGroupId does. For example, an item stored for user 5
        /// with user 7 now selected sets HasEditModeChanged to true.
        /// </summary>
        private void RefreshFlags()
        {
            IsEditMode = (ScheduleItem != null) && (ScheduleItem.ScheduleItemId != -1);

            if (IsEditMode)
            {
                //check if user has selected another task to edit
                if (ScheduleItem.Shift.TaskId != CurrentTask.TaskId)
                {
                    HasEditModeChanged = true;
                    return;
                }

                //check if current or unselected
                if (ScheduleItem.User != null)
                {
                    if (!CurrentUserOrGroup.IsUser)
                    {
                        HasEditModeChanged = true;
                    }

                    if (CurrentUserOrGroup.User == null || CurrentUserOrGroup.User.UserId != ScheduleItem.User.UserId)
                    {
                        HasEditModeChanged = true;
                        return;
                    }
                }
                else if (ScheduleItem.UserGroup != null)
                {
                    if (CurrentUserOrGroup.IsUser)
                    {
                        HasEditModeChanged = true;
                    }

                    if (CurrentUserOrGroup.UserGroup == null || CurrentUserOrGroup.UserGroup.UserGroupId != ScheduleItem.UserGroup.UserGroupId)
                    {
                        HasEditModeChanged = true;
                        return;
                    }
                }
                else
                {
                    HasEditModeChanged = false;
                }
            }
            else
            {
                // In new mode either selection on its own sets the flag, and clearing both resets
                // it to false.
                HasNewModeChanged = (CurrentTask != null) || (CurrentUserOrGroup != null);
            }
        }
        #endregion

        #region Filters

        /// <summary>
        /// Autocomplete predicate for the shift list: an item matches when its Task Description
        /// starts with the typed text, ignoring case.
        /// </summary>
        public AutoCompleteFilterPredicate<object> ShiftFilter
        {
            get
            {
                try
                {
                    return (searchText, obj) =>
                    {
                        return (obj as NCheck.Core.Model.Task).Description.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase);
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
        } //shift filter


        /// <summary>
        /// A user entry matches when its first name, last name, login name or StringField1 starts
        /// with the typed text, ignoring case; null fields are skipped. A group entry matches on
        /// Description or Name instead. For example, typing "sh" matches a group named "Shift A".
        /// </summary>
        public AutoCompleteFilterPredicate<object> UserGroupFilter
        {
            get
            {
                try
                {
                    return (searchText, obj) =>
                    {
                        return ((obj as UserAndUserGroupView).IsUser && (((obj as UserAndUserGroupView).User.FirstName != null && (obj as UserAndUserGroupView).User.FirstName.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)) ||
                                                                         ((obj as UserAndUserGroupView).User.LastName != null && (obj as UserAndUserGroupView).User.LastName.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)) ||
                                                                         ((obj as UserAndUserGroupView).User.LoginName != null && (obj as UserAndUserGroupView).User.LoginName.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)) ||
                                                                         ((obj as UserAndUserGroupView).User.StringField1 != null && (obj as UserAndUserGroupView).User.StringField1.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase))))
                                ||
                                 (!(obj as UserAndUserGroupView).IsUser && (((obj as UserAndUserGroupView).UserGroup.Description.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase) ||
                                                                             ((obj as UserAndUserGroupView).UserGroup.Name.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)))));
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
        } //usergroup filter

        #endregion

        #region ctor

        /// <summary>
        /// Without a schedule item, a fresh one is created and the mode follows whatever
        /// ScheduleItemId it carries. With an item, the selections are looked up by id in the
        /// parent's Shifts and UsersAndGroups, so they are the very objects those lists hold.
        /// </summary>
        public RosterDayInstanceViewModel(RosterViewModel parentVm, ScheduleDayInstance dayInstance, NCheck.Core.Model.ScheduleItem scheduleItem)
        {
            ParentVM = parentVm;
            DayInstance = dayInstance;

            if (scheduleItem == null)
            {
                ScheduleItem = new NCheck.Core.Model.ScheduleItem();
            }
            else
            {
                ScheduleItem = scheduleItem;
                // _currentTask is assigned directly and before CurrentUserOrGroup, so the
                // RefreshFlags run by that setter already sees the stored shift.
                _currentTask = parentVm.Shifts.FirstOrDefault(x => x.TaskId == scheduleItem.Shift.TaskId);

                // An item without a user is taken to have a user group.
                if (scheduleItem.User != null)
                    CurrentUserOrGroup = parentVm.UsersAndGroups.FirstOrDefault(x => x.User != null && x.User.UserId == scheduleItem.User.UserId);
                else
                    CurrentUserOrGroup = parentVm.UsersAndGroups.FirstOrDefault(x => x.UserGroup != null && x.UserGroup.UserGroupId == scheduleItem.UserGroup.UserGroupId);
            }

            // Needed because the fresh-item path sets no selection and so has not triggered a
            // refresh yet.
            RefreshFlags();
            AddOrApplyDelegateAction = new DelegateCommand(SaveCommandAction, CanSaveAction);
            CancelOrResetDelegateAction = new DelegateCommand(CancelOrResetAction);
        }
        public DelegateCommand CancelOrResetDelegateAction { get; private set; }

        /// <summary>
        /// Besides returning the answer, this reports why saving is blocked. A missing shift or a
        /// missing assignee sets HasError and a resource message, checked in that order. An
        /// unchanged edited item is blocked without any error; otherwise any earlier error is
        /// cleared.
        /// </summary>
        private bool CanSaveAction()
        {
            if (CurrentTask == null)
            {
                HasError = true;
                ErrorMessage = Module.Utility.Resources.Resources.SelectShift;
                return false;
            }

            if (CurrentUserOrGroup == null)
            {
                HasError = true;
                ErrorMessage = Module.Utility.Resources.Resources.SelectUser;
                return false;
            }

            if (IsEditMode && !HasEditModeChanged)
            {
                return false;
            }

            HasError = false;
            ErrorMessage = string.Empty;  
            return true;
        }

        public DelegateCommand AddOrApplyDelegateAction { get; private set; }

        /// <summary>
        /// Runs the save on a thread-pool task so the service calls do not block the caller.
        /// AddScheduleItem catches its own exceptions.
        /// </summary>
        private void SaveCommandAction()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() => AddScheduleItem());
        }

        /// <summary>
        /// Customer, cycle, day and schedule are filled in on every save, and PutScheduleItem is
        /// then called with the item's current id. On an Ok result, the returned value is used as
        /// the id to fetch the stored item, and that fetched item is what goes into
        /// DayInstance.ScheduleItems.
        /// </summary>
        private void AddScheduleItem()
        {
            try
            {
                HasError = false;
                ErrorMessage = string.Empty;

                ScheduleItem.CustomerId = Settings.Default.CustomerId;
                ScheduleItem.CycleNumber = DayInstance.CycleNumber;
                ScheduleItem.DayNumber = DayInstance.DayNumber;
                ScheduleItem.Schedule = ParentVM.SelectedSchedule;

                // Shift and assignee are copied into the item for new entries and for edited
                // entries whose selections have changed.
                if (!IsEditMode || HasEditModeChanged)
                {
                    ScheduleItem.Shift = CurrentTask;

                    if (CurrentUserOrGroup.IsUser)
                    {
                        // Only one of User and UserGroup is set. The other is cleared.
                        ScheduleItem.User = CurrentUserOrGroup.User;
                        ScheduleItem.UserGroup = null;
                    }
                    else
                    {
                        ScheduleItem.UserGroup = CurrentUserOrGroup.UserGroup;
                        ScheduleItem.User = null;
                    }
                }

                //call service
                NCheckServiceReturnValueLong returnValue = ServiceManager.AdministratorService.PutScheduleItem(Settings.Default.CustomerId.ToString(), ScheduleItem.ScheduleItemId.ToString(), ScheduleItem);

                if (returnValue != null && returnValue.Code == NCheck.Core.Model.ReturnCode.Ok)
                {
                    var newRosterRetVal = ServiceManager.AdministratorService.GetScheduleItem(returnValue.ReturnValue.ToString());

                    if (newRosterRetVal != null && newRosterRetVal.Code == NCheck.Core.Model.ReturnCode.Ok)
                    {
                        // In edit mode, the old entry with the same ScheduleItemId is removed
                        // before the reloaded one is added. For example, editing item 42 swaps the
                        // old 42 for the reloaded 42 instead of listing it twice.
                        if (IsEditMode)
                        {
                            var oldScheduleItem = DayInstance.ScheduleItems.FirstOrDefault(x => x.ScheduleItemId == newRosterRetVal.ReturnValue.ScheduleItemId);
                            if (oldScheduleItem != null)
                            {
                                DayInstance.ScheduleItems.Remove(oldScheduleItem);
                            }

                            DayInstance.ScheduleItems.Add(newRosterRetVal.ReturnValue);
                        }
                        else
                        {
                            DayInstance.ScheduleItems.Add(newRosterRetVal.ReturnValue);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(exp);
                HasError = true;
                ErrorMessage = Module.Utility.Resources.Resources.OperationFailed;
            }
        }

        /// <summary>
        /// In edit mode the selections are looked up again from the stored item, and the setters
        /// rerun RefreshFlags. For a new item both selections are cleared, which leaves
        /// HasNewModeChanged false.
        /// </summary>
        private void CancelOrResetAction()
        {
            if (IsEditMode)
            {
                CurrentTask = ParentVM.Shifts.FirstOrDefault(x => x.TaskId == ScheduleItem.Shift.TaskId);

                if (ScheduleItem.User != null)
                    CurrentUserOrGroup = ParentVM.UsersAndGroups.FirstOrDefault(x => x.User != null && x.User.UserId == ScheduleItem.User.UserId);
                else
                    CurrentUserOrGroup = ParentVM.UsersAndGroups.FirstOrDefault(x => x.UserGroup != null && x.UserGroup.UserGroupId == ScheduleItem.UserGroup.UserGroupId);
            }
            else
            {
                CurrentTask = null;
                CurrentUserOrGroup = null;
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
