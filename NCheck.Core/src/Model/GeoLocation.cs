namespace NCheck.Core.Model {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Object to hold Geolocation information
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="GeoLocation")]
    public class GeoLocation {
        
        /// <summary>
        /// Lat, Lon and Alt are single-precision floats, which hold about 7 significant digits. For
        /// example, a longitude of 123.456789 keeps only about four decimals, roughly ten metres of
        /// precision.
        /// </summary>
        private long LocationIdField;
        
        private string AddressField;
        
        private float LatField;
        
        private float LonField;
        
        private float AltField;
        
        private string DescriptionField;
        
        /// <summary>
        /// This class does not fix the unit of RestrictedRadius. An int allows negative values, and
        /// nothing here rejects them.
        /// </summary>
        private int RestrictedRadiusField;
        
        /// <summary>
        /// Only stores the flag. Applying the bypass is left to the code that checks the radius.
        /// </summary>
        private bool AllowBypassField;
        
        /// <summary>
        /// IsFromHistory has no DataMemberAttribute, so it is not serialized. A receiver always
        /// sees false, whatever the sender set.
        /// </summary>
        private bool IsFromHistoryField;

        /// <summary>
        /// Location unique id in our system
        /// </summary>
        [DataMemberAttribute()]
        public long LocationId {
            get {
                return this.LocationIdField;
            }
            set {
                this.LocationIdField = value;
            }
        }
        
        /// <summary>
        /// Optional field to hold address info
        /// </summary>
        [DataMemberAttribute()]
        public string Address {
            get {
                return this.AddressField;
            }
            set {
                this.AddressField = value;
            }
        }
        
        /// <summary>
        /// Latitude point
        /// </summary>
        [DataMemberAttribute()]
        public float Lat {
            get {
                return this.LatField;
            }
            set {
                this.LatField = value;
            }
        }
        
        /// <summary>
        /// Longitude point
        /// </summary>
        [DataMemberAttribute()]
        public float Lon {
            get {
                return this.LonField;
            }
            set {
                this.LonField = value;
            }
        }
        
        /// <summary>
        /// Altitude point
        /// </summary>
        [DataMemberAttribute()]
        public float Alt {
            get {
                return this.AltField;
            }
            set {
                this.AltField = value;
            }
        }
        
        /// <summary>
        /// Property to store external data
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
        /// Radius of location, where user is allowed to start verification
        /// </summary>
        [DataMemberAttribute()]
        public int RestrictedRadius {
            get {
                return this.RestrictedRadiusField;
            }
            set {
                this.RestrictedRadiusField = value;
            }
        }
        
        /// <summary>
        /// Whether to allow user to bypass RestrictedRadius
        /// </summary>
        [DataMemberAttribute()]
        public bool AllowBypass {
            get {
                return this.AllowBypassField;
            }
            set {
                this.AllowBypassField = value;
            }
        }

        /// <summary>
        /// Whether the location was taken from history
        /// </summary>
        public bool IsFromHistory {
            get {
                return this.IsFromHistoryField;
            }
            set {
                this.IsFromHistoryField = value;
            }
        }
    }
}
