/*
 * Runs watch passes through TestHome and reads the results back from the program log and the
 * monitor folder. doErrorHome adds one node condition that makes any message matching ERROR a
 * MinorError. doLastCondition returns the last "Condition Point" code in the log, and doCount
 * counts log lines ending in a given level and code. The tests cover a new file, the condition
 * codes of later passes, retries on a locked file, a failed read done again, and folder selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class WatchTests
    {
        private static TestHome doErrorHome()
        {
            TestHome home = new TestHome();
            home.WriteTable("TBLErrorConditions_Node_TextLog", "FolderPath\tFileName\tMessage\tErrorLevel", "\t\tERROR\tMinorError");
            return home;
        }

        private static string doLastCondition(TestHome inHome) => Regex.Matches(inHome.Log, "Condition Point : (\\w+)").Last().Groups[1].Value;

        /// <summary>
        /// Level and code are tab-separated at line end, with an optional CR before the newline.
        /// </summary>
        private static int doCount(TestHome inHome, string inLevelAndCode) => Regex.Matches(inHome.Log, "\t" + inLevelAndCode + "\r?\n").Count;

        [Fact]
        public void ANewFileIsLoggedWithItsHashAndReadWhole()
        {
            using TestHome home = doErrorHome();
            INITextLogWatch_File target = home.AddTarget();
            home.WriteLog("app.log", "INFO start\nERROR one\nERROR two\n", 1);
            home.Pass(target);
            // A new file logs Information 2000. The file is shorter than 1024 bytes, so its hash
            // covers the whole content.
            Assert.Contains("\tInformation\t2000", home.Log);
            Assert.Contains("File Name : app.log", home.Log);
            Assert.Contains("File Hash : " + Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes("INFO start\nERROR one\nERROR two\n"))), home.Log);
            Assert.Equal(new[] { "ERROR one", "ERROR two" }, home.MonitorMessages);
        }

        [Fact]
        public void LaterPassesReadWhatEachConditionSays()
        {
            using TestHome home = doErrorHome();
            INITextLogWatch_File target = home.AddTarget();
            home.WriteLog("app.log", "ERROR 1\n", 10);
            home.Pass(target);
            // Appending with a later write time gives condition 1B, and only the new line is
            // reported.
            home.WriteLog("app.log", "ERROR 2\n", 11, true);
            home.Pass(target);
            Assert.Equal("1B", doLastCondition(home));
            Assert.Equal(new[] { "ERROR 1", "ERROR 2" }, home.MonitorMessages);

            home.WriteLog("app.log", "INFO rewritten\nERROR 3\n", 12);
            home.Pass(target);
            // Different content with a newer write time, not an append, gives 1C.
            Assert.Equal("1C", doLastCondition(home));
            home.Pass(target);
            // An unchanged file gives 1Z, and one more unchanged pass adds nothing to the log.
            Assert.Equal("1Z", doLastCondition(home));
            string log = home.Log;
            home.Pass(target);
            Assert.Equal(log, home.Log);
            Assert.Equal(new[] { "ERROR 1", "ERROR 2", "ERROR 3" }, home.MonitorMessages);

            // A file shorter than before (8 bytes against 23) with a newer time gives 1D.
            home.WriteLog("app.log", "ERROR 4\n", 13);
            home.Pass(target);
            Assert.Equal("1D", doLastCondition(home));
            // With ReadSmallSizeUpdateFuture2 off, another shorter file gives 1E.
            target.ReadSmallSizeUpdateFuture2 = false;
            home.WriteLog("app.log", "ERR 5\n", 14);
            home.Pass(target);
            Assert.Equal("1E", doLastCondition(home));
            // Same size as the previous content (6 bytes) gives 1F, and again 1H. With
            // ReadSameSizeUpdateFuture2 on, the same case gives 1G.
            home.WriteLog("app.log", "ERROR\n", 15);
            home.Pass(target);
            Assert.Equal("1F", doLastCondition(home));
            home.WriteLog("app.log", "ERROR\n", 16);
            home.Pass(target);
            Assert.Equal("1H", doLastCondition(home));
            target.ReadSameSizeUpdateFuture2 = true;
            home.WriteLog("app.log", "ERROR\n", 17);
            home.Pass(target);
            Assert.Equal("1G", doLastCondition(home));
            // A write time older than the last one seen gives 1A. The final messages hold two bare
            // ERROR lines from the last four passes.
            home.WriteLog("app.log", "ERROR\n", 1);
            home.Pass(target);
            Assert.Equal("1A", doLastCondition(home));
            Assert.Equal(new[] { "ERROR", "ERROR", "ERROR 1", "ERROR 2", "ERROR 3", "ERROR 4" }, home.MonitorMessages);
        }

        [Fact]
        public void AFileThatCannotBeOpenedIsRetriedThenAnErrorThenAWarningWithinTheInterval()
        {
            using TestHome home = doErrorHome();
            INITextLogWatch_File target = home.AddTarget("RetryCount=2", "RetryIntervalMilliSeconds=1", "ErrorIntervalMinutes=10");
            string filePath = home.WriteLog("app.log", "ERROR held\n", 1);
            // FileShare.None blocks the watcher from opening the file during the pass.
            using (new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                home.Pass(target);
            }
            // Two retries in one pass give four 4000 warnings, one 4020 error and one 4010
            // warning, and no monitor file.
            Assert.Equal((4, 1, 1), (doCount(home, "Warning\t4000"), doCount(home, "Error\t4020"), doCount(home, "Warning\t4010")));
            Assert.Empty(home.MonitorFiles);
        }

        [Fact]
        public void AReadThatFailedIsDoneAgainFromTheLastSnapshotReadOnceTheLockEnds()
        {
            using TestHome home = doErrorHome();
            INITextLogWatch_File target = home.AddTarget("RetryCount=0", "ErrorIntervalMinutes=10");
            string filePath = home.WriteLog("app.log", "ERROR held\n", 1);
            using (new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                home.Pass(target);
            }
            // After the lock ends, the next pass reads the file and reports the held line.
            home.Pass(target);
            Assert.Equal(new[] { "ERROR held" }, home.MonitorMessages);

            home.WriteLog("app.log", "ERROR appended\n", 2, true);
            using (new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                home.Pass(target);
                home.Pass(target);
            }
            // Across the two locked passes there are two 4020 errors and six 4010 warnings in all,
            // within the 10-minute interval.
            Assert.Equal((2, 6), (doCount(home, "Error\t4020"), doCount(home, "Warning\t4010")));
            home.Pass(target);
            // Once the lock ends, the pass gives 1B, and by the following pass the appended line
            // has been reported.
            Assert.Equal("1B", doLastCondition(home));
            home.Pass(target);
            Assert.Equal(new[] { "ERROR appended", "ERROR held" }, home.MonitorMessages);
        }

        [Fact]
        public void TheTargetFolderAndItsSubfoldersAreWatchedAsTheSettingsSay()
        {
            using TestHome home = new TestHome();
            // The top folder is skipped, and subfolders are followed recursively only when their
            // names start with app. So app1/a.log and app1/app2/b.log are watched, while
            // app1/other and other are not.
            INITextLogWatch_File target = home.AddTarget("FileNamePattern=\\.log$", "IsWatchTargetFolder=False", "IsWatchSubFolder=True", "IsWatchRecursiveSubFolder=True", "SubFolderNamePattern=^app");
            foreach (string path in new[] { "top.log", "app1/a.log", "app1/a.txt", "app1/app2/b.log", "app1/other/c.log", "other/d.log" })
            {
                home.WriteLog(path, "x\n", 1);
            }
            home.Pass(target);
            Assert.Equal(new[] { "a.log", "b.log" }, target.WatchCaches.Select(c => c.FileName).OrderBy(n => n));
            target.IsWatchRecursiveSubFolder = false;
            target.IsWatchTargetFolder = true;
            home.Pass(target);
            // Non-recursive with the top folder on gives top.log before a.log, in WatchCaches
            // order without sorting.
            Assert.Equal(new[] { "top.log", "a.log" }, target.WatchCaches.Select(c => c.FileName));
        }
    }
}
