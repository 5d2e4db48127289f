/*
 * Data contract carrying a count limit, an expiry period in days and a save flag; it only holds
 * values and checks no ranges.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    using NCheck.Core.Model;

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ErrorModalitiesDetails
    {
        [DataMember]
        public int MaxCount { get; set; }

        [DataMember]
        public int ExpireTimeInDays { get; set; }

        [DataMember]
        public bool SaveErrorModalities { get; set; }
    }
}
