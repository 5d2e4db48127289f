/*
 * Records one log entry about a device: the device and customer ids, a text SystemId, an optional
 * timestamp and a description. It also has links to the matching customer and device objects.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class DeviceLogSqlServer
    {
        #region Primitive Properties

        public long DeviceLogId
        {
            get;
            set;
        }

        public string SystemId
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike DeleteLogSqlServer.DeletedDate, this can be null, so an entry may have no time.
        /// </summary>
        public Nullable<System.DateTime> TimeStamp
        {
            get;
            set;
        }

        public long DeviceId
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public long CustomerId
        {
            get;
            set;
        }
        #endregion

        #region Navigation Properties

        /// <summary>
        /// Both links are virtual, so a derived type may override them, and nothing here sets them.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer
        {
            get;
            set;
        }

        public virtual DeviceSqlServer DeviceSqlServer
        {
            get;
            set;
        }
        #endregion

    }
}
