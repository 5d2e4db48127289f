/*
 * Exposes administrator service operations, from login and user lookup to report schedules,
 * attendance reports and device lookup, by forwarding each call over one shared service channel.
 * Every method follows the same sequence: create a result wrapper, open an OperationContextScope
 * on the channel, take a reader lock on the shared channel lock with the shared timeout, validate
 * the channel, attach a credential header built from the stored user name and password, and call
 * the service method of the same name. The reader lock is released in a finally block, and only
 * while it is held. Any exception from the scope, lock, validation or call is caught and passed to
 * HandleException together with the wrapper, which is then returned. None of the methods checks
 * its arguments, so nulls, empty strings and reversed date ranges reach the service unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using System.Net.NetworkInformation;
using log4net;


namespace NCheck.Infastructure.Proxies
{
    public partial class AdministratorHostProxy : ProxyBase, IAdministratorService
    {
        /// <summary>
        /// Keeps the runtime from inlining this method, so it stays a separate frame in stack
        /// traces; every method in this class carries the same attribute. This one forwards an
        /// event's description to the service and returns the service's boolean result wrapper
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValueBool PutEventDescription(string eventId, string description)
        {
            // Created before the try so the catch always has a wrapper to pass to HandleException,
            // even when the scope or the lock fails before the service is reached.
            NCheck.Core.Model.NCheckServiceReturnValueBool retVal = new NCheck.Core.Model.NCheckServiceReturnValueBool();

            // The outer try covers scope creation, lock acquisition and the call alike, so all
            // three kinds of failure end in the single catch below.
            try
            {
                // OperationContextScope makes a new operation context current for this channel.
                // Headers written through WebOperationContext.Current inside it apply only to
                // calls made within this block, which is why every method writes the credential
                // header again.
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // Taken outside the inner try on purpose: if the lock cannot be had within
                    // _channelLockTimeout it throws, and control goes straight to the outer catch
                    // without trying to release a lock that was never granted. Being a reader
                    // lock, it lets several proxy calls proceed at once and waits only while a
                    // writer holds the same lock.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);
                    try
                    {
                        // Runs after the lock is granted and before the header and the call; if it
                        // throws, neither happens and the finally below still releases the lock.
                        this.ValidateChannel();
                        // Builds the credential value in three steps: _uname and _pwd fill
                        // NCheckAuthCredentialsFormat, that text is UTF-8 encoded and then Base64
                        // encoded, and the result fills NCheckAuthValue. It is stored under
                        // NCheckAuthKey, and assigning by key replaces any earlier value in this
                        // context.
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The service's wrapper replaces the local one only if this call returns;
                        // if it throws, retVal is still the empty wrapper created above.
                        retVal = this._channel.PutEventDescription(eventId, description);
                    }
                    finally
                    {
                        // ReleaseReaderLock throws when the thread holds no reader lock, so this
                        // check keeps the finally from raising a second exception that would
                        // replace the one already in flight.
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch block does not rethrow; the wrapper handed to HandleException here is
                // the same object returned below.
                HandleException(ex, retVal);
            }

            // Every exception above, including lock timeouts, channel faults and serialization
            // errors, is recorded on retVal through HandleException.
            return retVal;
        }

        /// <summary>
        /// Forwards an administrator login for a customer and device, with the role, a timestamp,
        /// any known user data and a list of identification values, and returns the service's
        /// login-event wrapper unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> WebAdminLogin(string customerId, string deviceCode, UserGroupRole role, DateTime timeStamp, User knownUserData, IList<IdentificationTypeValuePair> idData)
        {
            // Replaced by the login call's result. A transport failure is recorded on it through
            // HandleException.
            NCheck.Core.Model.NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<UserGroupRoleBasedLoginEventData>();

            // Same guarded sequence as PutEventDescription; only the service method and its six
            // arguments differ.
            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // Every method here waits the same _channelLockTimeout, so a long-held writer
                    // lock causes timeouts across all of these calls at once.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The six arguments pass through as given. knownUserData and idData may be
                        // null or empty here, and any such case is left to the service.
                        retVal = this._channel.WebAdminLogin(customerId, deviceCode, role, timeStamp, knownUserData, idData);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }

                }
            }
            catch (Exception ex)
            {
                // A login that fails in transport returns the original empty wrapper, not a
                // partial login result.
                HandleException(ex, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Fetches an active user's view by user name and device code; loadRestrictedLocations is
        /// passed through unchanged to the service.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<ActiveUserView> GetUserWithInfo(string userName, string deviceCode, bool loadRestrictedLocations)
        {
            // Any failure, including a lock timeout, is recorded on it through HandleException.
            NCheck.Core.Model.NCheckServiceReturnValue<ActiveUserView> retVal
                = new NCheck.Core.Model.NCheckServiceReturnValue<ActiveUserView>();
            try
            {
                // A new scope per call keeps the header written below from leaking into any other
                // operation on the shared channel.
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        // The header is rebuilt from _uname and _pwd on every call, so a later
                        // change to those fields takes effect on the next request without
                        // reopening the channel.
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        retVal = this._channel.GetUserWithInfo(userName, deviceCode, loadRestrictedLocations);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception from the scope, the lock, ValidateChannel or the call itself all
                // arrive here with the same wrapper.
                HandleException(ex, retVal);
            }
            // The same variable is returned on every path: the service's wrapper on success, or
            // the one passed to HandleException after a failure.
            return retVal;
        }

        /// <summary>
        /// Attaches users to the group named by userGroupName. userNames is a single string that is
        /// forwarded unsplit, so its separator format is up to the service.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue AttachUsersToUserGroupByName(string userGroupName, string userNames)
        {
            // Non-generic wrapper, matching the non-generic type the service call returns.
            NCheck.Core.Model.NCheckServiceReturnValue retVal = new NCheck.Core.Model.NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        // Validation happens on every call, not once per proxy, so each request
                        // checks the channel afresh.
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Both names go to the service as given; an unknown group name or user
                        // name is reported only through the service's result.
                        retVal = this._channel.AttachUsersToUserGroupByName(userGroupName, userNames);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            return retVal;
        }

        #region Scheduled Report
        /// <summary>
        /// Saves a report schedule under scheduleId and returns the schedule wrapper that the
        /// service sends back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<ReportSheduleView> PutReportSchedule(string scheduleId, ReportSheduleView entity)
        {
            // On failure the caller receives this empty wrapper with the error set by HandleException.
            NCheck.Core.Model.NCheckServiceReturnValue<ReportSheduleView> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<ReportSheduleView>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // A reader lock, not an exclusive one, even though this call writes data on
                    // the service; the lock guards the channel, not the schedules.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The id and the entity are forwarded separately. Whether scheduleId
                        // agrees with any id inside the entity is not checked here.
                        retVal = this._channel.PutReportSchedule(scheduleId, entity);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed save leaves the caller with no schedule data, only the wrapper that
                // HandleException has received.
                HandleException(ex, retVal);
            }
            return retVal;
        }



        /// <summary>
        /// Deletes a report schedule. A failed delete records the error on the result through
        /// HandleException, as any other failure does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue DeleteReportSchedule(string scheduleId)
        {
            // Declared outside the try so a failure in the scope or the lock can still be recorded
            // and returned.
            NCheck.Core.Model.NCheckServiceReturnValue retVal = new NCheck.Core.Model.NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // Blocks for up to _channelLockTimeout. A timeout throws before the inner try,
                    // so the release in the finally below is never reached for an ungranted lock.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // scheduleId is the only input; this proxy does not check that it is empty
                        // or that it exists.
                        retVal = this._channel.DeleteReportSchedule(scheduleId);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Returns one page of a customer's report schedules. startIndex and count are forwarded
        /// with no bounds check, so negative or very large values reach the service as given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<IList<NCheck.Core.Model.ReportSheduleView>> GetReportSchedules(string customerId, int startIndex, int count)
        {
            // On failure the result is this new wrapper, whose list may be unset, with the error
            // set by HandleException. Callers should check Code before enumerating it.
            NCheck.Core.Model.NCheckServiceReturnValue<IList<NCheck.Core.Model.ReportSheduleView>> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<IList<NCheck.Core.Model.ReportSheduleView>>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        // Written after ValidateChannel, so a channel that fails validation sends
                        // no credential header at all.
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The list inside the service's wrapper is returned as received, with no
                        // copying or filtering.
                        retVal = this._channel.GetReportSchedules(customerId, startIndex, count);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            return retVal;
        }
        #endregion 

        #region Peripheral Methods
        /// <summary>
        /// Stores a customer's profile image size as an index; sizeIndex is forwarded with no range
        /// check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue SaveProfileImageSize(string customerId, int sizeIndex)
        {
            NCheck.Core.Model.NCheckServiceReturnValue retVal = new NCheck.Core.Model.NCheckServiceReturnValue();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // Same shared lock and timeout as the reporting and schedule methods, so these
                    // calls wait behind the same writer.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Only the customer id and the index are sent; GetProfileImageSize reads
                        // the index back for the same customer.
                        retVal = this._channel.SaveProfileImageSize(customerId, sizeIndex);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the profile image size index back. A failed read records the error on the
        /// result through HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValueInt GetProfileImageSize(string customerId)
        {
            // var gives the same NCheckServiceReturnValueInt type that the row-count methods below
            // declare explicitly.
            var retVal = new NCheck.Core.Model.NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The service's int wrapper replaces the local one only when the call
                        // returns normally.
                        retVal = this._channel.GetProfileImageSize(customerId);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            return retVal;
        }
        #endregion

        #region Reporting + Absentee / Late In / Late Out

        /// <summary>
        /// Returns one page of the absentee report. The customer, user, group and task ids and the
        /// start and end times filter the rows, and startIndex and count select the page.
        /// GetAbsenteeReportRowCount takes the same six filter arguments without the paging pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportAbsenteeView>> GetAbsenteeReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportAbsenteeView>> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportAbsenteeView>>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    // Reader access lets this report run alongside other proxy calls on the same
                    // channel.
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // No check that start precedes end; the range goes to the service in the
                        // order given.
                        retVal = this._channel.GetAbsenteeReport(customerId, userId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed report returns the new wrapper, whose list has not been replaced by the
                // service's.
                HandleException(ex, retVal);
            }

            return retVal;
        }


        /// <summary>
        /// Counts the absentee rows for the filters GetAbsenteeReport takes, without startIndex and
        /// count, so its arguments line up with the first six arguments of the page call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValueInt GetAbsenteeReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            // Until the service answers, this holds whatever a newly built int wrapper holds, so a
            // failed call returns that value together with the error passed to HandleException.
            NCheck.Core.Model.NCheckServiceReturnValueInt retVal = new NCheck.Core.Model.NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Filter arguments are forwarded in the same order as in
                        // GetAbsenteeReport.
                        retVal = this._channel.GetAbsenteeReportRowCount(customerId, userId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Late checkout counterpart of GetAbsenteeReport: the same eight filter and paging
        /// arguments in the same order, returning ReportLateCheckoutView rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckoutView>> GetLateCheckoutReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckoutView>> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckoutView>>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Paging values are forwarded unchanged; any clamping of count is up to
                        // the service.
                        retVal = this._channel.GetLateCheckoutReport(customerId, userId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }


        /// <summary>
        /// Row count for the late checkout report. On failure the error is recorded on the
        /// result through HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValueInt GetLateCheckoutReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            // Pairs with GetLateCheckoutReport; both take the same six filters in the same order.
            NCheck.Core.Model.NCheckServiceReturnValueInt retVal = new NCheck.Core.Model.NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Only the count comes back; no rows are fetched by this call.
                        retVal = this._channel.GetLateCheckoutReportRowCount(customerId, userId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }


        /// <summary>
        /// Late check-in counterpart of the absentee and late checkout page methods, taking the
        /// same eight arguments in the same order and returning ReportLateCheckinView rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckinView>> GetLateCheckinReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckinView>> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<IList<ReportLateCheckinView>>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // The service's list wrapper is returned as received.
                        retVal = this._channel.GetLateCheckinReport(customerId, userId, userGroupId, taskId, start, end, startIndex, count);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Row count for the late check-in report. On failure the error is recorded through HandleException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValueInt GetLateCheckinReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            // Pairs with GetLateCheckinReport, taking its filters without the paging pair.
            NCheck.Core.Model.NCheckServiceReturnValueInt retVal = new NCheck.Core.Model.NCheckServiceReturnValueInt();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Six filters, forwarded in the same order as the page call above.
                        retVal = this._channel.GetLateCheckinReportRowCount(customerId, userId, userGroupId, taskId, start, end);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }

        #endregion 

        #region Event Logs Images

        /// <summary>
        /// Returns a page of event log images for a customer and user between from and to. Unlike
        /// the report methods, it filters by shiftId instead of group and task ids.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<IList<EventLogImage>> GetEventLogImages(string customerId, string userId, string shiftId, DateTime from, DateTime to, int startIndex, int count)
        {
            NCheck.Core.Model.NCheckServiceReturnValue<IList<EventLogImage>> retVal = new NCheck.Core.Model.NCheckServiceReturnValue<IList<EventLogImage>>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // from and to are forwarded as given, with no check on their order or on
                        // the paging values.
                        retVal = this._channel.GetEventLogImages(customerId, userId, shiftId, from, to, startIndex, count);
                    }
                    finally
                    {
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }

            return retVal;
        }

        #endregion 


        /// <summary>
        /// Looks up a peripheral by device id and serial port name, and returns the service's
        /// Peripheral wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.Peripheral> GetDeviceBySerialPort(string deviceId, string comPort)
        {
            // Peripheral and NCheck.Core.Model.Peripheral name the same type through the using
            // directive, so the declared type and the constructed type match.
            NCheck.Core.Model.NCheckServiceReturnValue<NCheck.Core.Model.Peripheral> retVal
                = new NCheck.Core.Model.NCheckServiceReturnValue<Peripheral>();

            try
            {
                using (new OperationContextScope((IContextChannel)this._channel))
                {
                    this._channelLock.AcquireReaderLock(this._channelLockTimeout);

                    try
                    {
                        this.ValidateChannel();
                        WebOperationContext.Current.OutgoingRequest.Headers[NCheckMessageHeaders.NCheckAuthKey] = string.Format(NCheckMessageHeaders.NCheckAuthValue, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(NCheckMessageHeaders.NCheckAuthCredentialsFormat, this._uname, this._pwd))));
                        // Both strings are forwarded as given; the format of comPort is up to the
                        // service.
                        retVal = this._channel.GetDeviceBySerialPort(deviceId, comPort);
                    }
                    finally
                    {
                        // The last method follows the same release rule as the others, so no
                        // reader lock outlives any call in this class.
                        if (this._channelLock.IsReaderLockHeld)
                            this._channelLock.ReleaseReaderLock();
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException(ex, retVal);
            }
            // A lookup that throws returns this wrapper with the error set by HandleException; a
            // lookup that finds nothing returns the service's result.
            return retVal;
        }
    }
}
