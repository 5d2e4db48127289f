/*
 * Defines Device, a data contract for one device record: each property is a plain get/set pair
 * over a private backing field, with no validation, conversion or side effects, so whatever a
 * caller or the serializer stores is read back unchanged. Every public property carries
 * DataMember, so DataContractSerializer writes all of them under their own property names in the
 * NCheck.Core.Model namespace, and renaming one changes the wire format. DeviceWithUserStatus
 * derives from Device and copies these properties one at a time in SetDevice, so a property added
 * here is not copied there unless it is also added to that method.
 */
namespace NCheck.Core.Model {
    using System;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Object that contains properties of Device
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="Device")]
    public class Device : NCheckCustomerwiseEntity {
        
        /// <summary>
        /// Backing fields take the usual type defaults on a plain new Device, so DeviceId starts at
        /// 0 here, while DeviceWithUserStatus sets -1 in its constructor.
        /// </summary>
        private long DeviceIdField;
        
        private string DeviceCodeField;
        
        private string DescriptionField;
        
        /// <summary>
        /// An enum field defaults to whichever DeviceStatus member has the value 0 until a value is
        /// assigned.
        /// </summary>
        private DeviceStatus StatusField;
        
        private long CustomerIdField;
        
        /// <summary>
        /// Both date fields start as DateTime.MinValue, the default for DateTime, until they are
        /// set.
        /// </summary>
        private System.DateTime CreatedDateField;
        
        private System.DateTime ModifiedDateField;
        
        /// <summary>
        /// The connection flag is only ever what a caller last stored; nothing in this class
        /// updates it.
        /// </summary>
        private bool IsConnectedField;
        
        private DeviceType DeviceTypeField;
        
        /// <summary>
        /// The five string extras have no fixed meaning in this class and stay null until assigned.
        /// </summary>
        private string StringField1Field;
        
        private string StringField2Field;
        
        private string StringField3Field;
        
        private string StringField4Field;
        
        private string StringField5Field;
        
        /// <summary>
        /// The five long extras default to 0, so a stored 0 cannot be told apart from a value that
        /// was never set.
        /// </summary>
        private long LongField1Field;
        
        private long LongField2Field;
        
        private long LongField3Field;
        
        private long LongField4Field;
        
        private long LongField5Field;
        
        /// <summary>
        /// Coordinates are kept as text, not numbers; this class never parses them or checks their
        /// ranges, while GeoLocationHistoryImpl stores the same kind of values as float.
        /// </summary>
        private string LatField;
        
        private string LonField;
        
        private string AltField;

        /// <summary>
        /// Unique id of the device
        /// </summary>
        [DataMemberAttribute()]
        public long DeviceId {
            // The id is returned exactly as it was stored; this class does not generate it or
            // check that it is unique.
            get {
                return this.DeviceIdField;
            }
            set {
                this.DeviceIdField = value;
            }
        }
        
        /// <summary>
        /// Alphanumeric code (recommended unique id of the device)
        /// </summary>
        [DataMemberAttribute()]
        public string DeviceCode {
            get {
                return this.DeviceCodeField;
            }
            // The setter accepts any string, including null or empty, because nothing here checks
            // the recommended uniqueness.
            set {
                this.DeviceCodeField = value;
            }
        }
        
        /// <summary>
        /// Description of Device 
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
        /// Device Status
        /// </summary>
        [DataMemberAttribute()]
        public DeviceStatus Status {
            // Returns the stored status unchanged; nothing in this class links it to IsConnected.
            get {
                return this.StatusField;
            }
            set {
                this.StatusField = value;
            }
        }
        
        /// <summary>
        /// Unique Identifier of Customer
        /// </summary>
        [DataMemberAttribute()]
        public long CustomerId {
            // The customer id is a plain stored number, and this class does not check it against
            // anything.
            get {
                return this.CustomerIdField;
            }
            set {
                this.CustomerIdField = value;
            }
        }
        
        /// <summary>
        /// With no Order set on any DataMember, DataContractSerializer writes these members in
        /// alphabetical order after any base class members, not in the order they appear in this
        /// file.
        /// </summary>
        [DataMemberAttribute()]
        public System.DateTime CreatedDate {
            get {
                return this.CreatedDateField;
            }
            set {
                this.CreatedDateField = value;
            }
        }
        
        /// <summary>
        /// Last modified date
        /// </summary>
        [DataMemberAttribute()]
        public System.DateTime ModifiedDate {
            get {
                return this.ModifiedDateField;
            }
            set {
                // The setter does not stamp the time itself; whoever changes the device must set
                // ModifiedDate too.
                this.ModifiedDateField = value;
            }
        }
        
        /// <summary>
        /// Device Connection Status
        /// true/false
        /// </summary>
        [DataMemberAttribute()]
        public bool IsConnected {
            get {
                return this.IsConnectedField;
            }
            set {
                this.IsConnectedField = value;
            }
        }
        
        /// <summary>
        /// Device Type
        /// </summary>
        [DataMemberAttribute()]
        public DeviceType DeviceType {
            get {
                return this.DeviceTypeField;
            }
            set {
                this.DeviceTypeField = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public string StringField1 {
            get {
                return this.StringField1Field;
            }
            set {
                this.StringField1Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public string StringField2 {
            get {
                return this.StringField2Field;
            }
            set {
                this.StringField2Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public string StringField3 {
            get {
                return this.StringField3Field;
            }
            set {
                this.StringField3Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public string StringField4 {
            get {
                return this.StringField4Field;
            }
            set {
                this.StringField4Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public string StringField5 {
            get {
                return this.StringField5Field;
            }
            set {
                this.StringField5Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public long LongField1 {
            get {
                return this.LongField1Field;
            }
            set {
                this.LongField1Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public long LongField2 {
            get {
                return this.LongField2Field;
            }
            set {
                this.LongField2Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public long LongField3 {
            get {
                return this.LongField3Field;
            }
            set {
                this.LongField3Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public long LongField4 {
            get {
                return this.LongField4Field;
            }
            set {
                this.LongField4Field = value;
            }
        }
        
        /// <summary>
        /// Extra Field to hold data
        /// </summary>
        [DataMemberAttribute()]
        public long LongField5 {
            get {
                return this.LongField5Field;
            }
            set {
                this.LongField5Field = value;
            }
        }
        
        /// <summary>
        /// Latitude Point of Device
        /// </summary>
        [DataMemberAttribute()]
        public string Lat {
            // Callers get back the raw stored text and must parse it themselves; an empty or
            // non-numeric string is returned as it stands.
            get {
                return this.LatField;
            }
            set {
                this.LatField = value;
            }
        }
        
        /// <summary>
        /// Longitude Point of Device
        /// </summary>
        [DataMemberAttribute()]
        public string Lon {
            get {
                return this.LonField;
            }
            set {
                this.LonField = value;
            }
        }
        
        /// <summary>
        /// Altitude Point of Device
        /// </summary>
        [DataMemberAttribute()]
        public string Alt {
            get {
                return this.AltField;
            }
            set {
                this.AltField = value;
            }
        }
    }
}
