namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using AutoMapper;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Interfaces.Repositories;
    using NCheck.Infastructure.Util;

    using Module.Utility.Util;

    /// <summary>
    /// Class represent Session Repository implementation for Sql Server using Entity Framework.
    /// </summary>
    public class SessionRepositorySqlServer : ISessionRepository
    {
        /// <summary>
        /// Used to keep track of state that changed since the last pull by clients
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> externalApplicationLastModifiedTimeStamp;

        /// <summary>
        /// Used to keep track of state that changed since the last pull by clients
        /// </summary>
        private readonly ConcurrentDictionary<long, DateTime> peripheralMappingModifiedTimeStamp;

        /// <summary>
        /// Used to keep track of state that changed since the last pull by clients
        /// </summary>
        private readonly ConcurrentDictionary<long, DateTime> peripheralModifiedTimeStamp;

        /// <summary>
        /// Private data passed to timer for caching.  
        /// </summary>
        private readonly TimerCacheData timerData;

        /// <summary>
        /// Used to keep track of state that changed since the last pull by clients
        /// </summary>
        private DateTime? deleteLogTimeStamp;

        /// <summary>
        /// Used to keep track of state that changed since the last pull by clients
        /// </summary>
        private DateTime? deviceLastestModifiedTimeStamp;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptDeviceCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptedFingerCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptedMSR100Count;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptedMSR205Count;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptedPeripheralCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAcceptedRfidCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyDeviceCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyFingerCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyMSR100DeviceCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyMSR205DeviceCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyPeripheralCount;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private int cacheAnyRfidCount;

        /// <summary>
        /// Used to store the user count per device
        /// </summary>
        private ConcurrentDictionary<long, Int32> cacheDevicetIdToActivityCount;

        /// <summary>
        /// Used to store the GUID of the currently running database
        /// </summary>
        private string cacheDatabaseGuid;

        /// <summary>
        /// Used to track the device id to user group id it is associated/controlled by. 
        /// </summary>
        private ConcurrentDictionary<long, long> cacheDeviceIdToUserGroupId;

        /// <summary>
        /// Used to store the PIN user count per device
        /// </summary>
        private ConcurrentDictionary<long, Int32> cacheDeviceQueryCache;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private DateTime? cacheModifiedSettingsBasedOnCustomer;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private DateTime? cacheModifiedTasksBasedOnCustomer;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private DateTime? cacheModifiedUserGroupBasedOnCustomer;

        /// <summary>
        /// Used to cache status information created on the timer.
        /// </summary>
        private DateTime? cacheModifiedUsersBasedOnCustomer;

        /// <summary>
        /// Used to track the latest modified time of the event logs. 
        /// </summary>
        private DateTime? eventLogsTimeStamp;

        /// <summary>
        /// Used to skip a timer tick while the previous one is still working.
        /// </summary>
        private bool isWorking;

        /// <summary>
        /// Used for sync work in setting up database cache guid
        /// </summary>
        private static readonly object setupLockObject;

        /// <summary>
        /// The connection string shared by all created db contexts.  
        /// </summary>
        private static string staticDatabaseString;

        /// <summary>
        /// Initializes static members of the <see cref="SessionRepositorySqlServer"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SessionRepositorySqlServer()
        {
            setupLockObject = new object();
            staticDatabaseString = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionRepositorySqlServer"/> class. 
        /// Initiliazes all required timers and cache required to 
        /// validate the state of any sessions in the session repository
        /// based on the heart beat status of a device.  
        /// </summary>
        /// <param name="connectionString">
        /// The connection string to use to talk to the SQL server
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SessionRepositorySqlServer(string connectionString)
        {
            // Initialize timestamps for caching.  
            externalApplicationLastModifiedTimeStamp = new ConcurrentDictionary<string, DateTime>();
            peripheralModifiedTimeStamp = new ConcurrentDictionary<long, DateTime>();
            peripheralMappingModifiedTimeStamp = new ConcurrentDictionary<long, DateTime>();

            // Initialize cache
            cacheDevicetIdToActivityCount = new ConcurrentDictionary<long, int>();
            cacheDeviceQueryCache = new ConcurrentDictionary<long, int>();

            // Empty means the database identifier has not been loaded yet. The timer fills it in.
            cacheDatabaseGuid = string.Empty;
            cacheDeviceIdToUserGroupId = new ConcurrentDictionary<long, long>();
            
            // Set the database string
            staticDatabaseString = connectionString;

            // Setup the automapper for all mapping configurations
            MapperHelper.MapInit();
            
            // Create the data shared with the timer callback
            this.timerData = new TimerCacheData { Dispose = false };

            // create a timer, first tick after 3.5 seconds and then every 3.5 seconds.  
            var timer = new Timer(this.TimerCallback, this.timerData, 3500, 3500);
            // The timer needs a reference to itself so the callback can dispose it. The first tick
            // is 3500 ms away, so this assignment normally happens before the callback reads
            // TimerRef.
            this.timerData.TimerRef = timer;
        }

        /// <summary>
        /// Gets the first session id.
        /// </summary>
        /// <returns>The first session id.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetFirstSessionId()
        {
            using (var context = CreateContext())
            {
                // The whole table is loaded before First runs, and no OrderBy is applied, so
                // "first" follows the order in which rows come back. An empty table throws
                // InvalidOperationException.
                var sessionValue = context.SessionSqlServers.ToList().First();
                return sessionValue.SessionId;
            }
        }

        /// <summary>
        /// Gets the last session id.
        /// </summary>
        /// <returns>The last session id.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetLastSessionId()
        {
            using (var context = CreateContext())
            {
                // This has the same loading and ordering behaviour as GetFirstSessionId. An empty
                // table throws.
                var sessionValue = context.SessionSqlServers.ToList().Last();
                return sessionValue.SessionId;
            }
        }

        /// <summary>
        /// Adds a session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="inertedId">The id of the session.</param>
        /// <returns>The returned value indicates true or false.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddSession(Session session, out long inertedId)
        {
            using (var context = CreateContext())
            {
                var newSession = Mapper.Map<SessionSqlServer>(session);
                context.SessionSqlServers.Add(newSession);
                context.SaveChanges();
                // The key is read after SaveChanges, because that is when the database-assigned id
                // is written back to the entity. A failure throws instead of returning false.
                inertedId = newSession.SessionId;
                return true;
            }
        }

        /// <summary>
        /// Provides all the count of users entities by state 
        /// </summary>
        /// <returns>StatusReply with all status objects filled in</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusReply GetUserStats()
        {
            var retVal = new StatusReply();
            retVal.UserStats = new BindingList<UserStatusFlagCountpair>();
            
            int totalUserCount = 0;
            // Key -1 holds the totals for the fallback group computed on the timer. Before the
            // first tick completes it is absent and 0 is reported.
            this.cacheDevicetIdToActivityCount.TryGetValue(-1, out totalUserCount);
            int totalPinCount = 0;
            this.cacheDeviceQueryCache.TryGetValue(-1, out totalPinCount);

            retVal.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.Enabled, Count = totalUserCount });
            retVal.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.EnabledAndCheckedIn, Count = totalPinCount });
            return retVal;
        }

        /// <summary>
        /// Provides all the count of device entities by state 
        /// </summary>
        /// <returns>StatusReply with all status objects filled in</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusReply GetDeviceStats()
        {
            var retVal = new StatusReply();
            retVal.DeviceStats = new List<ConnectionTypeCountpair>();
            retVal.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = this.cacheAnyDeviceCount });
            retVal.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = this.cacheAcceptDeviceCount });
            return retVal;
        }

        /// <summary>
        /// Provides all the count of peripheral entities by state 
        /// </summary>
        /// <returns>StatusReply with all status objects filled in</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusReply GetPeripheralStats()
        {
            var retVal = new StatusReply();
            retVal.PeripheralStats = new List<ConnectionTypeCountpair>();
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = this.cacheAnyPeripheralCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = this.cacheAcceptedPeripheralCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllKeyboard, Count = this.cacheAnyMSR100DeviceCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedKeyboard, Count = this.cacheAcceptedMSR100Count });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFace, Count = this.cacheAnyMSR205DeviceCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFace, Count = this.cacheAcceptedMSR205Count });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFp, Count = this.cacheAnyFingerCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFp, Count = this.cacheAcceptedFingerCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllRfid, Count = this.cacheAnyRfidCount });
            retVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedRfid, Count = this.cacheAcceptedRfidCount });
            return retVal;
        }

        /// <summary>
        /// Create a status object which determines what data needs to be updated on the client. 
        /// </summary>
        /// <param name="session">The session to use for comparing changed data</param>
        /// <param name="request">The request object filled. used to fill the device counts</param>
        /// <returns> StatusReply</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusReply UpdateSession(Session session, StatusRequest request)
        {
            var returnVal = new StatusReply
            {
                UpdatedData = new List<UpdatedEntityData>(),
                DeviceStats = new List<ConnectionTypeCountpair>(),
                PeripheralStats = new List<ConnectionTypeCountpair>(),
                UserStats = new BindingList<UserStatusFlagCountpair>(),
                InStats = new BindingList<ChartDataPair>(),
                OutStats = new BindingList<ChartDataPair>()
            };
            
            try
            {
                returnVal.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = this.cacheAnyDeviceCount });
                returnVal.DeviceStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = this.cacheAcceptDeviceCount });

                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.Enabled, Count = this.cacheAnyPeripheralCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAndConnected, Count = this.cacheAcceptedPeripheralCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllKeyboard, Count = this.cacheAnyMSR100DeviceCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedKeyboard, Count = this.cacheAcceptedMSR100Count });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFace, Count = this.cacheAnyMSR205DeviceCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFace, Count = this.cacheAcceptedMSR205Count });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllFp, Count = this.cacheAnyFingerCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedFp, Count = this.cacheAcceptedFingerCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledAllRfid, Count = this.cacheAnyRfidCount });
                returnVal.PeripheralStats.Add(new ConnectionTypeCountpair { ClientConnectionType = DeviceConnectionStatEnum.EnabledConnectedRfid, Count = this.cacheAcceptedRfidCount });

                int totalUserCount = 0;
                // A ClientId that cannot be converted throws here. The catch below then logs it
                // and returns the reply with only the device and peripheral stats filled in.
                long clientKey = Convert.ToInt64(request.ClientId);
                // Devices that the timer has not mapped to a user group fall back to the -1 entry.
                // If the timer has not filled that entry yet, the count stays 0.
                if (this.cacheDevicetIdToActivityCount.ContainsKey(clientKey))
                {
                    this.cacheDevicetIdToActivityCount.TryGetValue(clientKey, out totalUserCount);
                }
                else 
                {
                    this.cacheDevicetIdToActivityCount.TryGetValue(-1, out totalUserCount);
                }

                int totalPinCount = 0;
                if (this.cacheDeviceQueryCache.ContainsKey(clientKey))
                {
                    this.cacheDeviceQueryCache.TryGetValue(clientKey, out totalPinCount);
                }
                else 
                {
                    this.cacheDeviceQueryCache.TryGetValue(-1, out totalPinCount);
                }

                returnVal.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.Enabled, Count = totalUserCount });
                returnVal.UserStats.Add(new UserStatusFlagCountpair { UserStatus = UserStatusFlag.EnabledAndCheckedIn, Count = totalPinCount });

                // -1 means the device has no cached user group. Unlike the timestamp entries
                // below, this entry is always added, so clients always receive a group id.
                long userGroupId = -1;
                if (!this.cacheDeviceIdToUserGroupId.TryGetValue(clientKey, out userGroupId))
                {
                    userGroupId = -1;
                }

                var updatedEntityItem = new UpdatedEntityData
                                            {
                                                Entity = EntityEnum.DeviceUserGroup, 
                                                Description = userGroupId.ToString()
                                            };
                returnVal.UpdatedData.Add(updatedEntityItem);

                // Each timestamp stays null until a tick finds a matching row. While it is null,
                // no entry is sent for that entity.
                if (this.deviceLastestModifiedTimeStamp.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.Device,
                            TimeStamp = this.deviceLastestModifiedTimeStamp.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.cacheModifiedSettingsBasedOnCustomer.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.Settings,
                            TimeStamp = this.cacheModifiedSettingsBasedOnCustomer.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.cacheModifiedUserGroupBasedOnCustomer.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.UserGroup,
                            TimeStamp = this.cacheModifiedUserGroupBasedOnCustomer.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.cacheModifiedTasksBasedOnCustomer.HasValue)
                {
                    var item = new UpdatedEntityData
                    {
                        Entity = EntityEnum.Task,
                        TimeStamp = this.cacheModifiedTasksBasedOnCustomer.Value
                    };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.eventLogsTimeStamp.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.EventLog,
                            TimeStamp = this.eventLogsTimeStamp.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.deleteLogTimeStamp.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.DeleteLog,
                            TimeStamp = this.deleteLogTimeStamp.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                DateTime currentExternalTime;
                // These entries are keyed by the client code, while the peripheral maps below are
                // keyed by the numeric client id.
                if (this.externalApplicationLastModifiedTimeStamp.TryGetValue(request.ClientCode, out currentExternalTime))
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.ExternalExecutable,
                            TimeStamp = currentExternalTime
                        };

                    returnVal.UpdatedData.Add(item);
                }

                DateTime time;
                if (this.peripheralModifiedTimeStamp.TryGetValue(Convert.ToInt64(request.ClientId), out time))
                {
                    var item = new UpdatedEntityData
                    {
                        Entity = EntityEnum.Peripheral,
                        TimeStamp = time
                    };

                    returnVal.UpdatedData.Add(item);
                }

                DateTime internalTime;
                if (this.peripheralMappingModifiedTimeStamp.TryGetValue(Convert.ToInt64(request.ClientId), out internalTime))
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.PeripheralMapping,
                            TimeStamp = internalTime
                        };

                    returnVal.UpdatedData.Add(item);
                }

                if (this.cacheModifiedUsersBasedOnCustomer.HasValue)
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.User,
                            TimeStamp = this.cacheModifiedUsersBasedOnCustomer.Value
                        };

                    returnVal.UpdatedData.Add(item);
                }

                // The GUID is empty until the first tick has read or created it, and no database
                // entry is sent until then.
                if (!string.IsNullOrEmpty(this.cacheDatabaseGuid))
                {
                    var item = new UpdatedEntityData
                        {
                            Entity = EntityEnum.DbGuid,
                            Description = this.cacheDatabaseGuid
                        };

                    returnVal.UpdatedData.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged but not rethrown. The caller receives whatever part of the
                // reply was built before the exception.
                var logger = NLogger.GetLogger(ModuleName.Service);
                logger.LogError("SessionRepositorySqlServer::UpdateSession");
                logger.LogException(ex);
            }

            return returnVal;
        }

        /// <summary>
        /// Removes a session.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Returns whether the remove was successfull or not.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveSession(long id)
        {
            using (var context = CreateContext())
            {
                var session = context.SessionSqlServers.Find(id);
                if (session != null)
                {
                    context.SessionSqlServers.Remove(session);
                    context.SaveChanges();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a session by Id
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Session if found else null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Session GetSession(long id)
        {
            using (var context = CreateContext())
            {
                // Find returns null for an unknown id, and the null is mapped and returned to the
                // caller.
                var sl = context.SessionSqlServers.Find(id);
                var slToReturn = Mapper.Map<Session>(sl);
                return slToReturn;
            }
        }

        /// <summary>
        /// Provides the specified range of sessions by given start index and specified count
        /// </summary>
        /// <param name="startIndex">The start index of the session list.</param>
        /// <param name="count">The count / length.</param>
        /// <returns>
        /// List of the specified session
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Session> GetRangeById(int startIndex, int count)
        {
            var retList = new List<Session>();
            using (var context = CreateContext())
            {
                // A negative start index is clamped to 0, so it returns the first page instead of
                // failing.
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                if (context.SessionSqlServers.Count() > startIndex)
                {
                    // LINQ to Entities requires an ordered sequence before Skip, which is why
                    // sessions are ordered by id. A count of 0 returns an empty list.
                    var slList = context.SessionSqlServers.OrderBy(x => x.SessionId).Skip(startIndex).Take(count).ToList();
                    retList = Mapper.Map<List<SessionSqlServer>, List<Session>>(slList);
                }
            }

            return retList;
        }

        /// <summary>
        /// Provides the specified range of sessions by given start index and specified count for a customer. 
        /// </summary>
        /// <param name="customerId">The customerId to use to filter out the specified number of sessions.</param>
        /// <param name="startIndex">The start index of the session list.</param>
        /// <param name="count">The count / length.</param>
        /// <returns>List of the specified session</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Session> GetRangeByCustomerId(long customerId, int startIndex, int count)
        {
            var retList = new List<Session>();
            using (var context = CreateContext())
            {
                if (startIndex < 0)
                {
                    startIndex = 0;
                }

                // The guard counts all sessions, while the page below is taken only from this
                // customer's sessions, so the result can be empty even when the guard passes.
                if (context.SessionSqlServers.Count() > startIndex)
                {
                    var slList = context.SessionSqlServers.OrderBy(x => x.SessionId).Where(x => x.CustomerId == customerId).Skip(startIndex).Take(count).ToList();
                    retList = Mapper.Map<List<SessionSqlServer>, List<Session>>(slList);
                }
            }

            return retList;
        }

        /// <summary>
        /// Gets the total session count.
        /// </summary>
        /// <returns>Session count in Session</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetSessionCount()
        {
            using (var context = CreateContext())
            {
                var sessionCount = context.SessionSqlServers.Count();
                return sessionCount;
            }
        }

        /// <summary>
        /// Provides the count of the session for a specified customer
        /// </summary>
        /// <param name="customerId">The customer identifier</param>
        /// <returns>
        /// A count of sessions related to the customer
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetSessionCountByCustomerId(long customerId)
        {
            using (var context = CreateContext())
            {
                var sessionCount = context.SessionSqlServers.Count(x => x.CustomerId == customerId);
                return sessionCount;
            }
        }

        /// <summary>
        /// Gets the session by client id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>Session if found else null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Session GetSessionByClientId(long clientId)
        {
            using (var context = CreateContext())
            {
                // When several sessions share a device, any one of them may be returned.
                var session = context.SessionSqlServers.FirstOrDefault(x => x.DeviceId == clientId);

                if (session != null)
                {
                    return Mapper.Map<Session>(session);
                }

                return null;
            }
        }

        /// <summary>
        /// Based on a heart beat state, identifies sessions / devices that have not sent 
        /// a heartbeat in the specific timeframe and marks them as inactive / disconnected.  
        /// </summary>
        /// <param name="heartBeatIntervalInMilliseconds">
        /// The heart beat interval after which a session without a heartbeat is 
        /// marked inactive and its device disconnected.  
        /// </param>
        /// <param name="currentTime">
        /// The current time as observed on the server, consumed to calculate a delta (difference) as 
        /// to which sessions have timed out.  
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateSessions(TimeSpan heartBeatIntervalInMilliseconds, DateTime currentTime)
        {
            try
            {
                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var changed = new List<SessionSqlServer>();
                    var startTime = DateTime.Now;
                    var logger = NLogger.GetLogger(ModuleName.Service);
                    logger.LogInfoMessage(string.Format("Starting time {0} .", startTime));
                    foreach (var session in context.SessionSqlServers)
                    {
                        // Sessions whose device row is missing are left unchanged.
                        var foundDevice = context.DeviceSqlServers.FirstOrDefault(x => x.DeviceId == session.DeviceId);

                        if (foundDevice != null)
                        {
                            // Elapsed time is counted from the session's last recorded timestamp.
                            // With a 30 s interval, a timestamp 45 s before currentTime marks the
                            // session inactive, while one 20 s before it marks the session active.
                            var elapsed = currentTime - session.TimeStamp;

                            if (elapsed > heartBeatIntervalInMilliseconds)
                            {
                                session.IsActive = false;
                                changed.Add(session);

                                // only mark the device as disconnected if it is marked as connected
                                if (foundDevice.IsConnected)
                                {
                                    foundDevice.IsConnected = false;

                                    // Record the db date time instance when the last update to the device was made. 
                                    foundDevice.ModifiedDate = DateTime.Now;
                                }
                            }
                            else
                            {
                                session.IsActive = true;

                                // only mark the device as connected if it is marked as not connected
                                if (!foundDevice.IsConnected)
                                {
                                    foundDevice.IsConnected = true;

                                    // Record the db date time instance when the last update to the device was made. 
                                    foundDevice.ModifiedDate = DateTime.Now;
                                }
                            }
                        }
                    }

                    // All session and device changes from one pass are written with a single
                    // SaveChanges.
                    context.ChangeTracker.DetectChanges();
                    context.SaveChanges();
                    logger.LogInfoMessage(string.Format("Ending validation loop starting at , finished in {0} ms.", (DateTime.Now - startTime).TotalMilliseconds));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers cannot tell whether the pass was
                // saved.
                var logger = NLogger.GetLogger(ModuleName.Service);
                logger.LogError("SessionRepositorySqlServer::ValidateSessions");
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Sets the activated / deactivated status.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="activate">if set to <c>true</c> [activate].</param>
        /// <returns>true if operation was successful else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetActivatedStatus(long sessionId, bool activate)
        {
            using (var context = CreateContext())
            {
                var session = context.SessionSqlServers.FirstOrDefault(x => x.SessionId == sessionId);
                if (session != null)
                {
                    // The change is saved straight away. When no session matches, the method
                    // returns false and nothing is written.
                    session.IsActive = activate;
                    context.SaveChanges();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the context based on type.
        /// </summary>
        /// <returns>NCheckDbContextSqlServer.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NCheckDbContextSqlServer CreateContext()
        {
            // With an empty connection string the context's parameterless constructor is used, so
            // its default connection applies.
            if (string.IsNullOrEmpty(staticDatabaseString))
            {
                return new NCheckDbContextSqlServer();
            }

            return new NCheckDbContextSqlServer(staticDatabaseString);
        }

        /// <summary>
        /// Timer callback used to recalcualate the device activity count. 
        /// </summary>
        /// <param name="state">TimeCacheData</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimerCallback(object state)
        {
            var acquired = false;
            try
            {
                var timerData = (TimerCacheData)state;
                
                // The finalizer only sets this flag. The timer is disposed here, on the next tick
                // after that, so up to one more period passes before it stops.
                if (timerData.Dispose)
                {
                    timerData.TimerRef.Dispose();
                    return;
                }

                // Timer ticks run on pool threads and can overlap when a tick takes longer than
                // the 3500 ms period. A tick that finds this flag set does nothing and waits for
                // the next period.
                lock (this.timerData)
                {
                    if (this.isWorking)
                    {
                        return;
                    }

                    this.isWorking = true;
                    acquired = true;
                }

                // Sets up database cache key. 
                if (string.IsNullOrEmpty(this.cacheDatabaseGuid))
                {
                    using (var context = CreateContext())
                    {
                        context.Configuration.AutoDetectChangesEnabled = false;
                        // The identifier is always read for customer 1.
                        this.cacheDatabaseGuid = this.GetDatabaseGuid(context, 1);
                    }
                }

                // First caching step - count devices, peripherals and the users per device. 
                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    this.cacheAnyDeviceCount = context.DeviceSqlServers.Count(x => x.Status == 2);
                    this.cacheAcceptDeviceCount = context.DeviceSqlServers.Count(x => x.Status == 2 && x.IsConnected);
                    this.cacheAnyPeripheralCount = context.PeripheralSqlServers.Count(x => !x.Disabled);
                    this.cacheAcceptedPeripheralCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Status == 1);
                    this.cacheAnyMSR100DeviceCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Capability == 5);
                    this.cacheAcceptedMSR100Count = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 5);
                    this.cacheAnyMSR205DeviceCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Capability == 2);
                    this.cacheAcceptedMSR205Count = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 2);
                    this.cacheAnyFingerCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Capability == 1);
                    this.cacheAcceptedFingerCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 1);
                    this.cacheAnyRfidCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Capability == 6);
                    this.cacheAcceptedRfidCount = context.PeripheralSqlServers.Count(x => !x.Disabled && x.Status == 1 && x.Capability == 6);
                    var resutList = context.DeviceToUserGroupSqlServers.Select(x => new { x.UserGroupId, x.DeviceId }).Distinct().ToList();
                    // This synthetic entry under device id -1 makes the loop below also compute
                    // the fallback counts that GetUserStats and UpdateSession read when a device
                    // has no entry of its own. Because it is always in resutList, the pruning pass
                    // below never removes the -1 key.
                    resutList.Add(new { UserGroupId = 5L, DeviceId = -1L });
                    foreach (var singleEntry in resutList)
                    {
                        string queryString = "select COUNT([User].UserId) from dbo.[User] where [User].UserGroupId = '{0}'";
                        queryString = string.Format(queryString, singleEntry.UserGroupId);
                        // FirstOrDefault gives 0 when the query returns no row.
                        int countResultUser = context.Database.SqlQuery<int>(queryString).FirstOrDefault();
                        try
                        {
                            // Assigning through the indexer overwrites an existing value, and
                            // TryAdd covers a new key. Together they behave like an add-or-update.
                            if (this.cacheDevicetIdToActivityCount.ContainsKey(singleEntry.DeviceId))
                            {
                                this.cacheDevicetIdToActivityCount[singleEntry.DeviceId] = countResultUser;
                            }
                            else
                            {
                                this.cacheDevicetIdToActivityCount.TryAdd(singleEntry.DeviceId, countResultUser);
                            }
                        }
                        catch (Exception ex)
                        {
                            var logger = NLogger.GetLogger(ModuleName.Service);
                            logger.LogException(ex);
                            logger.LogError("TARGETING(1) USERGROUP CAUSED UPDATE ERROR!!!! STATS WILL BE INVALID CACHE INVALID!!!! " + singleEntry.DeviceId);
                        }

                        // The PIN count is the number of users in the group with a non-empty Pin,
                        // created or modified in the window, minus those among them whose eight
                        // finger slots and face slot all fail the quality and size checks and
                        // whose biometric timestamps fall in the window. The window starts at
                        // midnight two days back, not 48 hours back: at 10:30 it begins at 00:00
                        // two days earlier, 58.5 hours ago.
                        string queryStringUser = string.Format(@"
SELECT  
ISNULL((
SELECT COUNT(usergroupID) FROM dbo.[User] where [User].UserGroupId  = '{0}' 
and ([User].Pin is not NULL and [User].Pin!='') and 

([User].[created_date] >= '{1}' or [User].[modified_date] >= '{1}') AND ([User].[created_date]<= '{2}' or [User].[modified_date] <= '{2}') 
group by usergroupID), 0) -
ISNULL((
SELECT COUNT(usergroupID) FROM dbo.[User] where [User].UserGroupId  = '{0}' 
and ([User].Pin is not NULL and [User].Pin!='') and 
(([User].[created_date] >= '{1}' or [User].[modified_date] >= '{1}') AND  ([User].[created_date]<= '{2}' or [User].[modified_date] <= '{2}')) 
and 
(([User].Finger1 is NULL or [User].Finger1 ='' or  ([User].Finger1Quality > 0 and [User].Finger1Quality < 40)) 
and ([User].Finger2 is NULL or [User].Finger2 ='' or  ([User].Finger2Quality > 0 and [User].Finger2Quality < 40)) 
and ([User].Finger3 is NULL or [User].Finger3 ='' or  ([User].Finger3Quality > 0 and [User].Finger3Quality < 40)) 
and ([User].Finger4 is NULL or [User].Finger4 ='' or  ([User].Finger4Quality > 0 and [User].Finger4Quality < 40)) 
and ([User].Finger5 is NULL or [User].Finger5 ='' or  ([User].Finger5Quality > 0 and [User].Finger5Quality < 40)) 
and ([User].Finger6 is NULL or [User].Finger6 ='' or  ([User].Finger6Quality > 0 and [User].Finger6Quality < 40)) 
and ([User].Finger7 is NULL or [User].Finger7 ='' or  ([User].Finger7Quality > 0 and [User].Finger7Quality < 40)) 
and ([User].Finger8 is NULL or [User].Finger8 ='' or  ([User].Finger8Quality > 0 and [User].Finger8Quality < 40)) 
and ([User].Face1 is NULL or [User].Face1='' or (Face1TemplateSize < 100 or (Face1TemplateSize > 369 or Face1EyesDist < 32))) 
and (FingerprintLastModifiedDateTime >= '{1}0000' and FingerprintLastModifiedDateTime <= '{2}0000') 
and (FacialLastModifiedDateTime >= '{1}0000' and FacialLastModifiedDateTime <= '{2}0000') 
group by usergroupID), 0) 
", singleEntry.UserGroupId, DateTime.Now.Date.AddHours(-48).ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        int resultCount = context.Database.SqlQuery<int>(queryStringUser).FirstOrDefault();
                        if (this.cacheDeviceQueryCache.ContainsKey(singleEntry.DeviceId))
                        {
                            this.cacheDeviceQueryCache[singleEntry.DeviceId] = resultCount;
                        }
                        else
                        {
                            this.cacheDeviceQueryCache.TryAdd(singleEntry.DeviceId, resultCount);
                        }
                        
                        // Distinct works on (group, device) pairs, so a device linked to several
                        // groups appears more than once. The last pair processed wins for the
                        // group id and for both counts.
                        if (this.cacheDeviceIdToUserGroupId.ContainsKey(singleEntry.DeviceId))
                        {
                            this.cacheDeviceIdToUserGroupId[singleEntry.DeviceId] = singleEntry.UserGroupId;
                        }
                        else
                        {
                            this.cacheDeviceIdToUserGroupId.TryAdd(singleEntry.DeviceId, singleEntry.UserGroupId);
                        }
                    }

                    // This removes devices that no longer have any group link from all three
                    // caches, so stale counts are not served for them. ToList takes a snapshot of
                    // the keys before any of them are removed.
                    foreach (var key in this.cacheDeviceIdToUserGroupId.Keys.ToList())
                    {
                        // Elements of the anonymous type are references, so FirstOrDefault returns
                        // null when no pair has this device id.
                        var item = resutList.FirstOrDefault(x => x.DeviceId == key); 
                        if (item == null)
                        {
                            long parseLong;
                            this.cacheDeviceIdToUserGroupId.TryRemove(key, out parseLong);

                            int parseInt;
                            this.cacheDevicetIdToActivityCount.TryRemove(key, out parseInt);
                            this.cacheDeviceQueryCache.TryRemove(key, out parseInt);
                        }
                    }
                }

                // Second caching step - figure out all timestamps to ensure we are correct. 
                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // When no row qualifies, the value from an earlier tick is kept. These
                    // timestamps are never reset to null once set.
                    var lastModifiedDevice = context.DeviceSqlServers.Where(x => x.CustomerId == 1).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();
                    if (lastModifiedDevice != null)
                    {
                        if (lastModifiedDevice.ModifiedDate.HasValue)
                        {
                            this.deviceLastestModifiedTimeStamp = lastModifiedDevice.ModifiedDate.Value;
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var lastModifedSettings = context.SettingsSqlServers.Where(x => x.CustomerId == 1).OrderByDescending(x => x.LastUpdatedTime).FirstOrDefault();
                    if (lastModifedSettings != null)
                    {
                        if (lastModifedSettings.LastUpdatedTime.HasValue)
                        {
                            this.cacheModifiedSettingsBasedOnCustomer = lastModifedSettings.LastUpdatedTime.Value;
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var lastModifedUserGroup = context.UserGroupSqlServers.Where(x => x.CustomerId == 1).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();
                    if (lastModifedUserGroup != null)
                    {
                        if (lastModifedUserGroup.ModifiedDate.HasValue)
                        {
                            this.cacheModifiedUserGroupBasedOnCustomer = lastModifedUserGroup.ModifiedDate.Value;
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // Unlike the other lookups, this one applies no customer filter and takes the
                    // newest task modification across all customer links.
                    var item = context.CustomerToTaskSqlServers.Include("TaskSqlServer").OrderByDescending(x => x.TaskSqlServer.ModifiedDate).FirstOrDefault();
                    if (item != null)
                    {
                        if (item.TaskSqlServer.ModifiedDate.HasValue)
                        {
                            this.cacheModifiedTasksBasedOnCustomer = item.TaskSqlServer.ModifiedDate.Value;
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // The newest event log is chosen by highest id, not by ModifiedDate. A row
                    // whose ModifiedDate is null leaves the cached value unchanged.
                    var eventLog = context.EventLogSqlServers.Where(x => x.CustomerId == 1 && x.IsDeleted == false).OrderByDescending(x => x.EventLogId).FirstOrDefault();
                    if (eventLog != null)
                    {
                        if (eventLog.ModifiedDate.HasValue)
                        {
                            this.eventLogsTimeStamp = eventLog.ModifiedDate.Value;
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var deleteLog = context.DeleteLogSqlServers.Where(x => x.CustomerId == 1).OrderByDescending(x => x.DeletedDate).FirstOrDefault();
                    if (deleteLog != null)
                    {
                        // The newest delete is chosen by DeletedDate, and its value is cached as
                        // is.
                        this.deleteLogTimeStamp = deleteLog.DeletedDate;
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var externalLog = context.ExternalExecutableSqlServers;
                    // Groups are only used to enumerate distinct client codes. The newest row for
                    // each code is fetched with a separate query.
                    foreach (var entry in externalLog.GroupBy(x => x.ClientCode).ToList())
                    {
                        var localEntry = context.ExternalExecutableSqlServers.Where(x => x.ClientCode == entry.Key).OrderByDescending(x => x.LastUpdatedTime).FirstOrDefault();
                        if (localEntry != null)
                        {
                            if (localEntry.LastUpdatedTime.HasValue)
                            {
                                // The old value is removed and then the new one added. An
                                // UpdateSession call that runs between the two calls finds no
                                // entry for this code.
                                if (this.externalApplicationLastModifiedTimeStamp.Keys.Contains(localEntry.ClientCode))
                                {
                                    DateTime existingTime;
                                    this.externalApplicationLastModifiedTimeStamp.TryRemove(localEntry.ClientCode, out existingTime);
                                }

                                this.externalApplicationLastModifiedTimeStamp.TryAdd(localEntry.ClientCode, localEntry.LastUpdatedTime.Value);
                            }
                        }
                    }
                }
                
                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var peripheralEntryList = context.DeviceToPeripheralSqlServers.Include("PeripheralSqlServer");
                    foreach (var entry in peripheralEntryList.GroupBy(x => x.DeviceId).ToList())
                    {
                        var localEntry = context.DeviceToPeripheralSqlServers.Where(x => x.DeviceId == entry.Key).OrderByDescending(x => x.PeripheralSqlServer.ModifiedDate).FirstOrDefault();
                        if (localEntry != null)
                        {
                            if (localEntry.PeripheralSqlServer != null)
                            {
                                if (localEntry.PeripheralSqlServer.ModifiedDate.HasValue)
                                {
                                    if (this.peripheralModifiedTimeStamp.Keys.Contains(localEntry.DeviceId))
                                    {
                                        DateTime existingTime;
                                        this.peripheralModifiedTimeStamp.TryRemove(localEntry.DeviceId, out existingTime);
                                    }

                                    // For each device, this keeps the newest ModifiedDate among
                                    // its linked peripherals. Links with no peripheral or no date
                                    // leave the previous value in place.
                                    this.peripheralModifiedTimeStamp.TryAdd(localEntry.DeviceId, localEntry.PeripheralSqlServer.ModifiedDate.Value);
                                }
                            }
                        }
                    }
                }

                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    var peripheralEntryList = context.PeripheralMappingSqlServers;
                    foreach (var entry in peripheralEntryList.GroupBy(x => x.DeviceId).ToList())
                    {
                        var localEntry = context.PeripheralMappingSqlServers.Where(x => x.DeviceId == entry.Key).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();
                        if (localEntry != null)
                        {
                            if (localEntry.ModifiedDate.HasValue && localEntry.DeviceId.HasValue)
                            {
                                // DeviceId is nullable on mappings. A null-keyed group is
                                // skipped.
                                if (this.peripheralMappingModifiedTimeStamp.Keys.Contains(localEntry.DeviceId.Value))
                                {
                                    DateTime existingTime;
                                    this.peripheralMappingModifiedTimeStamp.TryRemove(localEntry.DeviceId.Value, out existingTime);
                                }

                                this.peripheralMappingModifiedTimeStamp.TryAdd(localEntry.DeviceId.Value, localEntry.ModifiedDate.Value);
                            }
                        }
                    }
                }
                
                using (var context = CreateContext())
                {
                    context.Configuration.AutoDetectChangesEnabled = false;
                    // The newest user change skips user id 1 and users with PIN status, so only
                    // changes to the other users move this timestamp.
                    var lastModifedUser = context.UserSqlServers.Where(x => x.CustomerId == 1 && x.UserId != 1 && x.Status != (long?)UserStatusFlag.EnabledAndCheckedIn).OrderByDescending(x => x.ModifiedDate).FirstOrDefault();
                    if (lastModifedUser != null && lastModifedUser.ModifiedDate.HasValue)
                    {
                        this.cacheModifiedUsersBasedOnCustomer = lastModifedUser.ModifiedDate.Value;
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                var logger = NLogger.GetLogger(ModuleName.Service);
                // Any failure ends the current tick early. Caches already updated keep their new
                // values, and the rest keep the values from the previous tick.
                logger.LogError("SessionRepositorySqlServer::PrepareDeviceStats");
                logger.LogException(ex);
                return;
            }
            finally
            {
                // This runs on every exit from the try block. The flag is cleared only by the
                // tick that set it, whether it finished or failed.
                if (acquired)
                {
                    this.isWorking = false; 
                }
            }
        }

        /// <summary>
        /// Attempt to try and release the cache used to feed the UI.  
        /// </summary>
        /// <remarks>
        /// The timer disposes itself on its next tick once the flag is set. 
        /// </remarks> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~SessionRepositorySqlServer()
        {
            try
            {
                if (this.timerData != null)
                {
                    // The finalizer never disposes the timer itself. It only asks the next tick to
                    // do it.
                    this.timerData.Dispose = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions in the finalizer are logged instead of being allowed to escape from
                // the finalizer thread.
                var logger = NLogger.GetLogger(ModuleName.Service);
                logger.LogException(ex);
            }            
        }

        /// <summary>
        /// Setup the database for tracking
        /// </summary>
        /// <param name="context">The database context to use</param>
        /// <param name="customerId">The customer Id to use. The system normally sets this value to 1.</param>
        /// <returns>The database GUID string</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDatabaseGuid(NCheckDbContextSqlServer context, long customerId)
        {
            var serverNameFounder = string.Empty;
            var myResult = context.SettingsSqlServers.Where(x => x.CustomerId == customerId && x.SettingsKey == "DatabaseIdentifier").FirstOrDefault();

            if (myResult == null)
            {
                // No identifier stored yet, create and store a new one. 
                lock (setupLockObject)
                {
                    // A new random GUID identifies this database from now on. Later calls read it
                    // back from settings instead of creating another one.
                    var retGuid = Guid.NewGuid();
                    serverNameFounder = retGuid.ToString();

                    var basic = new SettingsSqlServer();
                    basic.CustomerId = customerId;
                    basic.SettingsKey = "DatabaseIdentifier";
                    basic.SettingsValue = serverNameFounder;
                    context.SettingsSqlServers.Add(basic);
                    context.SaveChanges();
                }
            }
            else
            {
                // The stored value is returned as it is, so an empty setting value gives an empty
                // GUID, and the timer then tries the lookup again.
                serverNameFounder = Convert.ToString(myResult.SettingsValue);
            }

            return serverNameFounder;
        }

        /// <summary>
        /// Data shared between the repository and its cache timer.
        /// </summary>
        private class TimerCacheData
        {
            /// <summary>
            /// Set when the timer should dispose itself on its next tick.
            /// </summary>
            public bool Dispose;

            /// <summary>
            /// The timer the data belongs to.
            /// </summary>
            public Timer TimerRef;
        }
    }
}
