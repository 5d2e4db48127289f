/*
 * Plain data classes for customer-to-event and customer-to-task links, per-customer custom field
 * definitions for several entity kinds, and a log of deleted entities. Each row pairs foreign key
 * values with virtual navigation properties, which a derived proxy type can override to load the
 * related Customer, Event or Task. None of them hold logic or shared state.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class CustomerToEvent
    {
        /// <summary>
        /// Nullable keys let a row exist with either side unset, in which case the matching
        /// navigation property is null.
        /// </summary>
        public long? CustomerId { get; set; }
        public long? EventId { get; set; }
        public long CustomerToEventId { get; set; }

        public virtual Customer Customer { get; set; }
        public virtual Event Event { get; set; }
    }
    public class CustomerToEventCustom
    {
        public long? CustomerId { get; set; }
        /// <summary>
        /// These three strings carry no validation here, and the same four-property shape repeats
        /// in each Custom class below.
        /// </summary>
        public string FieldName { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }


        public virtual Customer Customer { get; set; }
    }
    public class CustomerToLocationCustom
    {
        public long? CustomerId { get; set; }
        public string FieldName { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }


        public virtual Customer Customer { get; set; }
    }
    public class CustomerToTask
    {
        public long CustomerToTaskId { get; set; }
        /// <summary>
        /// Unlike CustomerToEvent, both keys here are non-nullable, so every row names a customer
        /// and a task.
        /// </summary>
        public long CustomerId { get; set; }
        public long TaskId { get; set; }

        public virtual Customer Customer { get; set; }
        public virtual Task Task { get; set; }

    }
    public class CustomerToTaskCustom
    {
        public long? CustomerId { get; set; }
        public string FieldName { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }


        public virtual Customer Customer { get; set; }
    }
    public class CustomerToUserCustom
    {
        public long? CustomerId { get; set; }
        public string FieldName { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }


        public virtual Customer Customer { get; set; }
    } 
    public class CustomerToUserGroupCustom
    {
        public long? CustomerId { get; set; }
        public string FieldName { get; set; }
        public string ValueType { get; set; }
        public string DisplayText { get; set; }

        public virtual Customer Customer { get; set; }
    }
    public class DeleteLog
    {
        public long DeleteLogId { get; set; }
        /// <summary>
        /// EntityId is only meaningful together with EntityType, which tells which kind of entity
        /// the id belongs to.
        /// </summary>
        public long EntityId { get; set; }
        public DateTime DeletedDate { get; set; }
        public string Description { get; set; }
        public int EntityType { get; set; }
        public long CustomerId { get; set; }
    }
}
