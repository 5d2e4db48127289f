/*
 * Forwards administrator operations on event links, ID policies, passwords, settings, e-mail
 * configuration and routine jobs to a WCF channel held in _channel, sending each call over HTTP
 * with Basic authentication. Each method follows the same sequence: build a default result object,
 * open an OperationContextScope on the channel, take a reader lock on _channelLock, call
 * ValidateChannel, set the Authorization header from _uname and _pwd, then invoke the same-named
 * operation on the channel and return its result. The lock is released in a finally block. Any
 * exception is handed to HandleException together with the default result, which is then returned
 * instead of being thrown.
 */
namespace NCheck.Infastructure.Proxies
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Text;

    using NCheck.Core.Model;
    using NCheck.Core.Services;

    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        # region IAdministratorService
        /// <summary>
        /// Detaches the devices from an event.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue DetachDevicesFromEvent(string eventId, IList<long> deviceIds)
        {
            // Created up front so that a non-null result exists to hand to HandleException and to
            // return if anything below throws before the channel call assigns outPut. In that case
            // the caller gets this fresh default object.
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            // Catches exceptions from scope creation, the lock wait, ValidateChannel, header setup
            // and the remote call alike. The catch does not rethrow, so callers inspect the
            // returned value rather than catching.
            try
            {
                // OperationContextScope makes the channel's context the current OperationContext
                // until it is disposed, which is what lets WebOperationContext.Current below reach
                // this channel's outgoing request. Disposing the scope at the end of the using
                // block restores the previous context, so the header set here applies only to
                // calls made inside it. The cast to IContextChannel throws InvalidCastException if
                // _channel does not implement it, and that lands in the outer catch.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // A reader lock lets several threads use the channel at once, while any writer
                    // lock on _channelLock waits for them. If _channelLockTimeout expires first,
                    // ReaderWriterLock throws ApplicationException. That skips the inner finally,
                    // since the lock was never taken, and goes straight to HandleException.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    // The try starts only after the lock is held, so the finally below runs only
                    // on paths where a release is due.
                    try
                    {
                        // Called with the reader lock held and before the header and the remote
                        // call. An exception it throws skips both and reaches HandleException.
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        // Basic authentication encodes "user:password" as UTF-8 and then Base64.
                        // For example, _uname "ab" and _pwd "cd" give "ab:cd", bytes 61 62 3A 63
                        // 64, and the Base64 text "YWI6Y2Q=". The fields are read on every call,
                        // so new values take effect on the next request.
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        // Must come after the scope is opened and before the channel call. Outside
                        // the scope, WebOperationContext.Current would refer to whatever context
                        // is current rather than this channel's, and after the call the header
                        // would no longer affect the request. For the example above the value is
                        // "Basic YWI6Y2Q=".
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // The remote result replaces the default object wholesale, so whatever the
                        // service reports about detaching the listed device ids from eventId is
                        // what the caller receives. Both arguments are passed through as given,
                        // including null or an empty list, so any validation is the service's.
                        outPut = this._channel.DetachDevicesFromEvent(eventId, deviceIds);
                    }
                    finally
                    {
                        // IsReaderLockHeld reports on the current thread only, and
                        // ReleaseReaderLock throws if this thread holds no reader lock. The check
                        // keeps the finally from raising a second exception that would hide the
                        // first.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            // Releases the reader lock before the using block disposes the scope,
                            // so the lock is not held once the block ends.
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Receives the same object that is returned below, so whatever HandleException
                // records into it is what the caller sees for the failure.
                this.HandleException(ex, outPut);
            }
            // Returns either the service's result or, after a failure, the object created at the
            // start.
            return outPut;
        }

        /// <summary>
        /// To get the attached list of devices for a particular Event.
        /// </summary>
        /// <param name="eventId">The event unique identifier.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Device>> GetAttachedDevicesToEvent(string eventId)
        {
            // The generic result carries an IList<Device>. On failure this default object is
            // returned, so callers should not assume its list has been filled.
            NCheckServiceReturnValue<IList<Device>> outPut = new NCheckServiceReturnValue<IList<Device>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // Uses the same reader lock as the attach and detach calls, so listing devices
                    // can run alongside them but not alongside a writer on _channelLock.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        // The header is rebuilt for this request rather than reused, because each
                        // new OperationContextScope starts with its own outgoing message
                        // properties.
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Only eventId goes to the service; the device list in the returned object
                        // comes from the remote side unchanged.
                        outPut = this._channel.GetAttachedDevicesToEvent(eventId);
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
                // A lock timeout and a communication failure both end here, leaving outPut as the
                // default created above.
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To attach the peripheral to an event.
        /// </summary>
        /// <param name="eventId">The event unique identifier.</param>
        /// <param name="peripheralIds">The peripheral unique identifiers.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue AttachPeripheralToEvent(string eventId, IList<long> peripheralIds)
        {
            // Non-generic result: attaching reports status only, with no payload.
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // Taken inside the scope, giving the order: scope opened, lock taken, lock
                    // released, scope disposed. The finally below undoes the lock before the using
                    // block undoes the scope.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Sends the whole peripheralIds list in one call rather than one call per
                        // id, so the lock, validation and header work happen once per batch.
                        outPut = this._channel.AttachPeripheralToEvent(eventId, peripheralIds);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To detach the peripheral from an event.
        /// </summary>
        /// <param name="eventId">The event unique identifier.</param>
        /// <param name="peripheralIds">The peripheral unique identifiers.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue DetachPeripheralFromEvent(string eventId, IList<long> peripheralIds)
        {
            // Status-only result, as for the attach call this method mirrors.
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Same argument shape as AttachPeripheralToEvent. An id that was never
                        // attached is passed to the service like any other, and the outcome is
                        // whatever the service reports.
                        outPut = this._channel.DetachPeripheralFromEvent(eventId, peripheralIds);
                    }
                    finally
                    {
                        // On a normal return the lock is released here before outPut is returned.
                        // On an exception it is released before the outer catch runs, so
                        // HandleException never runs with this lock held.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the attached events for a peripheral.
        /// </summary>
        /// <param name="peripheralId">The peripheral unique identifier.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForPeripheral(string peripheralId)
        {
            // peripheralId is a string here, while attach and detach take long ids; the value is
            // forwarded as given without conversion.
            NCheckServiceReturnValue<IList<Event>> outPut = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Returns the events linked to one peripheral, the reverse direction of
                        // AttachPeripheralToEvent.
                        outPut = this._channel.GetAttachedEventsForPeripheral(peripheralId);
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
                // A failure here leaves the caller with the default result, whose event list was
                // never assigned by the service.
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the attached events for a device.
        /// </summary>
        /// <param name="deviceId">The device unique identifier.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsForDevice(string deviceId)
        {
            // Result type matches GetAttachedEventsForPeripheral, so both lookups can be handled
            // by the same caller code.
            NCheckServiceReturnValue<IList<Event>> outPut = new NCheckServiceReturnValue<IList<Event>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Device counterpart of GetAttachedEventsForPeripheral; deviceId is
                        // likewise a string forwarded without parsing.
                        outPut = this._channel.GetAttachedEventsForDevice(deviceId);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the <see cref="T:NCheck.Core.Model.CustomerToEventCustom"/> for a particular customer.
        /// </summary>
        /// <param name="customerId">customer unique identifier.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<CustomerToEventCustom>> GetCustomFieldsFromCustomerToEvent(string customerId)
        {
            // The result holds a list of CustomerToEventCustom entries selected by customer rather
            // than by event.
            NCheckServiceReturnValue<IList<CustomerToEventCustom>> outPut = new NCheckServiceReturnValue<IList<CustomerToEventCustom>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // customerId alone selects the records; no event id is sent.
                        outPut = this._channel.GetCustomFieldsFromCustomerToEvent(customerId);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To put the Id policy.
        /// </summary>
        /// <param name="name">The policy name.</param>
        /// <param name="policy">The <see cref="IdPolicy"/>.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue PutIdPolicy(string name, IdPolicy policy)
        {
            // Status-only result; the stored policy is not echoed back.
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Both the name and the policy object are sent. How an existing name is
                        // treated is decided by the service, not here.
                        outPut = this._channel.PutIdPolicy(name, policy);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To delete the Id policy.
        /// </summary>
        /// <param name="policyName">The policy name.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue DeleteIdPolicy(string policyName)
        {
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    // Even a delete takes the reader lock rather than a writer lock. The lock is
                    // local to this proxy and guards use of _channel; it does not order changes on
                    // the service.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Sends only the name, without looking the policy up first, so a missing
                        // name is reported, if at all, through the service's result.
                        outPut = this._channel.DeleteIdPolicy(policyName);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the id polices by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IdPolicy> GetPoliciesByName(string name)
        {
            // The payload type is a single IdPolicy, not a list, even though the method name is
            // plural.
            NCheckServiceReturnValue<IdPolicy> outPut = new NCheckServiceReturnValue<IdPolicy>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // The name is forwarded unchanged, so matching rules such as case are the
                        // service's.
                        outPut = this._channel.GetPoliciesByName(name);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To check the current password
        /// </summary>
        /// <param name="customerId">The customer unique id</param>
        /// <param name="loginName">The login name</param>
        /// <param name="password">The byte array of the password.</param>
        /// <param name="userRole">The user role.</param>
        /// <returns></returns>
        public NCheckServiceReturnValueBool CheckCurrentPassword(string customerId, string loginName, byte[] password, string userRole)
        {
            // NCheckServiceReturnValueBool is used in place of a generic wrapper. On failure this
            // default instance is returned, carrying whatever answer its constructor leaves.
            NCheckServiceReturnValueBool outPut = new NCheckServiceReturnValueBool();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // The password goes to the service as the caller's byte array, untouched.
                        // The Basic header built above carries the proxy's own _uname and _pwd,
                        // which are separate from the loginName and password being checked.
                        outPut = this._channel.CheckCurrentPassword(customerId, loginName, password, userRole);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the setting.
        /// </summary>
        /// <param name="lastupdatedTime">The last updated time.</param>
        /// <param name="customerId">The customer id.</param>
        /// <param name="deviceId">The device unique identifier.</param>
        /// <param name="deviceCode">The device code.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<DbSetting>> GetSettings(string customerId, string deviceId, string deviceCode, DateTime lastupdatedTime)
        {
            // Holds the DbSetting list the service returns for the given customer and device.
            NCheckServiceReturnValue<IList<DbSetting>> outPut = new NCheckServiceReturnValue<IList<DbSetting>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // Arguments are forwarded in parameter order customerId, deviceId,
                        // deviceCode, lastupdatedTime, which differs from the order of the
                        // documentation above. The DateTime is passed as given, with its Kind
                        // unchanged.
                        outPut = this._channel.GetSettings(customerId,deviceId, deviceCode, lastupdatedTime);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// To get the DB setting.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="deviceId">The device unique identifier.</param>
        /// <param name="deviceCode">The device code.</param>
        /// <param name="keyValue">The key value.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<DbSetting>> GetSettingByKeys(string customerId, string deviceId, string deviceCode, string keyValue)
        {
            // Returns a list even though a single keyValue is given.
            NCheckServiceReturnValue<IList<DbSetting>> outPut = new NCheckServiceReturnValue<IList<DbSetting>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // keyValue takes the fourth position where GetSettings sends
                        // lastupdatedTime; the first three arguments are the same.
                        outPut = this._channel.GetSettingByKeys(customerId,deviceId, deviceCode, keyValue);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }
        

        /// <summary>
        /// To set the settings.
        /// </summary>
        /// <param name="settings">The Db setting.</param>
        /// <returns></returns>
        public NCheckServiceReturnValue SetSettings(IList<DbSetting> settings)
        {
            // Status-only result for the write.
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // The whole list goes in one request; an empty or null list is forwarded
                        // as is.
                        outPut = this._channel.SetSettings(settings);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// Reads the EmailNotification for one customer through the same scope, lock, header and
        /// error handling as the methods above.
        /// </summary>
        public NCheckServiceReturnValue<EmailNotification> GetEmailConfigurations(string customerId)
        {
            NCheckServiceReturnValue<EmailNotification> outPut = new NCheckServiceReturnValue<EmailNotification>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // The returned object replaces the default, so the configuration the
                        // caller sees is the service's.
                        outPut = this._channel.GetEmailConfigurations(customerId);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// Write counterpart of GetEmailConfigurations. The object passed in is sent for
        /// customerId, and only a status result comes back.
        /// </summary>
        public NCheckServiceReturnValue SetEmailConfigurations(string customerId, EmailNotification emailNotification)
        {
            NCheckServiceReturnValue outPut = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // customerId and emailNotification are sent as separate arguments, so the
                        // proxy does not check that they refer to the same customer.
                        outPut = this._channel.SetEmailConfigurations(customerId, emailNotification);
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
                this.HandleException(ex, outPut);
            }
            return outPut;
        }

        /// <summary>
        /// Unlike the other writes, this returns NCheckServiceReturnValueLong, a long-valued
        /// result. On failure the default instance created below is returned.
        /// </summary>
        public NCheckServiceReturnValueLong PutRoutineJob(string jobId, RoutineJob entity)
        {
            NCheckServiceReturnValueLong outPut = new NCheckServiceReturnValueLong();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)this._channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        // Implement passing of user credentials to HTTP service
                        String cs_credentials = String.Format("{0}:{1}", this._uname, this._pwd);
                        String cs_credentials64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(cs_credentials));
                        WebOperationContext.Current.OutgoingRequest.Headers[HttpRequestHeader.Authorization] = String.Format("Basic {0}", cs_credentials64);
                        // jobId and entity are both sent, and the service's result replaces the
                        // default object.
                        outPut = this._channel.PutRoutineJob(jobId, entity);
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
                // Handled like every other method here: the default long-valued result goes to
                // HandleException and is then returned.
                this.HandleException(ex, outPut);
            }
            return outPut;
        }
        #endregion
    }
}
