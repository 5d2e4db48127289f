/*
 * Forwards administrator-service requests for peripherals, the empty-admin-password setting,
 * schedules, schedule items, offline peripherals, device attachment and the offline event log to a
 * remote channel. Each call carries an HTTP Basic Authorization header built from the proxy's
 * stored user name and password. Every method takes the same path: open an OperationContextScope
 * on _channel, take a reader lock on _channelLock within _channelLockTimeout, call
 * ValidateChannel, set the header, call the matching channel method, and release the lock in a
 * finally. _channel, _channelLock, _uname and _pwd are shared by every call, and
 * SetUseEmptyAdminPassword can replace the two credentials for every later request. Exceptions
 * from any step are caught inside each method rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Services;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        #region IAdministratorService Members

        /// <summary>
        /// NoInlining stops the JIT from folding this wrapper into its caller, so it always keeps
        /// its own stack frame. deviceId and hardwareId reach the channel unchanged, and the method
        /// returns the channel's result object itself, not a copy of it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByDeviceAndHardwareId(string deviceId, string hardwareId)
        {
            // Built before the try so the method has a value to return whichever step fails; it is
            // replaced only when the channel call comes back.
            var itemToReturn = new NCheckServiceReturnValue<Peripheral>();
            try
            {
                // The scope makes the channel's context current on this thread, so
                // WebOperationContext.Current below refers to the request of the next call on
                // _channel. Disposing it at the end of the using restores the previous context, so
                // the header set here does not carry over to other calls made on this thread.
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    // Taken before the inner try, so if the timeout passes and AcquireReaderLock
                    // throws, the finally is skipped and the exception goes straight to the outer
                    // catch. A reader lock lets several of these calls run at once but waits while
                    // a writer holds the same lock.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    // This try exists only to release the lock; any exception still reaches the
                    // outer catch after the finally has run.
                    try
                    {
                        // Runs only once the lock is held, so the channel is checked under the
                        // same lock as the call that uses it.
                        ValidateChannel();
                        // The value is "Basic " plus Base64 of the UTF-8 bytes of "user:password":
                        // with _uname "Admin" and _pwd "1234" it is "Basic QWRtaW46MTIzNA==". It
                        // has to be set inside the scope and before the call, because the outgoing
                        // request takes it from the current context.
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // Reassigning here means the channel's object, not the placeholder from
                        // the start, is what the caller gets on success.
                        itemToReturn = (_channel.GetPeripheralByDeviceAndHardwareId(deviceId, hardwareId));
                    }
                    finally
                    {
                        // Checked because ReleaseReaderLock throws when the current thread holds
                        // no reader lock on it.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId on the same scope, lock and header path as the lookup above, but
        /// passes any exception to HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetUseEmptyAdminPassword(string customerId)
        {
            var itemToReturn = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        itemToReturn = (_channel.GetUseEmptyAdminPassword(customerId));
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
            catch (Exception e)
            {
                // HandleException gets itemToReturn as it stands when the throw happens. That is
                // normally the object built at the start, because the lock, the check and the call
                // all fail before the reassignment. The same object is returned below.
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Beyond forwarding the request, this can change the credentials that every later call in
        /// this class sends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetUseEmptyAdminPassword(string customerId, bool usePassword, IdentificationRecord newPasswordRecord)
        {
            var itemToReturn = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    // Only the reader lock is held here, the same as for the calls that read
                    // _uname and _pwd.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The credentials are switched only after the server answers, so a
                        // rejected change leaves the old login in place for the calls that follow.
                        itemToReturn = (_channel.SetUseEmptyAdminPassword(customerId, usePassword, newPasswordRecord));
                        // Null is tested first so Code is never read on a null result. Any code
                        // other than Ok, or any IdType other than PinPad, leaves _uname and _pwd
                        // unchanged.
                        if (itemToReturn != null && itemToReturn.Code == ReturnCode.Ok
                            && newPasswordRecord.IdType == IdentificationType.PinPad)
                        {
                            // From now on each header built in this class uses the fixed user name
                            // "Admin", whatever _uname held before.
                            _uname = "Admin";
                            // The record's IdentificationValue bytes are decoded as UTF-8 to form
                            // the password. The bytes 0x31 0x32 0x33 0x34 give "1234", so the next
                            // request's header encodes "Admin:1234".
                            _pwd = Encoding.UTF8.GetString(newPasswordRecord.IdentificationValue);
                        }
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
            catch (Exception e)
            {
                // A throw from the channel call leaves _uname and _pwd untouched, because the
                // switch above comes after the call.
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId, scheduleId and entity unchanged. The NCheckServiceReturnValueLong
        /// the caller sees is the channel's reply on success.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutSchedule(string customerId, string scheduleId, Schedule entity)
        {
            var itemToReturn = new NCheckServiceReturnValueLong();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        // Rebuilt on every call rather than cached, so a credential change made by
                        // SetUseEmptyAdminPassword shows in the very next request.
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        itemToReturn = (_channel.PutSchedule(customerId, scheduleId, entity));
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
            catch (Exception e)
            {
                // Exceptions from the lock, ValidateChannel or the channel call all end here.
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId and scheduleId to the channel's delete. A plain
        /// NCheckServiceReturnValue comes back, with no payload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteSchedule(string customerId, string scheduleId)
        {
            var itemToReturn = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    // While any writer holds _channelLock, this waits up to _channelLockTimeout
                    // before AcquireReaderLock gives up and throws.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        itemToReturn = (_channel.DeleteSchedule(customerId, scheduleId));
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
            catch (Exception e)
            {
                // The placeholder passed here is a plain NCheckServiceReturnValue, matching the
                // return type of this method.
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Looks up a single schedule by scheduleId only, with no customerId. A throw is caught
        /// without calling HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Schedule> GetSchedule(string scheduleId)
        {
            var itemToReturn = new NCheckServiceReturnValue<Schedule>();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Must follow the lock and come before the header, so a channel that fails
                        // the check is never sent a request.
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The scope, lock and header above all exist for this one call; the header
                        // goes only with this request.
                        itemToReturn = (_channel.GetSchedule(scheduleId));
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
            catch (Exception)
            {

            }
            return itemToReturn;
        }

        /// <summary>
        /// startIndex, count and loadExpired reach the channel as given. No range check happens
        /// here, so zero or negative values go through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<Schedule>> GetScheduleRange(int startIndex, int count, bool loadExpired)
        {
            var itemToReturn = new NCheckServiceReturnValue<IList<Schedule>>();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                            string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                          Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The list inside the result is the channel's own object, so the caller
                        // receives the channel's list itself.
                        itemToReturn = (_channel.GetScheduleRange(startIndex, count, loadExpired));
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
            catch (Exception)
            {

            }

            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId, scheduleItemId and entity, the same shape as PutSchedule but for a
        /// ScheduleItem.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutScheduleItem(string customerId, string scheduleItemId, ScheduleItem entity)
        {
            var itemToReturn = new NCheckServiceReturnValueLong();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                           string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                         Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The entity reference goes to the channel as is; the proxy neither checks
                        // nor copies it.
                        itemToReturn = (_channel.PutScheduleItem(customerId, scheduleItemId, entity));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId and scheduleItemId to the channel's delete and passes failures to
        /// HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteScheduleItem(string customerId, string scheduleItemId)
        {
            var itemToReturn = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                                string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                              Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        itemToReturn = (_channel.DeleteScheduleItem(customerId, scheduleItemId));
                    }
                    finally
                    {
                        // Runs after a successful or failed call alike, so the lock is never left
                        // held when this method exits through the catch.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Fetches one schedule item by scheduleItemId alone. A throw is caught without calling
        /// HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ScheduleItem> GetScheduleItem(string scheduleItemId)
        {
            var itemToReturn = new NCheckServiceReturnValue<ScheduleItem>();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        itemToReturn = (_channel.GetScheduleItem(scheduleItemId));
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
            catch (Exception)
            {

            }
            return itemToReturn;
        }

        /// <summary>
        /// All eight arguments go to the channel positionally in the order they arrive here. The
        /// proxy adds no filtering, paging or defaults of its own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ScheduleItem>> GetScheduleItemsRange(int startIndex, int count, long scheduleId, int cycleNumber, int dayNumber, long userId, long userGrpId, long shiftId)
        {
            var itemToReturn = new NCheckServiceReturnValue<IList<ScheduleItem>>();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // A swapped argument here would shift the filters silently, because
                        // several parameters share the long and int types.
                        itemToReturn = (_channel.GetScheduleItemsRange(startIndex, count, scheduleId, cycleNumber, dayNumber, userId, userGrpId, shiftId));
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
            catch (Exception)
            {

            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards peripheralId, deviceId and the Peripheral to the channel, and hands failures to
        /// HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutOfflinePeripheral(string peripheralId, string deviceId, Peripheral peripheral)
        {
            var itemToReturn = new NCheckServiceReturnValueLong();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The Peripheral object goes to the channel by reference; the proxy leaves
                        // its contents unchecked.
                        itemToReturn = (_channel.PutOfflinePeripheral(peripheralId, deviceId, peripheral));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards customerId and returns the channel's NCheckServiceReturnValueInt. No
        /// confirmation or filter is applied before the request.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt DeleteAllDevices(string customerId)
        {
            var itemToReturn = new NCheckServiceReturnValueInt();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // One request covers every device the server matches for customerId, so
                        // nothing here can limit its scope.
                        itemToReturn = (_channel.DeleteAllDevices(customerId));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards the three id strings and returns a concrete List of Device rather than an
        /// IList.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<List<Device>> LoadAttachedDevices(string customerId, string userGroupId, string userId)
        {
            var itemToReturn = new NCheckServiceReturnValue<List<Device>>();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                              string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                            Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // Null or empty id strings are sent as given; the proxy itself picks no
                        // default.
                        itemToReturn = (_channel.LoadAttachedDevices(customerId, userGroupId, userId));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Sends the same deviceIds reference to the channel without checking it for null or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachDevicesToUserGroup(string customerId, string userGroupId, IList<long> deviceIds)
        {
            var itemToReturn = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // A Bool result comes back from the channel for the whole list, not one
                        // result per id.
                        itemToReturn = (_channel.AttachDevicesToUserGroup(customerId, userGroupId, deviceIds));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Takes no customerId, unlike AttachDevicesToUserGroup; only userGroupId and deviceIds are
        /// forwarded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool DettachDevicesFromUserGroup(string userGroupId, IList<long> deviceIds)
        {
            var itemToReturn = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The deviceIds list is forwarded unchanged, as in the attach call.
                        itemToReturn = (_channel.DettachDevicesFromUserGroup(userGroupId, deviceIds));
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
            catch (Exception e)
            {
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        /// <summary>
        /// Forwards lastSyncId alone and gets a plain NCheckServiceReturnValue back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteOfflineEventLog(string lastSyncId)
        {
            var itemToReturn = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Binding.AUTHORIZATION_HEADERNAME] =
                               string.Format(Binding.BASIC_AUTHORIZATION_HTTPHEADER,
                                             Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(Binding.LOGINDATA_FORMATTER, _uname, _pwd))));
                        // The id string is sent as given; the proxy does not parse or check it.
                        itemToReturn = (_channel.DeleteOfflineEventLog(lastSyncId));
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
            catch (Exception e)
            {
                // The final wrapper ends the same way as the rest: HandleException, then the
                // current itemToReturn is returned.
                HandleException(e, itemToReturn);
            }
            return itemToReturn;
        }

        #endregion
    }
    // The Authorization header parts this file reads; file-local, as System.ServiceModel.Channels.Binding
    // is the Binding the other proxy files mean.
    file static class Binding
    {
        /// <summary>
        /// The standard HTTP request header name that the Basic credential is written under.
        /// </summary>
        public const string AUTHORIZATION_HEADERNAME = "Authorization";
        /// <summary>
        /// The {0} placeholder receives the Base64 text, giving the full header value.
        /// </summary>
        public const string BASIC_AUTHORIZATION_HTTPHEADER = "Basic {0}";
        /// <summary>
        /// Joins user name and password with a colon before encoding, so a password that itself
        /// contains a colon stays after the first one.
        /// </summary>
        public const string LOGINDATA_FORMATTER = "{0}:{1}";
    }
}
