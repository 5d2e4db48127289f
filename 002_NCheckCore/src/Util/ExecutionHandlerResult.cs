namespace NCheck.Core.Util
{
    /// <summary>
    /// Values are explicit because callers may store or pass them as integers; renumbering would
    /// change their meaning.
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
        ActivateServer =9
    }

    /// <summary>
    /// Zero is Success, so a default-initialised value reads as success.
    /// </summary>
    public enum ExecutionResultFlag
    {
        Success = 0,
        LicenseCheckFaild = 1,
        Unknown = 2,
        Cancelled = 3
    }
}
