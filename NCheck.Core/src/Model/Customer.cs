/*
 * Data-contract models for a customer record and for a custom field definition tied to a customer.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace NCheck.Core.Model
{
	[DataContract(Namespace = "NCheck.Core.Model", Name = "Customer")]
    public class Customer : NCheckCustomerwiseEntity
    {
        [DataMember]
        public Int64 CustomerId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public byte[] Logo { get; set; }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToDeviceCustom")]
    public class CustomerToDeviceCustom
    {
        [DataMember]
        public Int64 CustomerId { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string ValueType { get; set; }
        [DataMember]
        public string DisplayText { get; set; }
    }
}
