/*
 * Client-side calls to the administrator service. They cover paged attendance reports over weekly,
 * monthly and custom date ranges, the matching row counts, and session start, heartbeat, test
 * email, self-enrollment and user verification. Every method follows one pattern: build an empty
 * result, open an operation context scope on the shared _channel, and take _channelLock in reader
 * mode with _channelLockTimeout. It then calls ValidateChannel, attaches a Basic Authorization
 * header built from _uname and _pwd, forwards its arguments unchanged to the same-named channel
 * operation, and releases the lock. Exceptions on that path go to HandleException along with the
 * result object, which is then returned instead of letting the exception escape.
 */
using NCheck.Core.Services;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.CompilerServices;
using System.ServiceModel.Web;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Requests one page of the weekly attendance report for every user who matches the
        /// customer, user group and task filters between start and end. The page is count rows from
        /// startIndex. The proxy checks no ranges, no page bounds and no nulls, so the values reach
        /// the server exactly as given. NoInlining keeps this method as its own stack frame rather
        /// than letting the JIT fold it into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            // Created before the try so that the catch always has an object to hand to
            // HandleException, and the method has something to return when the channel call never
            // assigns one.
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> toReturn = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                // The outgoing HTTP headers set below belong to this scope and apply only to the
                // call made inside it. Setting them outside the scope would leave them off the
                // request. The cast throws if _channel does not implement IContextChannel, and
                // the catch below turns that into an error result.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    // Reader mode lets several proxy calls use the channel at the same time, while
                    // excluding code that holds the lock for writing. If the lock is not granted
                    // within the timeout, the resulting exception lands in the catch below and no
                    // request is sent.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Runs only once the lock is held, so nothing that takes the lock for
                        // writing can change the channel between this check and the call below. It
                        // sits inside the inner try, so a failure here still releases the lock.
                        ValidateChannel();
                        // The Basic credential is Base64 of the UTF-8 bytes of
                        // "_uname:_pwd". For example, name "a" and password "b" give
                        // "a:b", then bytes 61 3A 62, then "Basic YTpi". A colon inside the name
                        // would shift where the server splits the pair. The header is rebuilt on
                        // every call because each scope starts with empty headers.
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // The channel's reply replaces the empty result, so on success the caller
                        // gets exactly what the service returned.
                        toReturn = _channel.GetWeeklyAttendanceReportForAllUsers(customerId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        // The guard keeps the finally from releasing a lock that AcquireReaderLock
                        // never granted, as when it timed out. The release also happens before the
                        // using block disposes the scope.
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                // HandleException receives the result object as it stands, which is the empty one
                // from the top unless the channel call had already returned. Whatever it records
                // on that object is what the caller sees from the return below.
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Returns the total row count for the same filters as the weekly all-users report, in the
        /// same order, without startIndex and count. A caller can divide this total by its page
        /// size to know how many page requests to make.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt toReturn = new NCheckServiceReturnValueInt();

            try
            {
                // Each call gets its own scope, so the Authorization header set inside it cannot
                // leak into another call running at the same time on the shared channel.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // The count arrives wrapped in its own return type. On failure the caller
                        // gets the object created at the top, after HandleException has seen it.
                        toReturn = _channel.GetWeeklyAttendanceReportRowCountForAllUsers(customerId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Requests a page of the monthly report for one user. The parameter order here is
        /// customerId, taskId, userId, userGroupId, while the all-users methods take customerId,
        /// userGroupId, taskId. All of these are strings, so a swapped argument still compiles and
        /// reaches the server unnoticed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> toReturn = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // The arguments keep the per-user order given in the signature. Reordering
                        // them here would send task and group identifiers in each other's place.
                        toReturn = _channel.GetMonthlyAttendanceReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Row count for the monthly per-user report. It takes the same filters in the same
        /// per-user order, minus paging, so it can be paired with the page call above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt toReturn = new NCheckServiceReturnValueInt();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Validation happens before the header is written, so an invalid channel
                        // never has credentials attached to a pending request.
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        toReturn = _channel.GetMonthlyAttendanceReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Requests a page of the monthly report for all users in the group and task. Its
        /// parameters follow the all-users order: customerId, userGroupId, taskId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> toReturn = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // startIndex and count pass through untouched. Zero, negative or oversized
                        // values are left for the service to accept or reject.
                        toReturn = _channel.GetMonthlyAttendanceReportForAllUsers(customerId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Row count for the monthly all-users report. It uses the same filters in the same order
        /// as the page call above, without paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt toReturn = new NCheckServiceReturnValueInt();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        toReturn = _channel.GetMonthlyAttendanceReportRowCountForAllUsers(customerId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Uses the same forwarding as the monthly per-user call but routes to the channel's custom
        /// report operation. Every report method in this class treats start and end identically, so
        /// any weekly, monthly or custom meaning of the range is applied on the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> toReturn = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // start and end are sent as given. The proxy does not check that start
                        // precedes end or convert either value's DateTimeKind.
                        toReturn = _channel.GetCustomAttendanceReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Row count for the custom per-user report, with the per-user parameter order and no
        /// paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt toReturn = new NCheckServiceReturnValueInt();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // A failure here leaves the result as the empty object from the top, which
                        // then goes through HandleException.
                        toReturn = _channel.GetCustomAttendanceReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Requests a page of the custom report for all users, with the all-users parameter order
        /// followed by paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> toReturn = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        // This call and the count call below use the same filter order, so a
                        // caller can pass the same values to both.
                        toReturn = _channel.GetCustomAttendanceReportForAllUsers(customerId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Row count for the custom all-users report. Like every other count method here, it
        /// returns the integer result type rather than a list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt toReturn = new NCheckServiceReturnValueInt();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));

                        toReturn = _channel.GetCustomAttendanceReportRowCountForAllUsers(customerId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        #region IAdministratorService Members

        /// <summary>
        /// Session start uses the same stored _uname and _pwd credential as every other call. The
        /// request object is forwarded without inspection, so a null request is passed to the
        /// channel as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> InitSession(InitRequest request)
        {
            NCheckServiceReturnValue<InitReply> toReturn = new NCheckServiceReturnValue<InitReply>();

            try
            {
                // The scope is opened on the same shared channel as the report calls. Session
                // start gets no separate connection or lock.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // The reply object from the channel becomes the result as a whole. Nothing
                        // from it is stored on the proxy here.
                        toReturn = _channel.InitSession(request);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Each heartbeat opens a new scope, waits for the reader lock and rebuilds the header like
        /// any other call. A heartbeat can therefore be held up for as long as _channelLockTimeout
        /// while the lock is held for writing elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> PerformHeartBeat(StatusRequest request)
        {
            NCheckServiceReturnValue<StatusReply> toReturn = new NCheckServiceReturnValue<StatusReply>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // The status request and reply pass through unchanged. A failed heartbeat
                        // reaches the caller only through the returned result, not as an
                        // exception.
                        toReturn = _channel.PerformHeartBeat(request);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Forwards the SMTP settings exactly as given, including smtpPort as a string, the SMTP
        /// login and password, the two addresses and enableSsl. The proxy neither parses the port
        /// nor checks the addresses, so a malformed value shows up only in whatever the service
        /// returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool SendTestEmail(string customerId, string smtpAddress, string smtpPort, string smtpLoginName, string smtpPassword, string fromAddress, string toAddress, bool enableSsl)
        {
            NCheckServiceReturnValueBool toReturn = new NCheckServiceReturnValueBool();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // The boolean outcome comes back in its own return type. On any exception
                        // on the way, the caller gets the object created at the top.
                        toReturn = _channel.SendTestEmail(customerId, smtpAddress, smtpPort, smtpLoginName, smtpPassword, fromAddress, toAddress, enableSsl);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Forwards an enrollment attempt: device identifiers, the timestamp, the known user data,
        /// the list of identification type/value pairs, and the location as latitude, longitude and
        /// address strings. Unlike SelfEnrollWithIdType and VerifyUser, it has neither an idType
        /// nor a locAlt parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<TaskEnrollEventData> SelfEnroll(string customerId, string deviceId, string deviceCode, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address)
        {
            NCheckServiceReturnValue<TaskEnrollEventData> toReturn = new NCheckServiceReturnValue<TaskEnrollEventData>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // The idData list and the User object are handed to the channel as they
                        // are. Nothing here copies, filters or checks them for null or duplicates.
                        toReturn = _channel.SelfEnroll(customerId, deviceId, deviceCode, timeStamp, knownUserData, idData, locLat, locLon, address);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Takes the SelfEnroll arguments plus idType, which comes just before idData, and locAlt,
        /// which comes last, after address. The channel call uses the same order, so new arguments
        /// must be placed to match both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<TaskEnrollEventData> SelfEnrollWithIdType(string customerId, string deviceId, string deviceCode, DateTime timeStamp, User knownUserData, IdentificationType idType, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address, string locAlt)
        {
            NCheckServiceReturnValue<TaskEnrollEventData> toReturn = new NCheckServiceReturnValue<TaskEnrollEventData>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // Latitude, longitude and altitude all travel as strings, so this proxy
                        // does no numeric parsing or range check on the location.
                        toReturn = _channel.SelfEnrollWithIdType(customerId, deviceId, deviceCode, timeStamp, knownUserData, idType, idData, locLat, locLon, address, locAlt);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        /// <summary>
        /// Takes the SelfEnroll argument set plus userId, which comes right after deviceCode, and
        /// locAlt at the end. It returns the same TaskEnrollEventData result type as the two
        /// enrollment calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<TaskEnrollEventData> VerifyUser(string customerId, string deviceId, string deviceCode, string userId, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData, string locLat, string locLon, string address, string locAlt)
        {
            NCheckServiceReturnValue<TaskEnrollEventData> toReturn = new NCheckServiceReturnValue<TaskEnrollEventData>();

            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                        string.Format("Basic {0}",
                        Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(
                        string.Format("{0}:{1}", _uname, _pwd))));
                        // The userId argument sits between deviceCode and timeStamp, both here and
                        // in the signature. Since all four leading arguments are strings, their
                        // order must be kept exactly.
                        toReturn = _channel.VerifyUser(customerId, deviceId, deviceCode, userId, timeStamp, knownUserData, idData, locLat, locLon, address, locAlt);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld) { _channelLock.ReleaseReaderLock(); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from verification take the same path as every other method:
                // HandleException receives the result object, and that object is returned below.
                HandleException(ex, toReturn);
            }

            return toReturn;
        }

        #endregion
    }
}
