/*
 * Join entity assigning a user group to a task, carrying schedule fields and an optional time
 * window alongside the two foreign keys.
 */
using AutoMapper;
using NCheck.Core.Model;
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class TaskToUserGroupSqlServer
    {
        public long TaskId { get; set; }
        public long UserGroupId { get; set; }
        public long TaskToUserId { get; set; }
        public long? SheduleFlag { get; set; }
        public string SheduleString { get; set; }
        public bool timeRestricted { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a row may store no window at all.
        /// </summary>
        public DateTime? startTime { get; set; }
        public DateTime? endTime { get; set; }

        
        public virtual TaskSqlServer TaskSqlServer { get; set; }
        public virtual UserGroupSqlServer UserGroupSqlServer { get; set; }
    }
}
