/*
 * Saves event log rows to SQL Server through Entity Framework and keeps the
 * previousIndex/nextIndex links between rows of the same user, task and customer in step.
 * AddEventLog inserts a mapped copy of the given entity, pairs a row with event id 2 to an earlier
 * row of another event id, can mark the earlier row deleted when replacing it, and can then
 * rebuild links and move attached data rows. DeleteEventLog marks a row deleted and can rebuild
 * links too. ProcessImageQueue drains the shared _logQueue, storing each image as a small JPEG
 * data row with a fresh context per item.
 */
using AutoMapper;
using Module.Utility;
using Module.Utility.Util;
using Neurotec.Images;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class EventLoggingRepositorySqlServer : IEventLoggingRepository
    {
        /// <summary>
        /// With no matching setting row the result is true. A stored value is converted with
        /// Convert.ToBoolean, so a value it cannot interpret throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private bool IsNotificationEnabled(NCheckDbContextSqlServer context, long customerId, long taskId) {
            var enabled = true;
            var setting = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.TaskId == taskId && x.SettingsKey == "EnableNotification").FirstOrDefault();
            if (setting != null)
            {
                enabled = Convert.ToBoolean(setting.SettingsValue);
            }
            return enabled;
        }

        /// <summary>
        /// The loop stops when the queue is empty or a dequeued item is null, which leaves any
        /// later items queued. Each image is saved on its own, so earlier items stay stored if a
        /// later one fails. An exception ends the whole drain, and the failing item has already
        /// been dequeued. Every path returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private bool ProcessImageQueue() {
            try
            {
                EventLogImageData item;
                var hasItem = this._logQueue.TryDequeue(out item);
                while (hasItem && item != null)
                {
                    // A new context per item keeps one item's tracked entities out of the next
                    // item's SaveChanges.
                    using (NCheckDbContextSqlServer context = CreateNcheckDbContext())
                    {
                        using (var image = NImage.FromMemory(item.Image))
                        {
                            // Items whose bytes give no image are dropped without a data row.
                            if (image != null)
                            {
                                using (var resized = CoreHelper.ResizeImage(image, ImageSize.Small, true))
                                {
                                    using (var buffer = resized.Save(NImageFormat.Jpeg))
                                    {
                                        if (buffer != null)
                                        {
                                            // The array is sized to the encoded buffer and wrapped
                                            // in a fixed-size MemoryStream, so WriteTo fills it
                                            // exactly.
                                            var bytes = new byte[buffer.LongSize];
                                            using (var stream = new MemoryStream(bytes))
                                            {
                                                buffer.WriteTo(stream);
                                                var data = new EventLogDataSqlServer();
                                                data.EventLogId = item.EventLogId;
                                                data.Image = bytes;
                                                // The time stored is when the image was written
                                                // here, not the event's own time.
                                                data.TimeStamp = DateTime.Now;
                                                context.EventLogDataSqlServers.Add(data);
                                                context.SaveChanges();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    hasItem = this._logQueue.TryDequeue(out item);
                }
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("EventLogRepository");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// SaveChanges also flushes any other pending changes on the same context. Failures are
        /// logged and swallowed, so the caller cannot tell whether the link was stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void AddEventLogToPeripheral(NCheckDbContextSqlServer context, long eventLogId, long peripheralId) {
            try
            {
                EventLogToPeripheralSqlServer link = new EventLogToPeripheralSqlServer();
                link.EventLogId = eventLogId;
                link.PeripheralId = peripheralId;
                context.EventLogToPeripheralSqlServers.Add(link);
                context.SaveChanges();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
            }
        }

        /// <summary>
        /// Example: previousLog is row 10 with event id 1 and the new log has event id 2. Any row
        /// pointing back to 10 is unlinked and the new row gets previousIndex 10. Without
        /// replacePrevious, row 10 then gets nextIndex set to the new id. With replacePrevious, row
        /// 10 is marked deleted, and the row whose nextIndex was 10 now points to the new row and
        /// becomes its previous.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private bool AddEventLog(NCheckDbContextSqlServer context, EventLogSqlServer eventLog, out long eventLogId, EventLogSqlServer previousLog, bool rebuildLinks, bool replacePrevious) {
            // Mapping to a new object means the caller's instance is never tracked. The id is read
            // from newLog.
            var newLog = AutoMapper.Mapper.Map<EventLogSqlServer>(eventLog);
            context.EventLogSqlServers.Add(newLog);
            if (eventLog.EventId == 2L && previousLog != null && previousLog.EventId != 2L)
            {
                var linkedLog = context.EventLogSqlServers.Where(x => x.previousIndex == previousLog.EventLogId).FirstOrDefault();
                if (linkedLog != null)
                {
                    linkedLog.previousIndex = -1L;
                }
                newLog.previousIndex = previousLog.EventLogId;
            }
            // This save fills newLog.EventLogId, which the link updates below write into other
            // rows.
            context.SaveChanges();
            eventLogId = newLog.EventLogId;
            if (eventLog.EventId == 2L && previousLog != null)
            {
                if (replacePrevious)
                {
                    // First throws if the previous row is no longer in the table.
                    var preLog = context.EventLogSqlServers.Where(x => x.EventLogId == previousLog.EventLogId).First();
                    preLog.IsDeleted = true;
                    var previousOfPreLog = context.EventLogSqlServers.Where(x => x.nextIndex == preLog.EventLogId).FirstOrDefault();
                    if (previousOfPreLog != null)
                    {
                        previousOfPreLog.nextIndex = eventLogId;
                        newLog.previousIndex = previousOfPreLog.EventLogId;
                    }
                }
                else if (previousLog.EventId != 2L)
                {
                    var previousEntry = context.EventLogSqlServers.Where(x => x.EventLogId == previousLog.EventLogId).First();
                    previousEntry.nextIndex = eventLogId;
                    newLog.previousIndex = previousEntry.EventLogId;
                }
                context.SaveChanges();
            }
            // When a row with event id 1 replaces the previous one, it takes over that row's
            // forward link, unless the link is -1.
            if (eventLog.EventId == 1L && previousLog != null)
            {
                if (replacePrevious)
                {
                    var replacedLog = context.EventLogSqlServers.Where(x => x.EventLogId == previousLog.EventLogId).First();
                    replacedLog.IsDeleted = true;
                    if (replacedLog.nextIndex != -1L)
                    {
                        newLog.nextIndex = replacedLog.nextIndex;
                    }
                    context.SaveChanges();
                }
            }
            // Rebuilding runs after the manual linking, so its result overrides the links set
            // above for rows inside its window.
            if (rebuildLinks)
            {
                RebuildEventLogLinks(context, newLog);
            }

            // A null or -1 ChangedFrom means there are no data rows to carry over.
            if (eventLog.ChangedFrom.HasValue)
            {
                if (eventLog.ChangedFrom.Value != -1L)
                {
                    MoveEventLogData(context, eventLog.ChangedFrom.Value, eventLogId);
                }
            }
            return true;
        }

        /// <summary>
        /// Only reassigns tracked entities. The change reaches the database only when a later
        /// SaveChanges runs on the same context.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void MoveEventLogData(NCheckDbContextSqlServer context, long oldId, long newId) {
            foreach (var data in context.EventLogDataSqlServers.Where(x => x.EventLogId == oldId))
            {
                data.EventLogId = newId;
            }
        }

        /// <summary>
        /// When the id is not found, the result is false, userId is -1 and createdDate is the
        /// current time. Otherwise the row is only marked deleted, not removed, and the result
        /// becomes the rebuild's result when rebuildLinks is set. The row's own now-deleted state
        /// keeps it out of that rebuild's query.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private bool DeleteEventLog(NCheckDbContextSqlServer context, long eventLogId, bool markStatus, bool rebuildLinks, out long userId, out DateTime createdDate) {
            var result = false;
            createdDate = DateTime.Now;
            userId = -1L;
            EventLogSqlServer log = context.EventLogSqlServers.Find(eventLogId);
            if (log != null)
            {
                userId = log.UserId;
                log.IsDeleted = true;
                if (markStatus)
                {
                    log.Status = 2;
                }
                context.SaveChanges();
                createdDate = log.CreatedDate;
                result = true;
                if (rebuildLinks)
                {
                    result = RebuildEventLogLinks(context, log);
                }
            }
            return result;
        }

        /// <summary>
        /// Relinks all non-deleted rows of the log's user, task and customer whose TaskStart falls
        /// in a two-day window. For a TaskStart at 09:30 on day D, start is midnight of D−1 and end
        /// is midnight of D+1, both inclusive. Always returns true; First throws if the task row is
        /// missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private bool RebuildEventLogLinks(NCheckDbContextSqlServer context, EventLogSqlServer log) {
            var day = log.TaskStart.Date;
            var end = day.AddDays(1.0);
            var start = end.AddDays(-2.0);
            var logs = context.EventLogSqlServers.Where(x => start <= x.TaskStart && x.TaskStart <= end && x.UserId == log.UserId && x.IsDeleted == false && x.TaskId == log.TaskId && x.CustomerId == log.CustomerId);
            // Ordering by id after the timestamp keeps rows with equal timestamps in a fixed
            // order.
            var orderedLogs = logs.OrderBy(x => x.TimeStamp).ThenBy(x => x.EventLogId);
            var task = context.TaskSqlServers.Where(x => x.TaskId == log.TaskId).First();
            EventLogSqlServer previous = null;
            foreach (var current in orderedLogs)
            {
                // Rows with event id 1 are cleared and only gain a nextIndex when an event-2 row
                // right after them links back.
                if (current.EventId == 1L)
                {
                    current.nextIndex = -1L;
                    current.previousIndex = -1L;
                }
                else if (current.EventId == 2L)
                {
                    current.nextIndex = -1L;
                    // A row with event id 2 links only to the row just before it, and never to
                    // another row with event id 2. Rows with other event ids still become previous
                    // and can be linked to.
                    if (previous == null || previous.EventId == 2L)
                    {
                        current.previousIndex = -1L;
                    }
                    else if (TaskHelper.IsSameInstance(task.StartSeconds, task.SpanSeconds.Value, previous.TimeStamp, current.TimeStamp))
                    {
                        current.previousIndex = previous.EventLogId;
                        previous.nextIndex = current.EventLogId;
                        // Copying TaskStart files the pair under the earlier row's task instance.
                        current.TaskStart = previous.TaskStart;
                    }
                    else
                    {
                        current.previousIndex = -1L;
                    }
                }
                previous = current;
            }
            context.SaveChanges();
            return true;
        }

        /// <summary>
        /// Null task timing values become -1 before building the entity.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private static EventLogSqlServer CreateManualEventLog(long customerId, DateTime timeStamp, string lat, string lon, string address, long userId, long deviceId, TaskSqlServer task, Event evt, DateTime taskStart, string description, string alt) {
            return CreateEventLog(customerId, timeStamp, lat, lon, address, userId, deviceId, task.TaskId, 
                task.WorkTimeSeconds ?? -1L, task.SpanSeconds ?? -1L, task.OTStartSeconds ?? -1L, task.OTEndSeconds ?? -1L, evt.EventId, taskStart, description, alt);
        }

        /// <summary>
        /// Builds an unsaved, untracked entity with both links and AttendantId set to -1, LogType
        /// fixed at 2, and creation and modification times set to now.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private static EventLogSqlServer CreateEventLog(long customerId, DateTime timeStamp, string lat, string lon, string address, long userId, long deviceId, long taskId, long workTimeSeconds, long spanSeconds, long otStartSeconds, long otEndSeconds, long eventId, DateTime taskStart, string description, string alt) {
            return new EventLogSqlServer() { CustomerId = customerId, TaskId = taskId, EventId = eventId, DeviceId = deviceId, UserId = userId, AttendantId = -1L, TimeStamp = timeStamp, CreatedDate = DateTime.Now, IsDeleted = false, ModifiedDate = DateTime.Now, LogType = 2L, WorkTimeSeconds = workTimeSeconds, TaskStart = taskStart, TaskSpanSeconds = spanSeconds, OTSartSeconds = otStartSeconds, OTEndSeconds = otEndSeconds, nextIndex = -1, previousIndex = -1, Lat = lat, Lon = lon, Alt = alt, Address = address, Description = description };
        }
    }
}
