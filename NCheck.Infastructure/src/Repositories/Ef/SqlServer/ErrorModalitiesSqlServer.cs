/*
 * Entity row holding an error record for a customer, with raw and image byte payloads and a
 * numeric type code.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class ErrorModalitiesSqlServer
    {
        public System.DateTime TimeStamp { get; set; }

        public long Type { get; set; }

        public byte[] Data { get; set; }

        public long ErrorModalityId { get; set; }

        public long CustomerId { get; set; }

        public byte[] ImageData { get; set; }

        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
    }
}
