/*
 * Copies user and event-log data from the SQL Server entity classes, and from the core User model,
 * into view objects used elsewhere in the program. All methods are static and stateless: each
 * reads its source argument and writes fields on a target, and only CopyUserToUserView also
 * queries the database context. Nullable entity values are written only when they hold a value, so
 * the target keeps whatever it already had. A null DisablePassword becomes false. Most CopyUser
 * overloads repeat one field mapping per target view type; the public User overload delegates to a
 * private User-to-User copy.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Infastructure.Util;
    using System.Linq;

    public static class ModelConvertionHelperSql
    {
        /// <summary>
        /// Builds a new ActiveUserView from the entity. It first looks up the user's most recent
        /// event log to fill the last-event fields, then copies the user's own fields.
        /// </summary>
        public static ActiveUserView CopyUserToUserView(NCheckDbContextSqlServer context, UserSqlServer user)
        {
            ActiveUserView userView = new ActiveUserView();
            // This check on the whole table skips the per-user query when no event logs exist at
            // all. The inner check below is still needed, because the table may hold logs only for
            // other users.
            if (context.EventLogSqlServers.Any())
            {
                // The string Include path must match the navigation property name. It loads the
                // related event entity so that EventSqlServer.Description can be read below
                // without a separate lookup.
                var eventsLogsIQueryable = context.EventLogSqlServers.Include("EventSqlServer").Where(w => w.UserId == user.UserId);
                // The ascending sort by TimeStamp makes Last() the newest entry. When two logs
                // share a timestamp, which one comes last depends on the order the database
                // returns them in.
                var eventsLogsListIOrderedQueryable = eventsLogsIQueryable.OrderBy(o => o.TimeStamp);
                if (eventsLogsListIOrderedQueryable.Any())
                {
                    // Each ToList() runs the query again and loads all of this user's logs into
                    // memory. Last() then takes the newest entry from that list.
                    userView.LastEventId = eventsLogsListIOrderedQueryable.ToList().Last().EventId;
                    userView.LastEventDescrition = eventsLogsListIOrderedQueryable.ToList().Last().EventSqlServer.Description;
                    userView.LastLogTime = eventsLogsListIOrderedQueryable.ToList().Last().TimeStamp;
                }
            }
            // The user fields are copied whether or not any event log was found. When none was
            // found, the last-event fields keep their defaults.
            userView.UserId = user.UserId;
            userView.LoginName = user.LoginName;
            userView.FirstName = user.FirstName;
            userView.LastName = user.LastName;
            userView.EmailAddress = user.Email;
            // The stored value is cast to the UserStatus enum. When it is null, Status is left at
            // the view's default.
            if (user.Status.HasValue)
            {
                userView.Status = (UserStatus)user.Status.Value;
            }
            userView.CreatedDate = user.CreatedDate;
            if (user.ModifiedDate.HasValue)
            {
                userView.ModifiedDate = user.ModifiedDate.Value;
            }
            userView.CustomerId = user.CustomerId;
            userView.StringField1 = user.StringField1;
            userView.StringField2 = user.StringField2;
            userView.StringField3 = user.StringField3;
            userView.StringField4 = user.StringField4;
            userView.StringField5 = user.StringField5;
            // A missing DisablePassword value counts as false.
            userView.DisablePassword = user.DisablePassword ?? false;
            // Each LongField is copied only when the entity has a value, so a null leaves the
            // view's default in place.
            if (user.LongField1.HasValue)
            {
                userView.LongField1 = user.LongField1.Value;
            }
            if (user.LongField2.HasValue)
            {
                userView.LongField2 = user.LongField2.Value;
            }
            if (user.LongField3.HasValue)
            {
                userView.LongField3 = user.LongField3.Value;
            }
            if (user.LongField4.HasValue)
            {
                userView.LongField4 = user.LongField4.Value;
            }
            if (user.LongField5.HasValue)
            {
                userView.LongField5 = user.LongField5.Value;
            }
            return userView;
        }

        /// <summary>
        /// Maps one check-in/check-out row onto an existing view. CheckInTS becomes the first-event
        /// time and CheckOutTS the last-event time. The statuses argument is stored as given and is
        /// not derived here.
        /// </summary>
        public static void CopyToEventLogView(
            EventLogViewWithFirstAndMatchingLastEvents view,
            CheckInCheckOutHelperView checkInCheckOutView,
            TaskInstanceStatus statuses)
        {
            view.TaskInstanceStatus = statuses;
            view.CustomerId = checkInCheckOutView.CustomerId;
            view.Description = checkInCheckOutView.Description;
            view.DeviceId = checkInCheckOutView.DeviceId;
            view.FirstEventLogId = checkInCheckOutView.FirstEventLogId;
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
            // ReSharper disable once UnusedVariable
            var attendant = checkInCheckOutView.AttendantId;
            view.AttendantId = checkInCheckOutView.AttendantId;
            // The seconds value is copied to TaskStart unchanged, with no unit conversion.
            view.TaskStart = checkInCheckOutView.TaskStartSeconds;
            // The display name joins first and last name with one space, for example "Ann" and
            // "Lee" give "Ann Lee". A null part interpolates as an empty string, so a null last
            // name gives "Ann " with a trailing space.
            view.UserName = $"{checkInCheckOutView.FirstName} {checkInCheckOutView.LastName}";
        }

        /// <summary>
        /// Copies one event-log entity field by field into an existing peripheral view. The view is
        /// filled in place rather than returned.
        /// </summary>
        public static void CopyToEventPeripheralView(EventLogPeripheralView eventLogView, EventLogSqlServer eventLog)
        {
            eventLogView.EventLogId = eventLog.EventLogId;
            eventLogView.EventId = eventLog.EventId;
            eventLogView.SystemId = eventLog.SystemId;
            eventLogView.TaskId = eventLog.TaskId;
            eventLogView.DeviceId = eventLog.DeviceId;
            eventLogView.UserId = eventLog.UserId;
            // ReSharper disable once UnusedVariable
            var attendant = eventLog.AttendantId;
            eventLogView.AttendantId = eventLog.AttendantId;
            eventLogView.CustomerId = eventLog.CustomerId;
            eventLogView.Description = eventLog.Description;
            eventLogView.TimeStamp = eventLog.TimeStamp;
            eventLogView.CreatedDate = eventLog.CreatedDate;
            // ModifiedDate is written only when the entity has one. Otherwise the view's existing
            // value stays.
            if (eventLog.ModifiedDate.HasValue)
            {
                eventLogView.ModifiedDate = eventLog.ModifiedDate.Value;
            }

            // The numeric LogType is cast straight to EventLogType. A C# enum cast does not
            // validate, so a value with no named member still passes through unchanged.
            eventLogView.LogType = (EventLogType)eventLog.LogType;
            eventLogView.IsDeleted = eventLog.IsDeleted;
            eventLogView.ChangedFrom = eventLog.ChangedFrom;
            eventLogView.TaskStart = eventLog.TaskStart;
        }

        /// <summary>
        /// Fills a working-details view from the entity using the same rules as CopyUserToUserView,
        /// but without the event lookup. It also adds the combined Name.
        /// </summary>
        internal static void CopyUser(UserWorkingDetailsView userDetailsView, UserSqlServer user)
        {
            // Name is built the same way as UserName above, so a null part leaves an extra space.
            userDetailsView.Name = $"{user.FirstName} {user.LastName}";
            userDetailsView.UserId = user.UserId;
            userDetailsView.LoginName = user.LoginName;
            userDetailsView.FirstName = user.FirstName;
            userDetailsView.LastName = user.LastName;
            userDetailsView.EmailAddress = user.Email;
            // Comparing a nullable value with null is the same check as HasValue. Status stays at
            // the view's default when it is absent.
            if (user.Status != null)
            {
                userDetailsView.Status = (UserStatus)user.Status.Value;
            }

            userDetailsView.CreatedDate = user.CreatedDate;
            if (user.ModifiedDate != null)
            {
                userDetailsView.ModifiedDate = user.ModifiedDate.Value;
            }

            userDetailsView.CustomerId = user.CustomerId;
            // As in the other copies, a null DisablePassword becomes false.
            userDetailsView.DisablePassword = user.DisablePassword ?? false;
            userDetailsView.StringField1 = user.StringField1;
            userDetailsView.StringField2 = user.StringField2;
            userDetailsView.StringField3 = user.StringField3;
            userDetailsView.StringField4 = user.StringField4;
            userDetailsView.StringField5 = user.StringField5;

            // LongFields are copied only when present, so absent values leave the view's defaults.
            if (user.LongField1 != null)
            {
                userDetailsView.LongField1 = user.LongField1.Value;
            }

            if (user.LongField2 != null)
            {
                userDetailsView.LongField2 = user.LongField2.Value;
            }

            if (user.LongField3 != null)
            {
                userDetailsView.LongField3 = user.LongField3.Value;
            }

            if (user.LongField4 != null)
            {
                userDetailsView.LongField4 = user.LongField4.Value;
            }

            if (user.LongField5 != null)
            {
                userDetailsView.LongField5 = user.LongField5.Value;
            }
        }

        /// <summary>
        /// The mapping is identical to the working-details overload but targets the worksheet view.
        /// A change to one of these copies likely needs the same change in the others.
        /// </summary>
        internal static void CopyUser(UserWorkSheetDetailsView userDetailsView, UserSqlServer user)
        {
            userDetailsView.Name = $"{user.FirstName} {user.LastName}";
            userDetailsView.UserId = user.UserId;
            userDetailsView.LoginName = user.LoginName;
            userDetailsView.FirstName = user.FirstName;
            userDetailsView.LastName = user.LastName;
            userDetailsView.EmailAddress = user.Email;
            if (user.Status != null)
            {
                userDetailsView.Status = (UserStatus)user.Status.Value;
            }

            userDetailsView.CreatedDate = user.CreatedDate;
            if (user.ModifiedDate != null)
            {
                userDetailsView.ModifiedDate = user.ModifiedDate.Value;
            }

            userDetailsView.CustomerId = user.CustomerId;
            userDetailsView.DisablePassword = user.DisablePassword ?? false;
            userDetailsView.StringField1 = user.StringField1;
            userDetailsView.StringField2 = user.StringField2;
            userDetailsView.StringField3 = user.StringField3;
            userDetailsView.StringField4 = user.StringField4;
            userDetailsView.StringField5 = user.StringField5;

            if (user.LongField1 != null)
            {
                userDetailsView.LongField1 = user.LongField1.Value;
            }

            if (user.LongField2 != null)
            {
                userDetailsView.LongField2 = user.LongField2.Value;
            }

            if (user.LongField3 != null)
            {
                userDetailsView.LongField3 = user.LongField3.Value;
            }

            if (user.LongField4 != null)
            {
                userDetailsView.LongField4 = user.LongField4.Value;
            }

            if (user.LongField5 != null)
            {
                userDetailsView.LongField5 = user.LongField5.Value;
            }
        }

        /// <summary>
        /// The same mapping again, here for the productivity view. Name, null handling and the
        /// DisablePassword default match the other overloads.
        /// </summary>
        internal static void CopyUser(UserProductivityDetailsView userDetailsView, UserSqlServer user)
        {
            userDetailsView.Name = $"{user.FirstName} {user.LastName}";
            userDetailsView.UserId = user.UserId;
            userDetailsView.LoginName = user.LoginName;
            userDetailsView.FirstName = user.FirstName;
            userDetailsView.LastName = user.LastName;
            userDetailsView.EmailAddress = user.Email;
            if (user.Status != null)
            {
                userDetailsView.Status = (UserStatus)user.Status.Value;
            }

            userDetailsView.CreatedDate = user.CreatedDate;
            if (user.ModifiedDate != null)
            {
                userDetailsView.ModifiedDate = user.ModifiedDate.Value;
            }

            userDetailsView.CustomerId = user.CustomerId;
            userDetailsView.DisablePassword = user.DisablePassword ?? false;
            userDetailsView.StringField1 = user.StringField1;
            userDetailsView.StringField2 = user.StringField2;
            userDetailsView.StringField3 = user.StringField3;
            userDetailsView.StringField4 = user.StringField4;
            userDetailsView.StringField5 = user.StringField5;

            if (user.LongField1 != null)
            {
                userDetailsView.LongField1 = user.LongField1.Value;
            }

            if (user.LongField2 != null)
            {
                userDetailsView.LongField2 = user.LongField2.Value;
            }

            if (user.LongField3 != null)
            {
                userDetailsView.LongField3 = user.LongField3.Value;
            }

            if (user.LongField4 != null)
            {
                userDetailsView.LongField4 = user.LongField4.Value;
            }

            if (user.LongField5 != null)
            {
                userDetailsView.LongField5 = user.LongField5.Value;
            }
        }

        /// <summary>
        /// A null user leaves the view untouched, with no exception and no fields cleared.
        /// </summary>
        public static void CopyUser(UserWorkingDetailsView userDetailsView, User user)
        {
            if (user != null)
            {
                // Name is set here because the User-to-User copy below does not write it.
                userDetailsView.Name = $"{user.FirstName} {user.LastName}";
                // The cast to User makes overload resolution choose the private (User, User) copy.
                // Without it, this call would match this same method and recurse without end.
                CopyUser((User)userDetailsView, user);
            }
        }

        /// <summary>
        /// Assigns every shared User field directly from b to a, nulls included, with no
        /// conversion. b must be non-null, which the public caller checks before calling.
        /// </summary>
        private static void CopyUser(User a, User b)
        {
            a.UserId = b.UserId;
            a.LoginName = b.LoginName;
            a.FirstName = b.FirstName;
            a.LastName = b.LastName;
            // Both sides are the core User type, so EmailAddress maps to EmailAddress here, not
            // Email.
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
        /// Fills a core User from the entity with the same rules as the view copies. Email maps to
        /// EmailAddress, Status is cast to the enum, and nullable values are written only when
        /// present.
        /// </summary>
        private static void CopyUser(User a, UserSqlServer b)
        {
            a.UserId = b.UserId;
            a.LoginName = b.LoginName;
            a.FirstName = b.FirstName;
            a.LastName = b.LastName;
            a.EmailAddress = b.Email;
            if (b.Status.HasValue)
            {
                a.Status = (UserStatus)b.Status.Value;
            }

            a.CreatedDate = b.CreatedDate;
            if (b.ModifiedDate.HasValue)
            {
                a.ModifiedDate = b.ModifiedDate.Value;
            }

            a.CustomerId = b.CustomerId;
            // A null DisablePassword becomes false, as in the view overloads.
            a.DisablePassword = b.DisablePassword ?? false;
            a.StringField1 = b.StringField1;
            a.StringField2 = b.StringField2;
            a.StringField3 = b.StringField3;
            a.StringField4 = b.StringField4;
            a.StringField5 = b.StringField5;
            // Missing LongField values leave the target's current values in place rather than
            // clearing them.
            if (b.LongField1.HasValue)
            {
                a.LongField1 = b.LongField1.Value;
            }

            if (b.LongField2.HasValue)
            {
                a.LongField2 = b.LongField2.Value;
            }

            if (b.LongField3.HasValue)
            {
                a.LongField3 = b.LongField3.Value;
            }

            if (b.LongField4.HasValue)
            {
                a.LongField4 = b.LongField4.Value;
            }

            if (b.LongField5.HasValue)
            {
                a.LongField5 = b.LongField5.Value;
            }
        }
    }
}
