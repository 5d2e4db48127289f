using System;

namespace Module.Utility
{
    /// <summary>
    /// This Enum is for Listview Selection to give option in report parameter.
    /// if you have more listview usercontrol add in this
    /// </summary>
    public enum ListViewType : int
    {
        #region User
        /// <summary>
        /// In Case of user management first options to selecet users of group
        /// </summary>
        UsersFromGroup,
        /// <summary>
        /// In cas of User selection, Multi selection of users
        /// </summary>
        Users,
        /// <summary>
        /// Only One user group selection
        /// </summary>
        UserGroups,
        #endregion
        /// <summary>
        /// For Reports
        /// </summary>
        Devices,
        /// <summary>
        /// For Reports
        /// </summary>
        Policies,
        /// <summary>
        /// For Reports
        /// </summary>
        Logs,
        /// <summary>
        /// For Reports
        /// </summary>
        ErrorLog,

        #region Report Parameters
        /// <summary>
        /// For Reports
        /// </summary>
        UserLastEventCycleView,
        /// <summary>
        /// For Reports
        /// </summary>
        CustomUser,
        /// <summary>
        /// For Reports
        /// </summary>
        RawEventReportPerUser,
        /// <summary>
        /// For Reports
        /// </summary>
        RawEventReportForAll,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewDailyPerUser,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewDailyAll,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewWeeklyAll,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewWeeklyPerUser,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewMonthlyAll,
        /// <summary>
        /// For Reports
        /// </summary>
        UserWorkingDetailsViewMonthlyPerUser,
        #endregion

        Device
    }
}
