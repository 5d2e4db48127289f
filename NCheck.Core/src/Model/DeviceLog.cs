namespace NCheck.Core.Model {
    using System;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Object to record actions of device
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="DeviceLog")]
    public class DeviceLog {
        
        /// <summary>
        /// DeviceLog does not derive from NCheckCustomerwiseEntity, so it declares its own SystemId
        /// and CustomerId fields.
        /// </summary>
        private long DeviceLogIdField;
        
        private string SystemIdField;
        
        /// <summary>
        /// As a value type, TimeStamp reads as DateTime.MinValue when no time was set.
        /// </summary>
        private System.DateTime TimeStampField;
        
        /// <summary>
        /// DeviceId and CustomerId are plain numbers with no reference to a Device object. Nothing
        /// in this class checks that they match an existing device.
        /// </summary>
        private long DeviceIdField;
        
        private string DescriptionField;
        
        private long CustomerIdField;
        
        /// <summary>
        /// Device Log Id Unique Identifier
        /// </summary>
        [DataMemberAttribute()]
        public long DeviceLogId {
            get {
                return this.DeviceLogIdField;
            }
            set {
                this.DeviceLogIdField = value;
            }
        }
        
        /// <summary>
        /// System Id of The Device
        /// </summary>
        [DataMemberAttribute()]
        public string SystemId {
            get {
                return this.SystemIdField;
            }
            set {
                this.SystemIdField = value;
            }
        }
        
        /// <summary>
        /// Time Stamp of Log
        /// </summary>
        [DataMemberAttribute()]
        public System.DateTime TimeStamp {
            get {
                return this.TimeStampField;
            }
            set {
                this.TimeStampField = value;
            }
        }
        
        /// <summary>
        /// Device id of the device that generated the log
        /// </summary>
        [DataMemberAttribute()]
        public long DeviceId {
            get {
                return this.DeviceIdField;
            }
            set {
                this.DeviceIdField = value;
            }
        }
        
        /// <summary>
        /// Description of the log
        /// </summary>
        [DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        /// <summary>
        /// CustomerId of the Log
        /// </summary>
        [DataMemberAttribute()]
        public long CustomerId {
            get {
                return this.CustomerIdField;
            }
            set {
                this.CustomerIdField = value;
            }
        }
    }
}
