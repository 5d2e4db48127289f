/*
 * Forwards administrator operations for external executables, devices, tasks, custom task fields
 * and user groups to the service behind _channel, and returns the service's result object. Every
 * method follows the same sequence. It creates a default result, opens an OperationContextScope on
 * the channel, takes a reader lock on _channelLock within _channelLockTimeout and calls
 * ValidateChannel. It then writes one request header built from _uname and _pwd and makes the
 * remote call. The lock is released in a finally block, and the scope is disposed before the
 * method returns. An exception raised inside the try is passed to HandleException together with
 * the current result, which is then returned.
 */
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Text;
using NCheck.Core.Services;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {

        /// <summary>
        /// The JIT is told not to inline this method, so it keeps its own stack frame. Every
        /// wrapper in this file carries the same attribute, which keeps their stack traces
        /// consistent with one another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteExternalExecutable(string id)
        {
            // The result is created before the try so that the catch block can pass it to
            // HandleException. If the remote call throws, the assignment further down never runs,
            // and this freshly constructed instance is what the caller receives.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            // The try covers the cast of _channel to IContextChannel, creating the scope, taking
            // the lock, validation, building the header and the remote call. A failed cast, a lock
            // timeout or a transport error therefore all end in the same catch block.
            try
            {
                // The header written below goes into the outgoing message of this scope. Outside
                // the scope, WebOperationContext.Current would not refer to the channel in
                // _channel, so the header would not travel with this call. Disposing the scope
                // restores the previous context, so headers never leak into a later call.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // ReaderWriterLock lets many threads hold the reader lock at the same time, so
                    // concurrent wrapper calls do not block each other; only a writer lock on
                    // _channelLock excludes them. If the lock is not granted within
                    // _channelLockTimeout, AcquireReaderLock throws and no remote call is made.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    // The inner try starts only after the lock has been acquired. Its finally
                    // block is therefore entered only on paths where acquisition succeeded, and a
                    // timeout goes straight to the outer catch.
                    try
                    {
                        // ValidateChannel runs while the reader lock is held, before the header is
                        // written and before _channel is used for the remote call.
                        this.ValidateChannel();
                        // The header is set again on every call because each new
                        // OperationContextScope starts with empty outgoing headers. The value is a
                        // format string applied to _uname and _pwd, converted to UTF-8
                        // bytes, then Base64 encoded. Base64 turns every 3 bytes into 4
                        // characters, so 6 bytes become 8 characters and 7 bytes become 12 with
                        // padding.
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // The service's result replaces the default instance created above. The id
                        // is passed through unchanged, and this method does not check it for null
                        // or empty.
                        ret = this._channel.DeleteExternalExecutable(id);

                    }
                    finally 
                    {
                        // ReleaseReaderLock throws when the current thread holds no reader lock.
                        // This check turns the release into a no-op in that case instead of
                        // raising a second exception from inside finally.
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            // Releasing the lock in finally means a failed remote call cannot
                            // leave the reader lock held. A held reader lock would keep any thread
                            // waiting for the writer lock on _channelLock blocked.
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from creating the scope, locking, validation, building the header or
                // the remote call all arrive here. HandleException receives both the exception and
                // ret, and ret is still the default instance whenever the remote call did not
                // return.
                this.HandleException(ex, ret);
            }
            // The success path and the caught-exception path both end here with the same variable.
            // The caller therefore receives either the service's object or the default one that
            // was passed to HandleException.
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool UpdateExternalExecutable(string clientCode, DateTime lastUpdatedTime)
        {
            // When the channel call fails, the caller gets this freshly constructed
            // NCheckServiceReturnValueBool back, after HandleException has seen it.
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();
            try
            {
                // The using block disposes the scope even when an exception escapes the inner try.
                // That disposal happens before the outer catch runs, so HandleException is called
                // outside the scope.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // Every wrapper here takes the same reader lock with the same timeout. A
                    // writer lock taken on _channelLock therefore holds back all of these calls
                    // alike until it is released.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        // This header line is identical in every wrapper, with the same three
                        // string lookups and the same _uname and _pwd. Changing the header format
                        // means changing it in each method of this file.
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // clientCode and lastUpdatedTime are forwarded as given. The DateTime
                        // keeps whatever Kind the caller supplied, because nothing here converts
                        // it.
                        ret = this._channel.UpdateExternalExecutable(clientCode, lastUpdatedTime);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetPasswordConfiguredForFirstTime(string customerId)
        {
            // The result is created empty here and becomes the service's object only once the call
            // below returns.
            NCheckServiceReturnValueBool ret = new NCheckServiceReturnValueBool();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // customerId is sent unchanged, so a null or empty value reaches the
                        // channel as it is.
                        ret = this._channel.GetPasswordConfiguredForFirstTime(customerId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        #region IAdministrator Service

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Device>> GetModifiedDevicesAttachedToTask(string taskId, DateTime modifyStartTime)
        {
            // The generic result wraps an IList<Device>. When the call fails, the caller gets the
            // default instance, and whether its list is null or empty depends on the
            // NCheckServiceReturnValue constructor, not on this method.
            NCheckServiceReturnValue<IList<Device>> ret = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // taskId and modifyStartTime go to the service untouched. Selecting
                        // devices by modification time happens beyond _channel; this method does
                        // no filtering.
                        ret = this._channel.GetModifiedDevicesAttachedToTask(taskId, modifyStartTime);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Task>> GetTasksForDevice(string deviceId)
        {
            // As with the device list above, a failed call returns this default instance rather
            // than a list built in this method.
            NCheckServiceReturnValue<IList<Task>> ret = new NCheckServiceReturnValue<IList<Task>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // deviceId is forwarded without checks. The task list in the result comes
                        // entirely from the channel.
                        ret = this._channel.GetTasksForDevice(deviceId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<CustomerToTaskCustom>> GetCustomFieldsFromCustomerToTask(string customerId)
        {
            // The result type wraps an IList<CustomerToTaskCustom>, the same wrapper shape used by
            // the other list-returning calls in this file.
            NCheckServiceReturnValue<IList<CustomerToTaskCustom>> ret = new NCheckServiceReturnValue<IList<CustomerToTaskCustom>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // customerId is the only argument. This method does nothing to the custom
                        // field entries in the returned list.
                        ret = this._channel.GetCustomFieldsFromCustomerToTask(customerId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutUserGroup(string userGroupId, UserGroup entity)
        {
            // The service returns an NCheckServiceReturnValueLong for this call. On failure the
            // caller gets this default instance instead.
            NCheckServiceReturnValueLong ret = new NCheckServiceReturnValueLong();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // Both userGroupId and entity are forwarded. Nothing here compares
                        // userGroupId with any value inside entity or checks entity for null.
                        ret = this._channel.PutUserGroup(userGroupId, entity);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteUserGroup(string userGroupId)
        {
            // As with DeleteExternalExecutable, the plain NCheckServiceReturnValue carries no
            // payload, only what the service or HandleException sets on it.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // userGroupId is sent unchanged. Deleting a group that does not exist is
                        // decided by the service, not here.
                        ret = this._channel.DeleteUserGroup(userGroupId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<UserGroup> GetUserGroup(string userGroupId)
        {
            // The generic result wraps a single UserGroup. A failed call returns this default
            // instance, whatever its payload holds after construction.
            NCheckServiceReturnValue<UserGroup> ret = new NCheckServiceReturnValue<UserGroup>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // One group is requested by userGroupId, with no local lookup or caching
                        // in between.
                        ret = this._channel.GetUserGroup(userGroupId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRange(int startIndex, int count)
        {
            // The list result stays the default instance if the paging call fails.
            NCheckServiceReturnValue<IList<UserGroup>> ret = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // startIndex and count are passed as raw ints with no range check here.
                        // Negative, zero or very large values reach the service unchanged, and
                        // because no sum such as startIndex + count is computed, no overflow can
                        // occur in this method.
                        ret = this._channel.GetUserGroupRange(startIndex, count);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetUserGroupRangeWithRole(string customerId, int startIndex, int count, string role)
        {
            // Same wrapper type as the unfiltered range call above, so callers read both results
            // the same way.
            NCheckServiceReturnValue<IList<UserGroup>> ret = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // customerId comes first and role last. Both are strings, so swapping them
                        // at a call site compiles without error and sends the wrong filter.
                        ret = this._channel.GetUserGroupRangeWithRole(customerId, startIndex, count, role);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt UserGroupCount()
        {
            // NCheckServiceReturnValueInt carries the count. On failure the caller receives this
            // default instance.
            NCheckServiceReturnValueInt ret = new NCheckServiceReturnValueInt();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // The call takes no arguments. Apart from the operation itself, the
                        // credential header is the only per-call data this wrapper adds.
                        ret = this._channel.UserGroupCount();

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupRangeByCustomerId(string customerId, int startIndex, int count)
        {
            // Unlike GetUserGroupRange, the items here are UserGroupWithTasks, and the range is
            // limited to one customer.
            NCheckServiceReturnValue<IList<UserGroupWithTasks>> ret = new NCheckServiceReturnValue<IList<UserGroupWithTasks>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // customerId, startIndex and count are forwarded unchecked, in the same
                        // order the method receives them.
                        ret = this._channel.GetUserGroupRangeByCustomerId(customerId, startIndex, count);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetUserGroupCountByCustomerId(string customerId)
        {
            // This count pairs with the customer range call above for paging.
            NCheckServiceReturnValueInt ret = new NCheckServiceReturnValueInt();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // The count and a later range request are separate calls, each with its
                        // own scope and lock. The total can therefore change between them, for
                        // example a count of 25 followed by a page that returns fewer items than
                        // expected.
                        ret = this._channel.GetUserGroupCountByCustomerId(customerId);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroupWithTasks>> GetUserGroupByRole(string customerId, string role)
        {
            // The result type matches GetUserGroupRangeByCustomerId, so both yield
            // UserGroupWithTasks items.
            NCheckServiceReturnValue<IList<UserGroupWithTasks>> ret = new NCheckServiceReturnValue<IList<UserGroupWithTasks>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // No startIndex or count is sent here; only customerId and role go to the
                        // service.
                        ret = this._channel.GetUserGroupByRole(customerId, role);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachIdPoliciesToUserGroup(string userGroupId, IList<string> policyNames)
        {
            // The plain result carries no payload, only what the service or HandleException sets
            // on it.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // policyNames is sent as one list in a single call. A null, empty or
                        // duplicated list is not filtered here.
                        ret = this._channel.AttachIdPoliciesToUserGroup(userGroupId, policyNames);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            return ret;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachIdPoliciesFromUserGroup(string userGroupId, IList<string> policyNames)
        {
            // Like the attach call, this returns a plain NCheckServiceReturnValue, or its default
            // instance on failure.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), this._uname, this._pwd))));
                        // This mirrors the attach call with the same arguments. The two are
                        // independent requests under reader locks, so an attach followed by a
                        // detach is not atomic, and another thread's request can run between them.
                        ret = this._channel.DetachIdPoliciesFromUserGroup(userGroupId, policyNames);

                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex, ret);
            }
            // As in every wrapper here, the caller gets ret back whether the call succeeded or the
            // exception went to HandleException.
            return ret;
        }
        #endregion
    }
}
