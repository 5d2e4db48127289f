// Stand-in for the vendor SDK's licensing (namespace Neurotec.Licensing): only the members the
// project calls. It always refuses: no licence is ever obtained, activated or added, whatever the
// input, no dongle is ever found, and the licensing service is not installed.
using System;

namespace Neurotec.Licensing
{
    public enum NLicenseType
    {
        Development,
        FloatingAppServer,
        FullTimeEmployee
    }

    public static class NLicense
    {
        internal const string Refused = "Licensing is not available: the stand-in for the vendor SDK never obtains, activates or adds a licence.";

        public static string GenerateId(string serialNumber)
        {
            throw new NotSupportedException(Refused);
        }

        public static string ActivateOnline(string id)
        {
            throw new NotSupportedException(Refused);
        }

        public static void Add(string licence)
        {
            throw new NotSupportedException(Refused);
        }
    }

    public static class NLicenseManager
    {
        /// <summary>No dongle is found.</summary>
        public static NLicManDongle FindFirstDongle()
        {
            return null;
        }

        public static NLicManDongle FindNextDongle()
        {
            return null;
        }

        public static uint[] GetProductIds()
        {
            return new uint[0];
        }

        public static bool IsLicenseTypeSupported(uint productId, NLicenseType licenseType)
        {
            return false;
        }

        public static string GetLongProductName(uint productId, NLicenseType licenseType)
        {
            throw new NotSupportedException(NLicense.Refused);
        }
    }

    /// <summary>A licence dongle; none is ever found.</summary>
    public sealed class NLicManDongle : IDisposable
    {
        private NLicManDongle()
        {
        }

        public int DistributorId { get; private set; }

        public object[] GetLicenses()
        {
            return new object[0];
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The licensing service, which is not installed here: every call throws, as the
    /// callers expect of a missing service.</summary>
    public static class NLicensingService
    {
        private const string NotInstalled = "The licensing service is not installed: the stand-in for the vendor SDK has none.";

        public static bool IsTrial()
        {
            throw new NotSupportedException(NotInstalled);
        }

        public static string GetBinPath()
        {
            throw new NotSupportedException(NotInstalled);
        }

        public static string GetStatus()
        {
            throw new NotSupportedException(NotInstalled);
        }
    }
}
