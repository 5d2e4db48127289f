/*
 * Creates, updates, deletes and lists report schedules in the NCheck database. Each method opens
 * and disposes its own context from GetNCheckContext, so calls share no state. PutReportSchedule
 * either inserts a new row or copies a view onto an existing row field by field. Before either
 * save, a send time that is already due is moved on through the view's UpdateForNextSchedule.
 * AutoMapper converts between the ReportShedule entity and ReportSheduleView in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using static ServiceProtector.StringNames;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class SettingsRepository : ISettingsRepository
    {
        public ReportSheduleView PutReportSchedule(string scheduleId, ReportSheduleView entity)
        {
            ReportSheduleView result = null;

            using (var ctx = GetNCheckContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                // A scheduleId equal to the string SN returns for this key means create a new
                // schedule. Any other value is parsed as the numeric key of an existing row.
                if (scheduleId == SN("3502"))
                {
                    if (entity.SendType == ReportScheduleSendType.ShiftStart || entity.SendType == ReportScheduleSendType.ShiftEnd)
                    {
                        var task = ctx.Tasks.FirstOrDefault(t => t.TaskId == entity.ShiftId);

                        // ShiftEnd sends are offset from the shift end. For example, start 28800 s
                        // (08:00), span 32400 s (9 h) and an entered time of 00:30 give today at
                        // 18:00.
                        if (entity.SendType == ReportScheduleSendType.ShiftEnd)
                            entity.SendTime = DateTime.Now.Date.AddSeconds(task.StartSeconds + task.SpanSeconds.Value).AddSeconds(entity.SendTime.TimeOfDay.TotalSeconds);

                        // ShiftStart sends are offset from the shift start, so the same input gives
                        // today at 08:30.
                        if (entity.SendType == ReportScheduleSendType.ShiftStart)
                            entity.SendTime = DateTime.Now.Date.AddSeconds(task.StartSeconds).AddSeconds(entity.SendTime.TimeOfDay.TotalSeconds);
                    }

                    // A send time at or before now, including one just derived from the shift, is
                    // advanced so a new schedule does not start already overdue.
                    if (entity.SendTime <= DateTime.Now)
                        entity.UpdateForNextSchedule();

                    var schedule = Mapper.Map<ReportShedule>(entity);

                    ctx.ReportShedules.Add(schedule);
                    ctx.SaveChanges();

                    // SaveChanges fills the generated key on the entity, and copying it back gives
                    // the caller the new schedule's Id.
                    entity.Id = schedule.Id;
                    result = entity;
                }
                else
                {
                    // Convert.ToInt64 throws FormatException for a non-numeric id, and a null id
                    // becomes 0.
                    var id = Convert.ToInt64(scheduleId);

                    var dbSchedule = ctx.ReportShedules.FirstOrDefault(p => p.Id == id);
                    // When no row has this id, nothing is saved and the method returns null.
                    if (dbSchedule != null)
                    {
                        if(entity.SendTime <= DateTime.Now)
                            entity.UpdateForNextSchedule();


                        // Nullable enum values are stored as nullable ints, so an unset CalcBy or
                        // GroupBy stays null in the row.
                        dbSchedule.CalcBy = entity.CalcBy == null ? null : (int?)entity.CalcBy;
                        dbSchedule.EmailList = entity.EmailList;
                        dbSchedule.FromDate = entity.FromDate;
                        dbSchedule.GroupBy = entity.GroupBy == null ? null : (int?)entity.GroupBy;
                        dbSchedule.ReportFormat = (int)entity.ReportFormat;
                        dbSchedule.ReportType = entity.ReportType;
                        dbSchedule.Schedule = (int)entity.Schedule;
                        dbSchedule.SendTime = entity.SendTime;
                        dbSchedule.ShiftId = entity.ShiftId;
                        dbSchedule.ShiftName = entity.ShiftName;
                        dbSchedule.ToDate = entity.ToDate;
                        dbSchedule.UserGroupId = entity.UserGroupId;
                        dbSchedule.UserGroupName = entity.UserGroupName;
                        dbSchedule.UserId = entity.UserId;
                        dbSchedule.UserLoginName = entity.UserLoginName;
                        dbSchedule.SendType = (int) entity.SendType;
                        dbSchedule.ReportExportType = (int) entity.ExportType;
                        dbSchedule.ExportPath = entity.ExportPath;
                        dbSchedule.FtpUserName = entity.FtpUserName;
                        dbSchedule.FtpPassword = entity.FtpPassword;


                        // Automatic change detection is off, so marking the entry Modified is what
                        // makes SaveChanges write the row's columns.
                        ctx.Entry(dbSchedule).State = System.Data.Entity.EntityState.Modified;
                        ctx.SaveChanges();

                        // The caller gets back its own view, which now carries any advanced
                        // SendTime, rather than a reloaded row.
                        result = entity;
                    }
                }
            }

            return result;
        }

        public bool DeleteReportSchedule(string scheduleId)
        {
            using (var ctx = GetNCheckContext())
            {
                // Convert.ToInt64 throws FormatException for a non-numeric id.
                var id = Convert.ToInt64(scheduleId);

                ctx.Configuration.AutoDetectChangesEnabled = false;

                var schedule = ctx.ReportShedules.FirstOrDefault(rs => rs.Id == id);
                // The method returns true only when a row with this id existed and was removed,
                // and false otherwise.
                if (schedule != null)
                {
                    ctx.ReportShedules.Remove(schedule);
                    ctx.SaveChanges();

                    return true;
                }
            }

            return false;
        }

        public IList<ReportSheduleView> GetReportSchedules(int startIndex, int count)
        {
            List<ReportSheduleView> customerReportSchedules = new List<ReportSheduleView>();

            using (var ctx = GetNCheckContext())
            {
                // Only the pair -1, -1 loads schedules, returning every row ordered by Id. Any
                // other values return an empty list.
                if (startIndex == -1 && count == -1)
                {
                    customerReportSchedules = Mapper.Map<List<ReportShedule>, List<ReportSheduleView>>(ctx.ReportShedules.OrderBy(p => p.Id).ToList());
                }
            }

            return customerReportSchedules;
        }


    }
}
