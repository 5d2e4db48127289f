/*
 * Copies user and event-log data from the SQLite entity types into the view and core model types
 * used elsewhere. Nullable entity fields are copied only when they hold a value, so a null leaves
 * the target's existing value; DisablePassword is the exception and becomes false. The three
 * report-view methods and CopyUser all set a combined Name and then hand off to one of two
 * CopyToUserInfo overloads, chosen by whether the source is an entity or a core User. Only
 * CopyUserToUserView reads the database context, to attach the user's most recent event log, and
 * only it builds and returns a new object; the others write into the objects passed in.
 */
using System;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using User = NCheck.Core.Model.User;

namespace NCheck.Infastructure.Util
{
    public static class ModelConvertionHelper
    {
        /// <summary>
        /// Copy user from database to User View. This method will initialize the logs view. Used for fetching Logs.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static ActiveUserView CopyUserToUserView(NCheckDbContext context, Repositories.Ef.SQLite.User user)
        {
            var userView = new ActiveUserView
                {
                    UserId = user.UserId,
                    LoginName = user.LoginName,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    EmailAddress = user.Email
                };
            // The entity's Status is nullable; when it is null the cast is skipped and the view
            // keeps the status it was created with.
            if (user.Status != null)
                userView.Status = (UserStatus)user.Status;
            userView.CreatedDate = user.CreatedDate;
            if (user.ModifiedDate != null)
                userView.ModifiedDate = user.ModifiedDate.Value;
            userView.CustomerId = user.CustomerId;
            userView.StringField1 = user.StringField1;
            userView.StringField2 = user.StringField2;
            userView.StringField3 = user.StringField3;
            userView.StringField4 = user.StringField4;
            userView.StringField5 = user.StringField5;
            // A missing DisablePassword value is read as false.
            userView.DisablePassword = user.DisablePassword ?? false;
            // Each LongField is copied only when set, so a null leaves the view's initial value in
            // place.
            if (user.LongField1 != null)
                userView.LongField1 = user.LongField1.Value;
            if (user.LongField2 != null)
                userView.LongField2 = user.LongField2.Value;
            if (user.LongField3 != null)
                userView.LongField3 = user.LongField3.Value;
            if (user.LongField4 != null)
                userView.LongField4 = user.LongField4.Value;
            if (user.LongField5 != null)
                userView.LongField5 = user.LongField5.Value;

            // When the EventLogs table has no rows at all, the per-user query is skipped and the
            // last-event fields stay unset.
            if (context.EventLogs.Any())
            {
                // Include("Event") loads the related Event so its Description can be read below.
                // Sorting by TimeStamp ascending puts the newest log at the end: with logs at
                // 08:00 and 17:00, the 17:00 entry is the one used.
                var log = context.EventLogs.Include("Event").Where(e => e.UserId == user.UserId).OrderBy(e => e.TimeStamp);

                // A user with no logs of their own leaves all three last-event fields unset.
                if (log.Any())
                {
                    // Last() on the ascending list takes the log with the latest TimeStamp, and
                    // the next two lines read their values from that same final position.
                    userView.LastEventId = log.ToList().Last().EventId;
                    userView.LastEventDescrition = log.ToList().Last().Event.Description;
                    userView.LastLogTime = log.ToList().Last().TimeStamp;
                }
            }

            return userView;
        }

        /// <summary>
        /// Maps checkin/checkout view here
        /// </summary>
        /// <param name="view"></param>
        /// <param name="checkInCheckOutView"></param>
        /// <param name="statuses"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CopyToEventLogView(EventLogViewWithFirstAndMatchingLastEvents view, CheckInCheckOutHelperView checkInCheckOutView, TaskInstanceStatus statuses)
        {
            // The status is stored exactly as the caller passes it; nothing here works it out.
            view.TaskInstanceStatus = statuses;

            view.CustomerId = checkInCheckOutView.CustomerId;
            view.Description = checkInCheckOutView.Description;
            view.DeviceId = checkInCheckOutView.DeviceId;
            view.FirstEventLogId = checkInCheckOutView.FirstEventLogId;
            // The check-in time becomes the first event's timestamp and the check-out time becomes
            // the last, so one check-in/check-out pair is shown as a first and last event.
            view.FirstEventTimeStamp = checkInCheckOutView.CheckInTS;
            view.LastEventLogId = checkInCheckOutView.LastEventLogId;
            view.LastEventTimeStamp = checkInCheckOutView.CheckOutTS;
            view.FirstEventId = checkInCheckOutView.FirstEventId;
            view.LastEventId = checkInCheckOutView.LastEventId;
            view.TaskId = checkInCheckOutView.TaskId;
            view.UserId = checkInCheckOutView.UserId;
            view.FirstEventCreatedDate = checkInCheckOutView.FirstEventCreatedDate;
            view.LastEventCreatedDate = checkInCheckOutView.LastEventCreatedDate;
            view.EmployeeId = checkInCheckOutView.EmployeeId;
            var attendantId = checkInCheckOutView.AttendantId;
            view.AttendantId = attendantId;
            view.TaskStart = checkInCheckOutView.TaskStartSeconds;
            // First and last name are joined with one space. A null part becomes empty text, so a
            // null LastName gives "Ann ".
            view.UserName = $"{checkInCheckOutView.FirstName} {checkInCheckOutView.LastName}";
        }

