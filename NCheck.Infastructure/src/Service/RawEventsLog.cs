namespace NCheck.Infastructure.Service
{
    using System;

    /// <summary>
    /// Plain data holder for one raw event row. Every time field is nullable, so readers must allow
    /// for a missing check-in, check-out, date or task start. Nothing here enforces their order.
    /// </summary>
    public class RawEventsLog
    {
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the User Id.
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// Gets or sets the EmpId.
        /// </summary>
        public string EmpId { get; set; }

        /// <summary>
        /// Gets or sets the check in time.
        /// </summary>
        public DateTime? CheckinTime { get; set; }

        /// <summary>
        /// Gets or sets the check out time.
        /// </summary>
        public DateTime? CheckOutTime { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Gets or sets the TaskStart.
        /// </summary>
        public DateTime? TaskStart { get; set; }
    }
}
