using System;
using System.Collections;
using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Data-access contract for client sessions, their heartbeat validation and the status counters
    /// for users, devices and peripherals.
    /// </summary>
    public interface ISessionRepository
    {
        /// <summary>
        /// Gets the first session id.
        /// </summary>
        /// <returns></returns>
        long GetFirstSessionId();
        /// <summary>
        /// Gets the last session id.
        /// </summary>
        /// <returns></returns>
        long GetLastSessionId();

        /// <summary>
        /// Adds the session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="inertedId">The inerted identifier.</param>
        /// <returns></returns>
        bool AddSession(Session session, out long inertedId);

        /// <summary>
        /// Updates the session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="request"></param>
        /// <returns></returns>
        StatusReply UpdateSession(Session session, StatusRequest request);

        /// <summary>
        /// Removes the session.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool RemoveSession(long id);
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Session GetSession(long id);

        /// <summary>
        /// Gets the range by identifier.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<Session> GetRangeById(int startIndex, int count);
        /// <summary>
        /// Gets the range by customer identifier.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<Session> GetRangeByCustomerId(long customerId, int startIndex, int count);
        /// <summary>
        /// Gets the session count.
        /// </summary>
        /// <returns></returns>
        int GetSessionCount();
        /// <summary>
        /// Gets the session count by customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetSessionCountByCustomerId(long customerId);

        /// <summary>
        /// Gets the session by client identifier.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <returns></returns>
        Session GetSessionByClientId(long clientId);

        /// <summary>
        /// Validates the sessions.
        /// </summary>
        /// <param name="heartBeatIntervalInMilliseconds">The heart beat interval in milliseconds.</param>
        /// <param name="currentTime">The current time.</param>
        void ValidateSessions(TimeSpan heartBeatIntervalInMilliseconds, DateTime currentTime);

        /// <summary>
        /// Sets the activated status.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="activate">if set to <c>true</c> [activate].</param>
        /// <returns></returns>
        bool SetActivatedStatus(long sessionId, bool activate);

        /// <summary>
        /// Gets the user stats.
        /// </summary>
        /// <returns></returns>
        StatusReply GetUserStats();

        /// <summary>
        /// Gets the device stats.
        /// </summary>
        /// <returns></returns>
        StatusReply GetDeviceStats();

        /// <summary>
        /// Gets the peripheral stats.
        /// </summary>
        /// <returns></returns>
        StatusReply GetPeripheralStats();
    }
}
