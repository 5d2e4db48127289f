/*
 * Stores events in SQL Server through Entity Framework and links them to id policies, devices,
 * user groups, attendant groups and peripherals through join tables. Every public method opens its
 * own context from GetDbContext and disposes it before returning, so no tracked entity outlives a
 * call. AutoMapper converts between the domain types and the SqlServer entity types, and the
 * constructor prepares it before any method runs. Attach and detach methods stage all their
 * changes and call SaveChanges once at the end, so an exception in the loop leaves the database
 * untouched.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class EventRepositorySqlServer : IEventRepository
    {
        /// <summary>
        /// Set by the constructor, so each instance keeps to the database it was built with.
        /// </summary>
        private string _connectionString = string.Empty;

        /// <summary>
        /// A null or empty connection string selects the context's parameterless constructor; any
        /// other value is passed through. The caller owns the returned context and must dispose it,
        /// as every method here does with a using block.
        /// </summary>
        private NCheckDbContextSqlServer GetDbContext()
        {
            return string.IsNullOrEmpty(_connectionString) ? new NCheckDbContextSqlServer() : new NCheckDbContextSqlServer(_connectionString);
        }

        public EventRepositorySqlServer(string connectionString)
        {
            _connectionString = connectionString;
            // Runs on every construction, so the static Mapper used by the mapping methods below
            // is set up before any of them is first called.
            MapperHelper.MapInit();
        }
        
        public long GetFirstEventId()
        {   
            using (var db = GetDbContext())
            {
                // Loads the whole table into memory and takes the first row in whatever order the
                // query returned, since there is no OrderBy; an empty table makes First throw
                // InvalidOperationException.
                var lst = db.EventSqlServers.ToList();
                return lst.First().EventId;
            }
        }


        public long GetLastEventId()
        {
            using (var db = GetDbContext())
            {
                // Same full load as GetFirstEventId, taking the last row of the unordered list; an
                // empty table makes Last throw.
                var lst = db.EventSqlServers.ToList();
                return lst.Last().EventId;
            }
        }

        public bool AddEvent(Event evt, out long inertedId)
        {
            using (var db = GetDbContext())
            {
                var ev = Mapper.Map<EventSqlServer>(evt);
                db.EventSqlServers.Add(ev);
                // The key is read only after the save, so inertedId holds the value the save gave
                // the entity; failures surface as exceptions, never as a false return.
                db.SaveChanges();
                inertedId = ev.EventId;

                return true;
            }

        }

        public bool UpdateEvent(Event evt)
        {
            using (var db = GetDbContext())
            {
                var ev = Mapper.Map<EventSqlServer>(evt);
                // Attaching without reading first, then marking the entry Modified, makes
                // SaveChanges write every mapped column, including ones the caller left unchanged.
                db.EventSqlServers.Attach(ev);
                db.Entry(ev).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                return true;
            }
        }

        public bool RemoveEvent(long id)
        {
            using (var db = GetDbContext())
            {
                // Find looks up by primary key; a missing id gives null and the method returns
                // false without saving.
                var evt = db.EventSqlServers.Find(id);
                if (evt != null)
                {
                    db.EventSqlServers.Remove(evt);
                    db.SaveChanges();

                    return true;
                }

                return false;
            }
        }

        public Event GetEvent(long id)
        {
            using (var db = GetDbContext())
            {
                // Null is returned when no row has this id.
                var evt = db.EventSqlServers.Where(e => e.EventId == id).FirstOrDefault();

                if (evt != null)
                {
                    return Mapper.Map<Event>(evt);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns events ordered by EventId, skipping startIndex rows and taking count. Example
        /// with 10 rows: startIndex 8, count 5 gives the rows at positions 8 and 9; startIndex 10
        /// fails the Count check and returns an empty list.
        /// </summary>
        public IList<Event> GetRangeById(int startIndex, int count)
        {
            IList<Event> ret = new List<Event>();
            using (var db = GetDbContext())
            {

                // A negative start is clamped to 0 instead of being passed to Skip.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // A count of -1 means all rows, expressed as the current table size.
                if (count == -1)
                {
                    count = db.EventSqlServers.Count();
                }

                if (db.EventSqlServers.Count() > startIndex)
                {
                    ret = Mapper.Map<List<EventSqlServer>, List<Event>>(db.EventSqlServers.OrderBy(e => e.EventId).Skip(startIndex).Take(count).ToList());
                }
            }

            return ret;
        }

        public int GetEventCount()
        {
            using (var db = GetDbContext())
            {
                return db.EventSqlServers.Count();
            }
        }

        /// <summary>
        /// Adds one link row per name with no existence check, unlike AttachDevices and
        /// AttachPeripherals. An empty list still calls SaveChanges and returns true.
        /// </summary>
        public bool AttachIdPolicies(long eventId, IList<string> idPolicyNames)
        {
            using (var db = GetDbContext())
            {
                foreach (var name in idPolicyNames)
                {
                    var evtPolicy = new EventToIdPolicySqlServer
                    {
                        EventId = eventId,
                        IdPolicyName = name
                    };

                    db.EventToIdPolicySqlServers.Add(evtPolicy);
                }
                db.SaveChanges();

                return true;
            }
        }

        public bool DetachIdPolicies(long eventId, IList<string> idPolicyNames)
        {
            using (var db = GetDbContext())
            {
                foreach (var name in idPolicyNames)
                {
                    // Single throws if the pair is missing or stored more than once; that happens
                    // before SaveChanges, so none of the names are removed.
                    var evtPolicy = db.EventToIdPolicySqlServers.Single(a => a.EventId == eventId && a.IdPolicyName == name);
                    db.EventToIdPolicySqlServers.Remove(evtPolicy);
                }
                db.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Rebuilds each linked policy from every IdPolicySqlServers row that shares its name, one
        /// row per identification type. Example: rows ("P", 1) and ("P", 3) yield one IdPolicy
        /// named P with IdTypes [1, 3]. A linked name with no matching rows is skipped.
        /// </summary>
        public IList<IdPolicy> GetIdPolicies(long eventId)
        {
            IList<IdPolicy> retIdPolicies = new List<IdPolicy>();
            using (var db = GetDbContext())
            {
                var policiesCopy = db.EventToIdPolicySqlServers.Where(a => a.EventId == eventId).ToList();
                foreach (var policyCopy in policiesCopy)
                {
                    var policies = db.IdPolicySqlServers.Where(a => a.Name == policyCopy.IdPolicyName).ToList();
                    if (policies.Count > 0)
                    {
                        var idPolicy = new IdPolicy
                        {
                            Name = policies.First().Name
                        };
                        var types = new List<IdentificationType>(policies.Count);
                        foreach (var policy in policies)
                        {
                            // The stored numeric value is cast to the enum without a range check.
                            types.Add((IdentificationType)policy.IdentificationType);
                        }
                        idPolicy.IdTypes = types;
                        retIdPolicies.Add(idPolicy);
                    }
                }
            }
            
            return retIdPolicies;
        }

        public bool AttachDevices(long eventId, IList<long> deviceIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    // Pairs already stored are skipped. The check queries the database, not rows
                    // staged earlier in this loop, so an id repeated in deviceIds is staged twice.
                    var device = db.EventToDeviceSqlServers.FirstOrDefault(a => a.EventId == eventId && a.DeviceId == deviceId);
                    if (device == null)
                    {
                        db.EventToDeviceSqlServers.Add(new EventToDeviceSqlServer { EventId = eventId, DeviceId = deviceId });
                    }
                }
                db.SaveChanges();

                return true;
            }
        }

        public bool DetachDevices(long eventId, IList<long> deviceIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var deviceId in deviceIds)
                {
                    // Single throws when the pair is absent or duplicated, before anything is
                    // saved.
                    var device = db.EventToDeviceSqlServers.Single(a => a.DeviceId == deviceId && a.EventId == eventId);
                    db.EventToDeviceSqlServers.Remove(device);
                }
                db.SaveChanges();

                return true;
            }
        }


        public IList<Device> GetAttachedDevices(long eventId)
        {
            IList<Device> retDevices = new List<Device>();
            using (var db = GetDbContext())
            {

                // Each link row costs one extra Find against the devices table, so n links make up
                // to n further lookups.
                var devices = db.EventToDeviceSqlServers.Where(a => a.EventId == eventId);
                foreach (var evtDevice in devices)
                {
                    var device = Mapper.Map<Device>(db.DeviceSqlServers.Find(evtDevice.DeviceId));
                    retDevices.Add(device);
                }

            }

            return retDevices;
        }

        /// <summary>
        /// Projects each link row to its event through the navigation property, so the result has
        /// one event per matching link row.
        /// </summary>
        public IList<Event> GetAttachedEventsForDevices(long deviceId)
        {
            using (var db = GetDbContext())
            {
                var events =  db.EventToDeviceSqlServers.Include(r => r.EventSqlServer).Where(a => a.DeviceId == deviceId).Select(a => a.EventSqlServer);

                return Mapper.Map<List<EventSqlServer>, List<Event>>(events.ToList());
            }
        }
        /// <summary>
        /// No existence check here; every id in the list becomes a new link row.
        /// </summary>
        public bool AttachUserGroups(long eventId, IList<long> userGroupIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    db.EventToUserGroupSqlServers.Add(new EventToUserGroupSqlServer { EventId = eventId, UserGroupId = userGroupId });
                }
                db.SaveChanges();

                return true;
            }
        }


        public bool DetachUserGroups(long eventId, IList<long> userGroupIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    // Single throws on a missing or duplicated link, leaving all staged removals
                    // unsaved.
                    var userGroup = db.EventToUserGroupSqlServers.Single(a => a.UserGroupId == userGroupId && a.EventId == eventId);
                    db.EventToUserGroupSqlServers.Remove(userGroup);
                }
                db.SaveChanges();

                return true;
            }
        }


        /// <summary>
        /// Mirrors GetAttachedDevices: one Find per link row in the user group join table, results
        /// in link order.
        /// </summary>
        public IList<UserGroup> GetAttachedUserGroups(long eventId)
        {
            IList<UserGroup> retUserGroups = new List<UserGroup>();
            using (var db = GetDbContext())
            {

                var userGroups = db.EventToUserGroupSqlServers.Where(a => a.EventId == eventId);
                foreach (var devUserGroup in userGroups)
                {
                    var userGroup = Mapper.Map<UserGroup>(db.UserGroupSqlServers.Find(devUserGroup.UserGroupId));
                    retUserGroups.Add(userGroup);
                }

            }

            return retUserGroups;
        }

        /// <summary>
        /// Attendant groups live in their own join table but refer to the same user group ids, and
        /// the rows are added without an existence check.
        /// </summary>
        public bool AttachAttendantGroups(long eventId, IList<long> userGroupIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    db.EventToAttendantGroupSqlServers.Add(new EventToAttendantGroupSqlServer { EventId = eventId, UserGroupId = userGroupId });
                }
                db.SaveChanges();

                return true;
            }
        }


        public bool DetachAttendantGroups(long eventId, IList<long> userGroupIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var userGroupId in userGroupIds)
                {
                    // Single throws on a missing or duplicated link, before SaveChanges.
                    var userGroup = db.EventToAttendantGroupSqlServers.Single(a => a.UserGroupId == userGroupId && a.EventId == eventId);
                    db.EventToAttendantGroupSqlServers.Remove(userGroup);
                }
                db.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Resolves attendant links through the same user group table as GetAttachedUserGroups, so
        /// both return UserGroup objects.
        /// </summary>
        public IList<UserGroup> GetAttachedAttendantGroups(long eventId)
        {
            IList<UserGroup> retUserGroups = new List<UserGroup>();
            using (var db = GetDbContext())
            {

                var userGroups = db.EventToAttendantGroupSqlServers.Where(a => a.EventId == eventId);
                foreach (var devUserGroup in userGroups)
                {
                    var userGroup = Mapper.Map<UserGroup>(db.UserGroupSqlServers.Find(devUserGroup.UserGroupId));
                    retUserGroups.Add(userGroup);
                }
            }

            return retUserGroups;
        }

        /// <summary>
        /// Filters only on CustomerId, with no event involved; an unknown customer yields an empty
        /// list.
        /// </summary>
        public IList<CustomerToEventCustom> GetCustomerToEventCustomFields(long customerId)
        {
            using (var db = GetDbContext())
            {
                var customerCustomFields = db.CustomerToEventCustomSqlServers.Where(a => a.CustomerId == customerId);
                return Mapper.Map<List<CustomerToEventCustomSqlServer>, List<CustomerToEventCustom>>(customerCustomFields.ToList());
            }
        }

        /// <summary>
        /// Loads the whole table ordered by EventId before mapping, so the result can be large.
        /// </summary>
        public List<Event> GetAllEvents()
        {
            using (var db = GetDbContext())
            {
                var wts = db.EventSqlServers.OrderBy(a => a.EventId).ToList();
                return Mapper.Map<List<EventSqlServer>, List<Event>>(wts);
            }
        }

        /// <summary>
        /// Same projection as GetAttachedEventsForDevices, through the peripheral join table.
        /// </summary>
        public IList<Event> GetAttachedEventsForPeripheral(long peripheralId)
        {
            using (var db = GetDbContext())
            {
                var events = db.EventToPeripheralSqlServers.Include(r => r.EventSqlServer)
                    .Where(a => a.PeripheralId == peripheralId).Select(a => a.EventSqlServer);

                return Mapper.Map<List<EventSqlServer>, List<Event>>(events.ToList());
            }
        }

        public bool AttachPeripherals(long eventId, IList<long> peripheralIds)
        {
            using (var db = GetDbContext())
            {
                // Each item is a peripheral id; the existing-pair check reads the database the
                // same way AttachDevices does.
                foreach (var eventId1 in peripheralIds)
                {
                    var device = db.EventToPeripheralSqlServers.FirstOrDefault(a => a.EventId == eventId && a.PeripheralId == eventId1);
                    if (device == null)
                    {
                        db.EventToPeripheralSqlServers.Add(new EventToPeripheralSqlServer { EventId = eventId, PeripheralId = eventId1 });
                    }
                }
                db.SaveChanges();

                return true;
            }
        }

        public bool DetachPeripherals(long eventId, IList<long> peripheralIds)
        {
            using (var db = GetDbContext())
            {
                foreach (var peripheralId in peripheralIds)
                {
                    // Single throws if the pair is absent or duplicated, so an error removes
                    // nothing.
                    var device = db.EventToPeripheralSqlServers.Single(a => a.PeripheralId == peripheralId && a.EventId == eventId);
                    db.EventToPeripheralSqlServers.Remove(device);
                }
                db.SaveChanges();

                return true;
            }
        }
    }
}
