namespace NCheck.Core.Model {
    using System;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Group of capture devices of one customer, as sent over the wire (the server's DeviceGroup table).
    /// </summary>
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="DeviceGroup")]
    public class DeviceGroup {
        
        [DataMemberAttribute()]
        public long DeviceGroupId { get; set; }
        
        [DataMemberAttribute()]
        public long CustomerId { get; set; }
        
        [DataMemberAttribute()]
        public string SystemId { get; set; }
        
        [DataMemberAttribute()]
        public string Description { get; set; }
        
        [DataMemberAttribute()]
        public DateTime CreatedDate { get; set; }
        
        [DataMemberAttribute()]
        public Nullable<DateTime> ModifiedDate { get; set; }
    }
}
