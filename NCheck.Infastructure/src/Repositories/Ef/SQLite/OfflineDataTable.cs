/*
 * Plain entity row that pairs a client id, database guid and offline id with an entity type code,
 * last update time and a Device reference.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    
    public class OfflineDataTable
    {
        public long OfflineDataTableId { get; set; }
        public long ClientId { get; set; }
        public string DbGuid { get; set; }
        public long OfflineId { get; set; }
        public int EntityType { get; set; }
        public System.DateTime LastUpdatedTime { get; set; }
    
        public virtual Device Device { get; set; }
    }
}
