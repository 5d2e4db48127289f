/*
 * Pairs a moment in time with a device identifier as a small mutable value type.
 */
using System;

namespace NCheck.Infastructure.Utility {
    struct DeviceTimestamp {
        private DateTime _timestamp;

        public DateTime Timestamp {
            get {
                return _timestamp;
            }
            set {
                _timestamp = value;
            }
        }
        public long DeviceId { get; set; }
    }
}
