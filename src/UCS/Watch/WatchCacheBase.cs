/*
 * Captures a snapshot of one watched text file when constructed: its path, whether it exists, its
 * size and its last write time. Subclasses get two guarded file operations: hashing a leading
 * prefix of the file, and reading its text from an offset into monitor records. Both operations
 * share one retry loop and a per-path alert throttle kept in the watch configuration's
 * NextAlertTimeDictionary, so failures that outlast all retries log at most one error per
 * ErrorIntervalMinutes and only warnings in between. Subclasses choose what to read by
 * implementing NewCache for a first sighting and MatchCache to compare against the previous
 * snapshot of the same file, and every loop stops early once WorkerThread.IsFinallyMode is set.
 */
using System;
using System.IO;
using System.Text;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    public abstract class WatchCacheBase
    {
        /// <summary>
        /// Supplies the configuration, the log writer and the shutdown flag used by every method;
        /// it must be set before the constructor reads the encoding and the delimiter from it.
        /// </summary>
        public WorkerThread WorkerThread
        {
            get;
            private set;
        }

        private string m_FilePath = null;
        /// <summary>
        /// Setting the path also derives FolderPath and FileName, which the hashing and reading
        /// methods use in place of the full path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
            private set
            {
                m_FilePath = value;
                m_FolderPath = System.IO.Path.GetDirectoryName(FilePath);
                m_FileName = System.IO.Path.GetFileName(FilePath);
            }
        }
        private string m_FolderPath = null;
        public string FolderPath
        {
            get
            {
                return m_FolderPath;
            }
        }
        private string m_FileName = null;
        public string FileName
        {
            get
            {
                return m_FileName;
            }
        }
        public bool FileFound
        {
            get;
            protected set;
        }
        /// <summary>
        /// Always the negation of FileFound.
        /// </summary>
        public bool FileNotFound
        {
            get
            {
                if (FileFound) { return false; }
                return true;
            }
        }
        /// <summary>
        /// Zero when the file was missing at construction; subclasses pass it as the read size and
        /// use the previous snapshot's value as the append offset.
        /// </summary>
        public long FileSize
        {
            get;
            protected set;
        }
        /// <summary>
        /// Null when the file was missing, so anything formatting it must check FileFound first.
        /// </summary>
        public UTCDateTime LastWriteTime
        {
            get;
            private set;
        }
        /// <summary>
        /// Raw UTC tick count of the last write, or 0 for a missing file; subclasses compare it
        /// numerically between snapshots to see whether the write time moved forward or backward.
        /// </summary>
        public long LastUpdatedTime_Ticks
        {
            get;
            protected set;
        }

        /// <summary>
        /// Resolved once in the constructor and handed to every BinaryTextReader that this instance
        /// opens.
        /// </summary>
        private System.Text.Encoding m_DefaultEncoding = null;
        private LineDelimiterTypeCode m_LineDelimiterType = LineDelimiterTypeCode.NOCODE;

        public WatchCacheBase(WorkerThread inWorkerThread, FileInfo inFileInfo)
        {
            // Assigned first because doGetDefaultEncoding and the delimiter lookup below both read
            // WorkerThread.INITextLogWatch_File.
            this.WorkerThread = inWorkerThread;

            FilePath = inFileInfo.FullName;
            m_DefaultEncoding = doGetDefaultEncoding();
            m_LineDelimiterType = this.WorkerThread.INITextLogWatch_File.LineDelimiterType;

            // A missing file yields zero size and ticks and a null LastWriteTime.
            if (inFileInfo.Exists)
            {
                FileFound = true;
                FileSize = inFileInfo.Length;
                LastWriteTime = new UTCDateTime(inFileInfo.LastWriteTimeUtc);
                LastUpdatedTime_Ticks = inFileInfo.LastWriteTimeUtc.Ticks;
            }
            else
            {
                FileFound = false;
                FileSize = 0;
                LastWriteTime = null;
                LastUpdatedTime_Ticks = 0;
            }
        }

        /// <summary>
        /// Maps the configured TextEncodeType to an Encoding; any value not listed here falls back
        /// to Encoding.Default.
        /// </summary>
        private System.Text.Encoding doGetDefaultEncoding()
        {
            if (this.WorkerThread.INITextLogWatch_File.TextEncodeType == INITextLogWatch_File.TextEncodeTypeCode.UTF8)
            { return System.Text.Encoding.UTF8; }
            if (this.WorkerThread.INITextLogWatch_File.TextEncodeType == INITextLogWatch_File.TextEncodeTypeCode.Unicode_BE)
            { return System.Text.Encoding.BigEndianUnicode; }
            if (this.WorkerThread.INITextLogWatch_File.TextEncodeType == INITextLogWatch_File.TextEncodeTypeCode.Unicode_LE)
            { return System.Text.Encoding.Unicode; }
            if (this.WorkerThread.INITextLogWatch_File.TextEncodeType == INITextLogWatch_File.TextEncodeTypeCode.ASCII)
            { return System.Text.Encoding.ASCII; }
            if (this.WorkerThread.INITextLogWatch_File.TextEncodeType == INITextLogWatch_File.TextEncodeTypeCode.Shift_JIS)
            { return TextEncode.Shift_JIS; }

            return System.Text.Encoding.Default;
        }

        public abstract bool NewCache();
        public abstract bool MatchCache(WatchCacheBase inBeforeWatchTargetFile);

        /// <summary>
        /// Returns the SHA-512 of the file's first bytes, hashing the smaller of inFileHashLength
        /// and the configured FileHashLength: a request for 5000 with a limit of 1024 hashes 1024
        /// bytes. An empty array means no hash was made, which happens on shutdown, a zero length,
        /// a missing file, an unsuccessful read, or a failure that outlasts the retries.
        /// </summary>
        protected byte[] GetFileHash(string inFolderPath, string inFileName, int inFileHashLength)
        {
            int retryCount = 0;
            string filePath;


           while (true)
            {
                if (WorkerThread.IsFinallyMode) { return new byte[0]; }

                if (inFileHashLength == 0) { return new byte[0]; }

                // doCheckExist always fills filePath, so the throttle entry can be cleared even
                // when the file is gone; a vanished file resets alerting and does not count as a
                // failure.
                if (doCheckExist(inFolderPath, inFileName, out filePath) == false)
                {
                    if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                    {
                        this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Remove(filePath);
                    }
                    return new byte[0];
                }

                try
                {
                    // Opens with ReadWrite and Delete sharing so that other processes writing,
                    // renaming or deleting the file are not blocked by this read.
                    using (lorrevia.com.Bridge.Common.BinaryReader binaryReader = new lorrevia.com.Bridge.Common.BinaryReader(filePath, FileShare.ReadWrite | FileShare.Delete))
                    {
                        int fileHashLength = inFileHashLength;
                        if (fileHashLength > this.WorkerThread.INITextLogWatch_File.FileHashLength)
                        {
                            fileHashLength = this.WorkerThread.INITextLogWatch_File.FileHashLength;
                        }

                        if (binaryReader.Read(fileHashLength) == false)
                        {
                            return new byte[0];
                        }
                        // A successful read clears the throttle entry, so the next failure on this
                        // path is logged as an error straight away.
                        if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                        {
                            this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Remove(filePath);
                        }
                        return ConvertMethod.GetSHA512(binaryReader.Binary);
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    // A file removed between the existence check and the open gives an empty hash,
                    // with no retry and no log.
                    return new byte[0];
                }
                catch (Exception iEx)
                {
                    string message = UserException.GetExceptionMessage(iEx);
                    // Up to RetryCount retries follow the first attempt. With RetryCount 3 the
                    // loop tries four times: it logs retries 1 to 3 and sleeps
                    // RetryIntervalMilliSeconds after each, and the fourth failure falls into this
                    // alert branch.
                    if (retryCount >= this.WorkerThread.INITextLogWatch_File.RetryCount)
                    {
                        UTCDateTime dtNow = UTCDateTime.NowDateTime;
                        if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                        {
                            UTCDateTime nextDateTime = this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary[filePath];
                            // Throttle: the first failure past the retries logs an error and
                            // stores now plus ErrorIntervalMinutes, and later failures before that
                            // time only warn. With 10 minutes, an error at 12:00 sets 12:10, a
                            // failure at 12:05 warns, and one at 12:10 logs an error again and
                            // moves the mark to 12:20.
                            if (dtNow.DateTime < nextDateTime.DateTime)
                            {
                                doPutReadWarningMessage(filePath, message);
                            }
                            else
                            {
                                doPutReadErrorMessage(filePath, message);
                                this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary[filePath] = new UTCDateTime(dtNow.DateTime.AddMinutes(this.WorkerThread.INITextLogWatch_File.ErrorIntervalMinutes));
                            }

                        }
                        else
                        {
                            doPutReadErrorMessage(filePath, message);
                            this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Add(filePath, new UTCDateTime(dtNow.DateTime.AddMinutes(this.WorkerThread.INITextLogWatch_File.ErrorIntervalMinutes)));
                        }
                        return new byte[0];
                    }
                    retryCount++;
                    doPutReadRetryMessage(retryCount, filePath, message);
                    System.Threading.Thread.Sleep(this.WorkerThread.INITextLogWatch_File.RetryIntervalMilliSeconds);
                    continue;
                }
            }
        }

        /// <summary>
        /// Reads the file's text from byte offset inPosition and writes qualifying lines as monitor
        /// records, using the same existence check, retry count, sleep and alert throttle as
        /// GetFileHash. It returns false on shutdown, on a missing file or after the retries run
        /// out, and otherwise returns doTextRead's result. There is no separate
        /// FileNotFoundException branch here, so that exception is retried like any other.
        /// </summary>
        protected bool ReadAndWrite(string inFolderPath, long inFileSize, string inFileName, long inPosition)
        {
            int retryCount = 0;
            string filePath;

            while (true)
            {
                if (WorkerThread.IsFinallyMode) { return false; }

                if (doCheckExist(inFolderPath, inFileName, out filePath) == false)
                {
                    if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                    {
                        this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Remove(filePath);
                    }
                    return false;
                }

                try
                {
                    bool resultFlag;
                    resultFlag = doTextRead(filePath, inFileSize, inPosition);
                    // Cleared after a completed read whatever its result, so a path that recovers
                    // starts a fresh error interval.
                    if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                    {
                        this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Remove(filePath);
                    }
                    return resultFlag;
                }
                catch (Exception iEx)
                {
                    string message = UserException.GetExceptionMessage(iEx);
                    if (retryCount >= this.WorkerThread.INITextLogWatch_File.RetryCount)
                    {
                        UTCDateTime dtNow = UTCDateTime.NowDateTime;
                        if (this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.ContainsKey(filePath))
                        {
                            UTCDateTime nextDateTime = this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary[filePath];
                            if (dtNow.DateTime < nextDateTime.DateTime)
                            {
                                doPutReadWarningMessage(filePath, message);
                            }
                            else
                            {
                                doPutReadErrorMessage(filePath, message);
                                this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary[filePath] = new UTCDateTime(dtNow.DateTime.AddMinutes(this.WorkerThread.INITextLogWatch_File.ErrorIntervalMinutes));
                            }
                        }
                        else
                        {
                            doPutReadErrorMessage(filePath, message);
                            this.WorkerThread.INITextLogWatch_File.NextAlertTimeDictionary.Add(filePath, new UTCDateTime(dtNow.DateTime.AddMinutes(this.WorkerThread.INITextLogWatch_File.ErrorIntervalMinutes)));
                        }
                        return false;
                    }
                    retryCount++;
                    doPutReadRetryMessage(retryCount, filePath, message);
                    System.Threading.Thread.Sleep(this.WorkerThread.INITextLogWatch_File.RetryIntervalMilliSeconds);
                    continue;
                }
            }

        }

        /// <summary>
        /// Builds the combined path before any check, so callers always get a key for
        /// NextAlertTimeDictionary; it reports false when either the folder or the file is absent.
        /// </summary>
        private bool doCheckExist(string inFolderPath, string inFileName, out string outFilePath)
        {
            outFilePath = System.IO.Path.Combine(inFolderPath, inFileName);
            if (System.IO.Directory.Exists(inFolderPath) == false) { return false; }
            return System.IO.File.Exists(outFilePath);
        }

        /// <summary>
        /// Opens a BinaryTextReader given inFileSize, the cached encoding and delimiter, and the
        /// configured buffer size, seeks to inPosition, and passes each batch of Lines to
        /// doWriteMonitorFile. A failed seek returns false, while stopping for shutdown still
        /// returns true.
        /// </summary>
        private bool doTextRead(string inFilePath, long inFileSize, long inPosition)
        {
            using (BinaryTextReader binaryReader = new BinaryTextReader(inFilePath, inFileSize, m_DefaultEncoding, m_LineDelimiterType, this.WorkerThread.INITextLogWatch_File.ReadBufferSize))
            {
                if (binaryReader.Seek(inPosition) == false) { return false; }

                while (binaryReader.Read() == true)
                {
                    if (WorkerThread.IsFinallyMode) { break; }
                    doWriteMonitorFile(this, binaryReader.Lines);
                }
            }
            return true;
        }

        /// <summary>
        /// Empty lines are skipped. A record is saved only when the error conditions rate it
        /// ErrorLevelTypeCode.MinorError and the exception table does not intercept it; a line
        /// given any other level is not saved.
        /// </summary>
        private void doWriteMonitorFile(WatchCacheBase inWatchTargetFile, string[] inRecords)
        {
            foreach (string record in inRecords)
            {
                if (WorkerThread.IsFinallyMode) { break; }
                if (string.IsNullOrEmpty(record) == false)
                {
                    MNTTextLog mntTextLog = new MNTTextLog(Monitor.WatcherTypeCode.Watcher_TextLog, inWatchTargetFile.FolderPath, inWatchTargetFile.FileName, this.WorkerThread.INITextLogWatch_File.FileDescription, record, true, UTCDateTime.NowDateTime);

                    if (ErrorCondition_TextLog.CheckTextLogMonitorStatus(INITextLogWatch.FolderPathMatchVersion, INIDefineUp.TBLErrorConditions_Node_TextLog, INIDefineUp.TBLErrorConditions_Owner_TextLog, mntTextLog.OccurredTime, mntTextLog) == ErrorLevelTypeCode.MinorError)
                    {
                        if (ErrorCondition_TextLog.InterceptTextLog(INITextLogWatch.FolderPathMatchVersion, INIDefineUp.TBLErrorExcepts_Node_TextLog, INIDefineUp.TBLErrorExcepts_Owner_TextLog, mntTextLog.OccurredTime, mntTextLog) == false)
                        {
                            mntTextLog.SaveUCSMonitorFile();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the two helpers below it, this does nothing when LogWriterForWTC is null, so
        /// hashing and reading still run without a log writer.
        /// </summary>
        private void doPutReadRetryMessage(int inRetryCount, string inFilePath, string inExceptionMessage)
        {
            if (WorkerThread.LogWriterForWTC == null) { return; }
            WorkerThread.LogWriterForWTC.WriteLogWarningMessage((int)LogCodeWTC.Log_InformationCheckMonitorFileReadRetry, inRetryCount.ToString(), inFilePath, inExceptionMessage);
        }

        private void doPutReadErrorMessage(string inFilePath, string inExceptionMessage)
        {
            if (WorkerThread.LogWriterForWTC == null) { return; }
            WorkerThread.LogWriterForWTC.WriteLogErrorMessage((int)LogCodeWTC.Log_ErrorCheckMonitorFileReadError, inFilePath, inExceptionMessage);
        }

        /// <summary>
        /// Used inside the throttle window, where a warning takes the place of a repeated error.
        /// </summary>
        private void doPutReadWarningMessage(string inFilePath, string inExceptionMessage)
        {
            if (WorkerThread.LogWriterForWTC == null) { return; }
            WorkerThread.LogWriterForWTC.WriteLogWarningMessage((int)LogCodeWTC.Log_InformationCheckMonitorFileReadCurrent, inFilePath, inExceptionMessage);
        }
    }
}
