using System.Collections.Generic;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Data-access contract for events and their links to identification policies, devices,
    /// peripherals, user groups and attendant groups.
    /// </summary>
    public interface IEventRepository
    {
        /// <summary>
        /// Gets the first identifier of the event.
        /// </summary>
        /// <returns></returns>
        long GetFirstEventId();
        /// <summary>
        /// Gets the last event identifier.
        /// </summary>
        /// <returns></returns>
        long GetLastEventId();

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name="evt">The event.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddEvent(Event evt, out long inertedId);
        /// <summary>
        /// Updates the event.
        /// </summary>
        /// <param name="evt">The event.</param>
        /// <returns></returns>
        bool UpdateEvent(Event evt);

        /// <summary>
        /// Removes the event.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool RemoveEvent(long id);
        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Event GetEvent(long id);
        /// <summary>
        /// Gets the range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<Event> GetRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the event count.
        /// </summary>
        /// <returns></returns>
        int GetEventCount();
        /// <summary>
        /// Attaches the id policies.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="idPolicyNames">The identifier policy names.</param>
        /// <returns></returns>
        bool AttachIdPolicies(long eventId, IList<string> idPolicyNames);
        /// <summary>
        /// Detaches the id policies.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="idPolicyNames">The identifier policy names.</param>
        /// <returns></returns>
        bool DetachIdPolicies(long eventId, IList<string> idPolicyNames);
        /// <summary>
        /// Gets the identifier policies.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns></returns>
        IList<IdPolicy> GetIdPolicies(long eventId);

        /// <summary>
        /// Attaches the devices.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns></returns>
        bool AttachDevices(long eventId, IList<long> deviceIds);
        /// <summary>
        /// Attaches the peripherals.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="peripheralIds">The peripherals ids</param>
        /// <returns>True if successful.</returns>
        bool AttachPeripherals(long eventId, IList<long> peripheralIds);


        /// <summary>
        /// Detaches the devices.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns></returns>
        bool DetachDevices(long eventId, IList<long> deviceIds);

        
        /// <summary>
        /// Detaches peripherals from an event, mirroring AttachPeripherals.
        /// </summary>
        bool DetachPeripherals(long eventId, IList<long> peripheralIds);

        /// <summary>
        /// Gets the attached devices.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns></returns>
        IList<Device> GetAttachedDevices(long eventId);

        /// <summary>
        /// Gets the attached events for devices.
        /// </summary>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns></returns>
        IList<Event> GetAttachedEventsForDevices(long deviceIds);

        /// <summary>
        /// Attaches the user groups.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <returns></returns>
        bool AttachUserGroups(long eventId, IList<long> userGroupIds);
        /// <summary>
        /// Detaches the user groups.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="userGroupIds">The user group ids.</param>
        /// <returns></returns>
        bool DetachUserGroups(long eventId, IList<long> userGroupIds);
        /// <summary>
        /// Gets the attached user groups.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns></returns>
        IList<UserGroup> GetAttachedUserGroups(long eventId);

        /// <summary>
        /// Attaches attendant groups to an event. These are kept apart from the ordinary user
        /// groups managed by AttachUserGroups.
        /// </summary>
        bool AttachAttendantGroups(long eventId, IList<long> userGroupIds);
        /// <summary>
        /// Detaches attendant groups from an event; ordinary user group links are left as they are.
        /// </summary>
        bool DetachAttendantGroups(long eventId, IList<long> userGroupIds);
        /// <summary>
        /// Returns only the attendant groups of an event, not its ordinary user groups.
        /// </summary>
        IList<UserGroup> GetAttachedAttendantGroups(long eventId);

        /// <summary>
        /// Gets the customer to event custom fields.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>Custom fields for this customer</returns>
        IList<CustomerToEventCustom> GetCustomerToEventCustomFields(long customerId);

        /// <summary>
        /// Returns every event without paging, as a concrete List.
        /// </summary>
        List<Event> GetAllEvents();

        /// <summary>
        /// Events attached to one peripheral, the peripheral counterpart of
        /// GetAttachedEventsForDevices.
        /// </summary>
        IList<Event> GetAttachedEventsForPeripheral(long peripheralId);
    }
}
