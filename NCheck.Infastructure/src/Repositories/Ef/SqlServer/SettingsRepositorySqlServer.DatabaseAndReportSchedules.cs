/*
 * Reads and writes rows in a settings table, either per customer or database-wide, and stores,
 * updates, deletes and lists report schedules. Each method opens its own context through
 * GetDbContext and disposes it before returning, so no tracked state is shared between calls. The
 * setters look up a row by customer and key, or by key alone, then update it in place or insert a
 * new one, and save once. PutReportSchedule serves both creation and update, choosing between them
 * by its id string; GetReportSchedules returns what the other two methods persisted.
 */
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public partial class SettingsRepositorySqlServer : ISettingsRepository
    {
        public bool SetMissingWorkEndCalculationMethod(long customerId, NCheck.Core.Model.MissingWorkedEndTimeCalculationMehtod value)
        {
            using (var db = GetDbContext())
            {
                // A customer is expected to have one row per key; if there are duplicates,
                // FirstOrDefault updates only whichever row the query returns first.
                var item = db.SettingsSqlServers.FirstOrDefault(i => i.CustomerId == customerId && i.SettingsKey == SettingsKeyName.MissingWorkEndCalculationMethodKey);
                if (item != null)
                {
                    item.SettingsValue = value.ToString();
                }
                else
                {
                    var setting = new SettingsSqlServer()
                    {
                        SettingsKey = SettingsKeyName.MissingWorkEndCalculationMethodKey,
                        CustomerId = customerId,
                        SettingsValue = value.ToString()
                    };
                    db.SettingsSqlServers.Add(setting);
                }
                db.SaveChanges();
                // Always returns true when it returns at all; a failed save surfaces as an
                // exception from SaveChanges rather than as false.
                return true;
            }
        }

        public int GetPermittedMinTimeDistanceForInOut(long customerId)
        {
            // Default of 3 applies when no row exists for this customer and key.
            var result = 3;
            using (var db = GetDbContext())
            {
                var item = db.SettingsSqlServers.FirstOrDefault(i => i.CustomerId == customerId && i.SettingsKey == SettingsKeyName.PermittedMinTimeDistanceForInOutKey);
                if (item != null)
                {
                    // If a row exists but its value does not parse, TryParse writes 0 to result,
                    // so the method returns 0 rather than the default 3.
                    int.TryParse(item.SettingsValue, out result);
                }
            }
            return result;
        }


        public string GetDatabaseVersion()
        {
            using (var db = GetDbContext())
            {
                // Not filtered by customer, so this reads a single database-wide value and returns
                // empty when it is absent.
                var item = db.SettingsSqlServers.FirstOrDefault(i => i.SettingsKey == SettingsKeyName.DBVersionSettingKey);
                if (item != null)
                {
                    return item.SettingsValue;
                }
            }
            return string.Empty;
        }

        public string GetDatabaseGuid()
        {
            using (var db = GetDbContext())
            {
                var item = db.SettingsSqlServers.FirstOrDefault(i => i.SettingsKey == SettingsKeyName.DBGuidSettingKey);
                if (item != null)
                {
                    return item.SettingsValue;
                }
            }
            return string.Empty;
        }

        public void SetDatabaseGuid(string value)
        {
            using (var db = GetDbContext())
            {
                // Looked up by key alone, matching GetDatabaseGuid, even though a new row is
                // written under customer 1.
                var item = db.SettingsSqlServers.FirstOrDefault(i => i.SettingsKey == SettingsKeyName.DBGuidSettingKey);
                if (item != null)
                {
                    item.SettingsValue = value.ToString();
                }
                else
                {
                    var setting = new SettingsSqlServer()
                    {
                        SettingsKey = SettingsKeyName.DBGuidSettingKey,
                        CustomerId = 1,
                        SettingsValue = value.ToString()
                    };
                    db.SettingsSqlServers.Add(setting);
                }
                db.SaveChanges();
            }
        }

        public void ClearDeleteLogs()
        {
            using (var db = GetDbContext())
            {
                // Removes at most 10,000 rows per call, so clearing a larger log needs repeated
                // calls.
                db.Database.ExecuteSqlCommand("DELETE TOP(10000) FROM DeleteLog");
            }
        }

        public ReportSheduleView PutReportSchedule(string scheduleId, ReportSheduleView entity)
        {
            using (var db = GetDbContext())
            {
                // With change detection off, the update branch must mark the entity Modified by
                // hand, as it does before saving.
                db.Configuration.AutoDetectChangesEnabled = false;

                // The id "-1" means create a new schedule; any other value is parsed as the key of
                // an existing row.
                if (scheduleId == "-1")
                {
                    // For these send types, SendTime arrives as an offset and is rebased onto
                    // today using the shift task whose TaskId equals ShiftId.
                    if ((entity.SendType == ReportScheduleSendType.Fixed || entity.SendType == ReportScheduleSendType.ShiftStart))
                    {
                        var task = db.TaskSqlServers.FirstOrDefault(i => i.TaskId == entity.ShiftId);
                        if (entity.SendType == ReportScheduleSendType.Fixed)
                        {
                            // Anchors to today at shift end plus the offset: a start of 28800 s
                            // (08:00) and a span of 32400 s give 17:00, and a SendTime of 00:30
                            // then yields 17:30.
                            entity.SendTime = DateTime.Now.Date.AddSeconds(task.StartSeconds + task.SpanSeconds.Value).AddSeconds(entity.SendTime.TimeOfDay.TotalSeconds);
                        }
                        if (entity.SendType == ReportScheduleSendType.ShiftStart)
                        {
                            entity.SendTime = DateTime.Now.Date.AddSeconds(task.StartSeconds).AddSeconds(entity.SendTime.TimeOfDay.TotalSeconds);
                        }

                    }
                    // A computed time already in the past is handed to UpdateForNextSchedule
                    // before the schedule is stored.
                    if (entity.SendTime <= DateTime.Now)
                    {
                        entity.UpdateForNextSchedule();
                    }

                    var item = AutoMapper.Mapper.Map<ReportSheduleSqlServer>(entity);
                    db.ReportSheduleSqlServers.Add(item);
                    db.SaveChanges();
                    // Copies the store-generated key back so the caller's view carries the new Id
                    // after SaveChanges.
                    entity.Id = item.Id;
                    return entity;
                }
                else
                {
                    // Convert.ToInt64 throws on a non-numeric id instead of falling through to the
                    // null return.
                    var id = Convert.ToInt64(scheduleId);
                    var item = db.ReportSheduleSqlServers.FirstOrDefault(i => i.Id == id);
                    if (item != null)
                    {

                        if (entity.SendTime <= DateTime.Now)
                        {
                            entity.UpdateForNextSchedule();
                        }
                        // Nullable enums map to nullable ints, so an unset CalcBy or GroupBy is
                        // stored as null rather than 0.
                        item.CalcBy = entity.CalcBy == null ? null : (int?)entity.CalcBy;
                        item.EmailList = entity.EmailList;
                        item.FromDate = entity.FromDate;
                        item.GroupBy = entity.GroupBy == null ? null : (int?)entity.GroupBy;
                        item.ReportFormat = (int)entity.ReportFormat;
                        item.ReportType = entity.ReportType;
                        item.ScheduleSqlServer = (int)entity.Schedule;
                        item.SendTime = entity.SendTime;
                        item.ShiftId = entity.ShiftId;
                        item.ShiftName = entity.ShiftName;
                        item.ToDate = entity.ToDate;
                        item.UserGroupId = entity.UserGroupId;
                        item.UserGroupName = entity.UserGroupName;
                        item.UserId = entity.UserId;
                        item.UserLoginName = entity.UserLoginName;
                        item.SendType = (int)entity.SendType;

                        item.ReportExportType = (int)entity.ExportType;
                        item.ExportPath = entity.ExportPath;
                        item.FtpUserName = entity.FtpUserName;
                        item.FtpPassword = entity.FtpPassword;

                        // Required because automatic change detection is off; without it the
                        // copied field values would not be saved.
                        db.Entry(item).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        return entity;
                    }
                }

                // Reached only when the given id matches no stored schedule.
                return null;
            }

        }

        public bool DeleteReportSchedule(string scheduleId)
        {
            using (var db = GetDbContext())
            {
                // A non-numeric id throws here, while an unknown numeric id returns false.
                var id = Convert.ToInt64(scheduleId);
                db.Configuration.AutoDetectChangesEnabled = false;
                var item = db.ReportSheduleSqlServers.FirstOrDefault(i => i.Id == id);
                if (item != null)
                {
                    db.ReportSheduleSqlServers.Remove(item);
                    db.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        public IList<ReportSheduleView> GetReportSchedules(int startIndex, int count)
        {
            var list = new List<ReportSheduleView>();
            using (var db = GetDbContext())
            {
                // Only the pair -1, -1 fetches anything: every schedule, ordered by Id. Any other
                // arguments return an empty list.
                if(startIndex == -1 && count == -1)
                {
                    list = Mapper.Map<List<ReportSheduleSqlServer>, List<ReportSheduleView>>(db.ReportSheduleSqlServers.OrderBy(i => i.Id).ToList());
                }
            }
            return list;
        }
    }
}
