namespace NCheck.Core.Model
{
    
    /// <summary>
    /// Simple class to distinguish a known user's fingerprint from that of a peripheral that is yet not associated with a given user
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class IdentificationTypeValuePair
    {
        /// <summary>
        /// Identification sample sent for matching: the template bytes, an optional image, and the
        /// peripheral it came from.
        /// </summary>
        private IdentificationType idType;
        /// <summary>
        /// The template bytes that are matched. RawValue is a string rendering of these same bytes.
        /// </summary>
        private byte[] identificationValue;
        /// <summary>
        /// Optional captured image; null when only the template is sent.
        /// </summary>
        private byte[] imageValue;
        /// <summary>
        /// Zero when unset, since long defaults to 0.
        /// </summary>
        private long peripheralId;
        private System.DateTime createdTime;
        /// <summary>
        /// Set only when the server is asked to verify the sample against this specific user
        /// instead of identifying the user from it.
        /// </summary>
        private User knownUserData;
        /// <summary>
        /// Used as an alternative to RawValue for naming the peripheral; per the property notes,
        /// RawValue is checked first.
        /// </summary>
        private string hardwareId;
        /// <summary>
        /// Not a DataMember, so it is never serialized, and any value set on one side is lost
        /// crossing the wire.
        /// </summary>
        private string rawValue;
        private DeviceType deviceType;
        
        /// <summary>
        /// Generated constructor for serializing IDENTIFICATIONTYPEVALUEPAIR
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentificationTypeValuePair()
        {
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public IdentificationType IdType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.idType;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.idType = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] IdentificationValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.identificationValue;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.identificationValue = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] ImageValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.imageValue;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.imageValue = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long PeripheralId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.peripheralId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.peripheralId = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.createdTime;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.createdTime = value;
            }
        }
        
        /// <summary>
        /// Adding the known user data in case the server has to verify that the fingerprint belongs to the provided user or not.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public User KnownUserData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.knownUserData;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.knownUserData = value;
            }
        }
        
        /// <summary>
        /// May-2015: Added the possibility of sending a HardwareId instead of a RawValue (RawValue can still be primary choice so checked first)
        /// The following field has a value only if the reply to the request was Peripheral-Exists-But-Not-Associated. This value lets the caller
        /// get the hardwareId and let the server know which peripheral this is.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HardwareId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.hardwareId;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.hardwareId = value;
            }
        }
        
        /// <summary>
        /// May-2016: The following field contains IDNITIFICATIONVALUE in a string format, where alphanumeric values are
        /// stored directly and other bytes are stored in the form of "\x34\x22". This field is populated only if the fingerprint
        /// failed matching with a user and the value provided has an alphanumeric encoding (for example, codabar or barcode) that
        /// possibly belongs to a known user. The check is done to see if this is a possible collision scenario, before proceeding to
        /// find the best matching fingerprint.
        /// </summary>
        public string RawValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.rawValue;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.rawValue = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceType DeviceType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.deviceType;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.deviceType = value;
            }
        }
    }
}
