using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// The start: reads the settings from the INI folder of the home folder (the current
    /// directory), then every few seconds starts a pass for each enabled LogRotation1 target that
    /// is not running, at most MaxThreadCount at once, until Ctrl+C or SIGTERM.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 監視間隔ミリ秒 (c_IntervalMilliSeconds)
        /// </summary>
        private const int c_IntervalMilliSeconds = 3000;
        /// <summary>
        /// Set on Ctrl+C or SIGTERM, so that the waits end at once
        /// </summary>
        private static ManualResetEvent s_StopEvent = new ManualResetEvent(false);

        public static void Main(string[] inArgs)
        {
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, doStop))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, doStop))
            {
                LogWriter logWriter = new LogWriter(Path.Combine(UCSEnvironments.HomeFolderPath, "Log"), "UCSTextLogWatch.log");
                int maxThreadCount = INITextLogWatch.MaxThreadCount;
                INITextLogWatch_File[] targets = INITextLogWatch_File.GetINITextLogWatch();
                while (WorkerThread.IsFinallyMode == false)
                {
                    foreach (INITextLogWatch_File target in targets)
                    {
                        // LogRotation3 has no cache class, so its targets are not watched.
                        if (target.IsEnable == false || target.LogRotation != INITextLogWatch_File.LogRotationCode.LogRotation1 || target.IsRunning) { continue; }
                        // Waiting here for a free slot gives every target its turn, even with more
                        // targets than MaxThreadCount.
                        while (WorkerThread.IsFinallyMode == false && maxThreadCount <= targets.Count(t => t.IsRunning))
                        {
                            s_StopEvent.WaitOne(100);
                        }
                        if (WorkerThread.IsFinallyMode) { break; }
                        new WorkerThread(target, logWriter).Start();
                    }
                    s_StopEvent.WaitOne(c_IntervalMilliSeconds);
                }
                while (targets.Any(t => t.IsRunning))
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static void doStop(PosixSignalContext inContext)
        {
            inContext.Cancel = true;
            WorkerThread.IsFinallyMode = true;
            s_StopEvent.Set();
        }
    }
}
