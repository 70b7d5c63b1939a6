/*
 * Starts the built program as a child process in a test home with three targets, one of them
 * disabled. It waits for a monitor file, sends SIGTERM, and expects exit code 0 with only the
 * enabled plain target's error reported.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TheStartWatchesEnabledTargetsUntilSIGTERM()
        {
            using TestHome home = new TestHome();
            home.AddTarget("FileNamePattern=^on\\.log$");
            home.AddTarget("FileNamePattern=^off\\.log$", "IsEnable=False");
            // Enabled, but the expected messages show no monitor file from rotated.log before the
            // shutdown.
            home.AddTarget("FileNamePattern=^rotated\\.log$", "LogRotation=300");
            home.WriteTable("TBLErrorConditions_Node_TextLog", "FolderPath\tFileName\tMessage\tErrorLevel", "\t\tERROR\tMinorError");
            foreach (string fileName in new[] { "on.log", "off.log", "rotated.log" }) { home.WriteLog(fileName, "ERROR in " + fileName + "\n", 1); }

            using Process program = Process.Start(new ProcessStartInfo("dotnet", typeof(WorkerThread).Assembly.Location) { WorkingDirectory = home.HomeFolderPath });
            // Polls up to 300 times at 100 ms, about 30 s, for the first monitor file, then gives
            // other targets 500 ms more.
            for (int i = 0; i < 300 && home.MonitorFiles.Length == 0; i++) { Thread.Sleep(100); }
            Thread.Sleep(500);
            // Uses the Unix kill command to send SIGTERM.
            Process.Start("kill", "-TERM " + program.Id).WaitForExit();
            Assert.True(program.WaitForExit(30000));
            Assert.Equal(0, program.ExitCode);
            Assert.Equal(new[] { "ERROR in on.log" }, home.MonitorMessages);
            // The disabled target's file name must never appear in the program log.
            Assert.DoesNotContain("off.log", home.Log);
        }
    }
}
