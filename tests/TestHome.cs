using System;
using System.IO;
using System.Linq;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Watch;
using Xunit;

// The program keeps its home folder and shutdown flag in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorrevia.com.UCS.Tests
{
    /// <summary>
    /// A home folder of its own for a test (INI/, Log/, Monitor/), with a folder of logs to watch.
    /// </summary>
    public sealed class TestHome : IDisposable
    {
        public string HomeFolderPath { get; } = Path.Combine(Path.GetTempPath(), "wtc-test-" + Guid.NewGuid().ToString("N"));
        public string INIFolderPath => Path.Combine(HomeFolderPath, "INI");
        public string LogsFolderPath => Path.Combine(HomeFolderPath, "logs");
        public LogWriter LogWriter { get; }

        public TestHome()
        {
            Directory.CreateDirectory(INIFolderPath);
            Directory.CreateDirectory(LogsFolderPath);
            UCSEnvironments.HomeFolderPath = HomeFolderPath;
            WorkerThread.IsFinallyMode = false;
            LogWriter = new LogWriter(Path.Combine(HomeFolderPath, "Log"), "UCSTextLogWatch.log");
        }

        /// <summary>A watch-target file on the logs folder, with the keys given, loaded.</summary>
        public INITextLogWatch_File AddTarget(params string[] inLines)
        {
            string fileName = INITextLogWatch_File.GetNewFileName();
            File.WriteAllLines(Path.Combine(INIFolderPath, fileName), new[] { "FolderPath=" + LogsFolderPath, "LineDelimiterType=LF" }.Concat(inLines));
            return new INITextLogWatch_File(fileName);
        }

        public void WriteTable(string inTableName, params string[] inLines)
        {
            File.WriteAllLines(Path.Combine(INIFolderPath, inTableName + ".txt"), inLines);
        }

        /// <summary>Writes a watched file and gives it a write time inSecond seconds into 2026.</summary>
        public string WriteLog(string inRelativePath, string inText, int inSecond, bool inAppend = false)
        {
            string filePath = Path.Combine(LogsFolderPath, inRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            if (inAppend) { File.AppendAllText(filePath, inText); } else { File.WriteAllText(filePath, inText); }
            File.SetLastWriteTimeUtc(filePath, new DateTime(2026, 1, 1, 0, 0, inSecond, DateTimeKind.Utc));
            return filePath;
        }

        /// <summary>One watch pass of the target, as the start runs it, waited for.</summary>
        public void Pass(INITextLogWatch_File inTarget)
        {
            new WorkerThread(inTarget, LogWriter).Start();
            while (inTarget.IsRunning) { Thread.Sleep(5); }
        }

        public string Log
        {
            get
            {
                string filePath = Path.Combine(HomeFolderPath, "Log", "UCSTextLogWatch.log");
                return File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
            }
        }

        /// <summary>The Key=Value lines of each monitor file.</summary>
        public string[][] MonitorFiles
        {
            get
            {
                string folderPath = Path.Combine(HomeFolderPath, "Monitor");
                if (!Directory.Exists(folderPath)) { return new string[0][]; }
                return Directory.GetFiles(folderPath).Select(File.ReadAllLines).ToArray();
            }
        }

        /// <summary>The Message of each monitor file, sorted.</summary>
        public string[] MonitorMessages => MonitorFiles.Select(f => f.Single(l => l.StartsWith("Message=")).Substring(8)).OrderBy(m => m, StringComparer.Ordinal).ToArray();

        public void Dispose()
        {
            WorkerThread.IsFinallyMode = false;
            Directory.Delete(HomeFolderPath, true);
        }
    }
}
