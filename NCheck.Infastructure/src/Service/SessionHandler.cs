/*
 * Keeps a static, lock-guarded list of device sessions and expires them by heartbeat. Init picks a
 * SQL Server or SQLite device repository based on the connection string, then starts a timer that
 * fires every 15 seconds. Each tick removes sessions whose TimeStamp is more than one interval
 * old, marks them inactive and records their device as disconnected. HandleSession refreshes a
 * session's TimeStamp, and Stop makes the next tick dispose the timer. Init must run before the
 * first tick, because the tick writes through deviceRepository.
 */
namespace NCheck.Infastructure.Service
{
    #region Using Directives
    using Module.Utility.Util;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Interfaces.Repositories;
    using StructureMap;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    #endregion

    public static class SessionHandler
    {
        #region Private Variables
        /// <summary>
        /// Live sessions; every read and write of the list happens under syncRoot.
        /// </summary>
        private static List<Session> sessions = new List<Session>();
        private static object syncRoot = new object();
        /// <summary>
        /// A scratch list the heartbeat check fills during a tick; it is cleared at both the start
        /// and the end of each tick.
        /// </summary>
        private static List<Session> expiredSessions = new List<Session>();
        /// <summary>
        /// Shared between Stop and the timer callback. It also holds the only stored reference to
        /// the Timer, which keeps the timer reachable.
        /// </summary>
        private static TimerState timerState;
        private static BackgroundWorker worker;
        #endregion

        #region Public Variables
        /// <summary>
        /// The value is built in milliseconds: 15000 milliseconds is 15 seconds, and it serves as
        /// both the timer period and the expiry age.
        /// </summary>
        public static readonly TimeSpan HeartBeatIntervalInMilliseconds = new TimeSpan(0, 0, 0, 0, 15000);
        #endregion

        private static IDeviceRepository deviceRepository;
        private static string connectionString = string.Empty;

        public static void Init(string conStr)
        {
            connectionString = conStr;
            if (LocalAdministratorService.IsSqlServerConnectionString(connectionString))
                deviceRepository = new StructureMap.Container(x => x.For<IDeviceRepository>().Use<NCheck.Infastructure.Repositories.Ef.SqlServer.DeviceRepositorySqlServer>().Ctor<string>(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155348)).Is(connectionString)).GetInstance<IDeviceRepository>();
            else
                deviceRepository = new StructureMap.Container(x => x.For<IDeviceRepository>().Use<NCheck.Infastructure.Repositories.Ef.SQLite.DeviceRepository>().Ctor<string>(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(155348)).Is(connectionString)).GetInstance<IDeviceRepository>();
            syncRoot = new object();
            timerState = new TimerState();
            timerState.IsStopped = false;
            // The first check fires one interval after Init, then once per interval after that.
            var timer = new Timer(CheckHeartbeats, timerState, HeartBeatIntervalInMilliseconds, HeartBeatIntervalInMilliseconds);
            timerState.Timer = timer;
        }

        /// <summary>
        /// The timer is not disposed here: the next tick sees the flag and disposes it, so one more
        /// tick can still arrive up to an interval later.
        /// </summary>
        internal static void Stop()
        {
            if (timerState != null) timerState.IsStopped = true;
        }

        /// <summary>
        /// Sessions are unique by SessionId; adding an id that is already present keeps the
        /// existing session and drops the new one, and any exception is ignored.
        /// </summary>
        public static void AddSession(Session session)
        {
            try
            {
                lock (syncRoot)
                {
                    Session existing = sessions.FirstOrDefault(x => x.SessionId == session.SessionId);
                    if (existing == null)
                        sessions.Add(session);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null both when no session has the id and when the lookup throws.
        /// </summary>
        internal static Session GetSession(long id)
        {
            try
            {
                lock (syncRoot)
                {
                    Session found = sessions.FirstOrDefault(x => x.SessionId == id);
                    return found;
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Returns null when no session has the id or the lookup throws; the found session stays in
        /// the sessions list.
        /// </summary>
        internal static Session GetAndRemoveSession(long id)
        {
            try
            {
                lock (syncRoot)
                {
                    Session found = sessions.FirstOrDefault(x => x.SessionId == id);
                    if (found != null)
                        expiredSessions.Remove(found);
                    return found;
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// This is the heartbeat: a session refreshed at 10:00:05 is still within the interval at a
        /// 10:00:15 tick. The TimeStamp write happens outside the lock.
        /// </summary>
        internal static void HandleSession(long id)
        {
            Session found = GetSession(id);
            if (found != null)
                found.TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Only the first session with the matching DeviceId is removed.
        /// </summary>
        internal static void RemoveSessionByDevice(long deviceId)
        {
            try
            {
                lock (syncRoot)
                {
                    Session found = sessions.FirstOrDefault(x => x.DeviceId == deviceId);
                    if (found != null)
                        sessions.Remove(found);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Works in two passes, because removing from sessions while a foreach enumerates it would
        /// throw InvalidOperationException.
        /// </summary>
        private static void CheckHeartbeats(object state)
        {
            try
            {
                var paraHandler = (TimerState)state;
                if (paraHandler.IsStopped)
                {
                    paraHandler.Timer.Dispose();
                    return;
                }

                lock (syncRoot)
                {
                    expiredSessions.Clear();
                    DateTime now = DateTime.Now;

                    foreach (Session session in sessions)
                    {
                        // The comparison is strict: a TimeStamp of exactly 15.000 seconds ago is
                        // kept, while one from 20 seconds ago expires.
                        if (now - session.TimeStamp > HeartBeatIntervalInMilliseconds)
                        {
                            session.IsActive = false;
                            expiredSessions.Add(session);
                        }
                    }

                    foreach (Session session in expiredSessions)
                    {
                        // If this call throws, the loop stops and the remaining expired sessions
                        // stay in the list; because they are still stale, the next tick finds them
                        // again.
                        deviceRepository.SetDeviceConnected(Convert.ToInt64(session.DeviceId), false);
                        sessions.Remove(session);
                    }
                    expiredSessions.Clear();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(89356), ex);
            }
        }

        private class TimerState { public bool IsStopped; public Timer Timer; }
    }
}
