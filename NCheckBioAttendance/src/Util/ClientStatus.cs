/*
 * Lists client states: licence and settings checks, version, device, task, group and session
 * setup, connection, offline operation, and pending exit or restart.
 */
namespace NCheckBioAttendance.Util
{
    public enum ClientStatus
    {
        NoLicense,
        SettingsNotValidated,
        NoSession,
        VersionCheckPending,
        ServerVersionCompatible,
        ServerVersionIncompatible,
        VersionNotObtained,
        DeviceNotEnabled,
        DeviceEnabled,
        TaskListInitialized,
        TaskInitilizationFailed,
        UserGroupsInitialized,
        UserGroupInitilizationFailed,

        SessionInitialized,
        SesionInitializingFailed,
        Disconnected,
        Connected,
        ExitPending,
        RestartPending,
        InitilizingOfflineOperationFailed,
        OfflineOperationInitialized
    }
}
