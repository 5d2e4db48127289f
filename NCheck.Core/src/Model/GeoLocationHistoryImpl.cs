/*
 * Holds one recorded GPS point, its id, an optional address and float coordinates, as a
 * serializable data contract with no logic of its own. Unlike Device, which keeps coordinates as
 * strings, this type stores them as numbers.
 */
namespace NCheck.Core.Model {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Object to hold recorded gps information
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="GeoLocationHistoryImpl")]
    public class GeoLocationHistoryImpl {
        
        /// <summary>
        /// Defaults to 0 until assigned; this class does not generate ids.
        /// </summary>
        private long IdField;
        
        private string AddressField;
        
        private float LatField;
        
        private float LonField;
        
        private float AltField;

        /// <summary>
        /// Unique id of the record
        /// </summary>
        [DataMemberAttribute()]
        public long Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
            }
        }
        
        /// <summary>
        /// Address may stay null, because nothing here requires it to be filled.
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
        /// A float keeps about 7 significant digits: near latitude 54 the gap between neighbouring
        /// values is 2^-18, about 0.0000038 degrees or roughly 0.4 m.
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
        
        [DataMemberAttribute()]
        public float Lon {
            get {
                return this.LonField;
            }
            set {
                this.LonField = value;
            }
        }
        
        [DataMemberAttribute()]
        public float Alt {
            get {
                return this.AltField;
            }
            set {
                this.AltField = value;
            }
        }
    }
}
