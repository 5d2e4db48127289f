/*
 * Holds the data for one user event as a mutable value type: who, when, where, on which device,
 * with which identification values, plus the device's events and all events.
 */
using Module.Utility.Data;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// As a struct it is copied on assignment, but its list properties copy only the reference, so
    /// copies share the same lists.
    /// </summary>
    public struct UserEventData
    {
        #region Properties

        public long CustomerId { get; set; }

        public DateTime TimeStamp { get; set; }

        public IList<IdentificationTypeValuePair> IdData { get; set; }

        public string LocLat { get; set; }

        public string LocLon { get; set; }

        public string LocAlt { get; set; }

        public User EventUser { get; set; }

        public Device EventDevice { get; set; }

        public string DbGuid { get; set; }

        public IList<Event> DeviceEvents { get; set; }

        public List<Event> AllEvents { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public long OfflineId { get; set; }

        #endregion
    }
}
