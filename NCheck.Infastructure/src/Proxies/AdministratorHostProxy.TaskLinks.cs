/*
 * Forwards administrator calls to a remote service through the shared channel `_channel`. The
 * calls attach and detach user groups, attendant groups, ID policies and devices to tasks, query
 * those links, and manage external executables. Each method does the same steps: open an
 * OperationContextScope on the channel, take a reader lock on `_channelLock` within
 * `_channelLockTimeout`, call ValidateChannel, set a Basic Authorization header from `_uname` and
 * `_pwd`, then call the matching channel method and return its result. Any exception is handed to
 * HandleException together with a result object created up front, so callers get a result and not
 * a thrown exception.
 */
using NCheck.Core.Services;
using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy
    {
        #region IAdministratorService Members

        /// <summary>
        /// Asks the service for the event list linked to one task. The taskId is passed to the
        /// channel unchanged; this method does no null or empty check of its own.
        /// </summary>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedFirstAndLastEventsToTask(string taskId)
        {
            // The result is created before the try so that HandleException always has an object to
            // work on. If the channel call throws, the caller receives this fresh object and not
            // null.
            var result = new NCheckServiceReturnValue<IList<Event>>();

            try
            {
                // The scope gives the channel a new OperationContext for the length of this block,
                // so WebOperationContext.Current below refers to this call. Disposing the scope
                // restores the previous context. The header and the channel call must both happen
                // inside it.
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    // Reader locks are shared, so several proxy calls can run at once, while a
                    // holder of the writer lock on the same ReaderWriterLock is kept out. If the
                    // timeout passes, AcquireReaderLock throws and the outer catch handles it.
                    // Because this line sits outside the inner try, the finally is not reached in
                    // that case.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // The channel is checked while the reader lock is held, so no writer can
                        // hold the lock between this check and the call below.
                        ValidateChannel();
                        // Builds standard HTTP Basic credentials: user name and password are
                        // joined with a colon, UTF-8 encoded, then Base64 encoded. For example,
                        // user "user" and password "pass" give "user:pass", which becomes the
                        // header value "Basic dXNlcjpwYXNz".
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Replaces the placeholder result with whatever the service returns. This
                        // runs last in the block, so nothing after it can fail and leave a
                        // half-set result.
                        result = _channel.GetAttachedFirstAndLastEventsToTask(taskId);

                    }
                    finally
                    {
                        // ReleaseReaderLock throws when the thread holds no reader lock, so the
                        // release is guarded. This keeps a failure in the finally from replacing
                        // the exception that is already in flight.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Catches every exception type, including lock timeouts, channel faults and
                // failures from ValidateChannel. The exception goes no further, and the caller
                // only sees what HandleException records in the result.
                HandleException(ex, result);
            }

            // Returns either the service's result or the pre-built object after HandleException
            // has worked on it.
            return result;
        }

        /// <summary>
        /// Links the given user group IDs to a task. The non-generic return value carries only the
        /// outcome and no data. The ID list is forwarded as given: null, empty or duplicate IDs are
        /// not filtered here.
        /// </summary>
        public NCheckServiceReturnValue AttachUserGroupsToTask(string taskId, IList<long> userGroupIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        // The header has to be set again on every call, because each call opens a
                        // new scope with its own OperationContext. A header set during an earlier
                        // call does not carry over.
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // If this call throws, result stays the default NCheckServiceReturnValue
                        // made at the start of the method.
                        result = _channel.AttachUserGroupsToTask(taskId, userGroupIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Reverse of AttachUserGroupsToTask: it removes the given user group IDs from the task,
        /// with the same forwarding and failure handling.
        /// </summary>
        public NCheckServiceReturnValue DetachUserGroupsFromTask(string taskId, IList<long> userGroupIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    // The lock is taken inside the scope, so the finally releases it before the
                    // scope is disposed. Locking and unlocking are nested inside the context's
                    // lifetime.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The list is handed to the channel unchanged, so the service decides what
                        // to do with IDs that are not linked.
                        result = _channel.DetachUserGroupsFromTask(taskId, userGroupIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the user groups linked to one task, wrapped in a generic result. On failure the
        /// list inside the result is whatever a newly built NCheckServiceReturnValue holds.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToTask(string taskId)
        {
            var result = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The channel's result object is returned as is, without copying or
                        // changing the list here.
                        result = _channel.GetAttachedUserGroupsToTask(taskId);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Unlike the per-task queries, this one is keyed by customerId and asks for user groups
        /// linked to all tasks of that customer in a single call.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToAllTasks(string customerId)
        {
            var result = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The customerId string goes to the channel unchanged; there is no format
                        // or emptiness check in the proxy.
                        result = _channel.GetAttachedUserGroupsToAllTasks(customerId);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Links attendant groups to a task. The IDs arrive in a parameter named userGroupIds and
        /// are forwarded unchanged to AttachAttendantGroupsToTask on the channel.
        /// </summary>
        public NCheckServiceReturnValue AttachAttendantGroupsToTask(string taskId, IList<long> userGroupIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Like every other call in this partial class, this one runs under the
                        // shared reader lock, so it does not block other proxy calls running at
                        // the same time.
                        result = _channel.AttachAttendantGroupsToTask(taskId, userGroupIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Removes attendant groups from a task. It mirrors AttachAttendantGroupsToTask and takes
        /// the same kind of numeric ID list.
        /// </summary>
        public NCheckServiceReturnValue DetachAttendantGroupsFromTask(string taskId, IList<long> userGroupIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Any exception here leaves result as the default object, which
                        // HandleException then receives.
                        result = _channel.DetachAttendantGroupsFromTask(taskId, userGroupIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the attendant groups linked to a task, using the same UserGroup element type as
        /// the user-group queries.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToTask(string taskId)
        {
            var result = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The channel result replaces the placeholder only when the call returns
                        // normally.
                        result = _channel.GetAttachedAttendantGroupsToTask(taskId);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// ID policies are named by strings, not numeric IDs. The names are forwarded exactly as
        /// given, so case and whitespace are left to the service.
        /// </summary>
        public NCheckServiceReturnValue AttachIdPoliciesToTask(string taskId, IList<string> policyNames)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The outcome of the attach comes back from the service in a non-generic
                        // result with no payload.
                        result = _channel.AttachIdPoliciesToTask(taskId, policyNames);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Removes the named ID policies from a task, with the same wrapping as the attach call.
        /// </summary>
        public NCheckServiceReturnValue DetachIdPoliciesFromTask(string taskId, IList<string> policyNames)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Policy names are passed through unchanged; the proxy does not check for
                        // an empty list.
                        result = _channel.DetachIdPoliciesFromTask(taskId, policyNames);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the IdPolicy objects linked to a task in a generic result.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToTask(string taskId)
        {
            var result = new NCheckServiceReturnValue<IList<IdPolicy>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Credentials for this request come from `_uname` and `_pwd` as they stand
                        // at the moment of the call, read while the reader lock is held.
                        result = _channel.GetAttachedIdPoliciesToTask(taskId);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Links devices to a task by their numeric IDs. The list is forwarded unchanged.
        /// </summary>
        public NCheckServiceReturnValue AttachDevicesToTask(string taskId, IList<long> deviceIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The service's result for the attach goes straight back to the caller.
                        result = _channel.AttachDevicesToTask(taskId, deviceIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Removes devices from a task, mirroring AttachDevicesToTask.
        /// </summary>
        public NCheckServiceReturnValue DetachDevicesFromTask(string taskId, IList<long> deviceIds)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // If validation or the call fails, the caller gets the default result
                        // after HandleException has processed it.
                        result = _channel.DetachDevicesFromTask(taskId, deviceIds);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the devices for a customer, keyed by customerId and not by a task.
        /// </summary>
        public NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToCustomer(string customerId)
        {
            var result = new NCheckServiceReturnValue<IList<Device>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // Returns the list that the service gave back, without changing it.
                        result = _channel.GetAttachedDevicesToCustomer(customerId);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Passes a customer ID and a flag to the service. Both true and false are forwarded, so
        /// the same method can set or clear the state on the service side.
        /// </summary>
        public NCheckServiceReturnValue SetPasswordConfiguredForFirstTime(string customerId, bool isConfigured)
        {
            var result = new NCheckServiceReturnValue();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The bool is sent as is, and the proxy returns only the outcome reported
                        // by the service.
                        result = _channel.SetPasswordConfiguredForFirstTime(customerId, isConfigured);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Returns a page of external executables for a client code. startIndex and count go to the
        /// service unchanged. No range check is done here, so zero or negative values reach the
        /// service as they are.
        /// </summary>
        public NCheckServiceReturnValue<IList<ExternalExecutable>> GetExternalExecutables(string clientCode,
            int startIndex, int count)
        {
            var result = new NCheckServiceReturnValue<IList<ExternalExecutable>>();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // For example, startIndex 20 and count 10 reach the channel as exactly
                        // those two numbers; any paging arithmetic happens on the service side.
                        result = _channel.GetExternalExecutables(clientCode, startIndex, count);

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
            catch (System.Exception ex)
            {
                HandleException(ex, result);
            }

            return result;
        }

        /// <summary>
        /// Sends one ExternalExecutable to the service. The result uses the
        /// NCheckServiceReturnValueLong type, not the generic wrapper the queries use.
        /// </summary>
        public NCheckServiceReturnValueLong PutExternalExecutable(ExternalExecutable entity)
        {
            var result = new NCheckServiceReturnValueLong();

            try
            {
                using (new System.ServiceModel.OperationContextScope((System.ServiceModel.IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingRequest.Headers["Authorization"] =
                            string.Format("Basic {0}",
                                System.Convert.ToBase64String(
                                    System.Text.Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The entity object is passed to the channel as given, with no null check
                        // in the proxy.
                        result = _channel.PutExternalExecutable(entity);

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
            catch (System.Exception ex)
            {
                // A failure still gives the caller an NCheckServiceReturnValueLong, namely the
                // fresh one created at the start, after HandleException has processed it.
                HandleException(ex, result);
            }

            // Exactly one result object reaches the caller on every path: the channel's reply on
            // success, or the pre-built one on failure.
            return result;
        }
        #endregion
    }
}
