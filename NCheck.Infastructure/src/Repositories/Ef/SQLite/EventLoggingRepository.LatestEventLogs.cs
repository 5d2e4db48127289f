/*
 * Reads event logs through the Entity Framework context in two ways: the newest entry for each
 * user, and the entries of one log type changed after a given time, shaped into view objects. Each
 * method opens and disposes its own context from GetDbContext and maps entities to the core model
 * with AutoMapper. Exceptions are logged through NLogger and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {


        /// <summary>
        /// This method gets the last record from each user's event log, and returns it as a list of event logs
        /// </summary>
        /// <returns></returns>
        public IList<Core.Model.EventLog> GetLatestEventLogForUsers()
        {
            var result = new List<Core.Model.EventLog>();
            using (var dbContext = GetDbContext())
            {
                try
                {
                    var users = dbContext.Users.Distinct();
                    foreach (var user in users)
                    {
                        // A separate query runs for each user and takes the entry with the latest
                        // TimeStamp. Users with no entries get null and are skipped.
                        var eventLog = dbContext.EventLogs.Where(x => x.UserId == user.UserId).OrderByDescending(x => x.TimeStamp).FirstOrDefault();
                        if (eventLog != null)
                        {
                            result.Add(Mapper.Map<Core.Model.EventLog>(eventLog));
                        }

                    }
                }
                catch (Exception e)
                {
                    NLogger.GetLogger().LogException(e);
                }
                // After an exception, whatever was collected before the failure is returned, so
                // the list may be partial or empty.
                return result;
            }
        }


        public IList<EventLogView> GetEventLogsByLogType(DateTime addedAfter, EventLogType logType)
        {
            using (var dbContext = GetDbContext())
            {
                // The query only reads data, so change detection and tracking are switched off for
                // it.
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                try
                {
                    var items = new List<EventLogView>();
                    // Include loads User so the name fields below need no further queries. The
                    // comparison is strict, so an entry whose ModifiedDate equals addedAfter is
                    // left out. Soft-deleted rows are excluded, and results are ordered oldest
                    // first.
                    var result = dbContext.EventLogs.AsNoTracking().Include(el=>el.User).Where(
                        e =>
                            (e.ModifiedDate > addedAfter && e.LogType == ((int)logType)) && e.IsDeleted == false)
                        .OrderBy(x => x.ModifiedDate).ToList();

                    foreach (var eventLog in result)
                    {
                        // Every view is marked CheckedIn, whatever logType was asked for. A first
                        // name of "Ana" and a last name of "Li" give the UserName "Ana Li".
                        var eventView = new EventLogView(Mapper.Map<Core.Model.EventLog>(eventLog))
                        {
                            TaskInstanceStatus = TaskInstanceStatus.CheckedIn,
                            UserName = String.Format("{0} {1}", eventLog.User.FirstName, eventLog.User.LastName),
                            EmployeeId = eventLog.User.StringField1,
                            LoginName = eventLog.User.LoginName
                        };
                        items.Add(eventView);
                    }
                    return items;


                }
                catch (Exception e)
                {
                    NLogger.GetLogger().LogException(e);
                }
                // On failure this method returns null rather than an empty list.
                return null;
            }
        }

        #region Nested type: EventLogRecord
        private class EventLogRecord
        {
            public long EventLogId { get; set; }
            public byte[] Image { get; set; }
        }
        #endregion Nested type: EventLogRecord
    }
}
