using NCheck.Core.Util;
using Xunit;

namespace NCheck.Tests
{
    // The licence checks the programs make when they start (001 BaseWindow, 006 App, 007 NCheckService, 008 tray)
    // go through 002's LicenseUtil into the native LocalMatcher library, whose stand-in is built from source here
    // and always refuses.
    public class CoreLicenseUtilTests
    {
        [Fact]
        public void LicencesAreRefusedAndNotActivated()
        {
            // 007 NCheckService.ObtainLicenses: a non-zero result is NoLicense.
            Assert.NotEqual(0, LicenseUtil.ObtainClientLicenses(0));
            // 001 BaseWindow: not obtained, and IsClientActivated non-zero starts the activation tool.
            Assert.NotEqual(0, LicenseUtil.IsClientActivated(0));
            // 008 tray ObtainServerLicense: only 0 counts as obtained.
            Assert.NotEqual(0, LicenseUtil.ObtainServerLicenses(1));
            Assert.NotEqual(0, LicenseUtil.IsServerActivated(1));
            LicenseUtil.ReleaseClient();
            LicenseUtil.ReleaseServer();
        }
    }
}
