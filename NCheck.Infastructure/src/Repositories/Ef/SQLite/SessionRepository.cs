/*
 * Keeps session rows in an SQLite store through Entity Framework and serves each polling client a
 * status reply built from cached statistics. A thread-pool timer started by the constructor
 * recomputes device and peripheral counts, per-device user-group figures and the latest
 * modification times of several tables every 3.5 seconds, and writes them into fields and
 * concurrent dictionaries. UpdateSession, GetUserStats, GetDeviceStats and GetPeripheralStats only
 * read those caches, so they open no database context and report zeros or omit entries until the
 * first timer pass finishes. The session methods and ValidateSessions each open a short-lived
 * context from NewContext. ValidateSessions switches sessions and devices between active and
 * connected states by heartbeat age. The finalizer sets a Shutdown flag, and the next tick then
 * disposes the timer.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using Module.Utility.Util;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Each instance starts its own timer, but the connection string is static, so every instance
    /// opens contexts against the one passed to the most recently constructed instance.
    /// </summary>
    public class SessionRepository : ISessionRepository
    {
        /// <summary>
        /// Latest LastUpdatedTime of the external executable rows, keyed by ClientCode; the timer
        /// replaces each key's value and UpdateSession looks it up with the request's ClientCode.
        /// </summary>
        readonly ConcurrentDictionary<string, DateTime> _clientConfigurable = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Keyed by device id, holding the newest ModifiedDate among the peripherals linked to that
        /// device through DeviceToPeripherals; UpdateSession reports it as a PeripheralMapping
        /// entry.
        /// </summary>
        readonly ConcurrentDictionary<long, DateTime> _deviceAssociatedWithUserGroupsLastModified = new ConcurrentDictionary<long, DateTime>();
        /// <summary>
        /// Keyed by device id, holding the newest ModifiedDate of that device's PeripheralMappings
        /// rows; this is also reported as PeripheralMapping, so one reply can carry two entries of
        /// that kind with different times.
        /// </summary>
        readonly ConcurrentDictionary<long, DateTime> _deviceMappedToPeripheralLastModified = new ConcurrentDictionary<long, DateTime>();
        /// <summary>
        /// Holds the timer and its shutdown flag, and also serves as the lock object for the
        /// _isProcessing guard.
        /// </summary>
        readonly TimerState _timerStateMachine;
        /// <summary>
        /// The nullable timestamps stay null until a timer pass finds a row with a date, and
        /// UpdateSession adds an entry only for those that have a value; once set they are
        /// overwritten but never cleared.
        /// </summary>
        DateTime? _deviceLastModified;
        DateTime? _deleteLogLastModified;
        /// <summary>
        /// Counts from the last timer pass; all start at zero, which is what the stats methods
        /// report before the first pass completes.
        /// </summary>
        private int _registeredDeviceCount;
        private int _connectedDeviceCount;
        private int _enabledPeripheralCount;
        private int _activePeripheralCount;
        private int _capability5Count;
        private int _capability5ActiveCount;
        private int _capability2Count;
        private int _capability2ActiveCount;
        private int _capability1Count;
        private int _capability1ActiveCount;
        private int _capability6Count;
        private int _capability6ActiveCount;
        /// <summary>
        /// Device id to the count of status-2 users in the group linked to that device; key -1
        /// holds the figure for group 5 and serves devices that have no link.
        /// </summary>
        private readonly ConcurrentDictionary<long, int> _usersNotSeenInUserGroup = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// Device id to the count from the event-log query over the same group, with the same -1
        /// fallback key.
        /// </summary>
        private readonly ConcurrentDictionary<long, int> _activeUsersInUserGroup = new ConcurrentDictionary<long, int>();
        DateTime? _taskLastModified;
        /// <summary>
        /// Empty until the first timer pass reads or creates the database GUID setting; after that
        /// the pass skips the lookup, and UpdateSession sends the value as the DbGuid entry.
        /// </summary>
        string _databaseKey = string.Empty;
        DateTime? _userGroupLastModified;
        DateTime? _settingLastModified;
        DateTime? _eventLogLastModified;
        DateTime? _userLastModified;
        /// <summary>
        /// Set and tested only inside lock(_timerStateMachine), so two overlapping ticks cannot
        /// both run a pass.
        /// </summary>
        bool _isProcessing;
        /// <summary>
        /// Static, so GUID creation is serialized across every instance in the process.
        /// </summary>
        private static readonly object GuidLock = new object();
        /// <summary>
        /// Static and overwritten by each constructor call; an empty value makes NewContext use the
        /// context's parameterless constructor.
        /// </summary>
        private static string _conStr = string.Empty;
        /// <summary>
        /// Device id to its linked user group id; UpdateSession sends the value as text, or -1 when
        /// the device has no link.
        /// </summary>
        private readonly ConcurrentDictionary<long, long> _deviceToUserGroup = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// Each call returns a fresh context that the caller disposes through using, so the timer
        /// and the request methods never share a context.
        /// </summary>
        private static NCheckDbContext NewContext()
        {
            return string.IsNullOrEmpty(_conStr) ? new NCheckDbContext() : new NCheckDbContext(_conStr);
        }

        /// <summary>
        /// Sets the static connection string, initializes the object mappings the session methods
        /// rely on, then starts the stats timer.
        /// </summary>
        public SessionRepository(string connectionString)
        {
            // Assigned before the timer starts, because every timer pass builds its contexts from
            // this value.
            _conStr = connectionString;

            // Initialize out mapper
            MapperHelper.MapInit();

            // Shutdown starts false, so ticks keep running passes until the finalizer sets it.
            _timerStateMachine = new TimerState { Shutdown = false };

            // The first tick comes after 3500 ms and then one every 3500 ms on a thread-pool
            // thread; the state object lets the callback reach this same timer.
            var t1 = new System.Threading.Timer(OnStatsTimer, _timerStateMachine, 3500, 3500);
            // Stored so that OnStatsTimer can dispose the timer once Shutdown is set.
            _timerStateMachine.Timer1 = t1;
        }

        #region EF Mappings

        public long GetFirstSessionId()
        {
            using (var context = NewContext())
            {
                // ToList loads every session into memory before First, and an empty table makes
                // First throw InvalidOperationException. No ordering is applied, so the result is
                // whichever row the query returns first.
                var firstSession = context.Sessions.ToList().First();

                return firstSession.SessionId;
            }
        }

        public long GetLastSessionId()
        {
            using (var context = NewContext())
            {
                // Same approach with Last: all rows are loaded, there is no explicit order, and an
                // empty table throws.
                var lastSession = context.Sessions.ToList().Last();

                return lastSession.SessionId;
            }
        }

        /// <summary>
        /// Maps the core model to the EF entity, inserts it and returns true; database errors
        /// propagate as exceptions rather than as a false result.
        /// </summary>
        public bool AddSession(NCheck.Core.Model.Session session, out long inertedId)
        {
            using (var context = NewContext())
            {
                var translatedSession = Mapper.Map<Session>(session);

                context.Sessions.Add(translatedSession);
                context.SaveChanges();

                // Read after SaveChanges, so a key generated by the store is already on the
                // entity.
                inertedId = translatedSession.SessionId;
                return true;
            }
        }

        /// <summary>
        /// Reports only the -1 fallback bucket, which the timer fills for group 5; TryGetValue
        /// leaves each count at 0 when the bucket is absent, as it is before the first pass.
        /// </summary>
        public StatusReply GetUserStats()
        {
            var statusReply = new StatusReply { UserStats = new BindingList<UserStatusFlagCountpair>() };
            int unAssociatedUserIn = 0;
            _activeUsersInUserGroup.TryGetValue(-1, out unAssociatedUserIn);

            int unAssociatedUserGroupsUsers = 0;
            _usersNotSeenInUserGroup.TryGetValue(-1, out unAssociatedUserGroupsUsers);
            statusReply.UserStats.Add(new UserStatusFlagCountpair
            {
                UserStatus = UserStatusFlag.Enabled,
                Count = unAssociatedUserGroupsUsers
            });
            statusReply.UserStats.Add(new UserStatusFlagCountpair
            {
                UserStatus = UserStatusFlag.EnabledAndCheckedIn,
                Count = unAssociatedUserIn
            });

            return statusReply;
        }

        /// <summary>
        /// Two pairs in fixed order: devices with status 2, then those of them that are also
        /// connected.
        /// </summary>
        public StatusReply GetDeviceStats()
        {
            var statusReply = new StatusReply { DeviceStats = new List<ConnectionTypeCountpair>() };
            statusReply.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = _registeredDeviceCount });
            statusReply.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = _connectedDeviceCount });

            return statusReply;
        }

        /// <summary>
        /// Ten pairs in fixed order: enabled and active peripherals, then for each of capabilities
        /// 5, 2, 1 and 6 an enabled count followed by an enabled-and-status-1 count.
        /// </summary>
        public StatusReply GetPeripheralStats()
        {
            var statusReply = new StatusReply { PeripheralStats = new List<ConnectionTypeCountpair>() };
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = _enabledPeripheralCount });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = _activePeripheralCount });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllKeyboard, Count = _capability5Count });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedKeyboard, Count = _capability5ActiveCount });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFace, Count = _capability2Count });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFace, Count = _capability2ActiveCount });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFp, Count = _capability1Count });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFp, Count = _capability1ActiveCount });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllRfid, Count = _capability6Count });
            statusReply.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedRfid, Count = _capability6ActiveCount });

            return statusReply;
        }

        /// <summary>
        /// Builds a reply from cached values only; the per-device user figures and timestamps are
        /// chosen by request.ClientId, and the executable timestamp by request.ClientCode.
        /// </summary>
        public StatusReply UpdateSession(NCheck.Core.Model.Session session, StatusRequest request)
        {
            // All collections are created up front, so a caller gets empty lists rather than nulls
            // even when the try block fails early.
            var status = new StatusReply { UpdatedData = new List<UpdatedEntityData>(), DeviceStats = new List<ConnectionTypeCountpair>(), PeripheralStats = new List<ConnectionTypeCountpair>(), UserStats = new BindingList<UserStatusFlagCountpair>(), InStats = new BindingList<ChartDataPair>(), OutStats = new BindingList<ChartDataPair>() };

            try
            {
                // Same device and peripheral pairs, in the same order, as GetDeviceStats and
                // GetPeripheralStats.
                status.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = _registeredDeviceCount });
                status.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = _connectedDeviceCount });
            
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = _enabledPeripheralCount });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = _activePeripheralCount });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllKeyboard, Count = _capability5Count });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedKeyboard, Count = _capability5ActiveCount });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFace, Count = _capability2Count });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFace, Count = _capability2ActiveCount });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFp, Count = _capability1Count });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFp, Count = _capability1ActiveCount });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllRfid, Count = _capability6Count });
                status.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedRfid, Count = _capability6ActiveCount });

                int deviceAssociatedTagCount = 0;
                // Device id used as the key for every per-device dictionary below; a value
                // Convert.ToInt64 cannot handle throws, so the reply keeps only the stats already
                // added and the error is logged.
                long clientId = Convert.ToInt64(request.ClientId);

                // A device with its own group link gets its group's count; otherwise the -1 bucket
                // for group 5 is used. Example: device 7 linked to group 3 reads key 7, while
                // device 9 with no link reads key -1.
                if (_usersNotSeenInUserGroup.ContainsKey(clientId))
                {
                    _usersNotSeenInUserGroup.TryGetValue(clientId, out deviceAssociatedTagCount);
                }
                else
                {
                    _usersNotSeenInUserGroup.TryGetValue(-1, out deviceAssociatedTagCount);
                }

                int deviceActiveUsersForGroup = 0;

                if (_activeUsersInUserGroup.ContainsKey(clientId))
                {
                    _activeUsersInUserGroup.TryGetValue(clientId, out deviceActiveUsersForGroup);
                }
                else
                {
                    _activeUsersInUserGroup.TryGetValue(-1, out deviceActiveUsersForGroup);
                }

                status.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.Enabled, Count = deviceAssociatedTagCount });
                status.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.EnabledAndCheckedIn, Count = deviceActiveUsersForGroup });

                // TryGetValue sets overrideGroup to 0 when the key is missing, so the reset below
                // is what makes an unlinked device report -1 rather than group 0.
                long overrideGroup = -1;
                if (!_deviceToUserGroup.TryGetValue(clientId, out overrideGroup))
                {
                    overrideGroup = -1;
                }

                // Sent on every reply, with the group id in Description and no TimeStamp.
                var dashboardStatusUpdate = new UpdatedEntityData { Entity = EntityEnum.DeviceUserGroup, Description = overrideGroup.ToString() };
                status.UpdatedData.Add(dashboardStatusUpdate);

                #region Add Timestamps

                // Each cached timestamp is added only after the timer has set it, so replies sent
                // before the first pass carry fewer entries.
                if (_deviceLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.Device, TimeStamp = _deviceLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_settingLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.Settings, TimeStamp = _settingLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_userGroupLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.UserGroup, TimeStamp = _userGroupLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_taskLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.Task, TimeStamp = _taskLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_eventLogLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.EventLog, TimeStamp = _eventLogLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_deleteLogLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.DeleteLog, TimeStamp = _deleteLogLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                DateTime clientTime;
                // Keyed by the request's ClientCode, not its ClientId.
                if (_clientConfigurable.TryGetValue(request.ClientCode, out clientTime))
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.ExternalExecutable, TimeStamp = clientTime };
                    status.UpdatedData.Add(updateStatus);
                }

                DateTime peripheralTime;
                // Both per-device peripheral timestamps use EntityEnum.PeripheralMapping, so a
                // device present in both dictionaries gets two entries of that kind.
                if (_deviceAssociatedWithUserGroupsLastModified.TryGetValue(Convert.ToInt64(request.ClientId), out peripheralTime))
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.PeripheralMapping, TimeStamp = peripheralTime };
                    status.UpdatedData.Add(updateStatus);
                }

                DateTime mappingTime;
                if (_deviceMappedToPeripheralLastModified.TryGetValue(Convert.ToInt64(request.ClientId), out mappingTime))
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.PeripheralMapping, TimeStamp = mappingTime };
                    status.UpdatedData.Add(updateStatus);
                }

                if (_userLastModified.HasValue)
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.User, TimeStamp = _userLastModified.Value };
                    status.UpdatedData.Add(updateStatus);
                }

                // The GUID is sent in Description once loaded; before the first pass there is no
                // DbGuid entry.
                if (!string.IsNullOrEmpty(_databaseKey))
                {
                    var updateStatus = new UpdatedEntityData { Entity = EntityEnum.DbGuid, Description = _databaseKey };
                    status.UpdatedData.Add(updateStatus);
                }

                #endregion
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error getting the AssociationData to update maps based on a check in, divided by 0?");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }

            return status;

        }

        /// <summary>
        /// Returns false when no row has this key; otherwise deletes the row, saves and returns
        /// true.
        /// </summary>
        public bool RemoveSession(long id)
        {
            using (var context = NewContext())
            {
                var translatedSession = context.Sessions.Find(id);

                if (translatedSession != null)
                {
                    context.Sessions.Remove(translatedSession);
                    context.SaveChanges();
                    return true;
                }

                return false;
            }
        }

        public NCheck.Core.Model.Session GetSession(long id)
        {
            using (var context = NewContext())
            {
                // Find checks the context's tracked entities before querying by primary key; the
                // result, which may be null, goes straight to the mapper.
                var foundSession = context.Sessions.Find(id);

                return (Mapper.Map<NCheck.Core.Model.Session>(foundSession));
            }
        }

        /// <summary>
        /// Pages by ascending SessionId. Example: with 10 sessions, startIndex 8 and count 5 return
        /// the sessions at positions 8 and 9, while a startIndex of 10 or more returns an empty
        /// list without running the page query.
        /// </summary>
        public IList<NCheck.Core.Model.Session> GetRangeById(int startIndex, int count)
        {
            var sessions = new List<NCheck.Core.Model.Session>();
            using (var context = NewContext())
            {
                // Negative start indexes are treated as 0 rather than passed to Skip.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                if (context.Sessions.Count() > startIndex)
                {
                    var rangeResult = context.Sessions.OrderBy(x=>x.SessionId).Skip(startIndex).Take(count).ToList();

                    sessions = Mapper.Map<List<Session>, List<NCheck.Core.Model.Session>>(rangeResult);
                }
            }

            return sessions;
        }

        public IList<NCheck.Core.Model.Session> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var sessions = new List<NCheck.Core.Model.Session>();
            using (var context = NewContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // The guard compares against the count of all sessions, not only this customer's;
                // a start index past the customer's rows still yields an empty list, because Skip
                // runs after the Where filter.
                if (context.Sessions.Count() > startIndex)
                {
                    // The customer's rows come back in SessionId order before Skip and Take apply.
                    var rangeResult = context.Sessions.OrderBy(x => x.SessionId).Where(x=>x.CustomerId == customerId).Skip(startIndex).Take(count).ToList();

                    sessions = Mapper.Map<List<Session>, List<NCheck.Core.Model.Session>>(rangeResult);
                }
            }

            return sessions;
        }

        public int GetSessionCount()
        {
            using (var context = NewContext())
            {
                var count = context.Sessions.Count();
                return count;
            }
        }

        public int GetSessionCountByCustomerId(long customerId)
        {
            using (var context = NewContext())
            {
                var sc = context.Sessions.Count(x => x.CustomerId == customerId);
                return sc;
            }
        }

        /// <summary>
        /// Matches on DeviceId; if several sessions share a device, the first one the query returns
        /// is used, and null comes back when none match.
        /// </summary>
        public NCheck.Core.Model.Session GetSessionByClientId(long clientId)
        {
            using (var context = NewContext())
            {
                var sessionResult = context.Sessions.FirstOrDefault(x => x.DeviceId == clientId);

                if (sessionResult != null)
                {
                    return Mapper.Map<NCheck.Core.Model.Session>(sessionResult);
                }

                return null;
            }
        }

        /// <summary>
        /// Marks each session active or inactive by the age of its TimeStamp and keeps its device's
        /// IsConnected flag in step, then writes every change with a single SaveChanges. The
        /// interval is a TimeSpan compared directly with that age.
        /// </summary>
        public void ValidateSessions(TimeSpan heartBeatIntervalInMilliseconds, DateTime currentTime)
        {
            try
            {
                using (var context = NewContext())
                {
                    // With automatic detection off, the queries inside the loop do not rescan
                    // tracked entities, and SaveChanges does not detect changes by itself, so the
                    // edits are picked up only by the explicit DetectChanges call below.
                    context.Configuration.AutoDetectChangesEnabled = false;

                    var sessionsToSave = new List<Session>();
                    // Used only to time the run for the log; the staleness test uses the
                    // currentTime argument.
                    DateTime currentCheckTime = DateTime.Now;

                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Start validating sessions{0}",currentCheckTime));

                    foreach (var session in context.Sessions)
                    {
                        // Sessions with no matching device are skipped and keep their IsActive
                        // value.
                        var tempDevice = context.Devices.FirstOrDefault(x => x.DeviceId == session.DeviceId);

                        if (tempDevice != null)
                        {
                            // Example: with a 30 s interval, currentTime 12:00:45 and a TimeStamp
                            // of 12:00:10 give an age of 35 s, so the session goes inactive; an
                            // age of exactly 30 s keeps it active.
                            if (currentTime - session.TimeStamp > heartBeatIntervalInMilliseconds)
                            {
                                session.IsActive = false;
                                sessionsToSave.Add(session);

                                // ModifiedDate changes only when the flag flips, so the timer's
                                // latest-device timestamp for customer 1, and with it the Device
                                // entry in replies, moves only on real connect or disconnect
                                // transitions.
                                if (tempDevice.IsConnected)
                                {
                                    tempDevice.IsConnected = false;
                                    tempDevice.ModifiedDate = DateTime.Now;
                                }
                            }
                            else
                            {
                                session.IsActive = true;

                                if (!tempDevice.IsConnected)
                                {
                                    tempDevice.IsConnected = true;
                                    tempDevice.ModifiedDate = DateTime.Now;
                                }
                            }
                        }
                    }

                    context.ChangeTracker.DetectChanges();
                    // One save writes every session and device change from the loop; if it throws,
                    // the catch logs the error and no change from this run is stored.
                    context.SaveChanges();
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Time {0} miliseconds.", (DateTime.Now - currentCheckTime).TotalMilliseconds));
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Error saving context to disk");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Uses the default automatic change detection, so SaveChanges picks up the flag change;
        /// returns false when no session has this id.
        /// </summary>
        public bool SetActivatedStatus(long sessionId, bool activate)
        {
            using (var context = NewContext())
            {
                var session = context.Sessions.FirstOrDefault(x => x.SessionId == sessionId);

                if (session != null)
                {
                    session.IsActive = activate;
                    context.SaveChanges();
                    return true;
                }

                return false;
            }
        }

        #endregion EF Mappings

        #region Helpers

        /// <summary>
        /// One statistics pass checks for shutdown, takes the single-run guard and loads the
        /// database GUID once. It then recomputes the counts and per-device group figures and
        /// refreshes each latest-timestamp cache from its own short-lived context. Any exception
        /// ends the pass, keeps whatever was cached up to that point and is logged.
        /// </summary>
        private void OnStatsTimer(object stateObj)
        {
            var acquired = false;
            try
            {
                var stateMachine = (TimerState)stateObj;
                // After the finalizer sets Shutdown, the next tick disposes the timer so no
                // further ticks are scheduled.
                if (stateMachine.Shutdown)
                {
                    stateMachine.Timer1.Dispose();
                    return;
                }

                // A tick that arrives while a pass is still running returns at once instead of
                // waiting, so slow database work drops ticks rather than piling them up.
                lock (_timerStateMachine)
                {
                    if (_isProcessing)
                    {
                        return;
                    }

                    _isProcessing = true;
                    // The shutdown and busy returns above leave acquired false, so the finally
                    // block cannot clear a guard that another running pass holds.
                    acquired = true;
                }

                // The key is fetched only while it is empty; GetDatabaseGuid creates and saves a
                // new GUID setting for customer 1 if none exists.
                if (string.IsNullOrEmpty(_databaseKey))
                {
                    using (var context = NewContext())
                    {
                        context.Configuration.AutoDetectChangesEnabled = false;
                        _databaseKey = GetDatabaseGuid(context, 1);
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Device counts use status 2; peripheral counts use not-Disabled, with status
                    // 1 as the connected filter, split by capability values 5, 2, 1 and 6. Each
                    // Count runs as its own query.
                    _registeredDeviceCount = context.Devices.Count(x => x.Status == 2);
                    _connectedDeviceCount = context.Devices.Count(x => x.Status == 2 && x.IsConnected);
                    _enabledPeripheralCount = context.Peripherals.Count(x => !x.Disabled);
                    _activePeripheralCount = context.Peripherals.Count(x => !x.Disabled && x.Status == 1);
                    _capability5Count = context.Peripherals.Count(x => !x.Disabled && x.Capability == 5);
                    _capability5ActiveCount = context.Peripherals.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 5);
                    _capability2Count = context.Peripherals.Count(x => !x.Disabled && x.Capability == 2);
                    _capability2ActiveCount = context.Peripherals.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 2);
                    _capability1Count = context.Peripherals.Count(x => !x.Disabled && x.Capability == 1);
                    _capability1ActiveCount = context.Peripherals.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 1);
                    _capability6Count = context.Peripherals.Count(x => !x.Disabled && x.Capability == 6);
                    _capability6ActiveCount = context.Peripherals.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 6);
                    // Distinct device and group pairs; a device linked to several groups appears
                    // once per group, and its cache entries end up with whichever pair comes last.
                    var tempAssociatedUserGroups = context.DeviceToUserGroups.Select(x => new { x.UserGroupId, x.DeviceId }).Distinct().ToList();
                    // Extra pair stored under device key -1 for group 5; it is the fallback bucket
                    // read for unlinked devices, and because it is in this list it is never
                    // removed below.
                    tempAssociatedUserGroups.Add(new { UserGroupId = 5L, DeviceId = -1L });

                    foreach (var association in tempAssociatedUserGroups)
                    {
                        #region Process UserGroup-Update Stats
                        // Counts members of the group whose user status is 2; the group id is a
                        // long formatted into the SQL text.
                        string sqlQuery = @"select count(*) as val from UserToUserGroup m join [User] u on u.UserId = m.UserId and u.status = 2 where m.UserGroupId = {0}";
                        sqlQuery = string.Format(sqlQuery, association.UserGroupId);
                        int usersNotSeenInSpecGroup = context.Database.SqlQuery<int>(sqlQuery).FirstOrDefault();

                        try
                        {
                            // Updates an existing key or adds a new one.
                            if (_usersNotSeenInUserGroup.ContainsKey(association.DeviceId))
                            {
                                _usersNotSeenInUserGroup[association.DeviceId] = usersNotSeenInSpecGroup;
                            }
                            else
                            {
                                _usersNotSeenInUserGroup.TryAdd(association.DeviceId, usersNotSeenInSpecGroup);
                            }
                        }
                        catch(Exception ex)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogException(ex);
                            NLogger.GetLogger(ModuleName.Service).LogError("Error update UserGroup Fail on =" + association.DeviceId);
                        }

                        // Counts group members with user status 0 who have an event log modified
                        // inside the window; rows are grouped by first name, last name and user
                        // ModifiedDate, so two members who share all three values count once.
                        string sqlQuerySeen = @"select count(*) val from (select GROUP_CONCAT(m.UserId) as ids, u.FirstName, u.LastName, u.ModifiedDate from UserToUserGroup m join [User] u on u.UserId = m.UserId and u.Status = 0 and m.UserGroupId = {0} join EventLog l on l.UserId = u.UserId and l.ModifiedDate >= '{1}' and l.ModifiedDate <= '{2}' group by u.FirstName, u.LastName, u.ModifiedDate ) o";
                        // The window runs from midnight two days before today up to now, written
                        // in the 'u' pattern. Example: at 15:00 the window starts 63 hours earlier
                        // (48 hours plus the 15 hours since midnight).
                        sqlQuerySeen = string.Format(sqlQuerySeen, association.UserGroupId, DateTime.Now.Date.AddHours(-48).ToString("u"), DateTime.Now.ToString("u"));

                        int activeUsersInGrp = context.Database.SqlQuery<int>(sqlQuerySeen).FirstOrDefault();

                        #endregion

                        #region Update CACHE

                        if (_activeUsersInUserGroup.ContainsKey(association.DeviceId))
                        {
                            _activeUsersInUserGroup[association.DeviceId] = activeUsersInGrp;
                        }
                        else
                        {
                            _activeUsersInUserGroup.TryAdd(association.DeviceId, activeUsersInGrp);
                        }

                        // Records the device's group so that UpdateSession can send it as
                        // DeviceUserGroup.
                        if (_deviceToUserGroup.ContainsKey(association.DeviceId))
                        {
                            _deviceToUserGroup[association.DeviceId] = association.UserGroupId;
                        }
                        else
                        {
                            _deviceToUserGroup.TryAdd(association.DeviceId, association.UserGroupId);
                        }

                        #endregion
                    }

                    #region Remove
                    // Takes a snapshot of the keys so that entries can be removed while iterating.
                    var cachedDevices = _deviceToUserGroup.Keys.ToList();
                    
                    foreach (long key in cachedDevices)
                    {

                        // Any cached device that no longer appears among the pairs loses its
                        // entries in all three group dictionaries.
                        var deepScan = tempAssociatedUserGroups.FirstOrDefault(x => x.DeviceId == key);

                        if (deepScan == null)
                        {
                            long objOut;
                            int objOut2;

                            _deviceToUserGroup.TryRemove(key, out objOut);
                            _usersNotSeenInUserGroup.TryRemove(key, out objOut2);
                            _activeUsersInUserGroup.TryRemove(key, out objOut2);
                        }
                    }

                    #endregion Remove
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Each block picks the newest row for customer 1 and overwrites the cache only
                    // when a date exists, so an empty table or a null date keeps the previous
                    // value.
                    var tempDevice = context.Devices.Where(x => x.CustomerId == 1).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();

                    if (tempDevice != null)
                    {
                        if (tempDevice.ModifiedDate != null) 
                            _deviceLastModified = tempDevice.ModifiedDate.Value;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var tempSetting = context.Settings.Where(x => x.CustomerId == 1).OrderByDescending(x => x.LastUpdatedTime).FirstOrDefault();

                    if (tempSetting != null)
                    {
                        if (tempSetting.LastUpdatedTime != null) 
                            _settingLastModified = tempSetting.LastUpdatedTime.Value;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var tempUserGroup = context.UserGroups.Where(x => x.CustomerId == 1).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();

                    if (tempUserGroup != null)
                    {
                        if (tempUserGroup.ModifiedDate != null) 
                            _userGroupLastModified = tempUserGroup.ModifiedDate.Value;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Unlike the other lookups, tasks are not filtered by customer; the Include
                    // loads each Task so that its ModifiedDate is available.
                    var tempTask = context.CustomerToTasks.Include("Task").OrderByDescending(x => x.Task.ModifiedDate).FirstOrDefault();

                    if (tempTask != null)
                    {
                        if (tempTask.Task.ModifiedDate != null)
                            _taskLastModified = tempTask.Task.ModifiedDate.Value;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Takes the non-deleted log with the highest EventLogId and caches its
                    // ModifiedDate, which need not be the newest ModifiedDate in the table.
                    var tempEventLog = context.EventLogs.Where(x => x.CustomerId == 1 && x.IsDeleted == false).OrderByDescending(x => x.EventLogId).FirstOrDefault();

                    if (tempEventLog != null)
                    {
                        if (tempEventLog.ModifiedDate != null) 
                            _eventLogLastModified = tempEventLog.ModifiedDate.Value;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var tempDl = context.DeleteLogs.Where(x => x.CustomerId == 1).OrderByDescending(x => x.DeletedDate).FirstOrDefault();

                    if (tempDl != null)
                    {
                        _deleteLogLastModified = tempDl.DeletedDate;
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Grouping by ClientCode only yields the distinct codes; each code then gets
                    // its own query for its newest row, one round trip per code.
                    var executableConfigs = context.ExternalExecutables.GroupBy(x=>x.ClientCode);

                    foreach (var entry in executableConfigs.ToList())
                    {
                        var temp = context.ExternalExecutables.Where(x => x.ClientCode == entry.Key).OrderByDescending(x => x.LastUpdatedTime).FirstOrDefault();

                        if (temp != null)
                        {
                            if (temp.LastUpdatedTime != null)
                            {
                                // Removing and then adding replaces the value; keys whose rows
                                // disappear stay in the dictionary.
                                if (_clientConfigurable.Keys.Contains(temp.ClientCode))
                                {
                                    DateTime tempValue;
                                    _clientConfigurable.TryRemove(temp.ClientCode, out tempValue);
                                }

                                _clientConfigurable.TryAdd(temp.ClientCode, temp.LastUpdatedTime.Value);
                            }
                        }
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Distinct device ids from DeviceToPeripherals; for each one, the link whose
                    // peripheral was modified most recently supplies the timestamp.
                    var mmPeripheralLastModifies = context.DeviceToPeripherals.Include("Peripheral").GroupBy(x=>x.DeviceId);

                    foreach (var entry in mmPeripheralLastModifies.ToList())
                    {
                        var temp = context.DeviceToPeripherals.Where(x => x.DeviceId == entry.Key).OrderByDescending(x => x.Peripheral.ModifiedDate).FirstOrDefault();

                        // Skips links that have no loaded peripheral or no peripheral
                        // ModifiedDate.
                        if (temp != null && temp.Peripheral != null)
                        {
                            if (temp.Peripheral.ModifiedDate != null)
                            {
                                if (_deviceAssociatedWithUserGroupsLastModified.Keys.Contains(temp.DeviceId))
                                {
                                    DateTime tempValue;
                                    _deviceAssociatedWithUserGroupsLastModified.TryRemove(temp.DeviceId, out tempValue);
                                }

                                _deviceAssociatedWithUserGroupsLastModified.TryAdd(temp.DeviceId, temp.Peripheral.ModifiedDate.Value);
                            }
                        }
                    }
                }

                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Uses the same per-device newest-row scheme for PeripheralMappings, filling
                    // the second PeripheralMapping cache.
                    var mmPeripheralMappingLastModifies = context.PeripheralMappings.GroupBy(x=>x.DeviceId);

                    foreach (var entry in mmPeripheralMappingLastModifies.ToList())
                    {
                        var temp = context.PeripheralMappings.Where(x => x.DeviceId == entry.Key).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();

                        if (temp != null)
                        {
                            if (temp.ModifiedDate != null && temp.DeviceId.HasValue)
                            {
                                // DeviceId is nullable here. A mapping row with a null DeviceId
                                // is skipped.
                                if (_deviceMappedToPeripheralLastModified.Keys.Contains(temp.DeviceId.Value))
                                {
                                    DateTime tempValue;
                                    _deviceMappedToPeripheralLastModified.TryRemove(temp.DeviceId.Value, out tempValue);
                                }

                                _deviceMappedToPeripheralLastModified.TryAdd(temp.DeviceId.Value, temp.ModifiedDate.Value);
                            }
                        }
                    }
                }


                using (var context = NewContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Newest modified user of customer 1, leaving out user id 1 and disabled
                    // users.
                    var tempUser = context.Users.Where(x => x.CustomerId == 1 && x.UserId != 1 && x.Status != (int)UserStatusFlag.Disabled).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();

                    if (tempUser != null)
                    {
                        _userLastModified = tempUser.ModifiedDate.Value;
                    }
                }

            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[Stats Timer Exception]");
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
            finally
            {
                // The guard is reset in finally by the pass that set it, so an exception in one
                // pass never blocks later ticks.
                if (acquired)
                {
                    _isProcessing = false;
                }
            }
        }

        /// <summary>
        /// Only sets the flag; the timer is disposed by the next tick, not here.
        /// </summary>
        ~SessionRepository()
        {
            try
            {
                if (_timerStateMachine != null)
                {
                    _timerStateMachine.Shutdown = true;
                }
            }
            catch (Exception e)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Returns the stored GUID setting for the customer, or creates one with a new GUID and
        /// saves it at once on the passed context, so the caller's context also holds the new
        /// Setting.
        /// </summary>
        public string GetDatabaseGuid(NCheckDbContext context, long customerId)
        {
            string dataBaseKey = string.Empty;

            var guidEntity = context.Settings.Where(x => x.CustomerId == customerId && x.SettingsKey == SettingsKeyName.DBGuidSettingKey).FirstOrDefault();
            if (guidEntity != null)
            {
                // A null or empty stored value leaves _databaseKey empty, so the timer looks it up
                // again on the next pass.
                dataBaseKey = Convert.ToString(guidEntity.SettingsValue);
            }
            else
            {
                lock (GuidLock)
                {
                    // The GUID's default hyphenated text form is what gets stored and sent to
                    // clients.
                    Guid g = Guid.NewGuid();
                    dataBaseKey = g.ToString();

                    var newGuid = new Setting();
                    newGuid.CustomerId = customerId;
                    newGuid.SettingsKey = SettingsKeyName.DBGuidSettingKey;
                    newGuid.SettingsValue = dataBaseKey;

                    context.Settings.Add(newGuid);
                    context.SaveChanges();
                }
            }

            return dataBaseKey;
        }

        /// <summary>
        /// Passed as the timer's state; Shutdown and Timer1 are plain fields that the callback
        /// thread reads.
        /// </summary>
        private class TimerState
        {
            public bool Shutdown;
            public System.Threading.Timer Timer1;
        }

        #endregion
    }
}
