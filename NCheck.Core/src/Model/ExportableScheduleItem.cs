/*
 * Carries one schedule row as a data contract: a customer id, a schedule id, a user name and a
 * user group name that start empty, and a map from integer keys to lists of strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ExportableScheduleItem")]
    public class ExportableScheduleItem
    {
        #region Constructors

        public ExportableScheduleItem()
        {
            UserName = string.Empty;
            UserGroupName = string.Empty;
        }

        #endregion

        #region Properties

        [DataMember]
        public long CustomerId { get; set; }

        [DataMember]
        public long ScheduleId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string UserGroupName { get; set; }

        /// <summary>
        /// The constructor does not set DayItems, so it stays null until a caller assigns it.
        /// </summary>
        [DataMember]
        public Dictionary<int,List<string>> DayItems { get; set; }

        #endregion
    }
}
