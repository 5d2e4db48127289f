/*
 * Forwards task, event log, task instance and online-status requests to a service channel held by
 * the proxy, and hands back the result objects the service returns. Each method runs one sequence:
 * preallocate a result, open an operation context on the shared channel, take a reader lock on the
 * channel lock with the configured timeout, validate the channel, set the Authorization header
 * from the stored credentials, then call the channel. On the way out the lock is released in a
 * finally block before the context scope is disposed. Any exception goes to HandleException
 * together with the current result object, and that object is returned rather than the exception
 * being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;

namespace NCheck.Infastructure.Proxies
{
    /// <summary>
    /// Proxy class for access to Administrator service
    /// </summary>
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Gets task by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<Task> GetTaskByName(string name)
        {
            // This default is what the caller receives when anything before or during the service
            // call throws. A successful call replaces it with the object the channel returns, so a
            // null from the channel reaches the caller as null.
            var retVal = new NCheckServiceReturnValue<Task>();

            // The try spans the cast, the scope, lock acquisition, validation and the call itself,
            // so a failure at any of these steps lands in the catch below instead of leaving the
            // method.
            try
            {
                // The scope makes a new operation context current on this thread for the channel,
                // so WebOperationContext.Current below refers to this call's outgoing request and
                // the header goes out with this request only. Disposing the scope restores the
                // previous context. The cast throws if the channel is not an IContextChannel, and
                // the catch handles that too.
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    // A reader lock lets several proxy calls use the channel at once, while any
                    // writer on the same lock excludes them. The acquire sits before the inner
                    // try, so if it throws, the finally never runs and no release is attempted.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        // Runs while the reader lock is held, so no writer on the same lock can
                        // run between this check and the call below.
                        this.ValidateChannel();
                        // The header is rebuilt on every call from the two credential fields, so a
                        // change to either field applies from the next request. The value is the
                        // AUTH_SCHEME prefix, a space, and the Base64 of the UTF-8 text "first:second".
                        // For example, "ab" and "cd" give "ab:cd", which becomes "YWI6Y2Q=". A
                        // colon inside the first value would make the joined text ambiguous.
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // The channel's result object replaces the preallocated one wholesale;
                        // nothing from the default object is merged into it.
                        retVal = this._channel.GetTaskByName(name);
                    }
                    finally
                    {
                        // The release happens only while this thread still holds a reader lock.
                        // This keeps the finally block from releasing a lock it no longer owns,
                        // which could throw over an exception already on its way to the catch.
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Receives whatever retVal holds at this point. Because the assignment is the last
                // step in the try, that is the preallocated default whenever the channel call
                // itself threw.
                this.HandleException(exc, retVal);
            }

            // Returned on success and on failure alike, so callers tell the two apart through the
            // result object, not through an exception.
            return retVal;
        }

        /// <summary>
        /// Gets task range
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Task>> GetTaskRange(int startIndex, int count)
        {
            // A failed call leaves this default in place; the caller sees no exception either way.
            var retVal = new NCheckServiceReturnValue<IList<Task>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    // _channelLockTimeout bounds the wait for the reader lock. If the wait ends in
                    // an exception, it is caught below and handled like a failed call.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        // Set after ValidateChannel and inside the scope opened above. Outside
                        // such a scope, WebOperationContext.Current would be a different context
                        // or none at all, and the header would not travel with this request.
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // startIndex and count pass through unchecked, so zero, negative or very
                        // large values reach the service exactly as given.
                        retVal = this._channel.GetTaskRange(startIndex, count);
                    }
                    finally
                    {
                        // Same guarded release as in the other methods, so a lock this thread does
                        // not hold is never released here.
                        if (this._channelLock.IsReaderLockHeld)
                        {
                            this._channelLock.ReleaseReaderLock();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the lock, the validation, the header or the channel all arrive
                // here, and none reaches the caller directly.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets task count
        /// </summary>
        /// <returns></returns>
        public NCheckServiceReturnValueInt TaskCount()
        {
            // NCheckServiceReturnValueInt is a non-generic result type, but it is preallocated,
            // replaced and handed to HandleException the same way as the generic results.
            var retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    // The lock is taken after the scope is created, so on exit it is released
                    // before the scope's context is restored.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // Takes no filter, unlike GetRawEventLogViewRangeCount, which narrows its
                        // count by eight values.
                        retVal = this._channel.TaskCount();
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
            catch (Exception exc)
            {
                // On failure, retVal is still the preallocated default here, since the channel
                // assignment never ran.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Re-evaluates task instances for user on a specific day
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueBool ReEvaluateDay(string customerId, DateTime day)
        {
            // Declared with its explicit type, unlike the var used elsewhere; the object and its
            // role are the same.
            NCheckServiceReturnValueBool retVal = new NCheckServiceReturnValueBool();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        // Built fresh for this request, because each OperationContextScope starts
                        // with its own empty set of outgoing headers.
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // day is sent as given, including its Kind and its time of day; the proxy
                        // neither truncates it to midnight nor converts it to UTC.
                        retVal = this._channel.ReEvaluateDay(customerId, day);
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
            catch (Exception exc)
            {
                // A failed re-evaluation comes back as the default NCheckServiceReturnValueBool
                // after HandleException has seen it.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Does event log update or create
        /// </summary>
        /// <param name="log"></param>
        /// <param name="validate"></param>
        /// <param name="filterDuplicates"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<TaskEnrollEventData> UpdateEventLog(EventLog log, bool validate, bool filterDuplicates = false)
        {
            // Preallocated so that a failure before the service answers still hands a result
            // object to HandleException, and the caller gets that object back.
            NCheckServiceReturnValue<TaskEnrollEventData> retVal = new NCheckServiceReturnValue<TaskEnrollEventData>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        // Validation follows lock acquisition here as in every method of this
                        // class, so the state it checks is the state the call below uses.
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // When a caller omits filterDuplicates on this class, it arrives as false.
                        // A caller going through IAdministratorService gets the default that the
                        // interface declares, since C# takes optional values from the static type
                        // at the call site.
                        retVal = this._channel.UpdateEventLog(log, validate, filterDuplicates);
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
            catch (Exception exc)
            {
                // If log is null or fails the service's checks, the resulting fault ends here
                // rather than at the caller.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Deletes event log
        /// </summary>
        /// <param name="eventLogId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue DeleteEventLog(string eventLogId)
        {
            // Non-generic default result, preallocated so that HandleException always has an
            // object to work on.
            var retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // eventLogId is forwarded as a string without parsing or checking, so an
                        // empty or malformed id reaches the channel unchanged.
                        retVal = this._channel.DeleteEventLog(eventLogId);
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
            catch (Exception exc)
            {
                // The exception and the default result go to HandleException; the deletion outcome
                // is known only through the returned object.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets event log for specified id
        /// </summary>
        /// <param name="eventLogId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<EventLog> GetEventLog(string eventLogId)
        {
            // The generic default carries no EventLog until a successful call replaces the whole
            // result.
            var retVal = new NCheckServiceReturnValue<EventLog>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // Returns the event log record itself, while GetEventLogData below returns
                        // a list of data models for the same id.
                        retVal = this._channel.GetEventLog(eventLogId);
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
            catch (Exception exc)
            {
                // Any failure here still yields a non-null result object, the default one,
                // whatever HandleException does to it.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets event log data for specified id
        /// </summary>
        /// <param name="eventLogId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<EventLogDataModel>> GetEventLogData(string eventLogId)
        {
            // Preallocated in the same way as GetEventLog's result, though the payload type here
            // is a list.
            var retVal = new NCheckServiceReturnValue<IList<EventLogDataModel>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // The same string id as GetEventLog; the two calls are separate round
                        // trips, each taking and releasing its own reader lock.
                        retVal = this._channel.GetEventLogData(eventLogId);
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
            catch (Exception exc)
            {
                // Handled like every other call in this class, so a failure never escapes as an
                // exception unless HandleException throws.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Automatically fixes event log
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueBool AutoFixEventLog(string customerId, AutoFixOptions log)
        {
            // Bool result default, returned as is when the call fails before the channel answers.
            var retVal = new NCheckServiceReturnValueBool();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // The parameter named log carries an AutoFixOptions object, not an
                        // EventLog, and is forwarded untouched together with customerId.
                        retVal = this._channel.AutoFixEventLog(customerId, log);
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
            catch (Exception exc)
            {
                // Errors from the auto-fix request are handled here instead of propagating to the
                // caller.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets raw event log view range
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="userGroupId"></param>
        /// <param name="showOnlyErrors"></param>
        /// <param name="showDeleted"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<EventLogView>> GetRawEventLogViewRange(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool showOnlyErrors,
            bool showDeleted,
            DateTime from,
            DateTime to,
            int startIndex,
            int count)
        {
            // The default holds no list, so callers must check the result before reading the
            // items.
            var retVal = new NCheckServiceReturnValue<IList<EventLogView>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        // The header is computed from the current credential fields, so two calls
                        // on either side of a credential change send different values.
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // All ten arguments are forwarded in declaration order. The ids are long
                        // here, whereas GetTaskInstanceViewRangeForPeriod takes the same kinds of
                        // id as strings.
                        retVal = this._channel.GetRawEventLogViewRange(customerId, taskId, userId, userGroupId, showOnlyErrors, showDeleted, from, to, startIndex, count);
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
            catch (Exception exc)
            {
                // A paging call that fails returns the default result, never a partial list.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets count of RawEventLogViewRange container results
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="userGroupId"></param>
        /// <param name="showOnlyErrors"></param>
        /// <param name="showDeleted"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public NCheckServiceReturnValueInt GetRawEventLogViewRangeCount(
            long customerId,
            long taskId,
            long userId,
            long userGroupId,
            bool showOnlyErrors,
            bool showDeleted,
            DateTime from,
            DateTime to)
        {
            // Int result default, used when the count request fails.
            var retVal = new NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // Takes the filter arguments of GetRawEventLogViewRange in the same order,
                        // without startIndex and count, so both calls can be given one set of
                        // filter values.
                        retVal = this._channel.GetRawEventLogViewRangeCount(customerId, taskId, userId, userGroupId, showOnlyErrors, showDeleted, from, to);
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
            catch (Exception exc)
            {
                // Handled the same way as the range call, so a failed count and a failed page both
                // come back as result objects.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets users online status
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="userGroupIds"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <param name="sortPorperty"></param>
        /// <param name="updatedAfter"></param>
        /// <param name="isDescending"></param>
        /// <param name="loadImage"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<ActiveUserView>> GetUsersOnlineStatus(
            string customerId,
            string userGroupIds,
            int startIndex,
            int count,
            string sortPorperty,
            DateTime updatedAfter,
            bool isDescending,
            bool loadImage = false)
        {
            // Default list result, replaced by the service's response on success.
            var retVal = new NCheckServiceReturnValue<IList<ActiveUserView>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // userGroupIds is a single string handed over unsplit, and sortPorperty is
                        // passed as given. loadImage, like filterDuplicates, gets its omitted
                        // value from the static type the caller used.
                        retVal = this._channel.GetUsersOnlineStatus(customerId, userGroupIds, startIndex, count, sortPorperty, updatedAfter, isDescending, loadImage);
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
            catch (Exception exc)
            {
                // Exceptions from this call are handled here like those of the other proxy
                // methods.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets task instance range for period
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="userGroupId"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeForPeriod(
            string customerId,
            string taskId,
            string userId,
            string userGroupId,
            DateTime start,
            DateTime end,
            int startIndex,
            int count)
        {
            // Default result for a failed call over the requested period.
            var retVal = new NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // start and end are sent as given; the proxy does not check that start
                        // comes before end, and a reversed range goes to the service unchanged.
                        retVal = this._channel.GetTaskInstanceViewRangeForPeriod(customerId, taskId, userId, userGroupId, start, end, startIndex, count);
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
            catch (Exception exc)
            {
                // A failure leaves the default result, which HandleException receives together
                // with the exception.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets task instance range for period
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="taskId"></param>
        /// <param name="userId"></param>
        /// <param name="userGroupId"></param>
        /// <param name="getOnlyErrors"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>> GetTaskInstanceViewRangeAllForPeriod(
            string customerId,
            string taskId,
            string userId,
            string userGroupId,
            bool getOnlyErrors,
            DateTime start,
            DateTime end)
        {
            // Same result type as GetTaskInstanceViewRangeForPeriod, preallocated the same way.
            var retVal = new NCheckServiceReturnValue<IList<TaskInstanceCalenderDayView>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // Unlike GetTaskInstanceViewRangeForPeriod, this takes no startIndex or
                        // count, and it adds getOnlyErrors between the ids and the dates.
                        retVal = this._channel.GetTaskInstanceViewRangeAllForPeriod(customerId, taskId, userId, userGroupId, getOnlyErrors, start, end);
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
            catch (Exception exc)
            {
                // On failure the caller gets the default object back, never a thrown exception.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Attaches events to task
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="eventIds"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue AttachEventsToTask(
            string taskId,
            IList<long> eventIds)
        {
            // Non-generic default result for the attach request.
            var retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // eventIds is passed on as the caller's list object; the proxy neither
                        // copies nor checks it, so a null, empty or duplicated list reaches the
                        // channel as it is.
                        retVal = this._channel.AttachEventsToTask(taskId, eventIds);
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
            catch (Exception exc)
            {
                // A failed attach ends here, and its outcome is visible to the caller only through
                // the returned object.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Detaches events from task
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="eventIds"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue DetachEventsFromTask(
            string taskId,
            IList<long> eventIds)
        {
            // Non-generic default result, preallocated in the same way as in AttachEventsToTask.
            var retVal = new NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // Takes the same arguments as AttachEventsToTask; the list is forwarded
                        // unchanged, with no filtering of ids that are not attached.
                        retVal = this._channel.DetachEventsFromTask(taskId, eventIds);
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
            catch (Exception exc)
            {
                // A failed detach is handled here and returned, not rethrown.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Gets attached events to task
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public NCheckServiceReturnValue<IList<Event>> GetAttachedEventsToTask(
            string taskId)
        {
            // The default holds no event list until a successful call replaces it.
            var retVal = new NCheckServiceReturnValue<IList<Event>>();

            try
            {
                using (new OperationContextScope((System.ServiceModel.IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[HEADER_AUTHORIZATION] =
                            $"{AUTH_SCHEME} {Convert.ToBase64String(Encoding.UTF8.GetBytes($"{this._uname}:{this._pwd}"))}";
                        // taskId is a string here, as in the attach and detach calls, and is
                        // forwarded without checking.
                        retVal = this._channel.GetAttachedEventsToTask(taskId);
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
            catch (Exception exc)
            {
                // The last method in this part follows the same pattern: every exception goes to
                // HandleException with the current result.
                this.HandleException(exc, retVal);
            }

            return retVal;
        }
    }
}
