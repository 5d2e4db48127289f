/*
 * Join entity pairing a task with a device through their ids, with navigation properties for both
 * ends.
 */
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class TaskToDeviceSqlServer
    {
        public long TaskToDeviceId { get; set; }
        public long TaskId { get; set; }
        public long DeviceId { get; set; }

        public virtual DeviceSqlServer DeviceSqlServer { get; set; }
        public virtual TaskSqlServer TaskSqlServer { get; set; }
    }
}
