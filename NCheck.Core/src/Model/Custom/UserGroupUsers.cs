/*
 * Extends a user group with the task ids assigned to it, and adds a serializable pairing of a user
 * id with group ids. TaskIds is the shared state: Clone copies it, and IsInCurrentShift reads and
 * edits it through CurrentShiftId, which must be set before that property is used.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserGroupWithTasks")]
    public class UserGroupWithTasks : UserGroup
    {
        public UserGroupWithTasks()
        {
            TaskIds = new List<long>();
        }

        public UserGroupWithTasks(UserGroup group)
            : base(group)
        {
            TaskIds = new List<long>();
        }

        /// <summary>
        /// Copies the base fields and copies TaskIds into a new list, so edits to the clone's ids
        /// leave the source untouched; CurrentShiftId and the two inherited flags are not copied
        /// and stay at their defaults.
        /// </summary>
        public UserGroupWithTasks Clone()
        {
            var clone = new UserGroupWithTasks();
            clone.UserGroupId = UserGroupId;
            clone.Description = this.Description;
            clone.Name = this.Name;
            clone.Description = this.Description;
            clone.Role = this.Role;
            clone.CustomerId = this.CustomerId;
            clone.CreatedDate = this.CreatedDate;
            clone.ModifiedDate = this.ModifiedDate;
            clone.StringField1 = this.StringField1;
            clone.StringField2 = this.StringField2;
            clone.StringField3 = this.StringField3;
            clone.StringField4 = this.StringField4;
            clone.StringField5 = this.StringField5;
            clone.LongField1 = this.LongField1;
            clone.LongField2 = this.LongField2;
            clone.LongField3 = this.LongField3;
            clone.LongField4 = this.LongField4;
            clone.LongField5 = this.LongField5;

            foreach (var id in TaskIds)
            {
                clone.TaskIds.Add(id);
            }

            return clone;
        }

        [DataMember]
        public List<long> TaskIds { get; set; }

        /// <summary>
        /// CurrentShiftId, the flags and IsInCurrentShift carry no DataMember, so they are left out
        /// of the data contract.
        /// </summary>
        public long CurrentShiftId { get; set; }

        public bool IsInheritedUserGroup { get; set; }

        public bool IsInheritedUserGroupUserGroup { get; set; }

        /// <summary>
        /// True when TaskIds holds CurrentShiftId. Setting it true adds the id only if absent, and
        /// setting it false removes one occurrence. For example, ids {3, 7} with shift 7 read true
        /// and become {3} after setting false.
        /// </summary>
        public bool IsInCurrentShift
        {
            get { return TaskIds.Contains(CurrentShiftId); }
            set
            {
                if (value)
                {
                    if (!TaskIds.Contains(CurrentShiftId))
                    {
                        TaskIds.Add(CurrentShiftId);
                    }
                }
                else
                {
                    TaskIds.Remove(CurrentShiftId);
                }
            }
        }
    }

    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserGroupUser")]
    public class UserIdWithUserGroups
    {
        public UserIdWithUserGroups()
        {
            // A new instance starts with UserId -1 and a single group id of -1, so the list is
            // never empty and ids added later follow that entry.
            UserGroupIds = new List<long>() { -1 };
            UserId = -1;
        }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public List<long> UserGroupIds { get; set; }
    }
}
