/*
 * Holds shared key names and numeric settings for report and configuration views as public static
 * fields. Each string field's value equals its own name, and since none is readonly or const, any
 * code can reassign them at runtime.
 */
namespace Module.Utility.Util
{
    public class MetaData
    {
        #region View Related Metadata

        #region Report Module

        public static string TaskStatus = "TaskStatus";

        public static string EventList = "EventList";

        public static string Enabled = "Enabled";

        public static string IsTargetMonth = "IsTargetMonth";

        public static string Date = "Date";

        public static string IsToday = "IsToday";

        public static string IsEvent = "IsEvent";

        public static string IsErrorEvent = "IsErrorEvent";

        public static string PdfExportFolder = "PdfExportFolder";

        public static string SelectedTask = "SelectedTask";

        public static string TaskInstance = "TaskInstance";

        public static string SqlProvider = "SqlProvider";

        public static string AccessProvider = "AccessProvider";

        public static int RecordsPerPage = 50;

        #endregion

        #region Config Module

        public static string ServiceConfigFile = "ServiceConfigFile";

        /// <summary>
        /// TimerInterval starts at 1 and MessageDisplayTimeInterval at 3000; this class sets only
        /// the numbers, and their units depend on the code that reads them.
        /// </summary>
        public static int TimerInterval = 1;

        public static int MessageDisplayTimeInterval = 3000;

        public static int GridRowsPerPage = 50;

        public static int UserRowsPerPage = 150;

        public static int NoOfErrorModalitiesToSelect=10;

        #endregion
        #endregion
    }
}
