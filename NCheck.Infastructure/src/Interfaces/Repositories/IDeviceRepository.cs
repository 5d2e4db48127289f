using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Data-access contract for devices, their peripherals, media formats, identification policies
    /// and user group links. Implementations report success through the boolean result rather than
    /// by throwing, so callers are expected to check it.
    /// </summary>
    public interface IDeviceRepository
    {
        /// <summary>
        /// Gets the first device identifier.
        /// </summary>
        /// <returns></returns>
        long GetFirstDeviceId();
        /// <summary>
        /// Gets the last device identifier.
        /// </summary>
        /// <returns></returns>
        long GetLastDeviceId();
        /// <summary>
        /// Gets the first device identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetFirstDeviceIdByCustomer(long customerId);
        /// <summary>
        /// Gets the last device identifier by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        long GetLastDeviceIdByCustomer(long customerId);

        /// <summary>
        /// Adds the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddDevice(Device device, out long inertedId);
        /// <summary>
        /// Updates the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        bool UpdateDevice(Device device);

        /// <summary>
        /// Removes the device.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool RemoveDevice(long id);
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Device GetDevice(long id);
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="deviceCode">The device code.</param>
        /// <param name="mac">mac address</param>
        /// <returns></returns>
        Device GetDeviceByCode(long customerId, string deviceCode, string mac = null);

        /// <summary>
        /// Gets the range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<Device> GetRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the range by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<Device> GetRangeByCustomerId(long customerId, int startIndex, int count);

        /// <summary>
        /// Gets the device count.
        /// </summary>
        /// <returns></returns>
        int GetDeviceCount();
        /// <summary>
        /// Counts only devices whose connection state matches the given value, unlike the
        /// parameterless overload which counts every device.
        /// </summary>
        int GetDeviceCount(DeviceConnectionStatEnum deviceConnectionStatEnum);
        /// <summary>
        /// Counts peripherals rather than devices, filtered by the same connection state
        /// enumeration used for devices.
        /// </summary>
        int GetPeripheralCount(DeviceConnectionStatEnum deviceConnectionStatEnum);
        /// <summary>
        /// Gets the device count by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetDeviceCountByCustomerId(long customerId);

        /// <summary>
        /// Attaches the id policies.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="idPolicyNames">The identifier policy names.</param>
        /// <returns></returns>
        bool AttachIdPolicies(long deviceId, IList<string> idPolicyNames);
        /// <summary>
        /// Detaches the id policies.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="idPolicyNames">The identifier policy names.</param>
        /// <returns></returns>
        bool DetachIdPolicies(long deviceId, IList<string> idPolicyNames);
        /// <summary>
        /// Gets the identifier policies.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        IList<IdPolicy> GetIdPolicies(long deviceId);

        /// <summary>
        /// Attaches the peripheral.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        bool AttachPeripheral(long deviceId, long peripheralId);
        /// <summary>
        /// Detaches the peripheral.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        bool DetachPeripheral(long deviceId, long peripheralId);
        /// <summary>
        /// Gets the attached peripherals.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        IList<Peripheral> GetAttachedPeripherals(long deviceId);
        /// <summary>
        /// Gets the last peripheral identifier.
        /// </summary>
        /// <returns></returns>
        long GetLastPeripheralId();
        /// <summary>
        /// Adds the peripheral.
        /// </summary>
        /// <param name="peripheral">The peripheral.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddPeripheral(Peripheral peripheral, out long inertedId);

        /// <summary>
        /// Takes the owning device together with the peripheral, so an update can be made in the
        /// context of that device rather than by peripheral id alone.
        /// </summary>
        bool UpdatePeripheral(Device device, Peripheral peripheral);

        /// <summary>
        /// Removes the peripheral.
        /// </summary>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        bool RemovePeripheral(long peripheralId);
        /// <summary>
        /// Gets the peripheral.
        /// </summary>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        Peripheral GetPeripheral(long peripheralId);
        /// <summary>
        /// Gets the peripheral by hardware id.
        /// </summary>
        /// <param name="hardwareId">The hardware id.</param>
        /// <returns>The peripheral associated with this hardware id</returns>
        Peripheral GetPeripheralByHardwareId(string hardwareId);

        /// <summary>
        /// Gets the peripheral by hardware identifier.
        /// </summary>
        /// <param name="hardwareId">The hardware identifier.</param>
        /// <param name="mac">The mac.</param>
        /// <returns>The peripheral associated with this hardware id</returns>
        Peripheral GetPeripheralByHardwareId(string hardwareId, string mac);

        /// <summary>
        /// Determines whether peripheral check.
        /// </summary>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        bool HasPeripheral(long peripheralId);

        /// <summary>
        /// Gets the last media format identifier.
        /// </summary>
        /// <returns></returns>
        long GetLastMediaFormatId();
        /// <summary>
        /// Adds the media format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        bool AddMediaFormat(MediaFormat format);
        /// <summary>
        /// Gets the media format.
        /// </summary>
        /// <param name="formatId">The format identifier.</param>
        /// <returns></returns>
        MediaFormat GetMediaFormat(long formatId);
        /// <summary>
        /// Removes the media format.
        /// </summary>
        /// <param name="formatId">The format identifier.</param>
        /// <returns></returns>
        bool RemoveMediaFormat(long formatId);
        /// <summary>
        /// Gets the media formats.
        /// </summary>
        /// <param name="peripheralId">The peripheral identifier.</param>
        /// <returns></returns>
        IList<MediaFormat> GetMediaFormats(long peripheralId);

        /// <summary>
        /// Attaches the user groups.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <returns></returns>
        bool AttachUserGroups(long deviceId, IList<long> userGroupIds);
        /// <summary>
        /// Detaches the user groups.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <returns></returns>
        bool DetachUserGroups(long deviceId, IList<long> userGroupIds);
        /// <summary>
        /// Gets the attached user groups.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        IList<UserGroup> GetAttachedUserGroups(long deviceId);

        /// <summary>
        /// Narrows the attached user groups to those holding the given role; the overload without a
        /// role returns every attached group.
        /// </summary>
        IList<UserGroup> GetAttachedUserGroups(long deviceId, UserGroupRole role);

        /// <summary>
        /// Gets the customer to device custom fields.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>List of custom fields</returns>
        IList<CustomerToDeviceCustom> GetCustomerToDeviceCustomFields(long customerId);

        /// <summary>
        /// Gets the device list for a customer.
        /// </summary>
        /// <param name="id">The customer id</param>
        /// <returns>The device list</returns>
        IList<Device> GetCustomerDeviceList(long id);

        /// <summary>
        /// Sets the device connected.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        void SetDeviceConnected(long deviceId, bool isConnected);
        /// <summary>
        /// Disconnect all peripherals.
        /// </summary>
        void DisconnectAllPeripherals();

        /// <summary>
        /// Attaches the device to user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>true: if operation successful, false otherwise</returns>
        bool AttachDeviceToUser(long userId, long deviceId);

        /// <summary>
        /// Determines whether [is device attached for user] [the specified user identifier].
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        bool IsDeviceAttachedForUser(long userId, long deviceId);

        /// <summary>
        /// Stores a peripheral pairing and returns the new record id through the out parameter; the
        /// boolean result tells whether the store succeeded.
        /// </summary>
        bool PutPeripheralPair(PeripheralPair peripheral, out long id);

        /// <summary>
        /// Returns the pairings recorded for the given id.
        /// </summary>
        IList<PeripheralPair> GetPairedPeripherals(long id);

        /// <summary>
        /// Removes a single pairing record by its id.
        /// </summary>
        bool RemovePairedPeripheral(long id);

        /// <summary>
        /// Tells whether the given peripheral id already takes part in a pairing, which can be
        /// checked before a new pair is stored.
        /// </summary>
        bool IsPairedPeripheral(long pId);

        /// <summary>
        /// Looks up a peripheral attached to a device by the serial port number it uses, so two
        /// peripherals on one device are told apart by port.
        /// </summary>
        Peripheral GetDeviceBySerialPort(long deviceId, int comPort);

        /// <summary>
        /// Looks up a peripheral by hardware id within one device, whereas
        /// GetPeripheralByHardwareId searches without a device scope.
        /// </summary>
        Peripheral GetPeripheralByDeviceAndHardwareId(long deviceId, string hardwareId);

        /// <summary>
        /// Clears every device record at once; the result tells whether the removal succeeded.
        /// </summary>
        bool RemoveAll();
    }
}
