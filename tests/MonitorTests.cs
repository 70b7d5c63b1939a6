/*
 * Checks how error conditions turn log lines into monitor files. One test runs a full watch pass
 * against node and owner condition tables and an exceptions table. The other calls
 * CheckTextLogMonitorStatus directly with a one-row table, to show how each
 * FolderPathMatchVersionCode compares the FolderPath cell with the line's folder. The result is
 * MinorError when the row matches and Normal otherwise.
 */
using System;
using System.Data;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class MonitorTests
    {
        [Fact]
        public void ErrorLinesNotInterceptedBecomeMonitorFilesAndNodeRowsWinOverOwnerRows()
        {
            using TestHome home = new TestHome();
            // Tables are tab-separated files with a header row. Empty FolderPath and FileName
            // cells leave those columns unconstrained in these rows.
            home.WriteTable("TBLErrorConditions_Node_TextLog", "FolderPath\tFileName\tMessage\tErrorLevel", "\t\tquiet\tNormal", "\tapp\\.log\t^ERROR\tMinorError");
            home.WriteTable("TBLErrorConditions_Owner_TextLog", "FolderPath\tFileName\tMessage\tErrorLevel", "\t\tquiet\tMinorError", "\t\tWARN\tMinorError");
            home.WriteTable("TBLErrorExcepts_Node_TextLog", "FolderPath\tFileName\tMessage", "\t\tIGNORE");
            INITextLogWatch_File target = home.AddTarget("FileDescription=Orders service");
            // Expected outcome: "ERROR disk full" is reported through the node ^ERROR row. "ERROR
            // IGNORE me" is dropped by the exceptions table. "ERROR quiet" stays unreported
            // because the node row gives it Normal, even though the owner row says MinorError.
            // "WARN low" is reported through the owner row.
            home.WriteLog("app.log", "INFO ok\nERROR disk full\nERROR IGNORE me\nERROR quiet\nWARN low\n", 1);
            home.Pass(target);

            Assert.Equal(new[] { "ERROR disk full", "WARN low" }, home.MonitorMessages);
            string[] monitorFile = Array.Find(home.MonitorFiles, f => Array.IndexOf(f, "Message=ERROR disk full") >= 0);
            Assert.Contains("FolderPath=" + home.LogsFolderPath, monitorFile);
            Assert.Contains("FileName=app.log", monitorFile);
            Assert.Contains("FileDescription=Orders service", monitorFile);
            // OccurredTime is written as yyyy/MM/dd HH:mm:ss with three digits of milliseconds.
            Assert.Matches(@"^OccurredTime=\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3}$", Array.Find(monitorFile, l => l.StartsWith("OccurredTime=")));
        }

        /// <summary>
        /// Builds one condition row with the given FolderPath cell, empty FileName and Message
        /// cells, and MinorError. It checks the row against a line from /srv/Logs/App/app.log, with
        /// an empty exceptions table.
        /// </summary>
        private static ErrorLevelTypeCode doCheck(FolderPathMatchVersionCode inVersion, string inFolderPathCell)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "FolderPath", "FileName", "Message", "ErrorLevel" }) { table.Columns.Add(column); }
            table.Rows.Add(inFolderPathCell, "", "", "MinorError");
            MNTTextLog line = new MNTTextLog(WatcherTypeCode.Watcher_TextLog, "/srv/Logs/App", "app.log", "", "ERROR x", true, UTCDateTime.NowDateTime);
            return ErrorCondition_TextLog.CheckTextLogMonitorStatus(inVersion, table, new DataTable(), line.OccurredTime, line);
        }

        [Fact]
        public void FolderPathIsMatchedAsTheVersionSays()
        {
            // Lets the %WTC_TEST_ROOT% cells below expand to /srv.
            Environment.SetEnvironmentVariable("WTC_TEST_ROOT", "/srv");
            // v010500 compares the literal path without case, so the all-caps path matches and the
            // %...% cell does not.
            Assert.Equal(ErrorLevelTypeCode.MinorError, doCheck(FolderPathMatchVersionCode.v010500, "/SRV/logs/app"));
            Assert.Equal(ErrorLevelTypeCode.Normal, doCheck(FolderPathMatchVersionCode.v010500, "%WTC_TEST_ROOT%/Logs/App"));
            // v010600 expands variables and compares without case, but the whole path must match,
            // so the prefix /srv/Logs gives Normal.
            Assert.Equal(ErrorLevelTypeCode.MinorError, doCheck(FolderPathMatchVersionCode.v010600, "%WTC_TEST_ROOT%/LOGS/app"));
            Assert.Equal(ErrorLevelTypeCode.Normal, doCheck(FolderPathMatchVersionCode.v010600, "/srv/Logs"));
            // v010700 expands variables and treats the cell as a case-insensitive regular
            // expression.
            Assert.Equal(ErrorLevelTypeCode.MinorError, doCheck(FolderPathMatchVersionCode.v010700, "^%WTC_TEST_ROOT%/logs/a.p$"));
            Assert.Equal(ErrorLevelTypeCode.Normal, doCheck(FolderPathMatchVersionCode.v010700, "^/srv/other"));
        }
    }
}
