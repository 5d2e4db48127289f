/*
 * Serves the administrator report calls and a password check as one part of
 * LocalAdministratorService. Every report method follows the same path. It reads the customer's
 * day-start value with GetDayStartTime, passes the requested start and end through
 * DateTimeUtil.GetAjustedDatesRangeOnDayBegin, converts the string ids with Convert.ToInt64, and
 * hands everything to _eventLoggingRepository or _taskRepository. List methods take startIndex and
 * count for paging, and each has a row-count twin with the same filters and no paging, so a caller
 * can get a total and then one page. Every method returns a wrapper whose Code is Ok or Error;
 * exceptions are logged and turned into Error, never rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Web;
using StructureMap;
using Module.Utility.Util;
using NCheck.Infastructure.Repositories;

using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Services;
using System.ServiceModel.Activation;
using System.Collections;
using NCheck.Core.Util;
using NCheck.Core;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Service
{
	public partial class LocalAdministratorService:
		IAdministratorService
	{

        /// <summary>
        /// Looks up the user by name and returns it only when the password matches, byte for byte,
        /// one of that user's web-admin-password identification records. Code is Ok whether or not
        /// the match succeeds, so callers must test ReturnValue, not Code, to tell an accepted
        /// login from a rejected one; Code is Error only when a call throws. NoInlining keeps this
        /// method as its own frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<User> UserValidation(string userName, byte[] password)
        {
            // The wrapper is created before the try so the catch can still set Error on it and
            // return it.
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
			try
			{
                User user = _userRepository.GetUserByUserName(userName);
                if (user == null)
                {
                    // Unknown user name: ReturnValue is set to null explicitly, and the method
                    // still reports Ok further down.
                    result.ReturnValue = null;
                }
                else
                {
                    // Fetches the user's records of type WebUiAdminPassword, with false as the
                    // second filter argument; ToList materialises the query once so the count
                    // check and the loop read the same list.
                    List<IdentificationRecord> recodList = _userRepository.GetIdentificationRecords(user.UserId, false, IdentificationType.WebUiAdminPassword).ToList();
                    // With no records the loop is skipped and ReturnValue is never assigned here,
                    // so the user is not returned even though it exists.
                    if (recodList.Count > 0)
                    {
                        foreach (IdentificationRecord record in recodList)
                        {
                            // SequenceEqual checks length and every byte in order, so a password
                            // that differs in one byte or is one byte longer does not match.
                            // Reaching this line with a null password throws
                            // ArgumentNullException, which the catch turns into Code Error.
                            if (password.SequenceEqual(record.IdentificationValue))
                            {
                                // The first matching record wins; break stops the loop so later
                                // records are not compared.
                                result.ReturnValue = user;
                                break;
                            }
                        }
                    }
                }


                // Set after the lookup, so Ok covers matched, rejected and unknown-user results
                // alike.
                result.Code = ReturnCode.Ok;
			}
			catch (Exception ex)
			{
				// Any failure, from the repository or from the comparison, is logged as an error
				// line plus the exception, and the method returns Error instead of rethrowing.
				NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				result.Code = ReturnCode.Error;
			}
			return result;
        }


        /// <summary>
        /// Returns one page of EventLogView rows for the customer, task, user and group filters
        /// inside the adjusted date range. startIndex and count go straight to the repository.
        /// GetLogReportWithLocationCount takes the same filters and returns the total, so both
        /// calls need identical arguments for the pages and the total to agree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<EventLogView>> GetLogReportWithLocation(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<EventLogView>> result = new NCheckServiceReturnValue<IList<EventLogView>>();
            try
            {
                // Both are filled by the adjustment call below; neither is read before it runs.
                DateTime localizedStartDateTime, localizedEndDateTime;
                // Must run before the range adjustment, which needs it. It takes the raw string
                // customerId, so it runs before any id conversion, and a failure here also ends in
                // the catch.
                DateTime dayStartTime = GetDayStartTime(customerId);
                // Shifts the requested start and end onto the day boundary given by dayStartTime.
                // The first out variable is passed first to the repository and the second passed
                // second; if either position changes, change both so the two bounds keep their
                // pairing.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Convert.ToInt64 turns a null id into 0 and throws FormatException on text such
                // as "abc" or OverflowException past the long range. Either exception lands in the
                // catch and yields Code Error with no ReturnValue set.
                result.ReturnValue = _eventLoggingRepository.GetLogReportWithLocation(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                // Reached only when the repository call returned without throwing.
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
			{
				// Every method in this file logs this same message resource, so the exception
				// logged next is what tells the failures apart.
				NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				result.Code = ReturnCode.Error;
			}
			return result;
        }
        /// <summary>
        /// Total-row twin of GetLogReportWithLocation: same date adjustment and id conversion, no
        /// paging arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetLogReportWithLocationCount(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Filters match the list call minus startIndex and count, so the value is a total
                // across all pages, not the size of one page.
                result.ReturnValue = _eventLoggingRepository.GetLogReportWithLocationCount(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Unlike the other list methods, this reads from _taskRepository and passes dayStartTime
        /// itself and a false flag, in addition to the adjusted bounds. Rows come back as
        /// EventLogViewWithFirstAndMatchingLastEvents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>> GetRawEventReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>> result = new NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // The boolean and dayStartTime sit between the ids and the paging values. The
                // count twin GetRawEventReportRowCountForUser passes neither, so a change to
                // either argument here has no counterpart there.
                result.ReturnValue = _taskRepository.GetEventLogViewRange(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), false, localizedEndDateTime, localizedStartDateTime, dayStartTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetRawEventReportForUser, also served by _taskRepository.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetRawEventReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Only ids and the two adjusted bounds are passed; there is no flag, day-start
                // value or paging argument.
                result.ReturnValue = _taskRepository.GetEventLogViewRangeCount(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // As in every method here, Error replaces Ok and ReturnValue keeps whatever the
                // new wrapper held.
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// One page of daily attendance rows for a single user, filtered by customer, task, user
        /// and group. GetDailyAttendanceReportRowCountForUser is its count twin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Argument order is customer, task, user, group, the two adjusted bounds, then
                // paging, matching the parameter order of this method.
                result.ReturnValue = _eventLoggingRepository.GetDailyAttendanceReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// One page of daily worksheet rows for a single user; same inputs as the attendance report
        /// but a different repository query and result type. GetDailyWorkSheetReportRowCountForUser
        /// gives the total.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> result = new NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Results come back already wrapped as UserWorkSheetDetailsViewDataWrapper; no
                // mapping is done here.
                result.ReturnValue = _eventLoggingRepository.GetDailyWorkSheetReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }


        /// <summary>
        /// Total-row twin of GetDailyAttendanceReportForUser, with the same filters and no paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Needs the same ids and start and end as the list call, or the page count
                // computed from it will not match the pages returned.
                result.ReturnValue = _eventLoggingRepository.GetDailyAttendanceReportRowCountForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetDailyWorkSheetReportForUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Same id order and bound order as the worksheet list call.
                result.ReturnValue = _eventLoggingRepository.GetDailyWorkSheetReportRowCountForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// All-users variant: no userId, and the parameter order is customer, group, task, with
        /// group before task, unlike the per-user methods. The repository receives them in that
        /// same order, so callers must not reuse the per-user argument order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // userGroupId is converted and passed before taskId, following the signature
                // above.
                result.ReturnValue = _eventLoggingRepository.GetDailyAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            // A converted group or task id of 0, from a null string, reaches the repository
            // unchanged; this method adds no check of its own.
            return result;
        }

        /// <summary>
        /// One page of worksheet rows across all users of the customer, filtered by group and task,
        /// with the same group-before-task order as GetDailyAttendanceReportForAllUsers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> result = new NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Paging values come last, after the two adjusted bounds.
                result.ReturnValue = _eventLoggingRepository.GetDailyWorkSheetReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetDailyAttendanceReportForAllUsers; same group-before-task order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Same filters as the paged call, without startIndex and count.
                result.ReturnValue = _eventLoggingRepository.GetDailyAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetDailyWorkSheetReportForAllUsers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Passes group, then task, then the adjusted bounds, in the order of the paged
                // call.
                result.ReturnValue = _eventLoggingRepository.GetDailyWorkSheetReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Weekly attendance for one user. This method does no weekly grouping itself; it passes
        /// the same single adjusted range as the daily methods, and the repository query decides
        /// how rows are formed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Same argument layout as the daily per-user attendance call, with only the
                // repository method differing.
                result.ReturnValue = _eventLoggingRepository.GetWeeklyAttendanceReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetWeeklyAttendanceReportForUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Counts use the same adjusted bounds, so a range that the adjustment moves onto
                // day boundaries is counted exactly as it is listed.
                result.ReturnValue = _eventLoggingRepository.GetWeeklyAttendanceReportRowCountForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Weekly attendance across all users, with the all-users parameter order of customer,
        /// group, task. GetWeeklyAttendanceReportRowCountForAllUsers gives the total.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Group precedes task here as well, matching the signature.
                result.ReturnValue = _eventLoggingRepository.GetWeeklyAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime, startIndex, count);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Total-row twin of GetWeeklyAttendanceReportForAllUsers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                DateTime localizedStartDateTime, localizedEndDateTime;
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out localizedEndDateTime, out localizedStartDateTime);

                // Same filters and bounds as the paged weekly call, without paging.
                result.ReturnValue = _eventLoggingRepository.GetWeeklyAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), localizedEndDateTime, localizedStartDateTime);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(SR.NCheckService.serviceCall_getTask);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // On any failure the count is not set and Code is Error, so callers must check
                // Code before reading ReturnValue.
                result.Code = ReturnCode.Error;
            }
            return result;
        }
    }
}
