/*
 * Report view models that extend a user with a date range and totals. One holds working and
 * overtime hours with per-shift breakdowns; the other holds productivity measures such as breaks,
 * late or early arrivals and departures, and efficiency. Both constructors set every time total to
 * zero, and the first also creates the per-shift dictionaries, so readers find zeros and empty
 * maps rather than nulls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserWorkingDetailsView : User
    {
        public UserWorkingDetailsView()
        {
            WorkingHours = new TimeSpan(0, 0, 0, 0);
            WorkingHoursOverTime = new TimeSpan(0, 0, 0, 0);
            WorkTimeByShift = new Dictionary<long, TimeSpan>();
            OtByShift = new Dictionary<long, TimeSpan>();
        }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public TimeSpan WorkingHours { get; set; }

        /// <summary>
        /// Nothing here derives the decimal totals from the TimeSpan ones, so each stays 0 until a
        /// caller sets it alongside WorkingHours or WorkingHoursOverTime.
        /// </summary>
        [DataMember]
        public double WorkingHoursDecimal { get; set; }

        [DataMember]
        public TimeSpan WorkingHoursOverTime { get; set; }

        [DataMember]
        public double WorkingHoursOverTimeDecimal { get; set; }

        /// <summary>
        /// These per-shift maps are keyed by long ids and lack DataMember, so they are not part of
        /// the data contract.
        /// </summary>
        public Dictionary<long, TimeSpan> WorkTimeByShift { get; set; }

        public Dictionary<long, TimeSpan> OtByShift { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserProductivityDetailsView : User
    {
        public UserProductivityDetailsView()
        {
            WorkingHours = new TimeSpan(0, 0, 0, 0);
            WorkingHoursOverTime = new TimeSpan(0, 0, 0, 0);
            BreakHours = new TimeSpan(0, 0, 0, 0);
            LateArrivalHours = new TimeSpan(0, 0, 0, 0);
            LateDepatureHours = new TimeSpan(0, 0, 0, 0);
            UnproductiveHours = new TimeSpan(0, 0, 0, 0);
            ProductiveHours = new TimeSpan(0, 0, 0, 0);
            EarlyArrivalHours = new TimeSpan(0, 0, 0, 0);
            EarlyDepatureHours = new TimeSpan(0, 0, 0, 0);
            // Efficiency starts at 0 and, like the hour totals, is only stored here, never
            // computed from them.
            Efficiency = 0;
        }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public TimeSpan WorkingHours { get; set; }

        [DataMember]
        public TimeSpan WorkingHoursOverTime { get; set; }

        [DataMember]
        public TimeSpan BreakHours { get; set; }

        [DataMember]
        public TimeSpan LateArrivalHours { get; set; }

        [DataMember]
        public TimeSpan LateDepatureHours { get; set; }

        [DataMember]
        public TimeSpan UnproductiveHours { get; set; }

        [DataMember]
        public TimeSpan ProductiveHours { get; set; }

        [DataMember]
        public float Efficiency { get; set; }

        [DataMember]
        public TimeSpan EarlyArrivalHours { get; set; }

        [DataMember]
        public TimeSpan EarlyDepatureHours { get; set; }
    }
}
