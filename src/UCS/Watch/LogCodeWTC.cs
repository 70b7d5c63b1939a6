namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// Codes of the watcher's log entries. MatchCache writes 3010 (read whole) and 3020 (read the
    /// appended part) as numbers.
    /// </summary>
    public enum LogCodeWTC
    {
        /// <summary>
        /// A file seen for the first time: its properties
        /// </summary>
        Log_FileInformationNewCreate = 2000,
        /// <summary>
        /// A file changed since the last pass: the condition and its properties before and after
        /// </summary>
        Log_FileInformationMatchChange = 2010,
        /// <summary>
        /// A new file is read whole
        /// </summary>
        Log_ProcessingOutputReadFileTextLog = 3000,
        /// <summary>
        /// A read failed and is retried
        /// </summary>
        Log_InformationCheckMonitorFileReadRetry = 4000,
        /// <summary>
        /// A read failed again within ErrorIntervalMinutes of the last error
        /// </summary>
        Log_InformationCheckMonitorFileReadCurrent = 4010,
        /// <summary>
        /// A read failed after every retry
        /// </summary>
        Log_ErrorCheckMonitorFileReadError = 4020,
    }
}
