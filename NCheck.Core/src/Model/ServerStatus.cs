/*
 * Serializable pair of a status flag and a status text that starts as NotDefined with an empty
 * string; the setters store any value and raise no notification.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
	[DataContract(Namespace="NCheck.Core.Model", Name="ServerStatus")]
	public class ServerStatus
	{	
		#region Constructor
		
		/// <summary>
		/// Create a new instance of empty ServerStatus
		/// </summary>
		public ServerStatus()
		{
			StatusFlag = StatusEnum.NotDefined;
			StatusString = string.Empty;
		}
			
		#endregion

		#region Private Fields
		
		private StatusEnum _statusFlag;
		private string _statusString;
	
		#endregion

		#region Public Properties
		[DataMember]
		public StatusEnum StatusFlag
		{
			get
			{
				return _statusFlag;
			}
			set
			{
					_statusFlag =  value;
			}
		}
		
		[DataMember]
		public string StatusString
		{
			get
			{
				return _statusString;
			}
			set
			{
					// Null is accepted here, so only a new instance is sure to hold a non-null
					// string.
					_statusString =  value;
			}
		}
	
		#endregion
	}
}
