namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// The kind of watcher that found a monitored record
    /// </summary>
    public enum WatcherTypeCode
    {
        /// <summary>
        /// テキストログ監視 (Watcher_TextLog)
        /// </summary>
        Watcher_TextLog = 100,
    }
}
