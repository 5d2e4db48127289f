using System;
using System.IO;
using System.Linq;
using Module.Utility.Util;
using Xunit;

namespace NCheck.Tests
{
    // The per-module file logger of 004 (NLogger -> NCheckLogger -> log4net) writes its lines to the
    // module's file under the common application data.
    public class UtilityLoggerTests
    {
        [Fact]
        public void ServiceLoggerWritesALineToItsFile()
        {
            NCheckLogger logger = NLogger.GetLogger(ModuleName.Service);
            string message = "logger test " + Guid.NewGuid();

            logger.LogInfoMessage(message);

            Assert.Equal(Path.Combine(NLogger.LogFileLocation(), "ServiceLogger_Log.txt"), logger.LogFileName);
            using (var stream = new FileStream(logger.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                Assert.Contains("INFO", reader.ReadToEnd().Split('\n').Single(line => line.Contains(message)));
            }
        }
    }
}
