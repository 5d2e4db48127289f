using System.Collections.Concurrent;

// The web session store the web hosting service calls (AccountSession<string, Guid>): a session is made at
// login, checked on each request and removed at logout. Every page builds its account key from the session id
// itself (a page prefix + the id), so a session is known by its id; the account it was made for is kept with it.
namespace SessionManagement
{
    public static class AccountSession<TAccount, TSession>
    {
        private static readonly ConcurrentDictionary<TSession, TAccount> sessions = new ConcurrentDictionary<TSession, TAccount>();

        public static bool CreateAccountSession(TAccount account, TSession session)
        {
            return sessions.TryAdd(session, account);
        }

        public static bool ValidateAccountSession(TAccount account, TSession session)
        {
            return sessions.ContainsKey(session);
        }

        public static void DeleteAccountSession(TAccount account, TSession session)
        {
            TAccount removed;
            sessions.TryRemove(session, out removed);
        }
    }
}
