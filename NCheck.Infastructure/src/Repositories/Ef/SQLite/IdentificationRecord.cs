/*
 * Holds one identification entry for a user: a numeric type, the value as raw bytes and an image
 * as bytes, with UserId stored beside the User navigation.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class IdentificationRecord
    {
        public long UserId { get; set; }
        public long IdentificationType { get; set; }
        public byte[] IdentificationValue { get; set; }
        public byte[] Image { get; set; }
        public long IdentificationRecordId { get; set; }

        public virtual User User { get; set; }
    }
}
