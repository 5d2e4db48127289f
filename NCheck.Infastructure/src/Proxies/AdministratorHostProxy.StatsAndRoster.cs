/*
 * Forwards administrator operations to the remote service held in _channel: user group lookup,
 * user, device and peripheral stats, matcher init and clear, roster export and import, user
 * blocking, event logs, and biometric and password updates. Each wrapper creates a local result
 * and opens an operation scope. It then sets Basic credentials on the outgoing request while
 * holding the shared reader side of _channelLock. It returns either the channel's own result or
 * the local one, marked by ProxyBase.HandleException. UpdateBiometric instead sets a status on
 * failure, and UpdateUserPassword reduces any failure to false.
 */
namespace NCheck.Infastructure.Proxies
{
    using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
using Module.Utility.Util;

    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Each call follows the same shape: open an operation scope on the channel, take the
        /// channel lock for reading, run ValidateChannel, attach credentials, then call the
        /// service. Any exception is turned into a result code instead of escaping to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroup> GetUserGroupByName(string userGroupName)
        {
            // HandleException fills in this fresh result when the call fails before the channel
            // returns; on success it is thrown away and the channel's own object is returned.
            var retVal = new NCheckServiceReturnValue<UserGroup>();

            try
            {
                // The scope ties WebOperationContext.Current to _channel, so the Authorization
                // header set below applies to the request made inside this block; disposing the
                // scope restores the previous context.
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    // Waits at most _channelLockTimeout, two seconds, for the shared reader side,
                    // so concurrent proxy calls don't block each other and only a writer on the
                    // lock holds them off. On timeout ReaderWriterLock throws
                    // ApplicationException, which HandleException maps to ReturnCode.Error; a null
                    // _channelLock ends in the same catch.
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        // Runs before the header is built, so anything it throws skips the service
                        // call and goes to the catch below.
                        ValidateChannel();
                        // The value is "Basic " plus the Base64 of the UTF-8 text "_uname:_pwd";
                        // for user "a" and password "b" the pair "a:b" encodes to "YTpi", giving
                        // "Basic YTpi". It is rebuilt per call, so new values of _uname or _pwd
                        // apply to the next request.
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // The channel's result replaces retVal entirely, including its Code.
                        retVal = this._channel.GetUserGroupByName(userGroupName);
                    }
                    finally
                    {
                        // Releasing only a held lock brings the reader count back to its prior
                        // value on both normal exit and exceptions.
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception type and sets a ReturnCode on retVal from the exception's
                // exact type.
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetUserStats()
        {
            var retVal = new NCheckServiceReturnValue<StatusReply>();

            try
            {
                // A new scope per call keeps this request's header from leaking into another call
                // on the same channel.
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    // Acquired outside the inner try, so a timeout here never reaches the finally
                    // and nothing is released that was not taken.
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // No arguments are sent; the request carries only the credentials header.
                        retVal = this._channel.GetUserStats();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // A lock timeout and a service failure both end here; only the Code tells them
                // apart, as EndpointNotFound, TimeOut or Error.
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetDeviceStats()
        {
            var retVal = new NCheckServiceReturnValue<StatusReply>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // Device stats share the StatusReply type with user and peripheral stats;
                        // only the channel method differs.
                        retVal = this._channel.GetDeviceStats();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetPeripheralStats()
        {
            var retVal = new NCheckServiceReturnValue<StatusReply>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // Same flow as the other stats calls; the caller must read Code before
                        // trusting the reply.
                        retVal = this._channel.GetPeripheralStats();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> InitMatcher()
        {
            var retVal = new NCheckServiceReturnValue<InitReply>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // InitMatcher and ClearMatcher take only the reader side, not a writer
                        // lock, so they can overlap with other proxy calls from other threads.
                        retVal = this._channel.InitMatcher();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> ClearMatcher()
        {
            var retVal = new NCheckServiceReturnValue<InitReply>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // A failed clear still returns a result; check its Code to know whether
                        // the request reached the service.
                        retVal = this._channel.ClearMatcher();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ExportableScheduleItem>> GetExportRosterItems(long scheduleId)
        {
            var retVal = new NCheckServiceReturnValue<IList<ExportableScheduleItem>>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // scheduleId is passed through without any local check.
                        retVal = this._channel.GetExportRosterItems(scheduleId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the caller gets the wrapper created above, not a partial list from
                // the service.
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt ImportRosterItems(string scheduleName, Schedule schedule, List<ExportableScheduleItem> scheduleItems)
        {
            // The non-generic int result must convert to NCheckServiceReturnValue for the
            // HandleException call below to compile, so it shares the same Code handling.
            var retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // All three arguments go out as given; a null schedule or an empty
                        // scheduleItems list is not rejected here.
                        retVal = this._channel.ImportRosterItems(scheduleName, schedule, scheduleItems);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool ChangeUserBlockedStatus(string userId, User entity)
        {
            var retVal = new NCheckServiceReturnValueBool();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // userId and entity are sent together; this proxy does not check that they
                        // refer to the same user.
                        retVal = this._channel.ChangeUserBlockedStatus(userId, entity);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed call leaves the fresh NCheckServiceReturnValueBool from above with only
                // its Code set here.
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<EventLog>> GetLatestEventLogForUsers(string customerId)
        {
            var retVal = new NCheckServiceReturnValue<IList<EventLog>>();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // customerId is forwarded unchanged, even when null or empty.
                        retVal = this._channel.GetLatestEventLogForUsers(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// A failed call, including a lock timeout, returns a BiometricUpdateResult with status
        /// SystemError, as the service reports its own failures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BiometricUpdateResult UpdateBiometric(long userId, long biometricId)
        {
            // This result is not an NCheckServiceReturnValue, so HandleException cannot mark it;
            // the catch below sets its Status instead.
            var retVal = new BiometricUpdateResult();

            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        retVal = this._channel.UpdateBiometric(userId, biometricId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception)
            {
                // The exception is dropped without logging; only Status records the failure.
                retVal.Status = BiometricUpdateResultStatus.SystemError;
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateUserPassword(long userId, string password)
        {
            // No result object is kept; the boolean comes straight from the service or, on
            // failure, from the final return.
            try
            {
                using (OperationContextScope operationContextScope = new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] =
                  "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd)));
                        // Returning from inside the try still runs the finally, so the reader lock
                        // is released and the scope disposed before the value reaches the caller.
                        return this._channel.UpdateUserPassword(userId, password);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached only after a caught exception, such as a lock timeout or a failing service
            // call; the caller cannot tell this from the service answering false.
            return false;
        }
    }
}
