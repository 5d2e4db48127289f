/*
 * Forwards peripheral, device, media-format, user-group, customer custom-field and error-modality
 * operations from the administrator service interface to a shared remote channel, with one method
 * per operation. Each method follows the same sequence. It opens an OperationContextScope on
 * _channel, takes _channelLock as a reader and calls ValidateChannel. It then attaches an HTTP
 * Basic Authorization header built from _uname and _pwd and invokes the same-named channel
 * operation with its arguments unchanged. The lock is released in a finally block. Any exception
 * from the cast, the lock, the validation or the call is caught and passed to HandleException,
 * along with the default result object that the method then returns.
 */
using NCheck.Core.Model;
using NCheck.Core.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /* 1.9 Peripheral functions  */

        #region remove peripheral

        public NCheckServiceReturnValue RemovePeripheral(string peripheralId)
        {
            // Built before the try so the catch block has a non-null object to hand to
            // HandleException. It is replaced only when the channel call returns, so after a
            // failure the caller gets this same instance back.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();

            // The outer try also covers the channel cast and the scope creation, so a failure at
            // any step, not just the remote call, reaches HandleException.
            try
            {
                // OperationContextScope makes a new operation context current for this thread
                // until the using block ends, which is what lets WebOperationContext.Current below
                // refer to this call's outgoing request on _channel. Its constructor needs an
                // IContextChannel, reached by casting the channel through IClientChannel.
                // Disposing the scope restores the previous context, so the header set here
                // belongs only to this call.
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    // Taken in reader mode, so concurrent proxy calls can share it. It is acquired
                    // before the inner try: if acquisition throws, for instance on timeout after
                    // _channelLockTimeout, the finally below is skipped and the exception goes
                    // straight to the outer catch, with no lock to release.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        // ValidateChannel runs under the lock and before anything is sent; if it
                        // throws, neither the header nor the call happens. The header value is
                        // "Basic " followed by the Base64 of the UTF-8 bytes of user name, colon,
                        // password. For example, _uname "a" and _pwd "b" give "a:b", the bytes 61
                        // 3A 62, which encode to "YTpi", so the header is "Basic YTpi". It must be
                        // set inside the scope and before the call, because it belongs to the
                        // current outgoing request.
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        // The channel's result replaces the default object wholesale, so on
                        // success the caller receives the service's result object rather than the
                        // one built above.
                        ret = _channel.RemovePeripheral(peripheralId);
                    }
                    finally
                    {
                        // Releases only if this thread holds a reader lock, so the finally never
                        // releases a lock it lacks. It runs whether validation, the header step or
                        // the call succeeded or threw, and always before an exception reaches the
                        // outer catch.
                        if (_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing here inspects the exception type, so a lock timeout, a failed cast, a
                // validation failure and a communication error all take this same path.
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region remove paired peripheral

        /// <summary>
        /// Same sequence as RemovePeripheral, differing only in the channel operation called.
        /// peripheralId is forwarded without any null, empty or format check.
        /// </summary>
        public NCheckServiceReturnValue RemovePairedPeripheral(string peripheralId)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.RemovePairedPeripheral(peripheralId);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region GetPeripheralByHardwareId

        /// <summary>
        /// Returns the generic result type. After a failure its payload is only what the
        /// default-constructed result and HandleException leave in it, not a peripheral looked up
        /// by the service.
        /// </summary>
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareId(string hardwareId)
        {
            NCheckServiceReturnValue<Peripheral> ret = new NCheckServiceReturnValue<Peripheral>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetPeripheralByHardwareId(hardwareId);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region GetPeripheralByHardwareIdAndMac

        /// <summary>
        /// Both hardwareId and mac are sent exactly as given. This proxy neither changes the MAC
        /// string's case or separators nor checks that either value is present.
        /// </summary>
        public NCheckServiceReturnValue<Peripheral> GetPeripheralByHardwareIdAndMac(string hardwareId, string mac)
        {
            NCheckServiceReturnValue<Peripheral> ret = new NCheckServiceReturnValue<Peripheral>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetPeripheralByHardwareIdAndMac(hardwareId, mac);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        /* 1.10 PutDevice */

        #region PutDeviceByMac

        /// <summary>
        /// This method is custom implemented on host because of specific return type.
        /// </summary>
        public NCheckServiceReturnValue<Device> PutDeviceByMac(String deviceId, String macAddress,
            Device entity)
        {
            // deviceId, macAddress and entity travel together in one call. The proxy does not
            // compare deviceId with anything inside entity, so any mismatch between them is
            // forwarded unchanged.
            NCheckServiceReturnValue<Device> ret = new NCheckServiceReturnValue<Device>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.PutDeviceByMac(deviceId, macAddress, entity);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        /*1.13 Media formats  */

        #region PutMediaFormat

        /// <summary>
        /// 1.13.1 PutMediaFormat 
        /// This method is custom implemented on host because of specific return type.
        /// </summary>
        public NCheckServiceReturnValueLong PutMediaFormat(String mediaFormatId, MediaFormat format)
        {
            // The result is the long-valued result type. After a failure it holds the default
            // instance's value, which a caller should not read as a value produced by the service.
            NCheckServiceReturnValueLong ret = new NCheckServiceReturnValueLong();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.PutMediaFormat(mediaFormatId, format);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region GetMediaFormats

        /// <summary>
        /// Because this call takes only the reader lock, it can run at the same time as
        /// PutMediaFormat on another thread. The proxy itself imposes no ordering between a write
        /// and a following read.
        /// </summary>
        public NCheckServiceReturnValue<IList<MediaFormat>> GetMediaFormats(String peripheralId)
        {
            NCheckServiceReturnValue<IList<MediaFormat>> ret = new NCheckServiceReturnValue<IList<MediaFormat>>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetMediaFormats(peripheralId);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        /* 1.16 Attaching and detaching UserGroups from devices */

        #region AttachUserGroupsToDevice

        
        public NCheckServiceReturnValue AttachUserGroupsToDevice(string deviceId, IList<long> userGroupIds)
        {
            // userGroupIds is forwarded as one list in a single request. An empty or null list is
            // not filtered out here, and duplicate ids are passed through as they are.
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.AttachUserGroupsToDevice(deviceId, userGroupIds);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region DetachUserGroupsFromDevice
        
        /// <summary>
        /// Mirrors AttachUserGroupsToDevice with the same argument shapes. An attach followed by a
        /// detach of the same ids makes two separate requests, each with its own scope, lock hold
        /// and header, so nothing here makes the pair atomic.
        /// </summary>
        public NCheckServiceReturnValue DetachUserGroupsFromDevice(string deviceId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.DetachUserGroupsFromDevice(deviceId, userGroupIds);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region GetAttachedUserGroupsToDevice
        
        /// <summary>
        /// Read counterpart of the attach and detach calls. It takes only deviceId, and the groups
        /// come back as a list inside the generic result.
        /// </summary>
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToDevice(string deviceId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> ret = new NCheckServiceReturnValue<IList<UserGroup>>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetAttachedUserGroupsToDevice(deviceId);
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
                HandleException(ex, ret);
            }

            return ret;
        }


        #endregion

        #region GetCustomFieldsFromCustomerToDevice

        /// <summary>
        /// Although the operation name mentions devices, the only argument is customerId, forwarded
        /// as given. The list elements are CustomerToDeviceCustom.
        /// </summary>
        public NCheckServiceReturnValue<IList<CustomerToDeviceCustom>> GetCustomFieldsFromCustomerToDevice(string customerId)
        {
            NCheckServiceReturnValue<IList<CustomerToDeviceCustom>> ret = new NCheckServiceReturnValue<IList<CustomerToDeviceCustom>>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetCustomFieldsFromCustomerToDevice(customerId);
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
                HandleException(ex, ret);
            }

            return ret;
        }


        #endregion

        #region log errors

        #region PutErrorModality

        
        /// <summary>
        /// errorModalityId is passed as a string, as in GetErrorModality, whereas
        /// DeleteErrorModality takes a list of long ids. The proxy does no conversion between the
        /// two forms.
        /// </summary>
        public NCheckServiceReturnValueLong PutErrorModality(string errorModalityId, ErrorModality entity)
        {
            NCheckServiceReturnValueLong ret = new NCheckServiceReturnValueLong();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.PutErrorModality(errorModalityId, entity);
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
                HandleException(ex, ret);
            }

            return ret;
        }
        #endregion

        #region DeleteErrorModality
        
        /// <summary>
        /// All ids go in one request. The proxy does not split the list, remove duplicates or
        /// reject an empty or null list, so the returned result covers a single call for the whole
        /// set.
        /// </summary>
        public NCheckServiceReturnValue DeleteErrorModality(IList<long> errorModalityIds)
        {
            NCheckServiceReturnValue ret = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.DeleteErrorModality(errorModalityIds);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #region GetErrorModality

        /// <summary>
        /// Single-item lookup by string id. Like every method here, it holds the reader lock for
        /// the full network round trip, so a slow response keeps the lock held that long and
        /// anything waiting to take it for writing waits as well.
        /// </summary>
        public NCheckServiceReturnValue<ErrorModality> GetErrorModality(string errorModalityId)
        {
            NCheckServiceReturnValue<ErrorModality> ret = new NCheckServiceReturnValue<ErrorModality>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetErrorModality(errorModalityId);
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
                HandleException(ex, ret);
            }

            return ret;
        }
        #endregion

        #region GetErrorModalityRange

        /// <summary>
        /// startIndex and count are forwarded unchanged, with no check for negative or zero values.
        /// Paging with this method and ErrorModalityCount takes two separate calls, each with its
        /// own lock hold, so the total can change between them.
        /// </summary>
        public NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ErrorModality>> ret = new NCheckServiceReturnValue<IList<ErrorModality>>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetErrorModalityRange(startIndex, count);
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
                HandleException(ex, ret);
            }

            return ret;
        }
        #endregion

        #region ErrorModalityCount
        
        /// <summary>
        /// Takes no arguments, yet it still goes through the full scope, lock, validation and
        /// header sequence. After a failure the int-valued result holds the default instance's
        /// value, which a caller must not treat as a real count.
        /// </summary>
        public NCheckServiceReturnValueInt ErrorModalityCount()
        {
            NCheckServiceReturnValueInt ret = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.ErrorModalityCount();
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
                HandleException(ex, ret);
            }

            return ret;
        }
        #endregion

        #region GetErrorModalityRangeByCustomerId

        /// <summary>
        /// Adds customerId in front of the same startIndex and count pair that
        /// GetErrorModalityRange takes. All three are forwarded in that order, without any local
        /// check.
        /// </summary>
        public NCheckServiceReturnValue<IList<ErrorModality>> GetErrorModalityRangeByCustomerId(string customerId, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ErrorModality>> ret = new NCheckServiceReturnValue<IList<ErrorModality>>();

            try
            {
                using (new OperationContextScope((IContextChannel)(IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);

                    try
                    {
                        ValidateChannel();
                        (WebOperationContext.Current.OutgoingRequest.Headers)[HttpRequestHeader.Authorization] = String.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", _uname, _pwd))));
                        ret = _channel.GetErrorModalityRangeByCustomerId(customerId, startIndex, count);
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
                HandleException(ex, ret);
            }

            return ret;
        }

        #endregion

        #endregion
    }
}
