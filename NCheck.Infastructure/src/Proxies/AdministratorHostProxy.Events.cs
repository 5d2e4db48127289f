/*
 * Forwards event, error-modality and group, policy and device attachment calls to a remote service
 * through the shared _channel, with one wrapper per IAdministratorService member. Every wrapper
 * runs the same sequence: it opens an OperationContextScope on the channel, takes a reader lock on
 * _channelLock, calls ValidateChannel, sets one outgoing HTTP header from _uname and _pwd, and
 * then passes its arguments unchanged to the matching _channel method. The reader lock is released
 * in a finally block whether the call succeeds or not. Any exception, including a lock timeout, is
 * caught and handed to HandleException together with the return object, which the wrapper then
 * returns. The state these calls share is _channel, _channelLock, _channelLockTimeout, _uname and
 * _pwd from the rest of the class.
 */
using NCheck.Core.Services;
using NCheck.Core.Model;
using System.Collections.Generic;
using System.ServiceModel.Web;
using System;
using System.Text;
using System.ServiceModel;
using NCheck.Infastructure;
using PEcZlC823RSBllf3NM;

namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
		#region IAdministratorService Members

        /// <summary>
        /// Returns the service's count for customerId inside an NCheckServiceReturnValueInt.
        /// customerId is passed through untouched, so a null or empty string reaches the service as
        /// it is. NoInlining keeps this wrapper as its own stack frame, so each proxy call shows up
        /// under its own name in stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetErrorModalityCountByCustomerId(string customerId)
        {
            // The result object is created before anything can fail, so HandleException always has
            // an instance to record into. If the remote call never completes, the caller gets this
            // default object back rather than null.
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();
            try
            {
                // OperationContextScope makes the channel's context current on this thread until
                // it is disposed. WebOperationContext.Current below reads that context, so the
                // header must be set inside this using block and before the channel call, or it
                // would not travel with this request.
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    // A reader lock lets any number of proxy calls run at once while shutting out
                    // any code that holds the writer lock on _channelLock. If the lock is not
                    // granted within _channelLockTimeout, the exception it throws skips the inner
                    // try and lands in the outer catch.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // ValidateChannel runs only after the lock is held, so its check happens
                        // under the same lock as the remote call below.
                        ValidateChannel();
                        
                        // The header value is built from two fields, _uname and _pwd,
                        // formatted into one string. That string is encoded as UTF-8 and then
                        // Base64. Base64 yields 4 characters for every 3 bytes, rounded up, so 10
                        // UTF-8 bytes become 16 characters. A non-ASCII character takes 2 to 4
                        // bytes and so lengthens the value. The header is rebuilt on every call,
                        // so it always reflects the fields' current values.
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The service's own return object replaces the default one. A fault thrown
                        // here still passes through the finally block, which releases the lock
                        // before the catch runs.
                        returnValue = _channel.GetErrorModalityCountByCustomerId(customerId);
                    }
                    finally
                    {
                        // IsReaderLockHeld is checked so that the release runs only when this
                        // thread holds a reader lock. Releasing without holding one would throw
                        // from inside the finally block.
                        if(_channelLock.IsReaderLockHeld)
                        {
                            _channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Faults from creating the scope, locking, validating or the remote call all end
                // up here. HandleException receives whatever object returnValue holds at the
                // moment of failure, which is normally the default created at the top.
                HandleException(ex, returnValue);
            }

            // The same object is returned on success and after a handled failure, so the outcome
            // must be read from the object rather than caught as an exception.
            return returnValue;
        }
        
		/// <summary>
		/// Takes no arguments and clears error modalities through the channel, returning the plain
		/// NCheckServiceReturnValue. Apart from the shared scope, lock, header and error handling,
		/// the wrapper adds nothing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue ClearAllErrorModalities()
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    // If this lock times out, no request is sent, so nothing is cleared on the
                    // service side.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        // OutgoingRequest belongs to the scope opened above, so setting the header
                        // here affects only the request sent by the next statement.
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // A clear-all call has no arguments to check. The only preconditions are
                        // the held lock and a channel that passed ValidateChannel.
                        returnValue = _channel.ClearAllErrorModalities();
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
            catch (Exception ex)
            {
                // A failed clear still yields a return object. Whether that object signals failure
                // depends on what HandleException writes into it.
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Sends entity under eventId and gets a long back in an NCheckServiceReturnValueLong.
		/// Neither eventId nor entity is checked here, so a null entity is forwarded to the channel
		/// unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutEvent(string eventId, NCheck.Core.Model.Event entity)
        {
            // Starts as a fresh NCheckServiceReturnValueLong, so a failure before the call still
            // returns a typed result whose long value was never set by the service.
            NCheckServiceReturnValueLong returnValue = new NCheckServiceReturnValueLong();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    // Even a write like this one takes only the reader lock, so two PutEvent calls
                    // from different threads can be on the channel at the same time.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The entity reference is handed to the channel directly, and this code
                        // makes no copy of it first.
                        returnValue = _channel.PutEvent(eventId, entity);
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
            catch (Exception ex)
            {
                // The return object passed to HandleException here is normally the default one,
                // because the assignment from the channel only completes when the call succeeds.
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Deletes the event named by eventId through the channel. The id is not checked locally,
		/// so an unknown, null or empty id is left for the service to answer.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteEvent(string eventId)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    // The lock and the scope are taken in the same order as in every other
                    // wrapper: the scope first, then the reader lock, and the lock is released
                    // first on the way out.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The result comes entirely from the service. This wrapper does not
                        // confirm the deletion or look the event up afterwards.
                        returnValue = _channel.DeleteEvent(eventId);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Removes all event logs in one remote call. Nothing here narrows the range or asks for
		/// confirmation, so the whole effect rests with the service.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteAllEventLogs()
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    // A timeout on this lock means the request is never sent, so a failed result
                    // from this method can mean the logs were not touched.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        returnValue = _channel.DeleteAllEventLogs();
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
            catch (Exception ex)
            {
                // A failure returns the default NCheckServiceReturnValue through HandleException
                // instead of an exception, so the caller has to inspect the result to learn
                // whether the logs are gone.
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Fetches one Event by eventId into an NCheckServiceReturnValue&lt;Event&gt;. On failure
        /// the returned object is the default one created below, so its payload was never filled by
        /// the service.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<NCheck.Core.Model.Event> GetEvent(string eventId)
        {
            NCheckServiceReturnValue<NCheck.Core.Model.Event> returnValue = new NCheckServiceReturnValue<NCheck.Core.Model.Event>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The generic result type must match what the channel returns for
                        // GetEvent, since the service's object is assigned directly with no
                        // conversion.
                        returnValue = _channel.GetEvent(eventId);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
        /// <summary>
        /// startIndex and count go to the channel exactly as given, with no bounds or sign checks.
        /// A call with startIndex 20 and count 10 sends exactly those two numbers, and how they
        /// select events, or what happens when they are negative or past the end, is decided by the
        /// service.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<NCheck.Core.Model.Event>> GetEventRange(int startIndex, int count)
        {
            // This wrapper never fills the list inside the default object, so only a successful
            // service result carries events.
            NCheckServiceReturnValue<IList<NCheck.Core.Model.Event>> returnValue = new NCheckServiceReturnValue<IList<NCheck.Core.Model.Event>>();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // Both integers are forwarded in the order the interface declares them,
                        // first startIndex and then count.
                        returnValue = _channel.GetEventRange(startIndex, count);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Gets an int count from the channel. Like GetErrorModalityCountByCustomerId, it uses
		/// NCheckServiceReturnValueInt, so a failed call yields that type's default object rather
		/// than an exception.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt EventCount()
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();            
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The count is read under the reader lock, but that lock covers only this
                        // one call. A later GetEventRange runs under a separate acquisition, so
                        // the count may have changed by then.
                        returnValue = _channel.EventCount();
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Links the groups in userGroupIds to eventId in one remote call. The list is forwarded
		/// without copying, deduplicating or a null check, so duplicates or an empty list are left
		/// to the service.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachUserGroupsToEvent(string eventId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // eventId and userGroupIds are forwarded unchanged in a single request. If
                        // the request fails partway, it is the service, not this wrapper, that
                        // decides whether some groups were linked.
                        returnValue = _channel.AttachUserGroupsToEvent(eventId, userGroupIds);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Mirrors AttachUserGroupsToEvent with the same eventId and long-id list, but sends them
		/// to DetachUserGroupsFromEvent on the channel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachUserGroupsFromEvent(string eventId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // Ids that are not currently attached are forwarded like any others. This
                        // code has no local record of which groups are linked.
                        returnValue = _channel.DetachUserGroupsFromEvent(eventId, userGroupIds);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Reads the user groups linked to eventId as an IList&lt;UserGroup&gt;. The list type is
        /// the same as for the attendant-group read, but the two go to different channel methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedUserGroupsToEvent(string eventId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> returnValue = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The list arrives inside the service's return object and is handed back
                        // as it is, with no filtering or sorting here.
                        returnValue = _channel.GetAttachedUserGroupsToEvent(eventId);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Although the parameter is named userGroupIds, it is passed to
		/// AttachAttendantGroupsToEvent on the channel. The parameter name has no effect on which
		/// channel method is called.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachAttendantGroupsToEvent(string eventId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The long ids are sent unchanged, so the attendant and user group calls
                        // differ only in the channel method they invoke.
                        returnValue = _channel.AttachAttendantGroupsToEvent(eventId, userGroupIds);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Removes the attendant groups given in userGroupIds from eventId through the matching
		/// channel method. Like the other list wrappers, it does no local validation of the list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachAttendantGroupsFromEvent(string eventId, IList<long> userGroupIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        returnValue = _channel.DetachAttendantGroupsFromEvent(eventId, userGroupIds);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Returns attendant groups as an IList&lt;UserGroup&gt;, which is the same element type
        /// used for user groups, so callers can tell the two apart only by which method they
        /// called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserGroup>> GetAttachedAttendantGroupsToEvent(string eventId)
        {
            NCheckServiceReturnValue<IList<UserGroup>> returnValue = new NCheckServiceReturnValue<IList<UserGroup>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The channel's result replaces the default object only when the call
                        // returns normally.
                        returnValue = _channel.GetAttachedAttendantGroupsToEvent(eventId);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Unlike the group methods, these policies are identified by name strings rather than long
		/// ids. policyNames goes to the channel as given, so any matching of spelling or case is up
		/// to the service.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachIdPoliciesToEvent(string eventId, IList<string> policyNames)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The names are sent together with eventId in a single request; this
                        // wrapper neither trims the strings nor removes duplicates.
                        returnValue = _channel.AttachIdPoliciesToEvent(eventId, policyNames);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Mirrors AttachIdPoliciesToEvent with the same name list, sent to
		/// DetachIdPoliciesFromEvent on the channel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DetachIdPoliciesFromEvent(string eventId, IList<string> policyNames)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        returnValue = _channel.DetachIdPoliciesFromEvent(eventId, policyNames);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Reads the IdPolicy objects linked to eventId. Attaching and detaching take names, but
        /// this read returns full IdPolicy entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<IdPolicy>> GetAttachedIdPoliciesToEvent(string eventId)
        {
            NCheckServiceReturnValue<IList<IdPolicy>> returnValue = new NCheckServiceReturnValue<IList<IdPolicy>>();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // The list is assigned as it comes back in the service's return object,
                        // with no conversion here.
                        returnValue = _channel.GetAttachedIdPoliciesToEvent(eventId);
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
            catch (Exception ex)
            {
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
        
		/// <summary>
		/// Links the devices in deviceIds to eventId through the channel, passing the ids through
		/// the same way the group methods do.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue AttachDevicesToEvent(string eventId, IList<long> deviceIds)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (OperationContextScope scope = new OperationContextScope((IContextChannel)_channel))
                {                    
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();
                        
                        WebOperationContext.Current.OutgoingRequest.Headers[FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));
                        
                        // deviceIds is forwarded as the same reference it arrived as. A null or
                        // empty list reaches the service unchanged.
                        returnValue = _channel.AttachDevicesToEvent(eventId, deviceIds);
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
            catch (Exception ex)
            {
                // As in every wrapper in this file, the exception goes into HandleException, and
                // the method still returns the object that returnValue holds.
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
#endregion

    }
}
