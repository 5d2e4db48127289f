/*
 * Forwards routine-job, application-version, web URI, error-modality, event-log-image, in/out
 * time-distance and task requests to the remote administrator service through the shared _channel,
 * with one wrapper method per call. Every wrapper follows the same sequence: create a default
 * return object, open an OperationContextScope on _channel, take a reader lock on _channelLock,
 * run ValidateChannel, set an outgoing header derived from _uname and _pwd, and then make the
 * matching channel call. The lock is released in a finally block only if it is still held. Any
 * exception, including a lock timeout, goes to HandleException together with the default return
 * object, and that object is then returned. The partial class shares _channel, _channelLock,
 * _channelLockTimeout, _uname and _pwd across these calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Deletes a routine job by passing jobId unchanged to _channel.DeleteRoutineJob.
        /// NoInlining stops the method from being folded into its callers, so it keeps its own
        /// stack frame; every wrapper in this class carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteRoutineJob(string jobId)
        {
            // Created before the try so that the catch has an object to hand to HandleException.
            // If anything throws before the channel call completes, this default instance is what
            // the caller receives.
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                // OperationContextScope makes a fresh operation context for _channel current on
                // this thread, so the header set below applies only to calls made inside this
                // using block. Disposing the scope restores the previous context. The lock is
                // taken inside the scope and released before the scope is disposed.
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    // A reader lock lets many wrappers run at once, but it blocks while another
                    // thread holds the writer lock on _channelLock. If _channelLockTimeout
                    // elapses, ReaderWriterLock throws ApplicationException. Because this call
                    // sits before the inner try, the finally does not run for it, and the outer
                    // catch receives the exception.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        // This must run under the lock and before the header is built, because the
                        // header reads _uname and _pwd right after.
                        ValidateChannel();

                        // Builds the header value in four steps: format _uname and _pwd into one
                        // string, encode that as UTF-8, convert the bytes to Base64, and format
                        // the result into the header text. The header name and both format strings
                        // come from numbered CN9VOhXqef lookups. The header is set on
                        // WebOperationContext.Current, which wraps the context made current by the
                        // scope, so it applies to the channel call below.
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // The whole response object from the service replaces returnValue; this is
                        // the only point where returnValue changes on success.
                        returnValue = _channel.DeleteRoutineJob(jobId);
                    }
                    finally
                    {
                        // ReleaseReaderLock throws ApplicationException when the thread holds no
                        // reader lock, so this check keeps a failed release from replacing an
                        // exception that is already in flight.
                        if (_channelLock.IsReaderLockHeld)
                            _channelLock.ReleaseReaderLock();
                    }
                }

            }
            catch (Exception ex)
            {
                // Every failure arrives here with the still-default returnValue: the scope
                // constructor, the lock timeout, ValidateChannel, header building or the remote
                // call.
                HandleException(ex, returnValue);
            }

            // The same object that was passed to HandleException is returned, so anything
            // HandleException sets on returnValue reaches the caller.
            return returnValue;
        }

        /// <summary>
        /// Fetches one RoutineJob by jobId. The generic NCheckServiceReturnValue&lt;RoutineJob&gt;
        /// is created empty first, so on failure its payload stays at whatever the parameterless
        /// constructor sets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<RoutineJob> GetRoutineJob(string jobId)
        {
            NCheckServiceReturnValue<RoutineJob> returnValue = new NCheckServiceReturnValue<RoutineJob>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // jobId is passed through without any check here, so null or empty ids
                        // reach the channel as given.
                        returnValue = _channel.GetRoutineJob(jobId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Asks the service for the routine-job count of customerId. The result type is
        /// NCheckServiceReturnValueInt rather than a generic wrapper, and HandleException accepts
        /// this type as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetRoutineJobCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    // Same locking and timeout behaviour as the other wrappers; a timeout here
                    // means no request is sent and the default count wrapper is returned.
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetRoutineJobCountByCustomerId(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Lists the routine jobs matching both customerId and work. Both strings go to the service
        /// unchanged and in this order, and the list comes back inside
        /// NCheckServiceReturnValue&lt;IList&lt;RoutineJob&gt;&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<RoutineJob>> GetRoutineJobsByWork(string customerId, string work)
        {
            // On failure the caller gets this fresh wrapper, so code that reads the list must
            // allow for the service never having filled it.
            NCheckServiceReturnValue<IList<RoutineJob>> returnValue = new NCheckServiceReturnValue<IList<RoutineJob>>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetRoutineJobsByWork(customerId, work);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Takes no arguments but still follows the full sequence. Even a version query waits for
        /// the reader lock, runs ValidateChannel and carries the header built from _uname and _pwd.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<string> GetApplicationVersion()
        {
            NCheckServiceReturnValue<string> returnValue = new NCheckServiceReturnValue<string>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetApplicationVersion();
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Sends version to the service and returns its answer in an NCheckServiceReturnValueBool.
        /// No version comparison happens on this side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool IsVersionSupported(string version)
        {
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.IsVersionSupported(version);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Looks up a URI for customerId and returns it in NCheckServiceReturnValueString. That is
        /// a different type from the NCheckServiceReturnValue&lt;string&gt; that
        /// GetApplicationVersion returns, so the two results are not interchangeable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueString GetWebUri(string customerId)
        {
            NCheckServiceReturnValueString returnValue = new NCheckServiceReturnValueString();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetWebUri(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// The write counterpart of GetApplicationVersion still takes only a reader lock. Calls
        /// through this proxy can therefore run in parallel with the other wrappers, and the order
        /// of concurrent sets is decided by the service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetApplicationVersion(string version)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.SetApplicationVersion(version);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the ErrorModalitiesDetails for customerId. The method name must match the
        /// IAdministratorService member it implements, and it is also the name called on _channel,
        /// so a rename has to change every use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ErrorModalitiesDetails> GetErrorModaltiyDetails(
            string customerId)
        {
            NCheckServiceReturnValue<ErrorModalitiesDetails> returnValue = new NCheckServiceReturnValue<ErrorModalitiesDetails>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        // The header is rebuilt on every call from the current _uname and _pwd, so
                        // a change to those fields takes effect on the next wrapper call.
                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetErrorModaltiyDetails(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Sends errorModalitiesDetails for customerId. The object goes to the channel exactly as
        /// received, with no null check or copy made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetErrorModaltiyDetails(
            string customerId,
            ErrorModalitiesDetails errorModalitiesDetails)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.SetErrorModaltiyDetails(customerId, errorModalitiesDetails);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the save-event-log-images setting for customerId as an
        /// NCheckServiceReturnValueBool. If the call fails, the caller gets the wrapper as its
        /// parameterless constructor left it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetSaveEventLogImages(
            string customerId)
        {
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetSaveEventLogImages(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Stores saveEventLogImages for customerId. Like the other setters here, it returns the
        /// non-generic NCheckServiceReturnValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetSaveEventLogImages(
           string customerId, bool saveEventLogImages)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.SetSaveEventLogImages(customerId, saveEventLogImages);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the event-log-images timeout for customerId as an NCheckServiceReturnValueInt. The
        /// matching setter takes the value in a parameter named days.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetEventLogImagesTimeout(
            string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetEventLogImagesTimeout(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Passes days unchanged, with no range check. Zero or negative values reach the service as
        /// given; for example, days = -1 is sent as -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetEventLogImagesTimeout(
           string customerId, int days)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // customerId and days are passed to the channel in the same order as this
                        // method's parameters.
                        returnValue = _channel.SetEventLogImagesTimeout(customerId, days);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the service's integer for customerId in an NCheckServiceReturnValueInt. No unit
        /// conversion or range check happens here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetPermittedMinTimeDistanceForInOut(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.GetPermittedMinTimeDistanceForInOut(customerId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Sends entity under customerId and taskId and returns an NCheckServiceReturnValueLong,
        /// the only long-valued wrapper in this class. System.Threading.Tasks is not imported, so
        /// Task here is not the async task type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueLong PutTask(string customerId, string taskId, Task entity)
        {
            NCheckServiceReturnValueLong returnValue = new NCheckServiceReturnValueLong();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // customerId, taskId and entity go to the channel unchanged. A null entity
                        // is not caught here.
                        returnValue = _channel.PutTask(customerId, taskId, entity);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Takes both customerId and taskId, whereas GetTask takes only taskId, so callers must
        /// supply the customer when deleting but not when reading.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteTask(string customerId, string taskId)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        returnValue = _channel.DeleteTask(customerId, taskId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Fetches a Task by taskId alone into NCheckServiceReturnValue&lt;Task&gt;, using the same
        /// scope, lock, validation and header sequence as every other wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Task> GetTask(string taskId)
        {
            NCheckServiceReturnValue<Task> returnValue = new NCheckServiceReturnValue<Task>();
            try
            {
                using (new OperationContextScope((IClientChannel)_channel))
                {
                    _channelLock.AcquireReaderLock(_channelLockTimeout);
                    try
                    {
                        ValidateChannel();

                        WebOperationContext.Current.OutgoingRequest.Headers[PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154954)] = String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(154984), Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155006), _uname, _pwd))));

                        // On success the service's wrapper replaces the local default; on failure
                        // the default wrapper goes to HandleException and is returned.
                        returnValue = _channel.GetTask(taskId);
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
                HandleException(ex, returnValue);
            }

            return returnValue;
        }
    }
}
