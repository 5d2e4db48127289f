/*
 * Plain data holder with no behaviour, pairing a task and its event logs for one date and user
 * with a description, a code and an error flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;

namespace NCheckBioAttendance.Shcedule
{
    public class TaskModel
    {
        public DateTime EventDate { get; set; }

        public Task Task { get; set; }

        public List<EventLog> EventList { get; set; }

        public string Description { get; set; }

        public string TaskCode { get; set; }

        public bool IsErrorTask { get; set; }

        public long UserId { get; set; }
    }
} 
