/*
 * Entity that stores a user's identification value and image as raw byte arrays, tied to that user
 * through UserId.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class IdentificationRecordSqlServer
    {
        public long UserId { get; set; }
        public long IdentificationType { get; set; }
        public byte[] IdentificationValue { get; set; }
        public byte[] Image { get; set; }
        public long IdentificationRecordId { get; set; }


        public virtual UserSqlServer UserSqlServer { get; set; }
    }
}
