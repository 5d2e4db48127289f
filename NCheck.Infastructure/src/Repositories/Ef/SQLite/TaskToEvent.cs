using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Link row between a task and an event; the repository filters it both by TaskId and through
    /// the Task and Event navigations.
    /// </summary>
    public class TaskToEvent
    {
        /// <summary>
        /// Gets or sets the task identifier.
        /// </summary>
        /// <value>
        /// The task identifier.
        /// </value>

        public long TaskId { get; set; }
        /// <summary>
        /// Gets or sets the event identifier.
        /// </summary>
        /// <value>
        /// The event identifier.
        /// </value>

        public long EventId { get; set; }
        /// <summary>
        /// Gets or sets the task to event identifier.
        /// </summary>
        /// <value>
        /// The task to event identifier.
        /// </value>

        public long TaskToEventId { get; set; }
        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        /// <value>
        /// The event.
        /// </value>

        public virtual Event Event { get; set; }
        /// <summary>
        /// Gets or sets the task.
        /// </summary>
        /// <value>
        /// The task.
        /// </value>

        public virtual Task Task { get; set; }
    }
}
