/*
 * Plain property bag for one record: numeric ids, a text DbGuid, an integer EntityType and a
 * LastUpdatedTime, with a link to one device and no logic of its own.
 */
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    
    public class OfflineDataTableSqlServer
    {
        public long OfflineDataTableId { get; set; }
        public long ClientId { get; set; }
        public string DbGuid { get; set; }
        public long OfflineId { get; set; }
        public int EntityType { get; set; }
        public System.DateTime LastUpdatedTime { get; set; }
    
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
    }
}
