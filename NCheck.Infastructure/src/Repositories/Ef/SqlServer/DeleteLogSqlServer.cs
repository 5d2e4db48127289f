/*
 * Plain data record of one deletion: which entity by id and numeric type code, for which customer,
 * when, and why; it has no behavior and no navigation links.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class DeleteLogSqlServer
    {
        #region Primitive Properties

        public long DeleteLogId
        {
            get;
            set;
        }

        public long EntityId
        {
            get;
            set;
        }

        public System.DateTime DeletedDate
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// A bare int with no enum or check, so any value can be stored.
        /// </summary>
        public int EntityType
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

    }
}
