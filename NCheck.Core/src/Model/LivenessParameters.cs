/*
 * Holds per-system liveness settings: a mode, a threshold stored as a byte and so limited to
 * 0–255, and a blink timeout.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace NCheck.Core.Model
{
	[DataContract(Name = "LivenessParameters", Namespace = "NCheck.Core.Model")]
	public class LivenessParameters : NCheckCustomerwiseEntity
	{
		[DataMember]
		public LivenessMode Mode { get; set; }
		[DataMember]
		public byte LivenessThreshold { get; set; }
		[DataMember]
		public int LivenessBlinkTimeout { get; set; }
	}
}
