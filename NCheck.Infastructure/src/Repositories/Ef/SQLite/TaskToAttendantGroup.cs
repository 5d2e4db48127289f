using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Link row between a task and an attendee user group; several rows per task are allowed, one
    /// per group.
    /// </summary>
    public class TaskToAttendantGroup
    {
        /// <summary>
        /// Gets or sets the task identifier.
        /// </summary>
        /// <value>
        /// The task identifier.
        /// </value>
        public long TaskId { get; set; }

        /// <summary>
        /// Gets or sets the user group identifier.
        /// </summary>
        /// <value>
        /// The user group identifier.
        /// </value>
        public long UserGroupId { get; set; }

        /// <summary>
        /// Gets or sets the task to attendant identifier.
        /// </summary>
        /// <value>
        /// The task to attendant identifier.
        /// </value>
        public long taskToAttendantId { get; set; }

        /// <summary>
        /// Gets or sets the user group.
        /// </summary>
        /// <value>
        /// The user group.
        /// </value>
        public virtual UserGroup UserGroup { get; set; }
    }
}
