/*
 * Holds one worksheet row for a user, extending User with a date range, check-in and check-out
 * times, a name, and worked and overtime hours both as TimeSpan and as decimal hours, plus
 * per-shift totals keyed by a long id. The wrapper groups such rows under a name with overall
 * worked and overtime totals. Neither class computes any of these values, so whoever fills them
 * must keep the paired fields consistent.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class UserWorkSheetDetailsView : User
    {
        [DataMember]
        public DateTime StartDate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public DateTime EndDate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public TimeSpan CheckInTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public TimeSpan CheckOutTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public TimeSpan WorkingHours { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// WorkingHoursDecimal is stored separately from WorkingHours rather than derived from it,
        /// so updating one leaves the other unchanged; 7 h 30 min appears here as 7.5 only if the
        /// caller writes that value.
        /// </summary>
        [DataMember]
        public double WorkingHoursDecimal { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public TimeSpan WorkingHoursOverTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [DataMember]
        public double WorkingHoursOverTimeDecimal { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// These two dictionaries lack [DataMember], so DataContractSerializer leaves them out;
        /// they exist only in memory and are absent from any serialized copy.
        /// </summary>
        public Dictionary<long, TimeSpan> WorkTimeByShift { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public Dictionary<long, TimeSpan> OtByShift { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserWorkSheetDetailsView()
        {
            // new TimeSpan(0, 0, 0, 0) means zero days, hours, minutes and seconds, the same as
            // the struct default; the dictionaries below, however, must be created here or they
            // would be null.
            WorkingHours = new TimeSpan(0, 0, 0, 0);
            WorkingHoursOverTime = new TimeSpan(0, 0, 0, 0);
            WorkTimeByShift = new Dictionary<long, TimeSpan>();
            OtByShift = new Dictionary<long, TimeSpan>();
        }
    }

    /// <summary>
    /// This class has no DataContract attribute, and TotalWorkedHours and TotalOverTimeWorkedHours
    /// are not summed from the collection here; both start at zero.
    /// </summary>
    public class UserWorkSheetDetailsViewDataWrapper
    {
        public List<UserWorkSheetDetailsView> UserWorkSheetDetailsViewCollection { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public String Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public TimeSpan TotalWorkedHours { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public TimeSpan TotalOverTimeWorkedHours { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserWorkSheetDetailsViewDataWrapper()
        {
            UserWorkSheetDetailsViewCollection = new List<UserWorkSheetDetailsView>();
        }
    }
}
