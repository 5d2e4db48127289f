/*
 * Serializable tally of users added and users skipped by an import, with both counts starting at
 * zero.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ImportUserStats")]
    public class ImportUserStats
    {
        public ImportUserStats()
        {
            AddedUsers = 0;
            SkippedUsers = 0;
        }

        [DataMember]
        public int AddedUsers {get; set;}

        [DataMember]
        public int SkippedUsers { get; set; }
    }
}
