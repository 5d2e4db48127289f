/*
 * Data-contract enum for how an error is reported: None (0, the default), Email or
 * SystemAutoCorrect.
 */
namespace NCheck.Core.Model
{
    using System.Runtime.Serialization;
    
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="ErrorNotificationType")]
    public enum ErrorNotificationType
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        Email = 1,
        [EnumMember()]
        SystemAutoCorrect = 2,
    }
}
