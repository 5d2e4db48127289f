/*
 * Registers two-way AutoMapper maps between the core error-modality and error-task-log models and
 * their SQL Server entity types in the static Mapper. ConfigMapper has to run before any
 * Mapper.Map call between these types, and RefreshMapper clears and rebuilds the configuration.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using Utility;

namespace NCheck.Infastructure.Util
{
	public static class MapperHelper
	{
		#region ------------.ctor--------------

		#endregion

		#region -------------Custom Mapper------

		#endregion

		#region ------------Private Mapper Methods-----


		#endregion

		#region -------------Public Mapper Methods--------

		/// <summary>
		/// config Mapper
		/// </summary>
		public static void ConfigMapper()
		{
			#region -----Map Entity object to UI object ------
			// The enum-like Type is cast to long for storage, and the model's CustomerId is
			// written to the entity's DataCustomerId; ErrorTaskMaps is ignored, so mapping leaves
			// that navigation collection untouched.
			Mapper.CreateMap<ErrorModality, ErrorModalitiesSqlServer>()
				.ForMember(opt => opt.ErrorModalityId, o => o.MapFrom(s => s.ErrorModalityId))
				.ForMember(opt => opt.Type, o => o.MapFrom(s => (long)s.Type))
				.ForMember(opt => opt.DataCustomerId, o => o.MapFrom(s => s.CustomerId))
				.ForMember(opt => opt.TimeStamp, o => o.MapFrom(s => s.TimeStamp))
				.ForMember(opt => opt.Data, o => o.MapFrom(s => s.Data))
				.ForMember(opt => opt.ImageData, o => o.MapFrom(s => s.ImageData))
				.ForMember(opt => opt.ErrorTaskMaps, o => o.Ignore());
			Mapper.CreateMap<ErrorTaskLog, ErrorTaskLogSqlServer>()
				.ForMember(opt => opt.TaskId, o => o.MapFrom(s => s.TaskId))
				.ForMember(opt => opt.Description, o => o.MapFrom(s => s.Description))
				.ForMember(opt => opt.CustomerId, o => o.MapFrom(s => s.CustomerId))
				.ForMember(opt => opt.SystemId, o => o.MapFrom(s => s.SystemId))
				.ForMember(opt => opt.CreatedDate, o => o.MapFrom(s => s.CreatedDate))
				.ForMember(opt => opt.ModifiedDate, o => o.MapFrom(s => s.ModifiedDate));
			// ErrorModalities is ignored, so a log read back from the database comes out without
			// its modalities.
			Mapper.CreateMap<ErrorTaskLogSqlServer, ErrorTaskLog>()
				.ForMember(opt => opt.ErrorTaskLogId, o => o.MapFrom(s => s.ErrorTaskLogId))
				.ForMember(opt => opt.TaskId, o => o.MapFrom(s => s.TaskId))
				.ForMember(opt => opt.Description, o => o.MapFrom(s => s.Description))
				.ForMember(opt => opt.CustomerId, o => o.MapFrom(s => s.CustomerId))
				.ForMember(opt => opt.SystemId, o => o.MapFrom(s => s.SystemId))
				.ForMember(opt => opt.CreatedDate, o => o.MapFrom(s => s.CreatedDate))
				.ForMember(opt => opt.ModifiedDate, o => o.MapFrom(s => s.ModifiedDate))
				.ForMember(opt => opt.ErrorModalities, o => o.Ignore());
			// Reverses the map above, so DataCustomerId returns to CustomerId; Type is mapped
			// without an explicit cast back, and ErrorTaskLog is ignored.
			Mapper.CreateMap<ErrorModalitiesSqlServer, ErrorModality>()
				.ForMember(opt => opt.ErrorModalityId, o => o.MapFrom(s => s.ErrorModalityId))
				.ForMember(opt => opt.Type, o => o.MapFrom(s => s.Type))
				.ForMember(opt => opt.CustomerId, o => o.MapFrom(s => s.DataCustomerId))
				.ForMember(opt => opt.TimeStamp, o => o.MapFrom(s => s.TimeStamp))
				.ForMember(opt => opt.Data, o => o.MapFrom(s => s.Data))
				.ForMember(opt => opt.ImageData, o => o.MapFrom(s => s.ImageData))
				.ForMember(opt => opt.ErrorTaskLog, o => o.Ignore());

			#endregion


		}

		public static void RefreshMapper()
		{
			// Reset clears every map held by the static Mapper, including any registered outside
			// this class, so ConfigMapper must follow before the next mapping.
			Mapper.Reset();
			ConfigMapper();
		}
		#endregion

	}
}
