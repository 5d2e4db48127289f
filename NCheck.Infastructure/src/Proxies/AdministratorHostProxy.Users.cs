/*
 * Forwards user-related administrator operations to a remote service through the shared _channel,
 * and every method wraps its call in the same sequence. Each one builds an empty result of its
 * return type, opens an OperationContextScope on the channel and takes a reader lock on
 * _channelLock. It then runs ValidateChannel, sets an outgoing HTTP header built from _uname and
 * _pwd, and replaces the result with whatever the channel returns. The lock is released in a
 * finally block. Any exception, including a lock timeout, goes to HandleException along with the
 * pre-built result, so failures come back in the returned object unless HandleException throws.
 */
using System;
using System.Runtime.CompilerServices;

namespace NCheck.Infastructure.Proxies
{
    using NCheck.Core.Services;
    using NCheck.Core.Model;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Collections.Generic;
    using System.ServiceModel;

    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// NoInlining keeps this method as its own frame, so the JIT never merges it into a caller
        /// and it shows in stack traces; every method here carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteUser(string userId)
        {
            // The caller receives this default instance only when a step below throws. On success
            // it is discarded and replaced by the channel's own return value, so a null reply from
            // the service is returned as null.
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            // The try also covers creating the scope, so a failed cast of _channel to
            // IClientChannel or a failing scope constructor reaches HandleException instead of
            // escaping to the caller.
            try
            {
                // OperationContextScope makes a new OperationContext current on this thread, and
                // WebOperationContext.Current below reads that context, so the header set there
                // goes only with the call made inside this scope. Disposing the scope restores the
                // previous context, so the header does not carry over to later calls.
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    // The reader lock lets calls through this proxy run together while excluding
                    // any holder of the writer lock. It is taken before the inner try. If it times
                    // out after _channelLockTimeout it throws, the finally below does not run, and
                    // the exception goes straight to the outer catch.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // ValidateChannel runs under the reader lock and before the header is
                        // built. If it throws, no header is set and no request is sent, and the
                        // finally still releases the lock.
                        ValidateChannel();
                        // The header value is the Base64 text of the UTF-8 bytes of the formatted
                        // _uname and _pwd pair. Base64 turns every 3 bytes into 4
                        // characters, so a 9-byte string becomes 12 characters. Non-ASCII
                        // characters take 2 to 4 bytes each before encoding. The indexer replaces
                        // any value already set for the same name, so repeated calls never
                        // duplicate it.
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // The service reply replaces the default result. userId is forwarded
                        // unchanged, with no local null or format check.
                        result = _channel.DeleteUser(userId);
                    }
                    finally
                    {
                        // IsReaderLockHeld guards the release because ReleaseReaderLock throws
                        // when the thread holds no reader lock. With the check, the finally cannot
                        // replace an earlier exception with a lock error.
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // HandleException gets the same result instance that is returned next, so whatever
                // it sets on that object is what the caller sees; nothing in this method rethrows.
                HandleException(ex, result);
            }
            // On success this is the channel's reply. On failure it is the instance created at the
            // top, after HandleException has handled it.
            return result;
        }

