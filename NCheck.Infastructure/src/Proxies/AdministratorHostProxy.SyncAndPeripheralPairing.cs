/*
 * Forwards administrator-service operations to the channel held in _channel: event log sync,
 * offline id, role-based login, user and modality matching, error modalities, user import,
 * work-end settings, task start times, identification records, raw event logs, peripheral pairing
 * and device connection state. Every method follows one sequence: create a default result, open an
 * OperationContextScope on _channel, take a reader lock on _channelLock, call ValidateChannel,
 * attach a header built from _uname and _pwd, then delegate to the same-named channel operation.
 * The lock is released in a finally block. Any exception goes to HandleException with the current
 * result, which is then returned. UserGroupRoleBasedLogin is the only method that writes shared
 * state: it can replace _uname and _pwd, and that changes the header sent by every later call.
 */
#region Includes
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
#endregion

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Sends offline event log records for one device and returns the single SyncEventData the
        /// service produces. NoInlining keeps this method as its own stack frame rather than
        /// letting the JIT merge it into callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<SyncEventData> SyncEventLogs(String customerId,
            String deviceId, String deviceCode, string dbGuid, IList<OfflineEventLogData> records)
        {
            // The result exists before the try, so HandleException always has an object to fill
            // when anything below throws. When the call succeeds, the channel's reply replaces
            // this default instance.
            NCheckServiceReturnValue<SyncEventData> result = new NCheckServiceReturnValue<SyncEventData>();
            try
            {
                // The scope makes WebOperationContext.Current refer to a context bound to
                // _channel, so the header set below applies to this call's outgoing request.
                // Disposing the scope at the end of the using block restores the previous context,
                // so the header does not leak into unrelated calls.
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    // The reader lock lets many proxy calls share _channel at the same time while
                    // excluding any writer of _channelLock. If it cannot be obtained within
                    // _channelLockTimeout, the resulting exception skips the inner try and is
                    // handled by the outer catch.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Validation runs after the lock is taken, so the check and the call below
                        // use the same channel instance.
                        ValidateChannel();
                        // The header name and format strings come from the string table. The value
                        // embeds the Base64 of the UTF-8 bytes of _uname and _pwd formatted
                        // together. Both fields are read now, on each call, so a change made by
                        // UserGroupRoleBasedLogin takes effect on the next request.
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The channel's reply is returned as is; this proxy does not inspect or
                        // adjust the sync result.
                        result = _channel.SyncEventLogs(customerId, deviceId, deviceCode, dbGuid, records);
                    }
                    finally
                    {
                        // The held check means release is attempted only when this thread actually
                        // owns a reader lock, so the finally block cannot add its own exception on
                        // top of one already propagating.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // HandleException receives whatever result holds at the moment of failure: the
                // default instance if the channel call never returned.
                HandleException(ex, result);
            }
            // The same object is returned on both paths, so callers inspect its Code instead of
            // catching exceptions from this method.
            return result;
        }

        /// <summary>
        /// Takes the same inputs as SyncEventLogs, but the service answers with one SyncEventData
        /// per processed batch or record, collected in a list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<SyncEventData>> SyncOfflineEventLogs(String customerId,
            String deviceId, String deviceCode, string dbGuid, IList<OfflineEventLogData> records)
        {
            // The default list-typed result is what callers get back if the lock, validation or
            // channel call fails.
            NCheckServiceReturnValue<List<SyncEventData>> result = new NCheckServiceReturnValue<List<SyncEventData>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The records list is forwarded unchanged; neither emptiness nor null is
                        // checked here, so the service decides how to treat them.
                        result = _channel.SyncOfflineEventLogs(customerId, deviceId, deviceCode, dbGuid, records);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are funnelled through the shared handler exactly as in the other
                // operations.
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Asks the service to record a database guid as the offline id of a device. The header is
        /// built from the current _uname and _pwd, which UserGroupRoleBasedLogin may have replaced
        /// just before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool SetOfflineId(
            String customerId, String deviceId, String dbGuid)
        {
            // The Bool result variant carries the success flag of the update.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // The channel is checked again on every call, because another thread may
                        // have changed it between operations.
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // Only customerId, deviceId and dbGuid are sent; the credentials travel
                        // solely in the header.
                        result = _channel.SetOfflineId(customerId, deviceId, dbGuid);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        #region Identification
        /// <summary>
        /// Performs a role-based login for a device and, as a side effect, may switch the proxy's
        /// stored credentials. The credentials are replaced only when the service answers with Code
        /// Ok and the status DeviceNotFound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>
            UserGroupRoleBasedLogin(String customerId, String deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData)
        {
            // This default result is also what HandleException fills when the channel call or the
            // credential scan below throws.
            NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> result = new NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The reply is assigned before the credential scan, so if the scan throws
                        // (for example on a null idData), the handler receives the service's
                        // reply, not the default.
                        result = _channel.UserGroupRoleBasedLogin(customerId, deviceCode, role, timeStamp, knownUserData, idData);

                        // The null check on result guards the member reads that follow. For any
                        // other code or status the loop is skipped and _uname and _pwd keep their
                        // previous values.
                        if (result != null
                            && result.Code == ReturnCode.Ok
                            && result.ReturnValue.Status == UserGroupRoleBasedLoginStatusCode.DeviceNotFound)
                        {
                            // get login credentials to use for set offline device id
                            foreach (var id in idData)
                            {
                                // The entries are scanned in list order and the first UserName or
                                // Password entry wins. For example, with entries [Card, Password,
                                // UserName] the Password entry is used and the UserName entry is
                                // never reached.
                                if (id.IdType == IdentificationType.UserName)
                                {
                                    // The user name becomes a fixed string from the string table,
                                    // not the value supplied in idData.
                                    _uname = PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1832);
                                    // The identification bytes are decoded as UTF-8 and stored as
                                    // the password for every later request header.
                                    _pwd = Encoding.UTF8.GetString(id.IdentificationValue);
                                    // Break stops the scan, so a later UserName or Password entry
                                    // cannot overwrite the pair just chosen.
                                    break;
                                }
                                else if (id.IdType == IdentificationType.Password)
                                {
                                    // The Password branch stores a different fixed user name from
                                    // the string table, so the header the service receives shows
                                    // which kind of entry supplied the secret.
                                    _uname = PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(54722);
                                    // Decoded the same way as the UserName branch, as UTF-8 text
                                    // from the raw bytes.
                                    _pwd = Encoding.UTF8.GetString(id.IdentificationValue);
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The lock is released even after the credential scan has changed _uname
                        // and _pwd.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As elsewhere, the exception does not escape here but is passed to the handler
                // along with the result.
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Looks up the users who match the given identification data on a device. errorModaltiyAdd
        /// is passed through untouched, and an empty list and a null value are both left for the
        /// service to interpret.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> MatchUser(
            string customerId, string deviceCode, IList<IdentificationTypeValuePair> idData, bool errorModaltiyAdd)
        {
            // The default result has no user list until the channel replies.
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The matched users arrive as an IList inside the result; the proxy does
                        // not filter or copy them.
                        result = _channel.MatchUser(customerId, deviceCode, idData, errorModaltiyAdd);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the caller with the default result as processed by
                // HandleException.
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Asks whether the identification data for userId duplicates a modality already stored. It
        /// shares the argument set of MatchUser plus the user id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool IsDuplicateModality(
            string customerId, string deviceCode, string userId, IList<IdentificationTypeValuePair> idData, bool errorModaltiyAdd)
        {
            // The Bool result holds the service's duplicate verdict after a successful call.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // All five arguments are forwarded in their declared order with no local
                        // validation.
                        result = _channel.IsDuplicateModality(customerId, deviceCode, userId, idData, errorModaltiyAdd);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Error Handling
        /// <summary>
        /// Returns one page of error modalities similar to the given user's, filtered by idType.
        /// startIndex and count are forwarded without any range check, so the service decides what
        /// happens with negative values or a page past the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ErrorModality>>
            GetSimillarToUserErrorModalityRangeByCustomerId(string customerId, string userId, IdentificationType idType, int startIndex, int count)
        {
            // The default result stands in for an empty page only if the call fails.
            NCheckServiceReturnValue<IList<ErrorModality>> result = new NCheckServiceReturnValue<IList<ErrorModality>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The page is taken as is; no further pages are requested by the proxy.
                        result = _channel.GetSimillarToUserErrorModalityRangeByCustomerId(customerId, userId, idType, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same handler covers paging calls and single-value calls alike.
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region User Management
        /// <summary>
        /// Uploads a user list stream for import and returns the import statistics. The proxy
        /// neither reads, rewinds nor disposes the stream, so the caller keeps ownership of it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ImportUserStats> UploadUserList(Stream input)
        {
            // ImportUserStats is filled only by the service's reply.
            NCheckServiceReturnValue<ImportUserStats> result = new NCheckServiceReturnValue<ImportUserStats>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The stream is handed to the channel in whatever position the caller left
                        // it.
                        result = _channel.UploadUserList(input);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If the upload throws, the caller still owns the stream and must close it.
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Workend
        /// <summary>
        /// Reads a customer's configured method for calculating a missing work end. The Int result
        /// variant carries the method as a number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMissingWorkEndCalculationMethod(string customerId)
        {
            // The integer default remains in place unless the channel call completes.
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // Any mapping of the returned number back to a calculation method is left
                        // to the caller.
                        result = _channel.GetMissingWorkEndCalculationMethod(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Stores the work-end calculation method for a customer. The plain
        /// NCheckServiceReturnValue carries only the outcome, with no payload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetMissingWorkEndCalculationMethod(string customerId, MissingWorkedEndTimeCalculationMehtod calculationMethod)
        {
            // The non-generic result type matches the channel operation, which reports only a
            // code.
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The enum value is sent unchanged; this proxy does not range-check it.
                        result = _channel.SetMissingWorkEndCalculationMethod(customerId, calculationMethod);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Task Planning
        /// <summary>
        /// Moves a task's start time on the service. startTime and taskStartSeconds are both
        /// forwarded as given, with no local arithmetic combining them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool ReArrangeTaskStartTime(DateTime startTime, long taskStartSeconds, string taskId)
        {
            // The success flag of the rearrangement comes back in the Bool result.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The argument order here follows the interface: time first, then seconds,
                        // then the task id.
                        result = _channel.ReArrangeTaskStartTime(startTime, taskStartSeconds, taskId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Task Actions
        /// <summary>
        /// Asks the service to clear the identification records stored for one user. This is the
        /// only identification operation here that takes no customer or device.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool ClearIdentificationRecords(string userId)
        {
            // The result stays at its default if the lock or the channel call fails.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // userId is sent as given; an empty or null value is left to the service.
                        result = _channel.ClearIdentificationRecords(userId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Abstract EventLogs
        /// <summary>
        /// Fetches one page of raw event log entries with their data. Unlike most operations in
        /// this class, it identifies customer, task, user and group by long values rather than
        /// strings. The filters and the from–to window are forwarded without local validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<EventLogViewWithData>>
            GetRawEventLogViewWithDataRange(long customerId, long taskId, long userId, long userGroupId,
            bool showOnlyErrors, bool showDeleted, DateTime from, DateTime to, int startIndex, int count)
        {
            // The default list result is the fallback on failure.
            NCheckServiceReturnValue<IList<EventLogViewWithData>> result = new NCheckServiceReturnValue<IList<EventLogViewWithData>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // All ten arguments map one-to-one onto the channel operation; the proxy
                        // adds no defaults or adjustments.
                        result = _channel.GetRawEventLogViewWithDataRange(
                            customerId, taskId, userId, userGroupId,
                            showOnlyErrors, showDeleted, from, to, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in this large query are reported like every other call, through the
                // shared handler.
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Registers a peripheral pairing for a device and returns a long from the service in a
        /// Long result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutPairedPeripheral(string deviceId, PeripheralPair peripheral)
        {
            // The Long result carries the value the service assigns to the stored pairing.
            NCheckServiceReturnValueLong result = new NCheckServiceReturnValueLong();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The PeripheralPair object is serialized by the channel; this proxy does
                        // not copy or check it first.
                        result = _channel.PutPairedPeripheral(deviceId, peripheral);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Lists the peripherals currently paired with a device.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<PeripheralPair>> GetPairedPeripherals(string deviceId)
        {
            // The list result stays empty if the call fails before the channel replies.
            NCheckServiceReturnValue<IList<PeripheralPair>> result = new NCheckServiceReturnValue<IList<PeripheralPair>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The returned list is passed straight through to the caller.
                        result = _channel.GetPairedPeripherals(deviceId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }
        #endregion

        #region Device
        /// <summary>
        /// Reports to the service whether a device is connected. The flag is forwarded as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool SetDeviceConnected(string deviceId, bool isConnected)
        {
            // The Bool result carries the service's acknowledgement.
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)
                        ] = String.Format(
                            PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984),
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // As in every method in this class, the header attached above carries the
                        // current _uname and _pwd.
                        result = _channel.SetDeviceConnected(deviceId, isConnected);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection-state updates that fail are handled like any other call, through the
                // shared handler.
                HandleException(ex, result);
            }
            return result;
        }
        #endregion
    }
}
