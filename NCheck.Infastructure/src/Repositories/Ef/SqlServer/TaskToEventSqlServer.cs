/*
 * Join entity pairing a task with an event by id; its own key TaskToEventId is declared after the
 * foreign keys.
 */
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class TaskToEventSqlServer
    {
        public long TaskId { get; set; }
        public long EventId { get; set; }
        public long TaskToEventId { get; set; }

        public virtual EventSqlServer EventSqlServer { get; set; }
        public virtual TaskSqlServer TaskSqlServer { get; set; }
    }
}
