namespace NCheck.Infastructure.Proxies
{
    /// <summary>
    /// The Authorization header parts that some proxy files read under their own names; every one of them
    /// builds the same Basic header the other files write out ("Authorization", "Basic {0}", "{0}:{1}").
    /// </summary>
    public partial class AdministratorHostProxy
    {
        private const string HEADER_AUTHORIZATION = "Authorization";
        private const string AUTH_SCHEME = "Basic";
    }

    internal static class NCheckMessageHeaders
    {
        public const string NCheckAuthKey = "Authorization";
        public const string NCheckAuthValue = "Basic {0}";
        public const string NCheckAuthCredentialsFormat = "{0}:{1}";
    }

    internal static class Values
    {
        public const string HTTP_AUTHORIZATION = "Authorization";
    }
}
