using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Authentication;
using AutoMapper;
using TalreRel.Core.Model;
using TalreRel.Core.Repositories.Entity;
using TalreRel.Infastructure.Interfaces.Repositories;
using TalreRel.Infastructure.Repositories.Ef.SQLite;
using Module.Utility.Util;

namespace TalreRel.Infastructure.Repositories.Ef.SQLite
{
    public partial class EventLoggingRepository : IEventLoggingRepository
    {
        public int GetLogReportWithLocationCount(long customerId, long taskId, long userId, long userGroupId, DateTime start, DateTime end)
        {
            // Equal bounds mean a whole day. A start at midnight becomes start through 23:59:59 of
            // the same day.
            if (start == end)
                end = start.AddDays(1).AddSeconds(-1);

            using (TalreRelDbContext context = CreateContext())
            {
                context.Configuration.AutoDetectChangesEnabled = false;
                // Null Status is tested explicitly so that rows without a status are counted. Only
                // Status 2 is excluded.
                IQueryable<EventLog> events = context.EventLogs.AsNoTracking().Include(nameof(EventLog.User)).Where(x => x.TaskStart >= start && x.TaskStart <= end && x.CustomerId == customerId && x.IsDeleted == false && (x.Status == null || x.Status != 2));

                // -1 in any id filter means no filtering on that field.
                if (userId != -1)
                    events = events.Where(x => x.UserId == userId);

                if (taskId != -1)
                    events = events.Where(x => x.TaskId == taskId);

                if (userGroupId != -1)
                {
                    // The group's user ids are loaded first, so the Contains below becomes an IN
                    // list in the count query.
                    var usergroups = context.UserToUserGroups.Where(x => x.UserGroupId == userGroupId).Select(x => x.UserId)
                        .ToList();
                    events = events.Where(x => usergroups.Contains(x.UserId));
                }

                return events.Count();
            }
        }
        
        public void TryAddUserEvent(UserEventData eventData, ref TalreRelServiceReturnValue<TaskEnrollEventData> retVal, bool filterDuplicates)
        {

            Event nextEvent = null;
            Task task = null;
            DateTime tstampvalue;
            EventLog lastEventLog = null;

            // Only an exact timestamp match for the same user counts as a duplicate. An event one
            // second apart is not filtered here.
            if (filterDuplicates && DoTimespanExists(eventData.EventUser.UserId, eventData.TimeStamp))
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.DuplicateRecord;
                return;
            }

            FindTaskAndNextEvent(eventData.CustomerId, eventData.EventUser, eventData.TimeStamp, eventData.AllEvents, out task, out nextEvent, out tstampvalue, out lastEventLog);

          

            if (task == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.EventNotFound;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("No task found for owner");
                return;
            }

            // A found task with no next event is still reported as EventRegistered, although
            // nothing is stored.
            if (nextEvent == null)
            {
                retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("No next event found");
                return; 
            }

            if (nextEvent.EventId == 1 && task.RestrictIn)
            {
                // The in window opens RestrictedInStartSeconds after midnight of tstampvalue's day
                // and lasts RestrictedInEndSeconds. For example, 28800 and 3600 accept 08:00
                // through 09:00 inclusive.
                if (eventData.TimeStamp < tstampvalue.Date.AddSeconds((long) task.RestrictedInStartSeconds) ||
                    eventData.TimeStamp > tstampvalue.Date.AddSeconds((long) task.RestrictedInStartSeconds)
                        .AddSeconds((long) task.RestrictedInEndSeconds))
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }
            else if (nextEvent.EventId == 2 && task.RestrictOut)
            {
                // The out window is anchored on the calendar day of tstampvalue plus SpanSeconds.
                // For example, a task starting at 22:00 with SpanSeconds 28800 ends the next day,
                // so the window is measured from that next day's midnight.
                if (eventData.TimeStamp < tstampvalue.AddSeconds((long)(task.SpanSeconds.HasValue ? task.SpanSeconds.Value : 0)).Date
                    .AddSeconds((long) task.RestrictedOutStartSeconds) ||
                    eventData.TimeStamp > tstampvalue.AddSeconds((long)(task.SpanSeconds ?? 0)).Date
                        .AddSeconds((long) task.RestrictedOutStartSeconds)
                        .AddSeconds((long) task.RestrictedOutEndSeconds))
                {
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.RestrictedTimestamp;
                    return;
                }
            }


