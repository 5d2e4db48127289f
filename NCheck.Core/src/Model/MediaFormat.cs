/*
 * Describes one media format of a peripheral, referenced by PeripheralId, with an index and a
 * description. It does not derive from NCheckCustomerwiseEntity, so it carries no SystemId.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
	[DataContract(Name = "MediaFormat", Namespace = "NCheck.Core.Model")]
	public class MediaFormat
	{
		[DataMember]
		public long MediaFormatId { get; set; }
		[DataMember]
		public long PeripheralId { get; set; }
		[DataMember]
		public int MediaFormatIndex { get; set; }
		[DataMember]
		public string Description { get; set; }
	}
}
