/*
 * Holds one serializable identification entry: an id, a type, a template byte array, an image byte
 * array, a user id and an unidentified id. The full constructor fills every field except UserId,
 * which stays 0 until it is assigned separately.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "IdentificationRecord")]
    public class IdentificationRecord
    {
        #region Public methods

        public IdentificationRecord() { }

        /// <summary>
        /// When unidentifiedId is omitted it defaults to -1. Both arrays are stored by reference
        /// and not copied, so later changes to the caller's arrays show through this record.
        /// </summary>
        public IdentificationRecord(long id, IdentificationType idType, byte[] imageBytes, byte[] template, long unidentifiedId = -1)
        {
            this.Id = id;
            this.Image = imageBytes;
            // The template argument is stored as IdentificationValue, not under a property named
            // after it.
            this.IdentificationValue = template;
            this.UnidentifiedId = unidentifiedId;
            this.IdType = idType;
        }

        #endregion

        #region Public properties

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public IdentificationType IdType { get; set; }

        [DataMember]
        public byte[] IdentificationValue { get; set; }

        [DataMember]
        public byte[] Image { get; set; }

        [DataMember]
        public long UnidentifiedId { get; set; }

        #endregion
    }
}
