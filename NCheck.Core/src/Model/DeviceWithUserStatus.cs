/*
 * Extends the device contract with TaskState, the device's state in a user's task enrollment. The
 * constructor fills the fields with placeholders: ids and long extras -1, empty strings, minimum
 * dates, Blocked status and Error state. SetDevice then overwrites the device part from an
 * existing Device, and TaskState must be set on its own afterwards because SetDevice never touches
 * it.
 */
namespace NCheck.Core.Model {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Object to hold device status information 
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="DeviceWithUserStatus")]
    public class DeviceWithUserStatus : Device {
        
        /// <summary>
        /// Serialized as its own member alongside the inherited device members.
        /// </summary>
        private TaskEnrollmentStatusCode TaskStateField;
        
        /// <summary>
        /// DataContractSerializer does not run constructors when it deserializes, so these
        /// placeholders apply only to objects made with new; a deserialized instance holds the
        /// payload values or type defaults, for example DeviceId 0 rather than -1.
        /// </summary>
        public DeviceWithUserStatus() {
            this.TaskState = TaskEnrollmentStatusCode.Error;
            this.CreatedDate = System.DateTime.MinValue;
            this.CustomerId = 1L;
            this.Description = string.Empty;
            this.DeviceCode = string.Empty;
            this.DeviceId = -1L;
            this.DeviceType = NCheck.Core.Model.DeviceType.Client;
            this.IsConnected = false;
            this.Lat = string.Empty;
            this.Lon = string.Empty;
            this.LongField1 = -1L;
            this.LongField2 = -1L;
            this.LongField3 = -1L;
            this.LongField4 = -1L;
            this.LongField5 = -1L;
            this.ModifiedDate = System.DateTime.MinValue;
            this.Status = DeviceStatus.Blocked;
            this.StringField1 = string.Empty;
            this.StringField2 = string.Empty;
            this.StringField3 = string.Empty;
            this.StringField4 = string.Empty;
            this.StringField5 = string.Empty;
            // SystemId is a string inherited through Device's base class, so its placeholder is
            // the text "-1", not a number.
            this.SystemId = "-1";
        }
        
        /// <summary>
        /// Copies the properties of the given device
        /// </summary>
        public void SetDevice(Device device) {
            // A null device leaves the object as it was, so after new followed by SetDevice(null)
            // DeviceId is still -1 and TaskState is still Error.
            if (device == null) {
                return;
            }
            // Copies each property by assignment; string and DateTime values are immutable, so
            // later changes made through the source object's setters do not affect this copy.
            this.CreatedDate = device.CreatedDate;
            this.CustomerId = device.CustomerId;
            this.Description = device.Description;
            this.DeviceCode = device.DeviceCode;
            this.DeviceId = device.DeviceId;
            this.DeviceType = device.DeviceType;
            this.IsConnected = device.IsConnected;
            this.Lat = device.Lat;
            this.Lon = device.Lon;
            this.Alt = device.Alt;
            this.LongField1 = device.LongField1;
            this.LongField2 = device.LongField2;
            this.LongField3 = device.LongField3;
            this.LongField4 = device.LongField4;
            this.LongField5 = device.LongField5;
            this.ModifiedDate = device.ModifiedDate;
            this.Status = device.Status;
            this.StringField1 = device.StringField1;
            this.StringField2 = device.StringField2;
            this.StringField3 = device.StringField3;
            this.StringField4 = device.StringField4;
            this.StringField5 = device.StringField5;
            this.SystemId = device.SystemId;
        }
        
        /// <summary>
        /// State of device working with certain user
        /// </summary>
        [DataMemberAttribute()]
        public TaskEnrollmentStatusCode TaskState {
            get {
                return this.TaskStateField;
            }
            set {
                this.TaskStateField = value;
            }
        }
    }
}
