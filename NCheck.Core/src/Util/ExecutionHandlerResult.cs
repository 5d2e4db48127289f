/*
 * Declares two enums with explicitly numbered members: one names an action to carry out, the other
 * the outcome of carrying it out.
 */
namespace NCheck.Core.Util
{
    /// <summary>
    /// Zero is StopServer, so an unassigned ExecutionFlag defaults to it.
    /// </summary>
    public enum ExecutionFlag
    {
        StopServer = 0,
        StartServer = 1,
        ActivateClient = 2,
        StartServerWithCPWizard = 3,
        GenerateKey = 4,
        GenerateKeyAndStartServer = 5,
        ApplyLicenseFromLocation = 6,
        RestartService = 7,
        Dummy = 8,
        ActivateServer =9,
        ResetNetwork = 10,
        OnPremiseLicensePlugin = 11,
        ConfigService = 12,
        ActivateLicenses = 13,
        ActivateLicensesAndRunSupervisor = 14,
        Activate = 15,
        Init = 16,
        None_license_already_running = 17,
        InstallUserService = 18,
        RemoveUserService = 19,
        AddRemoveRetry = 20
    }

    /// <summary>
    /// Success is zero, the enum's default value, so an unset result reads as Success.
    /// </summary>
    public enum ExecutionResultFlag
    {
        Success = 0,
        LicenseCheckFaild = 1,
        Unknown = 2,
        Cancelled = 3,
        FileMissingFailure = 4
    }
}
