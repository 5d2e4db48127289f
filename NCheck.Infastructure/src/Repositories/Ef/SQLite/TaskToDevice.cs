using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Task to Device Class for SqlLite of NCheck system.
    /// </summary>
    /// <remarks>NCheck SqlLite TaskToDevice Class</remarks>
    public class TaskToDevice
    {
        /// <summary>
        /// Gets or sets the task to device identifier.
        /// </summary>
        /// <value>
        /// The task to device identifier.
        /// </value>
        public long TaskToDeviceId { get; set; }

        /// <summary>
        /// Gets or sets the task identifier.
        /// </summary>
        /// <value>
        /// The task identifier.
        /// </value>
        public long TaskId { get; set; }
        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        public long DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public virtual Device Device { get; set; }

        /// <summary>
        /// Gets or sets the task.
        /// </summary>
        /// <value>
        /// The task.
        /// </value>
        public virtual Task Task { get; set; }
    }
}
