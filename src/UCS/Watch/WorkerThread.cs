using System.Collections.Generic;
using System.IO;
using System.Threading;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// One watch pass over the files of one target, on a thread of its own: each file is
    /// compared with its last snapshot that was read, and what it says is read.
    /// </summary>
    public class WorkerThread
    {
        /// <summary>
        /// 終了処理中 (s_IsFinallyMode)
        /// </summary>
        private static volatile bool s_IsFinallyMode;
        /// <summary>
        /// 終了処理中: shutdown has begun, and reads and retries stop
        /// </summary>
        public static bool IsFinallyMode
        {
            get { return WorkerThread.s_IsFinallyMode; }
            set { WorkerThread.s_IsFinallyMode = value; }
        }

        public INITextLogWatch_File INITextLogWatch_File { get; private set; }

        /// <summary>
        /// The log writer that all passes share
        /// </summary>
        public LogWriter LogWriterForWTC { get; private set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inINITextLogWatch_File">監視対象</param>
        /// <param name="inLogWriterForWTC">ログ</param>
        public WorkerThread(INITextLogWatch_File inINITextLogWatch_File, LogWriter inLogWriterForWTC)
        {
            this.INITextLogWatch_File = inINITextLogWatch_File;
            this.LogWriterForWTC = inLogWriterForWTC;
        }

        /// <summary>
        /// Starts the pass. IsRunning is set before the thread starts, so that no second pass of
        /// the target begins, and cleared when the pass ends.
        /// </summary>
        public void Start()
        {
            this.INITextLogWatch_File.IsRunning = true;
            new Thread(doRun).Start();
        }

        private void doRun()
        {
            try
            {
                Dictionary<string, WatchCacheBase> beforeCaches = new Dictionary<string, WatchCacheBase>();
                if (this.INITextLogWatch_File.WatchCaches != null)
                {
                    foreach (WatchCacheBase beforeCache in this.INITextLogWatch_File.WatchCaches)
                    {
                        beforeCaches[beforeCache.FilePath] = beforeCache;
                    }
                }
                List<WatchCacheBase> caches = new List<WatchCacheBase>();
                foreach (string filePath in doGetFilePaths())
                {
                    if (IsFinallyMode) { return; }
                    // A FileInfo made now, so that the snapshot is current.
                    WatchCache_LogRotation1 cache = new WatchCache_LogRotation1(this, new FileInfo(filePath));
                    WatchCacheBase beforeCache;
                    // A read that failed keeps the last snapshot that was read (none for a new
                    // file), so the next pass decides again from it.
                    if (beforeCaches.TryGetValue(filePath, out beforeCache))
                    {
                        caches.Add(cache.MatchCache(beforeCache) ? cache : beforeCache);
                    }
                    else if (cache.NewCache())
                    {
                        caches.Add(cache);
                    }
                }
                this.INITextLogWatch_File.WatchCaches = caches.ToArray();
            }
            finally
            {
                this.INITextLogWatch_File.IsRunning = false;
            }
        }

        /// <summary>
        /// The files whose names match FileNameRegular: in the watched folder when
        /// IsWatchTargetFolder, and in its subfolders whose names match SubFolderNamePattern when
        /// IsWatchSubFolder, at every depth when IsWatchRecursiveSubFolder.
        /// </summary>
        private List<string> doGetFilePaths()
        {
            List<string> filePaths = new List<string>();
            string watchFolderPath = this.INITextLogWatch_File.WatchFolderPath;
            if (Directory.Exists(watchFolderPath) == false) { return filePaths; }

            List<string> folderPaths = new List<string>();
            if (this.INITextLogWatch_File.IsWatchTargetFolder)
            {
                folderPaths.Add(watchFolderPath);
            }
            if (this.INITextLogWatch_File.IsWatchSubFolder)
            {
                SearchOption searchOption = this.INITextLogWatch_File.IsWatchRecursiveSubFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                foreach (string subFolderPath in Directory.GetDirectories(watchFolderPath, "*", searchOption))
                {
                    if (CheckMethod.RegularExpression(Path.GetFileName(subFolderPath), this.INITextLogWatch_File.SubFolderNamePattern, true))
                    {
                        folderPaths.Add(subFolderPath);
                    }
                }
            }
            foreach (string folderPath in folderPaths)
            {
                foreach (FileInfo fileInfo in FileControl.GetSortingFilesByFileName(folderPath, "*"))
                {
                    if (CheckMethod.RegularExpression(fileInfo.Name, this.INITextLogWatch_File.FileNameRegular, true))
                    {
                        filePaths.Add(fileInfo.FullName);
                    }
                }
            }
            return filePaths;
        }
    }
}