        /// <summary>
        /// Copy event log to Eventlogview
        /// </summary>
        /// <param name="eventLogView"></param>
        /// <param name="eventLog"></param>
        public static void CopyToEventPeripheralView(EventLogPeripheralView eventLogView, Repositories.Ef.SQLite.EventLog eventLog)
        {
            // Copies each field of the log one to one into the peripheral view.
            eventLogView.EventLogId = eventLog.EventLogId;
            eventLogView.EventId = eventLog.EventId;
            eventLogView.SystemId = eventLog.SystemId;
            eventLogView.TaskId = eventLog.TaskId;
            eventLogView.DeviceId = eventLog.DeviceId;
            eventLogView.UserId = eventLog.UserId;
            var attendantId = eventLog.AttendantId;
            eventLogView.AttendantId = attendantId;
            eventLogView.CustomerId = eventLog.CustomerId;
            eventLogView.Description = eventLog.Description;
            eventLogView.TimeStamp = eventLog.TimeStamp;
            eventLogView.CreatedDate = eventLog.CreatedDate;
            // ModifiedDate is copied only when set, so a null leaves the view's value unchanged.
            if (eventLog.ModifiedDate != null)
                eventLogView.ModifiedDate = eventLog.ModifiedDate.Value;
            // The stored number is cast straight to EventLogType. A value with no matching enum
            // member is kept as it is and raises no error.
            eventLogView.LogType = (EventLogType)eventLog.LogType;
            eventLogView.IsDeleted = eventLog.IsDeleted;
            eventLogView.ChangedFrom = eventLog.ChangedFrom;
            eventLogView.TaskStart = eventLog.TaskStart;
        }

        /// <summary>
        /// Sets the display Name and then copies the remaining user fields. The view is passed as a
        /// core User, so it must derive from that type.
        /// </summary>
        internal static void CopyToWorkingHoursDetailView(UserWorkingDetailsView a, Repositories.Ef.SQLite.User b)
        {
            a.Name = $"{b.FirstName} {b.LastName}";

            // Because b is the entity type, this call uses the second CopyToUserInfo overload,
            // which converts nullable fields.
            CopyToUserInfo(a, b);
        }

        /// <summary>
        /// Same steps as CopyToWorkingHoursDetailView, applied to the work-sheet view.
        /// </summary>
        internal static void CopyToWorkSheetDetailView(UserWorkSheetDetailsView a, Repositories.Ef.SQLite.User b)
        {
            a.Name = $"{b.FirstName} {b.LastName}";

            CopyToUserInfo(a, b);
        }

        /// <summary>
        /// Same steps as CopyToWorkingHoursDetailView, applied to the productivity view.
        /// </summary>
        internal static void CopyToProductivityDetailsView(UserProductivityDetailsView a, Repositories.Ef.SQLite.User b)
        {
            a.Name = $"{b.FirstName} {b.LastName}";

            CopyToUserInfo(a, b);
        }

        /// <summary>
        /// Unlike the entity-based methods, this one accepts a null user and then leaves the view
        /// untouched.
        /// </summary>
        public static void CopyUser(UserWorkingDetailsView userDetailsView, User user)
        {
            if (user != null)
            {
                userDetailsView.Name = $"{user.FirstName} {user.LastName}";

                // Here the source is a core User, so the plain field-by-field overload is used.
                CopyToUserInfo(userDetailsView, user);
            }
        }

        /// <summary>
        /// Both sides are the same type, so every value, null or default included, is copied
        /// straight with no guards.
        /// </summary>
        private static void CopyToUserInfo(User a, User b)
        {
            a.UserId = b.UserId;
            a.LoginName = b.LoginName;
            a.FirstName = b.FirstName;
            a.LastName = b.LastName;
            a.EmailAddress = b.EmailAddress;
            a.Status = b.Status;

            a.CreatedDate = b.CreatedDate;
            a.ModifiedDate = b.ModifiedDate;
            a.CustomerId = b.CustomerId;
            a.StringField1 = b.StringField1;
            a.StringField2 = b.StringField2;
            a.StringField3 = b.StringField3;
            a.StringField4 = b.StringField4;
            a.StringField5 = b.StringField5;
            a.LongField1 = b.LongField1;
            a.LongField2 = b.LongField2;
            a.LongField3 = b.LongField3;
            a.LongField4 = b.LongField4;
            a.LongField5 = b.LongField5;
            a.DisablePassword = b.DisablePassword;
        }

        /// <summary>
        /// Entity-to-model copy: Email is written to EmailAddress, and the nullable fields follow
        /// the same guards as CopyUserToUserView.
        /// </summary>
        private static void CopyToUserInfo(User a, Repositories.Ef.SQLite.User b)
        {
            a.UserId = b.UserId;
            a.LoginName = b.LoginName;
            a.FirstName = b.FirstName;
            a.LastName = b.LastName;
            a.EmailAddress = b.Email;
            if (b.Status != null)
                a.Status = (UserStatus)b.Status;

            a.CreatedDate = b.CreatedDate;
            if (b.ModifiedDate != null)
                a.ModifiedDate = b.ModifiedDate.Value;
            a.CustomerId = b.CustomerId;
            // As in CopyUserToUserView, a null DisablePassword is written as false.
            a.DisablePassword = b.DisablePassword ?? false;
            a.StringField1 = b.StringField1;
            a.StringField2 = b.StringField2;
            a.StringField3 = b.StringField3;
            a.StringField4 = b.StringField4;
            a.StringField5 = b.StringField5;
            // Nullable LongFields overwrite the target only when they hold a value.
            if (b.LongField1 != null)
                a.LongField1 = b.LongField1.Value;
            if (b.LongField2 != null)
                a.LongField2 = b.LongField2.Value;
            if (b.LongField3 != null)
                a.LongField3 = b.LongField3.Value;
            if (b.LongField4 != null)
                a.LongField4 = b.LongField4.Value;
            if (b.LongField5 != null)
                a.LongField5 = b.LongField5.Value;
        }
    }
}
