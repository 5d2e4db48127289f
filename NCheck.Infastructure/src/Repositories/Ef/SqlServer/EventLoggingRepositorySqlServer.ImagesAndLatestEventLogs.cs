/*
 * Reads event log data from SQL Server and turns entity rows into core model objects. Image rows
 * are filtered by user, shift and time window, ordered and paged, then projected into
 * EventLogImage. The newest log per user is found with one query per user. Logs of one type
 * modified after a given time become EventLogView objects. Each method opens and disposes its own
 * context, so calls share no state, and each catches any exception and logs it to the service
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using EventLog = NCheck.Core.Model.EventLog;
using System.Linq;
using System.Security;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Interfaces.Repositories;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        public IList<EventLogImage> GetEventLogImages(long userId, long shiftId, DateTime from, DateTime to, int startIndex, int count)
        {
            List<EventLogImage> eventLogs = new List<EventLogImage>();
            using (var db = CreateNcheckDbContext())
            {
                try
                {
                    // When from and to fall on different dates, to becomes one day later minus a
                    // second. For example, from = day 1 00:00 and to = day 3 00:00 gives to = day
                    // 3 23:59:59, so all of day 3 is included. On the same date, to is used as
                    // given, and both bounds are inclusive.
                    if (from.Date != to.Date)
                    {
                        to = to.AddDays(1).AddSeconds(-1);
                    }

                    // -1 for startIndex or count asks for every row, unpaged.
                    if (startIndex == -1 || count == -1)
                    {
                        // Skip(0) with Take(int.MaxValue) leaves the query effectively unpaged.
                        startIndex = 0;
                        count = int.MaxValue;
                    }

                    List<EventLogDataSqlServer> eventLogDatas = null;
                    // A value of -1 for userId or shiftId means no filter on that field, which
                    // gives four query branches. Each branch orders by TimeStamp before Skip and
                    // Take, because LINQ to Entities needs an ordered query to page.
                    if (userId != -1)
                    {
                        if (shiftId != -1)
                        {
                            eventLogDatas = db.EventLogDataSqlServers.Include(el => el.EventLogSqlServer)
                                .Where(l => (l.EventLogSqlServer.UserId == userId) && (l.EventLogSqlServer.TaskId == shiftId)
                                    && (l.TimeStamp >= from) && (l.TimeStamp <= to))
                                    .OrderBy(l => l.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }
                        else 
                        {
                            eventLogDatas = db.EventLogDataSqlServers.Include(el => el.EventLogSqlServer)
                            .Where(l => (l.EventLogSqlServer.UserId == userId)
                                && (l.TimeStamp >= from) && (l.TimeStamp <= to))
                                .OrderBy(l => l.TimeStamp).Skip(startIndex).Take(count).ToList();
                        }

                    }
                    else if (shiftId != -1)
                    {
                        eventLogDatas = db.EventLogDataSqlServers.Include(el => el.EventLogSqlServer).Include(el => el.EventLogSqlServer.UserSqlServer)
                        .Where(l => ((l.TimeStamp >= from) && (l.EventLogSqlServer.TaskId == shiftId) && (l.TimeStamp <= to)))
                        .OrderBy(l => l.TimeStamp).Skip(startIndex).Take(count).ToList();
                    }
                    else
                    {
                        eventLogDatas = db.EventLogDataSqlServers.Include(el => el.EventLogSqlServer).Include(el => el.EventLogSqlServer.UserSqlServer)
                        .Where(l => ((l.TimeStamp >= from) && (l.TimeStamp <= to)))
                        .OrderBy(l => l.TimeStamp).Skip(startIndex).Take(count).ToList();
                    }
                    if (eventLogDatas != null)
                    {
                        // EmployeeCode is taken from the user's StringField1, and the image bytes
                        // are passed through unchanged.
                        foreach (var data in eventLogDatas)
                        {
                            var eventLog = new EventLogImage();
                            eventLog.EmployeeCode = data.EventLogSqlServer.UserSqlServer.StringField1;
                            eventLog.ImageBytes = data.Image;
                            eventLog.LoginName = data.EventLogSqlServer.UserSqlServer.LoginName;
                            eventLog.TimeStamp = data.TimeStamp;
                            eventLog.UserId = data.EventLogSqlServer.UserId;
                            eventLogs.Add(eventLog);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The list built so far is returned, so a failure yields an empty or partial
                    // list rather than an exception.
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }

                return eventLogs;
            }
        }

        private class EventLogImageData
        {
            public long EventLogId { get; set; }
            public byte[] Image { get; set; }
        }

        public IList<EventLog> GetLatestEventLogForUsers()
        {
            var eventLogs = new List<EventLog>();
            using (var db = CreateNcheckDbContext())
            {
                try
                {
                    // This runs one extra query per user. Users with no event log add nothing, and
                    // the result follows the order in which users are enumerated.
                    foreach(var user in db.UserSqlServers.Distinct())
                    {
                        // Sorting by TimeStamp descending and taking the first row gives the
                        // newest log. When timestamps tie, the row chosen is not fixed.
                        var latest = db.EventLogSqlServers.Where(l => l.UserId == user.UserId)
                                .OrderByDescending(p => p.TimeStamp).FirstOrDefault();
                        if(latest != null)
                        {
                            eventLogs.Add(Mapper.Map<NCheck.Core.Model.EventLog>(latest));
                        }
                    }   
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
            }
            return eventLogs;
        }

        public IList<EventLogView> GetEventLogsByLogType(DateTime addedAfter, EventLogType logType)
        {
            using (var db = CreateNcheckDbContext())
            {
                // Change detection is turned off and AsNoTracking is used, so the loaded entities
                // are read only and are not tracked by the context.
                db.Configuration.AutoDetectChangesEnabled = false;
                try
                {
                    List<EventLogView> eventLogView = new List<Core.Model.Custom.EventLogView>();
                    // ModifiedDate must be strictly after addedAfter, so a log modified at exactly
                    // that instant is excluded, and deleted logs are skipped. The Include loads
                    // the user with its customer, and the user fields are read below. Ascending
                    // order leaves the newest ModifiedDate last.
                    foreach (var eventLog in db.EventLogSqlServers.AsNoTracking().Include(c => c.UserSqlServer.CustomerSqlServer).Where(l => (l.ModifiedDate > addedAfter) && (l.LogType == (long)logType) && (l.IsDeleted == false))
                        .OrderBy(e => e.ModifiedDate).ToList())
                    {

                        var view = new EventLogView(Mapper.Map<EventLog>(eventLog));
                        // Every view is marked Valid, whatever the stored state.
                        view.TaskInstanceStatus = TaskInstanceStatus.Valid;
                        // First and last name are joined by a space, for example "Ann" and "Lee"
                        // give "Ann Lee". A null part formats as empty.
                        view.UserName = string.Format("{0} {1}", eventLog.UserSqlServer.FirstName, eventLog.UserSqlServer.LastName);
                        view.EmployeeId = eventLog.UserSqlServer.StringField1;
                        view.LoginName = eventLog.UserSqlServer.LoginName;
                        eventLogView.Add(view);
                    }
                    return eventLogView;
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogException(ex);
                }
                // Callers get null on failure but an empty list when no rows match.
                return null;
            }
        }
    }
}
