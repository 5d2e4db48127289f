/*
 * Holds the settings for a scheduled backup: whether it is on, its day and time, whether it goes
 * to FTP, and its path and credentials. The copy constructor gives an independent instance. Equals
 * compares two instances field by field, except that any two disabled settings count as equal.
 */
using System;

namespace Module.Utility.Util
{
    public class BackupSettings
    {
        public bool BackupEnabled { get; set; }

        public int Day { get; set; }

        public int TimeInSeconds { get; set; }

        public bool BackupToFtp { get; set; }
        
        public string BackupPath { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public BackupSettings()
        {
            BackupEnabled = false;
            Day = 0;
            TimeInSeconds = int.MinValue;
            BackupToFtp = false;
            BackupPath = string.Empty;
            Username = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// Copies every property from other, so later changes to the copy's properties leave other
        /// unchanged; the strings are shared but immutable.
        /// </summary>
        public BackupSettings(BackupSettings other)
        {
            BackupEnabled = other.BackupEnabled;
            Day = other.Day;
            TimeInSeconds = other.TimeInSeconds;
            BackupToFtp = other.BackupToFtp;
            BackupPath = other.BackupPath;
            Username = other.Username;
            Password = other.Password;
        }

        /// <summary>
        /// Two disabled instances return true even when their Day, path or credentials differ; for
        /// example, BackupEnabled false with Day 1 and Day 5 compares equal.
        /// </summary>
        public bool Equals(BackupSettings other)
        {
            if (BackupEnabled.Equals(other.BackupEnabled) && !BackupEnabled)
                return true;

            // Only reached when at least one side is enabled, so a differing flag means one is
            // enabled and the other is not.
            if (!BackupEnabled.Equals(other.BackupEnabled))
                return false;
            if (!Day.Equals(other.Day))
                return false;
            if (!TimeInSeconds.Equals(other.TimeInSeconds))
                return false;
            if (!BackupToFtp.Equals(other.BackupToFtp))
                return false;
            // string.Equals here is ordinal and case-sensitive, so paths differing only in letter
            // case are unequal.
            if (!BackupPath.Equals(other.BackupPath))
                return false;
            if (!Username.Equals(other.Username))
                return false;
            if (!Password.Equals(other.Password))
                return false;

            return true;
        }
    }
}