        /// <summary>
        /// Forwards userId to the channel's GetUser using the same scope, lock and header sequence
        /// as DeleteUser. The generic result type carries the User the service sends back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<User> GetUser(string userId)
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        // The header is rebuilt from _uname and _pwd on every call rather than
                        // cached, so a change to either field shows up in the next request made
                        // through this proxy.
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // If the service returns null, result becomes null. Callers must handle
                        // that case as well as a result object describing an error.
                        result = _channel.GetUser(userId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// startIndex and count are forwarded exactly as given. This proxy rejects neither negative
        /// nor oversized values, so startIndex 0 with count 0 reaches the service unchanged and any
        /// paging limits are left to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> GetUserRange(int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // The scope opened above is still active here, so the header set on the
                        // previous line goes with this request only.
                        result = _channel.GetUserRange(startIndex, count);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// customerId, the paging values and the four bool flags pass straight through; their
        /// meaning is decided by the service, not here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> GetUserRangeWithParams(string customerId, int startIndex, int count, bool loadStatus, bool loadImage, bool loadBlocked, bool loadDeleted)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // The argument order must match the channel method exactly: customerId,
                        // startIndex, count, then loadStatus, loadImage, loadBlocked and
                        // loadDeleted. Swapping two of the bools would still compile and would
                        // send the wrong flags.
                        result = _channel.GetUserRangeWithParams(customerId, startIndex, count, loadStatus, loadImage, loadBlocked, loadDeleted);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Takes no arguments, but still needs the scope, the reader lock and the header like every
        /// other call here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt UserCount()
        {
            // NCheckServiceReturnValueInt is written without type arguments, so the count comes
            // back through this dedicated result type rather than through the generic
            // NCheckServiceReturnValue.
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.UserCount();
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Takes the same paging parameters as GetUserRange plus customerId, and checks none of
        /// them locally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> GetUserRangeByCustomerId(string customerId, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<User>> result = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    // _channelLockTimeout bounds the wait, so a writer lock held for too long
                    // makes this call fail through HandleException instead of blocking without
                    // end.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.GetUserRangeByCustomerId(customerId, startIndex, count);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Returns the count for one customerId in the same int result type as UserCount. An empty
        /// or unknown customerId is forwarded as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetUserCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.GetUserCountByCustomerId(customerId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// All six strings, image included, are forwarded unchanged. The proxy adds no size limit,
        /// so a large image string is sent as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool CanAttachIdentificationRecord(string customerId, string userId, string idRecordId, string identificationValue, string identificationType, string image)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // The service's bool answer arrives wrapped in
                        // NCheckServiceReturnValueBool. On an exception the caller instead gets
                        // the default instance built above.
                        result = _channel.CanAttachIdentificationRecord(customerId, userId, idRecordId, identificationValue, identificationType, image);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// The records list reference is handed to the channel, which serializes it for the
        /// request. An empty list is forwarded as it is, and the proxy neither copies nor checks
        /// its entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachIdentificationRecordsToUser(string userId, IList<IdentificationRecord> records)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // The header set just above goes with this one request, whatever the size
                        // of records.
                        result = _channel.AttachIdentificationRecordsToUser(userId, records);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Identification records are named here by long ids rather than by the whole
        /// IdentificationRecord objects the attach call takes. Duplicate ids in the list are not
        /// removed by this proxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachIdentificationRecordsFromUser(string userId, IList<long> identificationRecordIds)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.DetachIdentificationRecordsFromUser(userId, identificationRecordIds);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// identificationType is an int here, while CanAttachIdentificationRecord takes it as a
        /// string; the proxy converts neither one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachIdentificationTypeFromUser(string userId, int identificationType)
        {
            NCheckServiceReturnValue result = new NCheckServiceReturnValue();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.DetachIdentificationTypeFromUser(userId, identificationType);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// loadImages is forwarded as given. The proxy itself neither loads nor strips any image
        /// data from the returned records.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<IdentificationRecord>> GetAttachedIdentificationRecordsToUser(string userId, bool loadImages)
        {
            NCheckServiceReturnValue<IList<IdentificationRecord>> result = new NCheckServiceReturnValue<IList<IdentificationRecord>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.GetAttachedIdentificationRecordsToUser(userId, loadImages);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Follows the same sequence and returns the list of UserGroup from the channel, or the
        /// default result if any step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToUser(string userId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> result = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.GetAttachedUserGroupsToUser(userId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Keyed by customerId only, unlike the user methods beside it that take a userId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<CustomerToUserCustom>> GetCustomFieldsFromCustomerToUser(string customerId)
        {
            NCheckServiceReturnValue<IList<CustomerToUserCustom>> result = new NCheckServiceReturnValue<IList<CustomerToUserCustom>>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.GetCustomFieldsFromCustomerToUser(customerId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Unlike DeleteUser, which returns a plain NCheckServiceReturnValue, this call also takes
        /// customerId and returns an int result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt CustomDeleteUser(string customerId, string userId)
        {
            NCheckServiceReturnValueInt result = new NCheckServiceReturnValueInt();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.CustomDeleteUser(customerId, userId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// userName and password are the values being checked and are sent as call parameters. The
        /// header still carries the proxy's own _uname and _pwd, so the two sets of credentials are
        /// independent of each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<User> UserValidation(string userName, byte[] password)
        {
            NCheckServiceReturnValue<User> result = new NCheckServiceReturnValue<User>();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        // password is a byte array and reaches the channel as given. This method
                        // does not encode it the way it Base64-encodes the header credentials.
                        result = _channel.UserValidation(userName, password);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                HandleException(ex, result);
            }
            return result;
        }

        /// <summary>
        /// Here password is a string passed alongside userId and deviceId. Like UserValidation's
        /// arguments, it is separate from the _pwd used for the header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool AttachPersonnelDeviceToUser(string userId, string password, string deviceId)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                using(new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[StringDecoder.Decode(0x25D4A)] = string.Format(StringDecoder.Decode(0x25D68), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(StringDecoder.Decode(0x25D7E), _uname, _pwd))));
                        result = _channel.AttachPersonnelDeviceToUser(userId, password, deviceId);
                    }
                    finally
                    {
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure ends here, whether a lock timeout, a cast or validation error, or a
                // fault from the service. The caller then gets the bool result object rather than
                // an exception, unless HandleException throws.
                HandleException(ex, result);
            }
            return result;
        }
    }
}
