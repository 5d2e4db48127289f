/*
 * Forwards attendance, device and report queries to a remote service through the shared _channel,
 * with one wrapper method per remote operation and identical plumbing in each. Every method opens
 * an OperationContextScope on the channel, takes the reader side of _channelLock within
 * _channelLockTimeout, runs ValidateChannel, adds a Basic Authorization header built from _uname
 * and _pwd, and then calls the matching channel operation with its arguments unchanged. The lock
 * is released in a finally block before the scope closes, and any exception is caught and passed
 * to HandleException along with the result object. Each paged list query, which takes startIndex
 * and count, has a partner method that returns an NCheckServiceReturnValueInt total for the same
 * filters without paging.
 */
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using System;
using System.Collections.Generic;
using log4net;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Asks the service whether deviceId is linked to userId, and returns the answer inside
        /// NCheckServiceReturnValueBool. Every later method in this file repeats the steps below
        /// and differs only in its result type and in the channel operation it calls.
        /// </summary>
        public NCheckServiceReturnValueBool IsPersonnelDeviceAttachedToUser(string userId, string deviceId)
        {
            // Created before the try so the catch block always has an object to hand to
            // HandleException, and the method has something to return when the remote call never
            // completes. It is replaced by the channel's own return value only when the call
            // succeeds.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();

            try
            {
                // The scope makes a fresh OperationContext current for this channel on this
                // thread. WebOperationContext.Current reads from that context, so the header set
                // below attaches to this one outgoing request and is discarded when the scope is
                // disposed. Without the scope there would be no per-call context to carry the
                // header.
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    // Acquired outside the inner try so that if acquisition fails or times out
                    // after _channelLockTimeout, the finally block is not entered and no release
                    // is attempted. The failure still reaches the outer catch. Taking the reader
                    // side lets several calls use _channel at once while excluding code that takes
                    // the writer side.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        // Runs while the lock is held, so its check of _channel and the remote
                        // call that follows see the same channel.
                        ValidateChannel();

                        // Builds standard HTTP Basic credentials by encoding "user:password" as
                        // UTF-8 and then as Base64. For example, _uname "ab" and _pwd "cd" give
                        // "ab:cd", then the bytes 61 62 3A 63 64, then the header value "Basic
                        // YWI6Y2Q=". The value is rebuilt from the current field values on every
                        // call.
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        // Arguments go through unchanged; this method does no check of empty or
                        // null ids before the request is sent.
                        result = _channel.IsPersonnelDeviceAttachedToUser(userId, deviceId);
                    }
                    finally
                    {
                        // The lock is released only while this thread still holds it. That way the
                        // finally block cannot fail on an unheld lock and replace the exception
                        // that came from ValidateChannel or the remote call.
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                // Catches failures from the scope, the lock, ValidateChannel, the header building
                // and the remote call alike. When the remote call threw, result is still the
                // default object created at the top of the method, and that object is what
                // HandleException receives.
                HandleException(exp, result);
            }

            // The caller receives either the service's reply or the default object as
            // HandleException left it.
            return result;
        }
        
        /// <summary>
        /// Sends a user id, a device id and a biometric string to the service to record attendance.
        /// The biometric string is forwarded as given, with no encoding or size check in this
        /// method. The outcome comes back in NCheckServiceReturnValueBool through the same scope,
        /// lock and header sequence as above.
        /// </summary>
        public NCheckServiceReturnValueBool MarkAttendanceFromDevice(string userId, string deviceId, string biometric)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.MarkAttendanceFromDevice(userId, deviceId, biometric);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns one page of event log rows for the given customer, task, user, group and date
        /// range. startIndex and count are forwarded untouched, so whatever paging rule the service
        /// applies is the only one. Neither method checks start and end, and an end earlier than
        /// start is sent as is. GetLogReportWithLocationCount takes the same six filters and
        /// supplies the total.
        /// </summary>
        public NCheckServiceReturnValue<IList<EventLogView>> GetLogReportWithLocation(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<EventLogView>> result = new NCheckServiceReturnValue<IList<EventLogView>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        // The order here is customerId, taskId, userId, userGroupId. The all-users
                        // methods further down use customerId, userGroupId, taskId instead.
                        // Because every one of these is a string, swapping them still compiles and
                        // silently changes the query.
                        result = _channel.GetLogReportWithLocation(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Gives the row total for the same filters as GetLogReportWithLocation, without startIndex
        /// and count. Pass identical filter values so the total matches the pages fetched.
        /// </summary>
        public NCheckServiceReturnValueInt GetLogReportWithLocationCount(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        // Count methods send the same header as their list partners, so both
                        // halves of a paged query authenticate with one credential pair.
                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetLogReportWithLocationCount(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Fetches a page of raw events for one user, each row typed as
        /// EventLogViewWithFirstAndMatchingLastEvents, and GetRawEventReportRowCountForUser is its
        /// count partner. The plumbing is copied rather than shared, so any change to locking or
        /// authentication must be repeated in every method here.
        /// </summary>
        public NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>> GetRawEventReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>> result = new NCheckServiceReturnValue<IList<EventLogViewWithFirstAndMatchingLastEvents>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetRawEventReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total row count for GetRawEventReportForUser with the same six filters and
        /// the same parameter order.
        /// </summary>
        public NCheckServiceReturnValueInt GetRawEventReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetRawEventReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns daily attendance rows for one user as UserWorkingDetailsView. The weekly and
        /// all-users attendance methods return the same element type, so callers can handle rows
        /// from all of them the same way.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyAttendanceReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns worksheet rows wrapped in UserWorkSheetDetailsViewDataWrapper rather than a
        /// plain view type. Its total comes from GetDailyWorkSheetReportRowCountForUser.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> result = new NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyWorkSheetReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total for GetDailyAttendanceReportForUser. It keeps the per-user order of
        /// customerId, taskId, userId, userGroupId.
        /// </summary>
        public NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyAttendanceReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total for GetDailyWorkSheetReportForUser with the same per-user filter order
        /// and date range.
        /// </summary>
        public NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyWorkSheetReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Covers the users of userGroupId for the customer instead of a single userId, so there is
        /// no userId parameter. It takes seven arguments, with the group before the task.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetDailyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        // The arguments are forwarded in the same group-before-task order the
                        // method received them in. Reordering these strings would not be caught by
                        // the compiler.
                        result = _channel.GetDailyAttendanceReportForAllUsers(customerId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the all-users worksheet page in UserWorkSheetDetailsViewDataWrapper rows, with
        /// the same group-before-task argument order as GetDailyAttendanceReportForAllUsers.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> GetDailyWorkSheetReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>> result = new NCheckServiceReturnValue<IList<UserWorkSheetDetailsViewDataWrapper>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyWorkSheetReportForAllUsers(customerId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total for GetDailyAttendanceReportForAllUsers. It takes five filters and no
        /// paging arguments.
        /// </summary>
        public NCheckServiceReturnValueInt GetDailyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyAttendanceReportRowCountForAllUsers(customerId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total for GetDailyWorkSheetReportForAllUsers, keeping the all-users argument
        /// order.
        /// </summary>
        public NCheckServiceReturnValueInt GetDailyWorkSheetReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetDailyWorkSheetReportRowCountForAllUsers(customerId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns weekly attendance for one user over start to end. It uses the same parameter
        /// order as the daily per-user methods and the same UserWorkingDetailsView rows.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetWeeklyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> result = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetWeeklyAttendanceReportForUser(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the total for GetWeeklyAttendanceReportForUser with identical filters. If the
        /// call fails, the caller gets the default NCheckServiceReturnValueInt after
        /// HandleException, not a reply from the service.
        /// </summary>
        public NCheckServiceReturnValueInt GetWeeklyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));

                        result = _channel.GetWeeklyAttendanceReportRowCountForUser(customerId, taskId, userId, userGroupId, start, end);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException(exp, result);
            }

            // Reached only after the reader lock has been released and the scope disposed, so this
            // method holds neither once the caller has the value.
            return result;
        }
    }
}
