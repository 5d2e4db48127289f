/*
 * Join entity pairing one Device with one Peripheral; each row holds both foreign key values plus
 * its own DeviceToPeripheralId.
 */
namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class DeviceToPeripheral
    {
        public long DeviceId { get; set; }
        public long PeripheralId { get; set; }
        public long DeviceToPeripheralId { get; set; }

        public virtual Device Device { get; set; }
        public virtual Peripheral Peripheral { get; set; }

    }
}
