/*
 * Entity logging a task error for one Customer, with a SystemId string, description text and
 * creation time.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class ErrorTaskLog
    {
        public long ErrorTaskLogId { get; set; }
        public string SystemId { get; set; }
        public long TaskId { get; set; }
        public string Description { get; set; }
        public long CustomerId { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Nullable, so a row can exist with no modification time.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }

        public virtual Customer Customer { get; set; }
    }

}
