/*
 * Names a list of identification types as a policy, scoped to a system through the inherited
 * SystemId.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
	[DataContract(Name = "IdPolicy", Namespace = "NCheck.Core.Model")]
	public class IdPolicy : NCheckCustomerwiseEntity
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public IList<IdentificationType> IdTypes { get; set; }
	}
}
