/*
 * Serializable log entry that ties a text description and a system id to a task and a customer. It
 * carries an event timestamp alongside separate creation and modification dates, and every
 * property is a DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ErrorTaskLog")]
    public class ErrorTaskLog
    {
        [DataMember]
        public long ErrorTaskLogId { get; set; }

        [DataMember]
        public long TaskId { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String SystemId { get; set; }

        [DataMember]
        public DateTime TimeStamp { get; set; }

        [DataMember]
        public long CustomerId { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }
    }
}
