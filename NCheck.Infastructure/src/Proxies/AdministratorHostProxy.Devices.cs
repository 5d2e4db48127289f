/*
 * Forwards device, peripheral, ID-policy and auto-start administration calls to a remote service
 * channel, attaching HTTP Basic credentials to each outgoing request. Every method follows the
 * same sequence: open an OperationContextScope on _channel, take a reader lock on _channelLock,
 * call ValidateChannel, set the authorization header from _uname and _pwd, then return whatever
 * the matching _channel method returns. Because the lock is a reader lock, many such calls may run
 * at once, while any holder of the writer lock is held off until they finish. Exceptions raised
 * inside a method go to HandleException together with the result object, which is then returned.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Services;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Asks the service to delete the device with this id; the proxy does no checking of
        /// deviceId itself, so null or empty values reach the service as given.
        /// </summary>
        public NCheckServiceReturnValue DeleteDevice(string deviceId)
        {
            // Created up front so that HandleException has an object to fill, and the method has
            // something to return, when the scope, the lock or the call fails before the service
            // answers.
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                // The scope makes a new operation context current on this thread, so
                // WebOperationContext.Current below refers to it, and the header set there applies
                // to calls made on _channel inside this block; disposing it restores the previous
                // context. The cast throws if _channel is not an IContextChannel, and the outer
                // catch then handles that.
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    // Acquired before the try, so that if it times out after _channelLockTimeout
                    // and throws, the finally block is never entered and no release is attempted;
                    // that exception goes straight to the outer catch.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Runs while the reader lock is held; if it throws, the header is not set
                        // and the service is not called.
                        ValidateChannel();
                        // Rebuilt on every call because each new scope starts with empty outgoing
                        // headers. The value is the word Basic, a space, and the Base64 of the
                        // UTF-8 bytes of user name, colon, password. For example, user a and
                        // password b give a:b, whose three bytes encode to YTpi, so the header
                        // reads Basic YTpi.
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        // The service result replaces the default object entirely, so on success
                        // the caller gets exactly what the channel returned.
                        retVal = _channel.DeleteDevice(deviceId);
                    }
                    finally
                    {
                        // Releases only a lock this thread holds, because ReleaseReaderLock on a
                        // lock that is not held throws, and a throw from a finally block would
                        // replace the exception from the call.
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                // Catches everything raised in the scope, including lock timeouts and cast
                // failures. HandleException receives the still-default result, since retVal is
                // replaced only when the channel call returns.
                HandleException(x, retVal);
            }
            // Returned on both the success and the failure path, so callers inspect the result
            // object instead of catching exceptions from this proxy.
            return retVal;
        }

        /// <summary>
        /// Fetches one device by id. On failure, the NCheckServiceReturnValue&lt;Device&gt; created
        /// below is what HandleException processes and what the caller receives.
        /// </summary>
        public NCheckServiceReturnValue<Device> GetDevice(string deviceId)
        {
            NCheckServiceReturnValue<Device> retVal = new NCheckServiceReturnValue<Device>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetDevice(deviceId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Fetches a page of devices. startIndex and count go to the service unchanged, with no
        /// range check here, so zero, negative or out-of-range values are left for the service to
        /// deal with.
        /// </summary>
        public NCheckServiceReturnValue<IList<Device>> GetDeviceRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<Device>> retVal = new NCheckServiceReturnValue<IList<Device>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetDeviceRange(startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the total device count wrapped in NCheckServiceReturnValueInt. Although it takes
        /// no arguments, it still carries the authorization header and takes the reader lock like
        /// every other method here.
        /// </summary>
        public NCheckServiceReturnValueInt DeviceCount()
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.DeviceCount();
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Counts devices using deviceId and an integer filter. The meaning of filter values is not
        /// defined in this proxy, which passes the pair through untouched.
        /// </summary>
        public NCheckServiceReturnValueInt DeviceCountByFilter(string deviceId, int filter)
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.DeviceCountByFilter(deviceId, filter);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Same shape as DeviceCountByFilter, a device id plus an integer filter, but forwarded to
        /// the channel's PeripheralCount operation, so the two bodies must not be mixed up when
        /// editing.
        /// </summary>
        public NCheckServiceReturnValueInt PeripheralCount(string deviceId, int filter)
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.PeripheralCount(deviceId, filter);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Paged device lookup scoped to one customer, with startIndex and count passed through
        /// unchanged. GetDeviceCountByCustomerId gives the matching total for the same customerId.
        /// </summary>
        public NCheckServiceReturnValue<IList<Device>> GetDeviceRangeByCustomerId(string customerId, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<Device>> retVal = new NCheckServiceReturnValue<IList<Device>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetDeviceRangeByCustomerId(customerId, startIndex, count);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the number of devices for a customer. Like the other count methods it yields
        /// NCheckServiceReturnValueInt, created here so that a failed call still returns a result
        /// object.
        /// </summary>
        public NCheckServiceReturnValueInt GetDeviceCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetDeviceCountByCustomerId(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// customerId and deviceCode are forwarded in that order. Since both are strings, swapping
        /// them would still compile, so the order must be kept by hand.
        /// </summary>
        public NCheckServiceReturnValue<Device> GetDeviceByCode(string customerId, string deviceCode)
        {
            NCheckServiceReturnValue<Device> retVal = new NCheckServiceReturnValue<Device>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetDeviceByCode(customerId, deviceCode);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Sends the customer's auto-start flag to the service; it is the only method here that
        /// takes a bool. The value later read by GetAutoStartNewDevices comes from the service,
        /// since this proxy keeps no copy of it.
        /// </summary>
        public NCheckServiceReturnValue SetAutoStartNewDevices(string customerId, bool autoStart)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.SetAutoStartNewDevices(customerId, autoStart);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the auto-start flag back as NCheckServiceReturnValueBool; until the service
        /// answers, the result is the default instance created below.
        /// </summary>
        public NCheckServiceReturnValueBool GetAutoStartNewDevices(string customerId)
        {
            NCheckServiceReturnValueBool retVal = new NCheckServiceReturnValueBool();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetAutoStartNewDevices(customerId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Attaches the named ID policies to one device in a single service call. The list is sent
        /// as given, with no local filtering of null, empty or duplicate names.
        /// </summary>
        public NCheckServiceReturnValue AttachIdPoliciesToDevice(string deviceId, IList<string> policyNames)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.AttachIdPoliciesToDevice(deviceId, policyNames);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Takes the same parameters as AttachIdPoliciesToDevice and forwards the list unchanged,
        /// so any handling of names that are not attached is left to the service.
        /// </summary>
        public NCheckServiceReturnValue DetachIdPoliciesFromDevice(string deviceId, IList<string> policyNames)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.DetachIdPoliciesFromDevice(deviceId, policyNames);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the attached policies as IdPolicy objects, while attach and detach take policy
        /// names as strings, so the input and output shapes differ.
        /// </summary>
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<IdPolicy>> retVal = new NCheckServiceReturnValue<IList<IdPolicy>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetAttachedIdPoliciesToDevice(deviceId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Links one peripheral to one device by id. deviceId comes first here, while PutPeripheral
        /// takes peripheralId first, so argument order differs between the two.
        /// </summary>
        public NCheckServiceReturnValue AttachPeripheralToDevice(string deviceId, string peripheralId)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.AttachPeripheralToDevice(deviceId, peripheralId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Takes the same deviceId, peripheralId order as AttachPeripheralToDevice and forwards it
        /// to the channel's DetachPeripheralFromDevice.
        /// </summary>
        public NCheckServiceReturnValue DetachPeripheralFromDevice(string deviceId, string peripheralId)
        {
            NCheckServiceReturnValue retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.DetachPeripheralFromDevice(deviceId, peripheralId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Lists the peripherals attached to a device as Peripheral objects. On failure, the
        /// default result created below is what HandleException receives and what the caller gets.
        /// </summary>
        public NCheckServiceReturnValue<IList<Peripheral>> GetAttachedPeripheralToDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<Peripheral>> retVal = new NCheckServiceReturnValue<IList<Peripheral>>();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                        retVal = _channel.GetAttachedPeripheralToDevice(deviceId);
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                HandleException(x, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Sends a Peripheral together with its id and a device id, and returns a long wrapped in
        /// NCheckServiceReturnValueLong. Unlike the other methods, it has its own catch inside the
        /// lock.
        /// </summary>
        public NCheckServiceReturnValueLong PutPeripheral(string peripheralId, string deviceId, Peripheral peripheral)
        {
            NCheckServiceReturnValueLong retVal = new NCheckServiceReturnValueLong();

            try
            {
                using (new OperationContextScope((IContextChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // Any exception from the headers or the service call is handled here, so
                        // the caller gets a result filled by HandleException. Only lock timeouts
                        // and scope errors reach the outer handler in this method.
                        try
                        {
                            // Because of the inner catch, a throw here is handled while the reader
                            // lock is still held, and the finally below releases the lock
                            // afterwards.
                            ValidateChannel();
                            WebOperationContext.Current.OutgoingRequest.Headers[Values.HTTP_AUTHORIZATION] = string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _uname, _pwd))));
                            retVal = _channel.PutPeripheral(peripheralId, deviceId, peripheral);
                        }
                        catch (Exception x)
                        {
                            // Since this catch handles the exception, the outer catch sees only
                            // errors raised outside this block, or one raised by HandleException
                            // itself.
                            HandleException(x, retVal);
                        }
                    }
                    finally
                    {
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception x)
            {
                // Handles exceptions from creating the scope, casting _channel or acquiring the
                // lock, at which point retVal is still the default instance.
                HandleException(x, retVal);
            }
            return retVal;
        }
    }
}
