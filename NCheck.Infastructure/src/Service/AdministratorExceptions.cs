using System;

namespace NCheck.Infastructure.Service
{
    // The exception types LocalAdministratorService.RepositoryConfiguration throws and lists.

    public enum AdministratorExceptions
    {
        GeneralException,
        DatabaseException
    }

    public static class NCheckCodes
    {
        public static class General
        {
            public const string NCHECK_ADMIN_SERVICE_CSCTR = "NCHECK_ADMIN_SERVICE_CSCTR";
        }
    }

    public class NCheckException : Exception
    {
        public NCheckException() { }

        public NCheckException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class NCheckServiceException : NCheckException
    {
        /// <summary>
        /// The message is the kind followed by the code, e.g. "DatabaseException
        /// (NCHECK_ADMIN_SERVICE_CSCTR)". A null code gives "DatabaseException ()".
        /// </summary>
        public NCheckServiceException(AdministratorExceptions kind, string code, Exception innerException)
            : base(string.Format("{0} ({1})", kind, code), innerException)
        {
            Kind = kind;
            Code = code;
        }

        /// <summary>
        /// The private setters keep Kind and Code fixed once the exception is built.
        /// </summary>
        public AdministratorExceptions Kind { get; private set; }

        public string Code { get; private set; }
    }
}
