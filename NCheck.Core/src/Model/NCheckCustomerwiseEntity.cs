/*
 * Base data contract that supplies the SystemId string. DataContractSerializer writes it along
 * with each derived contract's own members.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
    [DataContract(Name = "NCheckCustomerwiseEntity", Namespace = "NCheck.Core.Model")]
    public class NCheckCustomerwiseEntity
    {
        [DataMember]
        public string SystemId { get; set; }
    }
}
