/*
 * Exposes event-log and task-link operations as service calls. Each public method turns string ids
 * into longs, calls one of the repositories (_eventLoggingRepository, _taskRepository,
 * _userGroupRepository, _settingsRepository), and wraps the result in an NCheckServiceReturnValue
 * variant. Every public method catches any exception, logs the method name and the exception
 * through NLogger, and reports ReturnCode.OperationFailed instead of throwing. Date-range queries
 * first fetch the customer's day start with GetDayStartTime, then pass the range through
 * DateTimeUtil.GetAjustedDatesRangeOnDayBegin before querying. DeleteEventLog also clears the
 * deleted user's entry from the shared _lastCardChecks collection through RemoveActiveUser.
 */
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories;
using Module.Utility.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ServiceUtil;

namespace NCheck.Infastructure.Service {
    public partial class LocalAdministratorService : IAdministratorService {

        /// <summary>
        /// Deletes the single event log that the repository finds for this user at the parsed time.
        /// Code reports whether the call ran without an exception, and ReturnValue reports whether
        /// a log was actually removed. An unparsable timestamp, no matching log, or a failed
        /// removal each leave Code at Ok with ReturnValue false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool DeleteEventLogByTime(string userId, string timeStamp) {
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();
            // Starts from success. Each failing branch below only flips ReturnValue, so Code stays
            // Ok unless an exception is caught.
            ret.Code = ReturnCode.Ok;
            ret.ReturnValue = true;
            try {
                // A non-numeric userId throws a FormatException and lands in the catch. A null
                // string converts to 0 rather than throwing.
                long uId = Convert.ToInt64(userId);
                // The initial value is only a placeholder. TryParse always overwrites dt, and it
                // sets it to default when parsing fails.
                DateTime dt = System.DateTime.Now;
                // Parsing uses DateTime.TryParse with the current culture, so the accepted
                // timestamp formats depend on the machine's culture settings.
                if (!System.DateTime.TryParse(timeStamp, out dt)) {
                    ret.ReturnValue = false;
                } else {
                    // The repository returns null when no log matches the user and time, which is
                    // handled in the else branch.
                    EventLog toBeDeleted = _eventLoggingRepository.GetEventLogByTime(uId, dt);
                    if (toBeDeleted != null) {
                        // The removed log's user id comes back through the out parameter. This
                        // path does not pass it to RemoveActiveUser, so _lastCardChecks is left
                        // unchanged here.
                        long deletedUserId = 0;
                        if (!_eventLoggingRepository.RemoveEventLog(toBeDeleted.EventLogId, out deletedUserId)) {
                            ret.ReturnValue = false;
                        }
                    } else {
                        ret.ReturnValue = false;
                    }
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // ReturnValue is not touched here. If the exception came from Convert.ToInt64 or a
                // repository call before any false branch ran, the result carries OperationFailed
                // with ReturnValue still true.
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Removes an event log by its id. Code is set to Ok only when RemoveEventLog reports
        /// success; otherwise it keeps whatever a fresh NCheckServiceReturnValue holds, or becomes
        /// OperationFailed on an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteEventLog(string eventLogId) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long elId = Convert.ToInt64(eventLogId);
                // The -1 is never read. C# requires the callee to assign an out parameter before
                // it returns normally, so the repository's value replaces it.
                long deletedUserId = -1;
                if (_eventLoggingRepository.RemoveEventLog(elId, out deletedUserId)) {
                    ret.Code = ReturnCode.Ok;
                }
                // Runs whether or not the removal succeeded, using the user id the repository
                // reported. If RemoveEventLog throws, this step is skipped.
                RemoveActiveUser(deletedUserId);
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }
        
        /// <summary>
        /// Parses the sync id and asks the repository to delete offline event logs for it. Code
        /// becomes Ok only when the repository returns true; a non-numeric id ends in
        /// OperationFailed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteOfflineEventLog(string lastSyncId) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long lSyncId = Convert.ToInt64(lastSyncId);
                if (_eventLoggingRepository.DeleteOfflineEventLog(lSyncId)) {
                    ret.Code = ReturnCode.Ok;
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }
        /// <summary>
        /// Drops the user's entry from the shared _lastCardChecks collection. Any exception is
        /// logged (without the error line the public methods write) and swallowed, so it never
        /// changes the caller's return code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveActiveUser(long userId) {
            try {
                _lastCardChecks.Remove(userId);
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Reads the log through _taskRepository rather than _eventLoggingRepository. Whatever that
        /// call returns, including null, is passed back with Code Ok.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<EventLog> GetEventLog(string eventLogId) {
            NCheckServiceReturnValue<EventLog> ret = new NCheckServiceReturnValue<EventLog>();
            try {
                long elId = Convert.ToInt64(eventLogId);
                ret.ReturnValue = _taskRepository.GetEventLog(elId);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<EventLog>> GetLatestEventLogForUsers(string customerId) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<EventLog>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<EventLog>>();
            try {
                // The converted value is discarded. The call only checks that customerId is
                // numeric: "abc" throws and yields OperationFailed. The repository query below
                // takes no customer id.
                Convert.ToInt64(customerId);
                ret.ReturnValue = _eventLoggingRepository.GetLatestEventLogForUsers();
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Fetches the data rows of one event log through _taskRepository and returns the list as
        /// given, with Code Ok unless the id fails to parse or the repository throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogDataModel>> GetEventLogData(string eventLogId) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogDataModel>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogDataModel>>();
            try {
                long elId = Convert.ToInt64(eventLogId);
                ret.ReturnValue = _taskRepository.GetEventLogData(elId);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Resolves the customer's day start, then hands the customer id, the options and that day
        /// start to AutoFixUserRecords. Success is reported as Code Ok plus ReturnValue true. Any
        /// exception, including a null options object when log.From is read, gives OperationFailed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AutoFixEventLog(string customerId, AutoFixOptions log) {
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();
            try {
                long lCustomerId = Convert.ToInt64(customerId);
                // GetDayStartTime takes the customer id as a string, so it receives the raw
                // argument rather than lCustomerId.
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTime requestedFromDateTime;
                DateTime requestedToDateTime;
                // Reading log.From and log.To here means a null log throws before the repository
                // is called.
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(log.From, log.To, dayStartTime, out requestedFromDateTime, out requestedToDateTime);
                // The repository receives the options object exactly as passed in, together with
                // dayStartTime.
                _eventLoggingRepository.AutoFixUserRecords(lCustomerId, log, dayStartTime);
                ret.Code = ReturnCode.Ok;
                ret.ReturnValue = true;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Returns one page of event-log views. startIndex and count are passed unchanged to the
        /// repository. The date range is first aligned to the customer's day start, and
        /// dayStartTime itself is also forwarded to the query.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogView>> GetRawEventLogViewRange(long customerId, long taskId, long userId, 
                long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to, int startIndex, int count) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogView>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogView>>();
            try {
                DateTime toAjusted;
                DateTime fromAjusted;
                // GetDayStartTime works on string ids, so the long customerId is converted back
                // with ToString.
                DateTime dayStartTime = GetDayStartTime(customerId.ToString());
                // The out arguments are in from, to order. Here toAjusted is declared first, but
                // fromAjusted still receives the adjusted start.
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, dayStartTime, out fromAjusted, out toAjusted);
                ret.ReturnValue = _taskRepository.GetRawEventLogViewRange(customerId, taskId, userId, userGroupId, showOnlyErrors, showDeleted, fromAjusted, toAjusted, dayStartTime, startIndex, count);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Same flow as GetRawEventLogViewRange, but each returned view includes its data. The
        /// filters, adjustment and paging arguments are identical.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogViewWithData>> GetRawEventLogViewWithDataRange(long customerId, long taskId, long userId, 
                long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to, int startIndex, int count) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogViewWithData>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<EventLogViewWithData>>();
            try {
                DateTime fromAjusted;
                DateTime toAjusted;
                DateTime dayStartTime = GetDayStartTime(customerId.ToString());
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, dayStartTime, out fromAjusted, out toAjusted);
                ret.ReturnValue = _taskRepository.GetRawEventLogViewWithDataRange(customerId, taskId, userId, userGroupId, showOnlyErrors, showDeleted, fromAjusted, toAjusted, dayStartTime, startIndex, count);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Counts the rows for the same filters as the two range methods, with the same day-start
        /// adjustment and no paging arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetRawEventLogViewRangeCount(long customerId, long taskId, long userId, long userGroupId, bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to) {
            NCheckServiceReturnValueInt ret = new NCheckServiceReturnValueInt();
            try {
                DateTime toAjusted;
                DateTime fromAjusted;
                DateTime dayStartTime = GetDayStartTime(customerId.ToString());
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(from, to, dayStartTime, out fromAjusted, out toAjusted);
                ret.ReturnValue = _taskRepository.GetRawEventLogViewRangeCount(customerId, taskId, userId, userGroupId, showOnlyErrors, showDeleted, fromAjusted, toAjusted, dayStartTime);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }
        
        /// <summary>
        /// Lists users of the given groups by event-log updates after updatedAfter, with paging and
        /// sorting passed through. It first reads the customer's AlarmsOnlySnappedIn setting to
        /// decide the last query flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<ActiveUserView>> GetUsersOnlineStatus(string customerId, string userGroupIds, int startIndex, int count, string sortPorperty, DateTime updatedAfter, bool isDescending, bool loadImage = false) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<ActiveUserView>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<ActiveUserView>>();
            try {
                // Defaults to false when the setting is missing. bool.TryParse also sets it to
                // false when the stored value is not "true" or "false".
                bool onlyActivityInSnappedIn = false;
                // Convert.ToInt64 on customerId runs inside this call, so a non-numeric customer
                // id fails here before the group ids are read.
                System.Collections.Generic.IList<DbSetting> settings = _settingsRepository.GetSettingByKeys(Convert.ToInt64(customerId), -1L, string.Empty, SettingsEnum.AlarmsOnlySnappedIn.ToString());
                // Only the first returned setting is used. A null or empty result keeps the false
                // default.
                if(settings != null && settings.Count > 0) { 
                    bool.TryParse(settings[0].SettingsValue, out onlyActivityInSnappedIn);
                }

                // "3,7,12" becomes [3, 7, 12]. An empty string, a space-padded entry such as " 7",
                // or a trailing comma makes long.Parse throw. A null userGroupIds throws on Split.
                // Either way the catch reports OperationFailed.
                System.Collections.Generic.List<long> parsedUserGroupIds = userGroupIds.Split(',').ToArray().Select(long.Parse).ToList();
                // Arguments are positional. The literal true and onlyActivityInSnappedIn fill the
                // last two parameters, after loadImage.
                ret.ReturnValue = _userGroupRepository.GetAttachedUsersByEventLogUpdates
                    (parsedUserGroupIds, updatedAfter, startIndex, count, sortPorperty, isDescending, loadImage, true, onlyActivityInSnappedIn);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Pages through the period in whole days: startIndex shifts the start forward, and count
        /// caps the span.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeForPeriod(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>>();
            try {
                long lCustomerId = Convert.ToInt64(customerId);
                // userId, userGroupId and customerId are converted up front; taskId is converted
                // inline in the repository call.
                long lUserId = Convert.ToInt64(userId);
                long lUserGroupId = Convert.ToInt64(userGroupId);
                // Example: start on day D, startIndex 7, count 7 and end D+30. Start becomes D+7
                // and endCounted D+14. Because D+14 is earlier than end, end shrinks to D+14. With
                // end at D+10, end would stay at D+10.
                start = start.AddDays(startIndex);
                DateTime endCounted = start.AddDays(count);
                // The cap only ever narrows the range. An end already earlier than start+count is
                // kept as passed.
                if (endCounted < end) {
                    end = endCounted;
                }
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTime toAdjusted;
                DateTime fromAdjusted;
                // The paged bounds are aligned to the customer's day start only after the day
                // shifting above, so the shift is applied to the raw dates.
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out fromAdjusted, out toAdjusted);
                System.Collections.Generic.IList<TaskInstanceCalenderDayView> tivs =
                    _taskRepository.GetTaskInstancesRangeForPeriodByUser(lCustomerId, Convert.ToInt64(taskId), lUserId, lUserGroupId, fromAdjusted, toAdjusted, dayStartTime);
                ret.ReturnValue = tivs;
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Unpaged counterpart of GetTaskInstanceViewRangeForPeriod. It returns every task-instance
        /// day view in the adjusted period, optionally only errors. Unlike the paged version, it
        /// calls GetTaskInstancesRangeForPeriod rather than the ByUser variant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeAllForPeriod(string customerId, string taskId, string userId, string userGroupId, bool getOnlyErrors, DateTime start, DateTime end) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<TaskInstanceCalenderDayView>>();
            try {
                long lCustomerId = Convert.ToInt64(customerId);
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTime endAdjusted;
                DateTime startAdjusted;
                // Same alignment as the other range queries. The adjusted bounds and the raw
                // dayStartTime both go to the repository.
                Core.Util.DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out startAdjusted, out endAdjusted);
                System.Collections.Generic.IList<TaskInstanceCalenderDayView> tivs =
                    _taskRepository.GetTaskInstancesRangeForPeriod(lCustomerId, Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), getOnlyErrors, startAdjusted, endAdjusted, dayStartTime);
                ret.ReturnValue = tivs;
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Links the listed events to the task. eventIds is passed through unchanged. Code becomes
        /// Ok only when AttachEvents returns true; a false result leaves the fresh return value's
        /// Code in place.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachEventsToTask(string taskId, System.Collections.Generic.IList<long> eventIds) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                if (_taskRepository.AttachEvents(taskIdL, eventIds)) {
                    ret.Code = ReturnCode.Ok;
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Mirror of AttachEventsToTask using DetachEvents. Ok is reported only when the repository
        /// returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachEventsFromTask(string taskId, System.Collections.Generic.IList<long> eventIds) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                if (_taskRepository.DetachEvents(taskIdL, eventIds)) {
                    ret.Code = ReturnCode.Ok;
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Returns the events linked to the task as _taskRepository gives them, with Code Ok unless
        /// the id fails to parse or the repository throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<Event>> GetAttachedEventsToTask(string taskId) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<Event>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<Event>>();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                ret.ReturnValue = _taskRepository.GetAttachedEvents(taskIdL);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Makes the same _taskRepository.GetAttachedEvents call as GetAttachedEventsToTask, with
        /// no further selection here, so the list is whatever that call yields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<Event>> GetAttachedFirstAndLastEventsToTask(string taskId) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<Event>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<Event>>();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                ret.ReturnValue = _taskRepository.GetAttachedEvents(taskIdL);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Marked [Obsolete], so the compiler warns wherever it is called. It links user groups to
        /// the task and reports Ok only when AttachUserGroups returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue AttachUserGroupsToTask(string taskId, System.Collections.Generic.IList<long> userGroupIds) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                if (_taskRepository.AttachUserGroups(taskIdL, userGroupIds)) {
                    ret.Code = ReturnCode.Ok;
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Marked [Obsolete]. Unlinks the listed user groups from the task and reports Ok only when
        /// DetachUserGroups returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue DetachUserGroupsFromTask(string taskId, System.Collections.Generic.IList<long> userGroupIds) {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                if (_taskRepository.DetachUserGroups(taskIdL, userGroupIds)) {
                    ret.Code = ReturnCode.Ok;
                }
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }

        /// <summary>
        /// Marked [Obsolete]. Returns the user groups linked to the task as _taskRepository gives
        /// them, with Code Ok unless conversion or the query throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NCheckServiceReturnValue<System.Collections.Generic.IList<UserGroup>> GetAttachedUserGroupsToTask(string taskId) {
            NCheckServiceReturnValue<System.Collections.Generic.IList<UserGroup>> ret = new NCheckServiceReturnValue<System.Collections.Generic.IList<UserGroup>>();
            try {
                long taskIdL = Convert.ToInt64(taskId);
                ret.ReturnValue = _taskRepository.GetAttachedUserGroups(taskIdL);
                ret.Code = ReturnCode.Ok;
            } catch (Exception ex) {
                NLogger.GetLogger(ModuleName.Service).LogError(MethodBase.GetCurrentMethod().Name + ": Error");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                ret.Code = ReturnCode.OperationFailed;
            }
            return ret;
        }
    }
}
