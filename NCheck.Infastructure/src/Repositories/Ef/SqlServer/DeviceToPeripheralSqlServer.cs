namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Device(Scanner) === Peripheral(Camera) Link
    /// </summary>
    public class DeviceToPeripheralSqlServer
    {
        /// <summary>
        /// Device Id
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// Pheripheral's Id
        /// </summary>
        public long PeripheralId { get; set; }

        /// <summary>
        /// Primary Key
        /// </summary>
        public long DeviceToPeripheralId { get; set; }

        /// <summary>
        /// Virtual so Entity Framework can lazy-load the linked device; keep it in step with
        /// DeviceId when changing the link.
        /// </summary>
        public virtual DeviceSqlServer DeviceSqlServer { get; set; }

        /// <summary>
        /// Virtual for lazy loading of the camera, which should match PeripheralId.
        /// </summary>
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
    }
}
