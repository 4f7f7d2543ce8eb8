/*
 * Tests the .NET log wrapper and the trace functions through the files they write. A log must be
 * initialized and opened before LogMessage writes a line; calls on an unopened log return an error
 * code, while invalid arguments throw. Dispose closes an open log. Trace lines carry an optional
 * time stamp, a level word with a number, and the calling class and method.
 */
using System;
using System.IO;
using System.Linq;
using Raldafen.SafeGuard.SGM_LogDotNet;
using Raldafen.SafeGuard.SGMTrace;
using Xunit;

namespace Tests.SGM_LogDotNet
{
    [Collection("SGM log")]
    public class SGM_LogDotNetTests
    {
        [Fact]
        public void LogMessage_WritesEventWithItsArgumentsToTheLogFile()
        {
            string logFile = Path.GetTempFileName();
            // Process-wide, which is why this class shares the "SGM log" collection.
            Environment.SetEnvironmentVariable("SGM_LOG_FILE", logFile);
            var log = new Raldafen.SafeGuard.SGM_LogDotNet.SGM_LogDotNet();
            // 0 is the success code for each call here.
            Assert.Equal(0u, log.InitializeLog());
            Assert.Equal(0u, log.OpenLog());

            Assert.Equal(0u, log.LogMessage(4711, "OutlookPlugin", "alice@example.com", 3, null));
            Assert.Equal(0u, log.CloseLog());
            log.UnInitializeLog();

            string line = File.ReadAllLines(logFile).Single();
            // Event id, a number, the application name, then each argument in an ARG element; the
            // null argument gives an empty one.
            Assert.Matches(@"^4711\t\d+\tOutlookPlugin\t<DataRoot><ARG>alice@example.com</ARG><ARG>3</ARG><ARG></ARG></DataRoot>$", line);
        }

        [Fact]
        public void LogMessage_RejectsUnopenedLogAndInvalidArguments_AndDisposeClosesTheLog()
        {
            var log = new Raldafen.SafeGuard.SGM_LogDotNet.SGM_LogDotNet();
            // The same code comes back from CloseLog on a log that is no longer open.
            Assert.Equal(30081u, log.LogMessage(1, "App", "x"));

            log.OpenLog();
            // Event id 0 and an empty or null application name throw.
            Assert.Throws<Exception>(() => log.LogMessage(0, "App"));
            Assert.Throws<Exception>(() => log.LogMessage(1, ""));
            Assert.Throws<Exception>(() => log.LogMessage(1, null));
            log.CloseLog();
            Assert.Equal(30081u, log.CloseLog());

            using (log)
            {
                log.OpenLog();
            }
            // The using block disposed the open log, so there is nothing left to close.
            Assert.Equal(30081u, log.CloseLog());
        }

        [Fact]
        public void SGMTrace_WritesLevelTimeStampCallerAndText()
        {
            string traceFile = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SGMTRACE_FILE", traceFile);
            SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "with stamp");
            SGMTrace.SGMNoticeMsg(SGMTrace.SGMTRACEDEBUG, 0, "without stamp");
            // Cleared so trace calls made later in this process do not write to this file.
            Environment.SetEnvironmentVariable("SGMTRACE_FILE", null);

            string[] lines = File.ReadAllLines(traceFile);
            // SGMTM_TIMESTAMP adds the date and time with milliseconds before the level.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} TRACE \[60\] SGM_LogDotNetTests\.SGMTrace_WritesLevelTimeStampCallerAndText: with stamp$", lines[0]);
            Assert.Equal("NOTICE [10] SGM_LogDotNetTests.SGMTrace_WritesLevelTimeStampCallerAndText: without stamp", lines[1]);
        }
    }
}
