namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using Interfaces.Repositories;
    using Util;
    using Core.Model;
    using System.Data.Entity;

    public class EventRepository : IEventRepository
    {
        /// <summary>
        /// Set by the constructor, so each instance keeps to the database it was built with.
        /// </summary>
        private string ConnStr = string.Empty;
        #region Private Methods
        private NCheckDbContext GetContext()
        {
            // An empty string means no connection string was given, so the context falls back to
            // its parameterless constructor and default configuration.
            if (string.IsNullOrEmpty(ConnStr))
            {
                return new NCheckDbContext();
            }
            return new NCheckDbContext(ConnStr);
        }
        #endregion

        public EventRepository(string connectionString)
        {
            ConnStr = connectionString;
            // Runs on every construction so the AutoMapper maps exist before any method calls
            // Mapper.Map.
            MapperHelper.MapInit();
        }

        #region IEventRepository

        /// <summary>
        /// Get first event id
        /// </summary>
        /// <returns></returns>
        public long GetFirstEventId()
        {
            using (var context = GetContext())
            {
                // The whole Events table is loaded into memory before First is applied, and First
                // throws if there are no events.
                var @event = context.Events.ToList().First();
                return @event.EventId;
            }
        }

        /// <summary>
        /// Get last event id
        /// </summary>
        /// <returns></returns>
        public long GetLastEventId()
        {
            using (var context = GetContext())
            {
                // The whole table is loaded as well, and Last throws if there are no events.
                var @event = context.Events.ToList().Last();
                return @event.EventId;
            }
        }

        /// <summary>
        /// Add event
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="inertedId"></param>
        /// <returns></returns>
        public bool AddEvent(Core.Model.Event evt, out long inertedId)
        {
            using (var context = GetContext())
            {
                var dbEvent = Mapper.Map<Event>(evt);
                context.Events.Add(dbEvent);
                context.SaveChanges();
                // EventId is read only after SaveChanges, because that is when the
                // database-generated key is written back onto the tracked entity.
                inertedId = dbEvent.EventId;
                return true;
            }
        }

        /// <summary>
        /// Update event
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        public bool UpdateEvent(Core.Model.Event evt)
        {
            using (var context = GetContext())
            {
                var dbEvent = Mapper.Map<Event>(evt);
                // The mapped object is attached and marked Modified, so every column is written
                // from evt without reading the row first. Fields that evt leaves unset overwrite
                // the stored values.
                context.Events.Attach(dbEvent);
                context.Entry(dbEvent).State = EntityState.Modified;
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Remove event
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool RemoveEvent(long id)
        {
            using (var context = GetContext())
            {
                // Find returns null for an unknown id, and that case gives false rather than an
                // exception.
                var evt = context.Events.Find(id);
                if (evt != null)
                {
                    context.Events.Remove(evt);
                    context.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Get event
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Core.Model.Event GetEvent(long id)
        {
            using (var context = GetContext())
            {
                var @event = context.Events.Where(ee => ee.EventId == id).FirstOrDefault();
                if (@event != null)
                {
                    return Mapper.Map<Core.Model.Event>(@event);
                }
                return null;
            }
        }

        /// <summary>
        /// Event order by <see cref="Event"/> Id
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count">If -1 get all records from index <paramref name="startIndex"/></param>
        /// <returns></returns>
        public IList<Core.Model.Event> GetRangeById(int startIndex, int count)
        {
            var eventList = new List<Core.Model.Event>();

            using (var context = GetContext())
            {
                // A negative start is clamped to 0, so GetRangeById(-5, 10) returns the first ten
                // events.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // A count of -1 means "all remaining". Using the full row count as Take is enough,
                // because Skip has already removed the first startIndex rows.
                if (count == -1)
                {
                    count = context.Events.Count();
                }
                // When startIndex is past the last row, the query is skipped and an empty list is
                // returned, not null.
                if (context.Events.Count() > startIndex)
                {
                    // Ordering by EventId is needed for Skip and Take to page in a stable order.
                    // For example, start 20 with count 10 returns the 21st to 30th events by id.
                    eventList = Mapper.Map<List<Event>, List<Core.Model.Event>>(context.Events.OrderBy(ee => ee.EventId).Skip(startIndex).Take(count).ToList());
                }
            }
            return eventList;
        }

        /// <summary>
        /// Get event count
        /// </summary>
        /// <returns></returns>
        public int GetEventCount()
        {
            using (var context = GetContext())
            {
                return context.Events.Count();
            }
        }

        /// <summary>
        /// Attach <see cref="IdPolicy"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> id to attach <see cref="IdPolicy"/> </param>
        /// <param name="idPolicyNames"><see cref="IdPolicy"/> names list to attach to <see cref="Event"/> </param>
        public bool AttachIdPolicies(long eventId, IList<string> idPolicyNames)
        {
            using (var context = GetContext())
            {
                // This adds no existence check, so attaching a name that is already linked inserts
                // a second link row. All rows are saved in one SaveChanges call.
                foreach (var idPolicyName in idPolicyNames)
                {
                    var eventToIdPolicy = new EventToIdPolicy { EventId = eventId, IdPolicyName = idPolicyName };
                    context.EventToIdPolicies.Add(eventToIdPolicy);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Detach <see cref="IdPolicy"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> to detach <see cref="IdPolicy"/> from </param>
        /// <param name="idPolicyNames"><see cref="IdPolicy"/> names list to detach</param>
        public bool DetachIdPolicies(long eventId, IList<string> idPolicyNames)
        {
            using (var context = GetContext())
            {
                foreach (var name in idPolicyNames)
                {
                    // Single throws when the link is missing or duplicated. Because the save comes
                    // after the loop, a throw on any name leaves every earlier removal in the
                    // batch unsaved.
                    var eventToIdPolicy = context.EventToIdPolicies.Where(ee => ee.EventId == eventId && ee.IdPolicyName == name).Single();
                    context.EventToIdPolicies.Remove(eventToIdPolicy);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Get <see cref="IdPolicy"/> list
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> to get <see cref="IdPolicy"/> </param>
        /// <returns></returns>
        public IList<Core.Model.IdPolicy> GetIdPolicies(long eventId)
        {
            var policyList = new List<Core.Model.IdPolicy>();

            using (var context = GetContext())
            {
                // The links are materialised with ToList before the loop, so the loop's further
                // queries do not run against an open reader on the same context.
                var eventToIdPolicies = context.EventToIdPolicies.Where(ee => ee.EventId == eventId).ToList();
                foreach (var policyCopy in eventToIdPolicies)
                {
                    // An IdPolicy is stored as one row per identification type under the same
                    // name. These rows are folded into a single IdPolicy, with the name taken from
                    // the first row and one IdTypes entry per row.
                    var policyList1 = context.IdPolicies.Where(ee => ee.Name == policyCopy.IdPolicyName).ToList();
                    // A linked policy name with no policy rows is left out of the result.
                    if (policyList1.Count > 0)
                    {
                        var policy = new Core.Model.IdPolicy {Name = policyList1.First().Name};
                        var idTypeList = new List<IdentificationType>(policyList1.Count);
                        foreach (var policyDb in policyList1)
                        {
                            // The stored value is cast straight to IdentificationType. Values
                            // outside the enum's defined members pass through unchecked.
                            idTypeList.Add((IdentificationType)policyDb.IdentificationType);                            
                        }
                        policy.IdTypes = idTypeList;
                        policyList.Add(policy);
                    }                    
                }
            }
            return policyList;
        }

        /// <summary>
        /// Attach <see cref="Device"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> id to attach <see cref="Device"/> </param>
        /// <param name="deviceIds"><see cref="Device"/> list to attach to <see cref="Event"/> </param>
        public bool AttachDevices(long eventId, IList<long> deviceIds)
        {
            using (var context = GetContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    // Only links that already exist in the database are skipped. The same id
                    // repeated within deviceIds is not caught, because rows added in this loop are
                    // not saved until the end.
                    if (context.EventToDevices.FirstOrDefault(ee => ee.EventId == eventId && ee.DeviceId == deviceId) ==
                        null)
                    {
                        context.EventToDevices.Add(new EventToDevice { EventId = eventId, DeviceId = deviceId });
                    }
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Detach <see cref="Device"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> to detach <see cref="Device"/> from </param>
        /// <param name="deviceIds"><see cref="Device"/> list to detach</param>
        public bool DetachDevices(long eventId, IList<long> deviceIds)
        {
            using (var context = GetContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    // Single throws if the device is not linked to the event, and the throw
                    // cancels the whole batch.
                    var eventToDevice = context.EventToDevices.Where(ee => ee.DeviceId == deviceId && ee.EventId == eventId).Single();
                    context.EventToDevices.Remove(eventToDevice);
                }
                context.SaveChanges();
                return true;
            }            
        }

        /// <summary>
        /// Get all <see cref="Model.Device"/> attached to <see cref="Model.Event"/> 
        /// </summary>
        /// <param name="eventId">Id of <see cref="Model.Event"/> which <see cref="Model.Device"/>s to get</param>
        /// <returns></returns>
        public IList<Core.Model.Device> GetAttachedDevices(long eventId)
        {
            IList<Core.Model.Device> deviceList = new List<Core.Model.Device>();
            using (var context = GetContext())
            {
                var eventsToModuleDevice = context.EventToDevices.Where(ee => ee.EventId == eventId);
                // The query stays unmaterialised while Find runs inside the loop, so each device
                // is looked up while the link query is still being read.
                foreach (var copy in eventsToModuleDevice)
                {
                    // Find returns null when a linked device row no longer exists, and that null
                    // is what gets mapped.
                    var device = context.Devices.Find(copy.DeviceId);
                    Core.Model.Device deviceObj = Mapper.Map<Core.Model.Device>(device);
                    deviceList.Add(deviceObj);
                }
            }
            return deviceList;
        }

        /// <summary>
        /// Get all attached to <see cref="Device"/> <see cref="Model.Event"/>
        /// </summary>
        /// <param name="deviceId">Id of <see cref="Device"/></param>
        /// <returns></returns>
        public IList<Core.Model.Event> GetAttachedEventsForDevices(long deviceId)
        {
            using (var context = GetContext())
            {
                // Include loads the linked Event with each link row, so the selected events are
                // filled in by the same query.
                var eventsToDevices = context.EventToDevices.Include("Event").Where(ee => ee.DeviceId == deviceId);

                return Mapper.Map<List<Core.Model.Event>>(eventsToDevices.Select(ee => ee.Event).ToList());
            }
        }

        /// <summary>
        /// Attach <see cref="UserGroup"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> id to attach <see cref="UserGroup"/> </param>
        /// <param name="userGroupIds"><see cref="UserGroup"/> list to attach to <see cref="Event"/> </param>
        public bool AttachUserGroups(long eventId, IList<long> userGroupIds)
        {
            using (var context = GetContext())
            {
                foreach (var id in userGroupIds)
                {
                    // There is no duplicate check here, unlike devices and peripherals, so
                    // repeated ids add repeated link rows.
                    context.EventToUserGroups.Add(new EventToUserGroup { EventId = eventId, UserGroupId = id });
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Detach <see cref="Model.UserGroup"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Model.Event"/> to detach <see cref="Model.UserGroup"/> from </param>
        /// <param name="userGroupIds"><see cref="Model.UserGroup"/> list to detach</param>
        public bool DetachUserGroups(long eventId, IList<long> userGroupIds)
        {
            using (var context = GetContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    // Single requires exactly one link row for the pair. None or more than one
                    // throws, and nothing in the batch is saved.
                    var eventToUserGroup =
                        context.EventToUserGroups.Where(
                            ee => ee.UserGroupId == userGroupId && ee.EventId == eventId).Single();
                    context.EventToUserGroups.Remove(eventToUserGroup);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Get all <see cref="Model.UserGroup"/> attached to <see cref="Model.Event"/> 
        /// </summary>
        /// <param name="eventId">Id of <see cref="Model.Event"/> which <see cref="Model.UserGroup"/>s to get</param>
        /// <returns></returns>
        public IList<Core.Model.UserGroup> GetAttachedUserGroups(long eventId)
        {
            IList<Core.Model.UserGroup> userGroupList = new List<Core.Model.UserGroup>();
            using (var context = GetContext())
            {
                // Each link row is resolved through context.UserGroups using the link's UserGroupId.
                var eventsToUserGroup = context.EventToUserGroups.Where(ee => ee.EventId == eventId);
                foreach (var eventToUserGroup in eventsToUserGroup)
                {
                    var userGroup = Mapper.Map<Core.Model.UserGroup>(context.UserGroups.Find(eventToUserGroup.UserGroupId));
                    userGroupList.Add(userGroup);
                }
                return userGroupList;
            }
        }

        /// <summary>
        /// Attach <see cref="UserGroup"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Event"/> id to attach <see cref="UserGroup"/> as attendant</param>
        /// <param name="userGroupIds"><see cref="UserGroup"/> list to attach to <see cref="Event"/> as attendant </param>
        public bool AttachAttendantGroups(long eventId, IList<long> userGroupIds)
        {
            using (var context = GetContext())
            {
                foreach (var id in userGroupIds)
                {
                    // There is no duplicate check, so repeated ids add repeated attendant links.
                    context.EventToAttendantGroups.Add(new EventToAttendantGroup { EventId = eventId, UserGroupId = id });

                }
                context.SaveChanges();
                return true;
            }

        }

        /// <summary>
        /// Detach <see cref="Model.UserGroup"/>
        /// </summary>
        /// <param name="eventId">id of <see cref="Model.Event"/> to detach <see cref="Model.UserGroup"/> from </param>
        /// <param name="userGroupIds"><see cref="Model.UserGroup"/> list to detach as attendant</param>
        public bool DetachAttendantGroups(long eventId, IList<long> userGroupIds)
        {
            using (var context = GetContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    // Single requires exactly one attendant link for the pair, otherwise it throws
                    // and the batch is not saved.
                    var eventToUserGroup =
                        context.EventToAttendantGroups.Where(
                            ee => ee.UserGroupId == userGroupId && ee.EventId == eventId).Single();
                    context.EventToAttendantGroups.Remove(eventToUserGroup);
                }
                context.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Get all <see cref="Model.UserGroup"/> attached to <see cref="Model.Event"/> 
        /// </summary>
        /// <param name="eventId">Id of <see cref="Model.Event"/> which <see cref="Model.UserGroup"/>s to get</param>
        /// <returns></returns>
        public IList<Core.Model.UserGroup> GetAttachedAttendantGroups(long eventId)
        {
            IList<Core.Model.UserGroup> userGroupList = new List<Core.Model.UserGroup>();
            using (var context = GetContext())
            {
                // The attendant links for the event are resolved through context.UserGroups, one
                // Find per link.
                var eventsToUserGroup = context.EventToAttendantGroups.Where(ee => ee.EventId == eventId);
                foreach (var eventToAtentantGroup in eventsToUserGroup)
                {
                    var userGroup = Mapper.Map<Core.Model.UserGroup>(context.UserGroups.Find(eventToAtentantGroup.UserGroupId));
                    userGroupList.Add(userGroup);
                }
                return userGroupList;
            }
        }

        /// <summary>
        /// Returns every custom event field row for the customer, or an empty list if the customer
        /// has none.
        /// </summary>
        public IList<Core.Model.CustomerToEventCustom> GetCustomerToEventCustomFields(long customerId)
        {
            using (var context = GetContext())
            {
                return Mapper.Map<List<CustomerToEventCustom>, List<Core.Model.CustomerToEventCustom>>(
                    context.CustomerToEventCustoms.Where(ee => ee.CustomerId == customerId).ToList());
            }
        }
        #endregion

        public List<Core.Model.Event> GetAllEvents()
        {
            using (var context = GetContext())
            {
                // All events are returned, ordered by EventId.
                return Mapper.Map<List<Core.Model.Event>>(context.Events.OrderBy(event1 => event1.EventId).ToList());
            }
        }

        public IList<Core.Model.Event> GetAttachedEventsForPeripheral(long peripheralId)
        {
            using (var context = GetContext())
            {
                // Include brings back the Event with each peripheral link, so one query is enough.
                var eventsToPeripherals = context.EventToPeripherals.Include("Event").Where(ee => ee.PeripheralId == peripheralId); 

                return Mapper.Map<List<Core.Model.Event>>(eventsToPeripherals.Select(ee => ee.Event).ToList());
            }
        }

        public bool AttachPeripherals(long eventId, IList<long> peripheralIds)
        {
            using (var context = GetContext())
            {
                foreach (var peripheralId in peripheralIds)
                {
                    // An existing link in the database is not added again. Duplicates inside
                    // peripheralIds itself are not caught before saving.
                    if (
                        context.EventToPeripherals.FirstOrDefault(
                            ee => ee.EventId == eventId && ee.PeripheralId == peripheralId) == null)
                    {
                        context.EventToPeripherals.Add(new EventToPeripheral { EventId = eventId, PeripheralId = peripheralId }); 
                    }
                }
                context.SaveChanges();
                return true;
            }
        }

        public bool DetachPeripherals(long eventId, IList<long> peripheralIds)
        {
            using (var context = GetContext())
            {
                foreach (var id in peripheralIds)
                {
                    // Single throws when the peripheral is not linked to the event, and the throw
                    // discards every removal in this call.
                    var eventToPeripheral = context.EventToPeripherals.Where(ee => ee.PeripheralId == id && ee.EventId == eventId).Single();
                    context.EventToPeripherals.Remove(eventToPeripheral);
                }
                context.SaveChanges();
                return true;
            }
        }
    }
}