            bool isFake = false;
            if (IsValidEvent(eventData, nextEvent, out isFake))
            {
                long eventid = -1;


                //Add event
                EventLog eventLog = CreateDbEventLog(eventData.CustomerId, eventData.TimeStamp, eventData.LocLat, eventData.LocLon, eventData.Address, eventData.EventUser.UserId,
                    eventData.EventDevice == null ? -1 : eventData.EventDevice.DeviceId, task, nextEvent, tstampvalue, eventData.Description, eventData.LocAlt);

                // With a DbGuid, the other AddEvent overload stores the event. Only the status is
                // set on that path; Tasks, Events and InsertedId are left unset.
                if (!string.IsNullOrEmpty(eventData.DbGuid))
                {
                    if (AddEvent(eventLog, eventData.IdData, eventData.DbGuid, out eventid, lastEventLog, isFake, eventData.OfflineId))
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                    else
                        retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                }
                else
                {
                    using (var context = CreateContext())
                    {
                        using (DbContextTransaction transaction = context.Database.BeginTransaction())
                        {
                            bool success = false;
                            try
                            {
                                success = AddEvent(context, eventLog, out eventid, lastEventLog, false, isFake);

                                if (success && FromDatabaseSettings(context, eventData.CustomerId, eventLog.TaskId))
                                {
                                    if (eventData.IdData != null)
                                    {
                                        foreach (var idData in eventData.IdData)
                                        {
                                            if (idData.IdType == IdentificationType.Face ||
                                                idData.IdType == IdentificationType.Fp ||
                                                idData.IdType == IdentificationType.Iris ||
                                                idData.IdType == IdentificationType.Palm)
                                            {
                                                // Only biometric identification images are queued,
                                                // keyed by the new event log id. They are queued
                                                // before SaveChanges and Commit run in the finally
                                                // block.
                                                EboxcfmIah.Enqueue(new EventOfflineSend()
                                                {
                                                    EventLogId = eventid,
                                                    Image = idData.ImageValue
                                                });
                                            }

                                            // A PeripheralId of -1 means the identification came
                                            // from no peripheral, so no link row is added.
                                            if (idData.PeripheralId != -1)
                                                AddEventLogEvent(context, eventid, idData.PeripheralId);
                                        }
                                    }
                                }

                                // This return leaves the try block, but the finally block still
                                // runs, so commit or rollback and the result fields are always set
                                // there.
                                return;
                            }
                            catch (Exception e)
                            {
                                success = false;
                            }
                            finally
                            {
                                // success is false only if AddEvent failed or an exception was
                                // thrown. A false FromDatabaseSettings just skips the image and
                                // peripheral step; the event itself is still committed.
                                if (success)
                                {
                                    context.SaveChanges();

                                    transaction.Commit();



                                    CheckLastEvent(eventData.CustomerId, eventData.TimeStamp, task, eventData.EventUser.UserId, retVal);

                                    retVal.ReturnValue.Tasks = new[] {Mapper.Map<Core.Model.Task>(task)};
                                    retVal.ReturnValue.Events = new[] {Mapper.Map<Event>(nextEvent)};
                                    retVal.ReturnValue.InsertedId = eventid;

                                    IList<string> newGroups = GetShiftGroups(task.TaskId, eventData.EventUser.UserId);
                                    if (newGroups != null && newGroups.Count > 0)
                                        retVal.ReturnValue.ShiftGrops = newGroups;

                                    retVal.Code = ReturnCode.Ok;
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Success;
                                }
                                else
                                {
                                    transaction.Rollback();
                                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.Error;
                                }

                                // This runs after both commit and rollback.
                                ClearAmbientTransaction();
                            }
                        }
                    }
                }



            }
            else
            {
                // A rejected event reports the direction that was already taken. If the EventId is
                // neither 1 nor 2, the status is left unchanged.
                if(nextEvent.EventId == 1)
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedIn;
                if (nextEvent.EventId == 2)
                    retVal.ReturnValue.Status = TaskEnrollmentStatusCode.UserAlreadyCheckedOut;
            }
        }

        private bool DoTimespanExists(long userId, DateTime timeStamp)
        {
            using (var context = CreateContext())
            {
                return context.EventLogs.Where(x => x.UserId == userId && x.TimeStamp == timeStamp && x.IsDeleted == false).Count() > 0;
            }
        }

        public Core.Model.EventLog GetEventLogByTime(long id, DateTime ts)
        {
            using (var context = CreateContext())
            {
                var eventlog =
                    context.EventLogs.FirstOrDefault(x => x.UserId == id && x.TimeStamp == ts && x.IsDeleted == false);
                if (eventlog != null)
                {
                    return Mapper.Map<Core.Model.EventLog>(eventlog);
                }
            }
            return null;
        }

        private bool IsValidEvent(UserEventData eventdata, Event nextEvent, out bool isFake)
        {
            isFake = false;
            // Device events are matched to the expected event by name. Enum.Parse throws if either
            // name is not an EventsEnum member.
            if (eventdata.DeviceEvents.FirstOrDefault(x => (EventsEnum)Enum.Parse(typeof(EventsEnum),x.Name) == (EventsEnum)Enum.Parse(typeof(EventsEnum), nextEvent.Name)) != null)
                return true;

            //Way2check
            if (eventdata.DeviceEvents.First().EventId == 1)
            {
                // The fallback setting is always read for customer id 1, whatever
                // eventData.CustomerId is.
                string settingAction = GetSettingsValue(1, SettingsEnum.CHECKINONLYACTION.ToString());
                
                if (settingAction.Equals(InOutActionEnum.AllowfirstIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return false;

                // This changes the EventId of the nextEvent passed in. CreateDbEventLog runs after
                // this method, so the stored event follows the fallback direction rather than the
                // one FindTaskAndNextEvent chose.
                nextEvent.EventId = 1; 

                if (settingAction.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return true;

                if (settingAction.Equals(InOutActionEnum.AllowLastIn.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    isFake = true;
                    return true;
                }
            }
            else if (eventdata.DeviceEvents.First().EventId == 2)
            {
                string settingAction = GetSettingsValue(1, SettingsEnum.CHECKOUTONLYACTION.ToString());
                if (settingAction.Equals(InOutActionEnum.AllowfirstOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return false;

                nextEvent.EventId = 2;

                if (settingAction.Equals(InOutActionEnum.AllowMultiple.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    return true;

                if (settingAction.Equals(InOutActionEnum.AllowLastOut.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    isFake = true;
                    return true;
                }
            }

            // A setting value matching none of the known actions rejects the event.
            return false;
        }

        private string GetSettingsValue(long id, string action)
        {
            using (var context = CreateContext())
            {
                // A missing setting counts as Always, so the fallback then accepts the event.
                string returnstring = InOutActionEnum.AllowMultiple.ToString();
                var setting =
                    context.Settings.FirstOrDefault(x => x.CustomerId == id && x.SettingsKey == action);
                if (setting != null)
                {
                    returnstring = setting.SettingsValue;
                }

                return returnstring;
            }
        }

    }
}
