namespace NCheck.Infastructure.Service
{
    // The log texts and constant names the service files read.

    internal static class Local
    {
        /// <summary>
        /// None of these log texts in Local, NCheckOperationMessages, StringResources or SR take
        /// format arguments, so they are logged as they stand.
        /// </summary>
        public const string ErrorWhileExecutingCommand = "Error while executing the command";
    }

    internal static class NCheckOperationMessages
    {
        public const string ExceptionOccurred = "An exception occurred";
    }

    internal static class StringResources
    {
        public const string ServerSelfEnroll = "Error in the server self enroll";
    }

    /// <summary>
    /// The nested class makes the text reachable as SR.NCheckService.serviceCall_getTask.
    /// </summary>
    internal static class SR
    {
        internal static class NCheckService
        {
            public const string serviceCall_getTask = "Error in the service call getting the tasks";
        }
    }

    internal static class AdminServiceConstants
    {
        /// <summary>The user name the server's own agent calls in with (see NCheckRestAPI.ResetCredentials).</summary>
        public const string ROLE_SERVER = "service";
    }

    internal static class NCheckTraceLogMessages
    {
        /// <summary>
        /// In every PutPeripheral format string {0} is the device and {1} the peripheral. Callers
        /// pass the device first even where the text names the peripheral first.
        /// </summary>
        public const string CALL_PUTPERIPHERAL = "PutPeripheral called: device {0}, peripheral {1}";
        public const string CALL_PUTPERIPHERAL_UPDATE = "PutPeripheral updates peripheral {1} of device {0}";
        public const string CALL_PUTPERIPHERAL_ADD = "PutPeripheral adds peripheral {1} to device {0}";
        public const string CALL_PUTPERIPHERAL_ADD_SUCCESFULL = "PutPeripheral added peripheral {1} to device {0}";
        public const string CALL_PUTPERIPHERAL_NODEVICE = "PutPeripheral: device {0} not found";
    }

    /// <summary>
    /// None of these error texts take format arguments.
    /// </summary>
    internal static class NCheckErrorMessage
    {
        public const string ADMINSERVICE_PUT_PERIPHERAL = "Error while putting the peripheral";
        public const string ADMINSERVICE_REMOVE_PERIPH = "Error while removing the peripheral";
        public const string ADMINSERVICE_PUT_PAIR_PERIPH = "Error while pairing the peripheral";
        public const string ADMINSERVICE_GET_PAIR_PERIPH = "Error while getting the paired peripheral";
        public const string ADMINSERVICE_REMOVE_PAIR_PERIPH = "Error while removing the paired peripheral";
        public const string ADMINSERVICE_GET_PERIPH = "Error while getting the peripheral";
        public const string ADMINSERVICE_GET_PERIPH_BY_ID = "Error while getting the peripheral by id";
        public const string ADMINSERVICE_PUT_MEDIA_FORMAT = "Error while putting the media format";
        public const string ADMINSERVICE_GET_MEDIA_FORMAT = "Error while getting the media format";
        public const string ADMINSERVICE_GET_DEVICE_RANGE = "Error while getting the device range";
        public const string ADMINSERVICE_GET_DEVICE_COUNT = "Error while getting the device count";
        public const string ADMINSERVICE_ATTACH_USERGROUP = "Error while attaching the user group";
        public const string ADMINSERVICE_DETach_USERGROUP = "Error while detaching the user group";
        public const string ADMINSERVICE_GET_ATT_USERGROUP = "Error while getting the attached user groups";
        public const string ADMINSERVICE_GET_CUSTTODEV_CUSTFIELDS = "Error while getting the device custom fields";
        public const string ADMINSERVICE_DEL_ALL_DEVICE = "Error while deleting all devices";
        public const string ADMINSERVICE_PUT_ERRMODALITY = "Error while putting the error modality";
        public const string ADMINSERVICE_DEL_ERRMODALITY = "Error while deleting the error modality";
        public const string ADMINSERVICE_GET_ERRMODALITY = "Error while getting the error modality";
    }

    /// <summary>Shared with the web hosting service, which keeps its own members in its own part.</summary>
    public static partial class NCheckConstants
    {
        public const string NCHECK_EXECUTIONMODEKEY = "ExecutionMode";
        /// <summary>
        /// This is the standard WCF configuration section path under which the service entries are
        /// declared.
        /// </summary>
        public const string NCHECKSERVICE_SECTION_KEY = "system.serviceModel/services";
        public const string NCHECK_DEFAULT_API_END = "IWebHostingService";
        /// <summary>
        /// The default page path has no leading slash.
        /// </summary>
        public const string NCHECK_DEFAULT_API_PATH = "index";
    }
}

namespace NCheck.Infastructure.Shared
{
    internal static class Constants
    {
        /// <summary>
        /// This is the text written where a value does not apply.
        /// </summary>
        public const string None = "N/A";
    }
}
