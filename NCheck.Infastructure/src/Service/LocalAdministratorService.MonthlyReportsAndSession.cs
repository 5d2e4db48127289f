/*
 * Serves attendance, productivity, absentee, late check-in and late check-out reports, plus device
 * session setup, heartbeat and statistics calls, each wrapped in an NCheckServiceReturnValue that
 * carries a ReturnCode. Every report method follows the same path: it reads the customer's day
 * start time with GetDayStartTime, shifts the requested start and end through
 * DateTimeUtil.GetAjustedDatesRangeOnDayBegin, converts the string ids with Convert.ToInt64 and
 * passes them to _eventLoggingRepository. InitSession creates or reactivates a session in
 * _sessionsRepository, marks the device connected and registers the session with SessionHandler,
 * where PerformHeartBeat later looks it up by id. Exceptions raised inside each method body are
 * caught, logged, and turned into ReturnCode.OperationFailed instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using Module.Utility.Util;
using NCheck.Core.Util;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region IAdministratorService Members

        /// <summary>
        /// NoInlining keeps each of these service methods as its own stack frame, so logged
        /// exception traces name it. This method returns one page of a user's monthly attendance
        /// rows: startIndex and count are passed unchanged to the repository, which does the
        /// paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            // The response is built before the try block so the catch handler can still set a
            // failure code on it. ReturnValue stays unset when the call fails.
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                // The day start time is looked up for each request, so a change to the customer's
                // setting applies to the next report without a restart.
                DateTime dayStartTime = GetDayStartTime(customerId);
                // The helper fills the end value first and the start value second, and the
                // repository call below takes them in that same order. Keep both orders together
                // if either signature changes.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // Convert.ToInt64 turns "42" into 42 and a null id into 0. A non-numeric id such
                // as "abc" throws FormatException, which the catch below turns into
                // OperationFailed.
                response.ReturnValue = _eventLoggingRepository.GetMonthlyAttendanceReportForUser(Convert.ToInt64(customerId), 
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), 
                    endAdjusted, startAjusted, startIndex, count);

                // Ok is set only after the repository call returns, so a thrown exception never
                // leaves a success code on the response.
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The logged label is a fixed string and is not taken from the method name, so
                // search the logs by this exact text.
                NLogger.GetLogger(ModuleName.Service).LogError("GetAttendanceReportForUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Returns the total number of rows for the same filters as
        /// GetMonthlyAttendanceReportForUser, so a client can work out the page count for that
        /// method's startIndex and count. For example, 45 rows at 20 per page gives three pages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                // The range must be adjusted with the same day start as the paged query, or the
                // count and the rows could cover different windows.
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // No paging arguments are sent here, because the result is the full row count for
                // the filter.
                response.ReturnValue = _eventLoggingRepository.GetMonthlyAttendanceReportRowCountForUser(Convert.ToInt64(customerId),
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId),
                    endAdjusted, startAjusted);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // This label is what identifies this method's failures in the log.
                NLogger.GetLogger(ModuleName.Service).LogError("GetMonthlyAttendanceReportRowCountForUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Group-wide version of the monthly report. Its parameters come in the order userGroupId,
        /// then taskId, which differs from the per-user methods where taskId comes first, so check
        /// the order at each call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                // Both the report and its count call GetDayStartTime again rather than sharing a
                // cached value between them.
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // The ids are sent to the repository in the same group-then-task order as this
                // method's own parameters.
                response.ReturnValue = _eventLoggingRepository.GetMonthlyAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad id string or a repository error, ends here with the
                // exception detail logged after the label.
                NLogger.GetLogger(ModuleName.Service).LogError("GetAttendanceReportForAllUsers");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Row count matching GetMonthlyAttendanceReportForAllUsers, built on the same adjusted
        /// range so the paging totals line up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // The count takes no startIndex or count, so it covers every row for the group and
                // task in the range.
                response.ReturnValue = _eventLoggingRepository.GetMonthlyAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("GetMonthlyAttendanceReportRowCountForAllUsers");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        
        /// <summary>
        /// Custom-range attendance report for one user. Apart from the info log below, it follows
        /// the same path as the monthly version, calling the repository's custom query with the
        /// adjusted range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                // Logs the raw start and end before adjustment, which makes it possible to compare
                // what the client sent with what was queried.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(String.Format("GetCustomAttendanceReportForUser  start: {0} end:  {1}", start, end));
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // Only the ids and the adjusted range go to this repository call.
                response.ReturnValue = _eventLoggingRepository.GetCustomAttendanceReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId),
                    Convert.ToInt64(userId), Convert.ToInt64(userGroupId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The failure label is a fixed string, shared in text with other methods in this
                // file.
                NLogger.GetLogger(ModuleName.Service).LogError("GetAttendanceReportForUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Row count for the custom per-user report, computed over the same adjusted range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // Arguments follow the per-user order: customer, task, user, group, then the end
                // and start values from the helper.
                response.ReturnValue = _eventLoggingRepository.GetCustomAttendanceReportRowCountForUser(Convert.ToInt64(customerId),
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId),
                    endAdjusted, startAjusted);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // As in the other handlers, the failure code replaces Ok only when an exception
                // escapes the try block.
                NLogger.GetLogger(ModuleName.Service).LogError("GetMonthlyAttendanceReportRowCountForUser");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Custom-range report for every user in a group, paged through startIndex and count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // The group id comes before the task id, matching this method's parameter order.
                response.ReturnValue = _eventLoggingRepository.GetCustomAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The log text here is the same as in the monthly group-wide report's handler.
                NLogger.GetLogger(ModuleName.Service).LogError("GetAttendanceReportForAllUsers");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Row count for the custom group-wide report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                // Count calls send no paging arguments, so the result is the full total for the
                // range.
                response.ReturnValue = _eventLoggingRepository.GetCustomAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Failures are logged with a fixed label and the full exception.
                NLogger.GetLogger(ModuleName.Service).LogError("GetMonthlyAttendanceReportRowCountForAllUsers");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Per-user productivity report. earlyArrivalMax, lateDepartureMax, isFlexibleHour and
        /// averageBy are passed through unchanged, so any checks on their ranges happen only in the
        /// repository.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserProductivityDetailsView>> GetProductivityReport(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count, long earlyArrivalMax, long lateDepartureMax, bool isFlexibleHour, int averageBy)
        {
            NCheckServiceReturnValue<IList<UserProductivityDetailsView>> response = new NCheckServiceReturnValue<IList<UserProductivityDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                // The range is adjusted on the customer's day start before being combined with the
                // arrival and departure limits.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                // Paging arguments come after isFlexibleHour and before averageBy in this
                // repository call, which differs from the parameter order of this method.
                response.ReturnValue = _eventLoggingRepository.GetProductivityReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId),
                    Convert.ToInt64(userId), Convert.ToInt64(userGroupId), earlyArrivalMax, lateDepartureMax, endAdjusted, startAjusted, isFlexibleHour, startIndex, count, averageBy);

                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Productivity failures are logged under this label.
                NLogger.GetLogger(ModuleName.Service).LogError("GetProductivityReport");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Absentee report. Its id order is customer, user, group, task, which differs from the
        /// attendance methods, where task comes before user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportAbsenteeView>> GetAbsenteeReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportAbsenteeView>> response = new NCheckServiceReturnValue<IList<ReportAbsenteeView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                // The adjusted range decides which days are checked for absence.
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                // Ids are sent in this method's own parameter order, followed by the end and start
                // values and then the paging arguments.
                response.ReturnValue = _eventLoggingRepository.GetAbsenteeReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // The label differs from the method name, so use this text when searching the
                // logs.
                NLogger.GetLogger(ModuleName.Service).LogError("GetAbsenceReport");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Late check-out report, with the same id order and paging as the absentee report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportLateCheckoutView>> GetLateCheckoutReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportLateCheckoutView>> response = new NCheckServiceReturnValue<IList<ReportLateCheckoutView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                // The repository receives the adjusted end and start values from the helper above.
                response.ReturnValue = _eventLoggingRepository.GetLateCheckoutReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Any failure leaves ReturnValue unset and the code set to OperationFailed.
                NLogger.GetLogger(ModuleName.Service).LogError("GetLateCheckoutReport");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Late check-in report, with the same shape as the late check-out report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportLateCheckinView>> GetLateCheckinReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportLateCheckinView>> response = new NCheckServiceReturnValue<IList<ReportLateCheckinView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                // The paging arguments startIndex and count are forwarded unchanged.
                response.ReturnValue = _eventLoggingRepository.GetLateCheckinReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Failures are logged under this method's name.
                NLogger.GetLogger(ModuleName.Service).LogError("GetLateCheckinReport");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Opens or reactivates the session for a device. A reply is Accepted only when the
        /// customer exists, the device status is Active, and the session was either added or
        /// reactivated in the repository.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> InitSession(InitRequest request)
        {
            // The reply starts out rejected, with SessionId "0" and Status Error. Every path that
            // does not reach the accepted branch returns those values.
            NCheckServiceReturnValue<InitReply> response = new NCheckServiceReturnValue<InitReply>();
            response.ReturnValue = new InitReply();
            response.ReturnValue.SessionId = "0";
            response.ReturnValue.Status = InitReplyStatus.Error;
            try
            {
                // The customer id is parsed once for the lookup and parsed again when it is stored
                // on a new session.
                long customerId = Convert.ToInt64(request.CustomerId);
                Customer customer = _customerRepository.GetCustomer(customerId);
                if (customer != null)
                {
                    Device device = _deviceRepository.GetDevice(Convert.ToInt64(request.DeviceId));
                    // A device that is not Active skips everything below. The reply stays Error,
                    // and Code keeps the value the response object started with.
                    if (device.Status == DeviceStatus.Active)
                    {
                        // Sessions are looked up by device id, so a device that connects again
                        // reuses its existing session row and does not get a new one.
                        var session = _sessionsRepository.GetSessionByClientId(Convert.ToInt64(request.DeviceId));
                        bool sessionStatus = false;
                        long sessionId;
                        if (session == null)
                        {
                            // A new session is built only when the device has none. Its SessionId
                            // is assigned from the repository's out value once AddSession
                            // succeeds.
                            session = new Session();
                            session.CustomerId = Convert.ToInt64(request.CustomerId);
                            session.DeviceId = device.DeviceId;
                            session.StartTime = DateTime.Now;
                            session.TimeStamp = DateTime.Now;
                            // If AddSession returns false, sessionStatus stays false and the reply
                            // stays rejected.
                            if (_sessionsRepository.AddSession(session, out sessionId))
                            {
                                session.SessionId = sessionId;
                                sessionStatus = true;
                            }
                        }
                        else
                        {
                            // On reactivation the existing id is kept. StartTime and TimeStamp
                            // change only on this in-memory object, and SetActivatedStatus sends
                            // just the id and the flag to the repository.
                            sessionId = session.SessionId;
                            session.StartTime = DateTime.Now;
                            session.TimeStamp = DateTime.Now;
                            if (_sessionsRepository.SetActivatedStatus(session.SessionId, true))
                            {
                                sessionStatus = true;
                            }
                        }
                        //update device with connected status                       
                        if (sessionStatus)
                        {
                            // The device is marked connected only after the session is stored or
                            // reactivated, so a failed session write never flags it as connected.
                            _deviceRepository.SetDeviceConnected(Convert.ToInt64(request.DeviceId), true);

                            // The session id goes back to the client as a string, and the client
                            // sends it back on heartbeats, where it is parsed with
                            // Convert.ToInt64.
                            response.ReturnValue.SessionId = sessionId.ToString();
                            response.ReturnValue.Status = InitReplyStatus.Accepted;
                            // The client is given the heartbeat interval that SessionHandler uses,
                            // in milliseconds.
                            response.ReturnValue.HeartBeatInterval = SessionHandler.HeartBeatIntervalInMilliseconds;
                            response.Code = ReturnCode.Ok;
                            //add session
                            SessionHandler.AddSession(session);
                        }
                    }
                }
                else
                {
                    // An unknown customer is reported as InvalidSession, and the reply keeps its
                    // Error defaults.
                    response.Code = ReturnCode.InvalidSession;
                }
            }
            catch (Exception ex)
            {
                // Unlike the report methods, this handler passes the exception together with the
                // label in a single log call.
                NLogger.GetLogger(ModuleName.Service).LogError("InitSession", ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }
        /// <summary>
        /// Handles a periodic heartbeat. In this file InitSession is the code that places sessions
        /// into SessionHandler, so a heartbeat whose id was never initialised finds nothing and is
        /// answered with InvalidSession.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> PerformHeartBeat(StatusRequest request)
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                // A non-numeric session id throws here and ends in OperationFailed, not in
                // InvalidSession.
                long sessionId = Convert.ToInt64(request.SessionId);

                Session session = null;
                // The session is fetched from SessionHandler's in-memory store by id, not from the
                // database.
                session = SessionHandler.GetAndRemoveSession(sessionId); //remove session
                if (session != null)
                {
                    // TimeStamp and IsActive are updated on the fetched object before it is
                    // written, so the stored row records this heartbeat.
                    session.TimeStamp = DateTime.Now;
                    session.IsActive = true;
                    //update the database with session
                    response.ReturnValue = _sessionsRepository.UpdateSession(session, request);
                    response.Code = ReturnCode.Ok;
                }
                else
                {
                    // An empty StatusReply is returned so the client receives a reply object
                    // together with the InvalidSession code.
                    response.ReturnValue = new StatusReply();
                    response.Code = ReturnCode.InvalidSession;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("PerformHeartBeat", ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Returns user statistics straight from _sessionsRepository, packed into the same
        /// StatusReply type as the heartbeat.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetUserStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                // No filters or parameters are sent, so the repository decides the scope of the
                // statistics.
                response.ReturnValue = _sessionsRepository.GetUserStats();
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // On failure ReturnValue stays unset and only the code reports the error.
                NLogger.GetLogger(ModuleName.Service).LogError("GetUserStats", ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }
        /// <summary>
        /// Device statistics, taken from the session repository in the same way as the user
        /// statistics.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetDeviceStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                response.ReturnValue = _sessionsRepository.GetDeviceStats();
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Failures are logged with the method label and the exception.
                NLogger.GetLogger(ModuleName.Service).LogError("GetDeviceStats", ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }

        /// <summary>
        /// Peripheral statistics, handled in the same way as the two statistics methods above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetPeripheralStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                response.ReturnValue = _sessionsRepository.GetPeripheralStats();
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as OperationFailed, with no StatusReply set.
                NLogger.GetLogger(ModuleName.Service).LogError("GetPeripheralStats", ex);
                response.Code = ReturnCode.OperationFailed;
            }
            return response;
        }
        #endregion
    }
}
