/*
 * Keeps a static in-memory map from keys to values, with a last-access time for each entry, and
 * drops entries left untouched for more than 15 minutes. A background worker scans the map every 2
 * seconds and removes expired keys. Put stores or overwrites a value. Check reports whether the
 * stored value equals a given one, and a match refreshes the entry's time. Remove deletes a key.
 * Every dictionary access takes syncRoot, because the worker thread and callers share the same
 * map.
 */
namespace NCheck.Infastructure.Caching {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// Each closed generic type, such as ExpiringCache&lt;string, string&gt;, gets its own static
    /// fields, its own expiry clock and its own cleanup worker.
    /// </summary>
    internal static class ExpiringCache<TKey, TValue> {
        /// <summary>
        /// CacheEntry is a value type, so the dictionary holds copies. Changing a fetched entry
        /// does nothing until the changed entry is stored back under its key.
        /// </summary>
        struct CacheEntry {
            TValue value;
            public TValue GetValue() {
                return value;
            }

            public void SetValue(TValue newValue) {
                value = newValue;
            }

            DateTime lastAccess; public DateTime GetLastAccess() { return lastAccess; } public void SetLastAccess(DateTime time) { lastAccess = time; }
        }
        static Dictionary<TKey, CacheEntry> entries; static readonly object syncRoot; static BackgroundWorker cleanupWorker; static TimeSpan expiry;
        /// <summary>
        /// Runs once for each closed type before its first use. It sets the 15-minute expiry and
        /// starts the cleanup loop straight away.
        /// </summary>
        static ExpiringCache() {
            expiry = new TimeSpan(0, 0, 15, 0);
            entries = new Dictionary<TKey, CacheEntry>();
            syncRoot = new object();
            cleanupWorker = new BackgroundWorker();
            cleanupWorker.WorkerSupportsCancellation = true;
            cleanupWorker.DoWork += OnCleanup;
            cleanupWorker.RunWorkerAsync();
        }

        static void OnCleanup(object sender, DoWorkEventArgs args) {
            // Cancellation is checked only here, so after StopCleanup the loop can take up to one
            // 2-second sleep to exit.
            while (true) {
                if (cleanupWorker.CancellationPending) break;
                try {
                    // Keys are collected first because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    List<TKey> expiredKeys = new List<TKey>();
                    lock (syncRoot) {
                        foreach (var pair in entries) {
                            // Example: an entry last accessed at 10:00:00 is still kept at exactly
                            // 10:15:00 and is removed on the first scan after that.
                            if (DateTime.Now - pair.Value.GetLastAccess() > expiry) expiredKeys.Add(pair.Key);
                        }
                        foreach (var expiredKey in expiredKeys) {
                            entries.Remove(expiredKey);
                        }
                    }
                    // The sleep is outside the lock, so callers are not blocked between scans.
                    Thread.Sleep(2000);
                }
                catch (Exception ex) {
                    // A failure is logged with a fixed message and the exception. The loop then
                    // continues at once, skipping the sleep.
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("CHwt188\u0002OBSaH\u007bJW\u0004b]x&?FK+4\r;P52");
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when the key exists and Object.Equals matches the stored value, so
        /// null matches null. A match restarts that entry's 15-minute window, while a mismatch
        /// leaves its time unchanged. A null key makes the dictionary throw, which is logged and
        /// yields false.
        /// </summary>
        public static bool Check(TKey key, TValue value) {
            bool result = false;
            try {
                lock (syncRoot) {
                    CacheEntry entry;
                    if (entries.ContainsKey(key) && entries.TryGetValue(key, out entry)) {
                        result = Object.Equals(entry.GetValue(), value);
                        if (result) {
                            // A new entry is built and written back because CacheEntry is a
                            // struct.
                            var refreshed = default(CacheEntry);
                            refreshed.SetValue(entry.GetValue());
                            refreshed.SetLastAccess(DateTime.Now);
                            entries[key] = refreshed;
                        }
                    }
                }
            }
            catch (Exception e) {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("CHwt188\u0002OBSaH\u007bJW\u0004b]x&?FK+4\r;P52");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
            return result;
        }

        /// <summary>
        /// The entry is built outside the lock to keep the locked section short. Returns false only
        /// when an exception is logged, for example for a null key.
        /// </summary>
        public static bool Put(TKey key, TValue value) {
            bool result = true;
            try {
                var entry = default(CacheEntry);
                entry.SetValue(value);
                entry.SetLastAccess(DateTime.Now);
                lock (syncRoot) {
                    if (entries.ContainsKey(key)) {
                        entries[key] = entry;
                    }
                    else {
                        entries.Add(key, entry);
                    }
                }
            }
            catch (Exception e) {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("CHwt188\u0002OBSaH\u007bJW\u0004b]x&?FK+4\r;P52");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                result = false;
            }
            return result;
        }

        public static void Remove(TKey key, TValue value) {
            try {
                lock (syncRoot) {
                    // Removing a key that is absent does nothing.
                    entries.Remove(key);
                }
            }
            catch (Exception e) {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError("CHwt188\u0002OBSaH\u007bJW\u0004b]x&?FK+4\r;P52");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }
        }

        /// <summary>
        /// Only requests cancellation. The static constructor never runs again, so once stopped,
        /// entries of this closed type no longer expire.
        /// </summary>
        public static void StopCleanup() {
            cleanupWorker.CancelAsync();
        }
    }
}
