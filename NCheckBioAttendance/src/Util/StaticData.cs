/*
 * Holds the attendance client's process-wide mutable state in static members: license status,
 * device and its user groups, task list, session and admin data, and calendar settings. The static
 * constructor sets defaults on first use. Reset returns the status, both collections, the RFID map
 * and both device user groups to those defaults, but leaves the license flag, time settings,
 * devices and admin data as they are. Apart from the ConcurrentDictionary of RFID timestamps,
 * nothing here synchronizes access.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using Task = NCheck.Core.Model.Task;

namespace NCheckBioAttendance.Util
{
    public static class StaticData
    {
        static StaticData()
        {
            Status = ClientStatus.NoLicense;
            TaskList = new List<TaskWithGroups>();
            UserGroups = new List<UserGroupWithTasks>();
            TaskStartTime = new DateTime(2000, 1, 1, 0, 0, 0);
            MonthStartDate = 1;
            FirstDayOfWeek = DayOfWeek.Monday;
            LastRfidTimestamps = new ConcurrentDictionary<string, DateTime>();
            LicenseObtained = false;
            DeviceUserGroup = null;
            OfflineDeviceUserGroup = null;
        }

        /// <summary>
        /// New empty instances replace the collections instead of clearing them, so callers still
        /// holding the old lists or map keep their earlier contents.
        /// </summary>
        public static void Reset()
        {
            Status = ClientStatus.NoLicense;
            TaskList = new List<TaskWithGroups>();
            UserGroups = new List<UserGroupWithTasks>();
            LastRfidTimestamps = new ConcurrentDictionary<string, DateTime>();
            DeviceUserGroup = null;
            OfflineDeviceUserGroup = null;
        }

        public static bool LicenseObtained { get; set; }

        public static UserGroupRole AdminRole { get; set; }

        public static NCheck.Core.Model.Device Device { get; set; }

        public static NCheck.Core.Model.Device OfflineDevice { get; set; }

        public static ClientStatus Status { get; set; }

        public static string PCName { get; set; }

        public static string ServerDbVersion { get; set; }

        public static List<TaskWithGroups> TaskList { get; set; }

        public static Task SelectedTask { get; set; }

        public static string SessionId { get; set; }

        public static User AdminUser { get; set; }

        public static DateTime TaskStartTime { get; set; }

        public static int MonthStartDate { get; set; }

        public static DayOfWeek FirstDayOfWeek { get; set; }

        public static string DeviceNews { get; set; }

        public static ConcurrentDictionary<string, DateTime> LastRfidTimestamps { get; set; }

        public static byte[] AdminPassword { get; set; }

        /// <summary>
        /// The internal setter lets only this assembly assign the device user groups, though any
        /// caller can read them.
        /// </summary>
        public static UserGroup DeviceUserGroup { get; internal set; }

        public static UserGroup OfflineDeviceUserGroup { get; internal set; }

        /// <summary>
        /// This is a public field, not a property, so any code can reassign it directly.
        /// </summary>
        public static List<UserGroupWithTasks> UserGroups;
    }
}
