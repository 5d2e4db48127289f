/*
 * Data-contract options for an automatic fix run over a date range, limited by shift, user and
 * user group, with separate fix choices for in and out events.
 */
using System;
using System.Runtime.Serialization;


namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "AutoFixOptions")]
    public class AutoFixOptions
    {
        /// <summary>
        /// The constructor starts all three ids at -1 and both fix options at NotDefined. From and
        /// To take today's date at midnight, while the custom fix dates keep the current clock
        /// time.
        /// </summary>
        public AutoFixOptions()
        {
            ShiftId = -1;
            UserId = -1;
            UserGroupId = -1;
            From = DateTime.Now.Date;
            To = DateTime.Now.Date;
            InFixOption = EventFixOption.NotDefined;
            OutFixOption = EventFixOption.NotDefined;
            InFixCustomDate = DateTime.Now;
            OutFixCustomDate = DateTime.Now;
        }
        [DataMember]
        public long ShiftId { get; set; }
        [DataMember]
        public long UserId { get; set; }
        [DataMember]
        public long UserGroupId { get; set; }
        [DataMember]
        public DateTime From { get; set; }
        [DataMember]
        public DateTime To { get; set; }
        [DataMember]
        public EventFixOption InFixOption { get; set; }
        [DataMember]
        public DateTime InFixCustomDate { get; set; }
        [DataMember]
        public EventFixOption OutFixOption { get; set; }
        [DataMember]
        public DateTime OutFixCustomDate { get; set; }
    }
}
