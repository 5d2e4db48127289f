/*
 * Holds one customer's device group: a text SystemId, a description, a required creation time, an
 * optional modification time, and ten generic extra slots. It links to its customer and to its id
 * policy links, and each link in DeviceGroupToIdPolicySqlServer points back here through
 * DeviceGroupSqlServer. The constructor starts the policy collection empty, so callers can add
 * links without a null check.
 */
using System;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class DeviceGroupSqlServer
    {
        public DeviceGroupSqlServer()
        {
            // HashSet drops an element that is equal to one already present; the link class does
            // not override Equals, so two distinct link objects with the same values are both
            // kept.
            DeviceGroupToIdPolicySqlServers = new System.Collections.Generic.HashSet<DeviceGroupToIdPolicySqlServer>();
        }

        #region Primitive Properties

        public long CustomerId
        {
            get;
            set;
        }

        public long DeviceGroupId
        {
            get;
            set;
        }

        public string SystemId
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public System.DateTime CreatedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Null means no modification was recorded. CreatedDate cannot be null and is
        /// DateTime.MinValue if never set.
        /// </summary>
        public Nullable<System.DateTime> ModifiedDate
        {
            get;
            set;
        }

        /// <summary>
        /// None of the five string slots or the five long slots below has a meaning in this class,
        /// and all of them may stay null.
        /// </summary>
        public string StringField1
        {
            get;
            set;
        }

        public string StringField2
        {
            get;
            set;
        }

        public string StringField3
        {
            get;
            set;
        }

        public string StringField4
        {
            get;
            set;
        }

        public string StringField5
        {
            get;
            set;
        }

        public Nullable<long> LongField1
        {
            get;
            set;
        }

        public Nullable<long> LongField2
        {
            get;
            set;
        }

        public Nullable<long> LongField3
        {
            get;
            set;
        }

        public Nullable<long> LongField4
        {
            get;
            set;
        }

        public Nullable<long> LongField5
        {
            get;
            set;
        }
        #endregion

        #region Navigation Properties

        public virtual CustomerSqlServer CustomerSqlServer
        {
            get;
            set;
        }

        /// <summary>
        /// The setter is public, so a caller can replace the set made in the constructor or set it
        /// to null.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<DeviceGroupToIdPolicySqlServer> DeviceGroupToIdPolicySqlServers
        {
            get;
            set;
        }
        #endregion

    }
}
