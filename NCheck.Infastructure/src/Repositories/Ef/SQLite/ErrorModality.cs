/*
 * Entity recording an error entry for one Customer: a timestamp, a numeric Type, and raw byte
 * payloads held in Data and ImageData.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class ErrorModality
    {
        public DateTime TimeStamp { get; set; }
        public long Type { get; set; }
        public byte[] Data { get; set; }
        public long ErrorModalityId { get; set; }
        public long CustomerId { get; set; }
        public byte[] ImageData { get; set; }

        public virtual Customer Customer { get; set; }
    }
}
