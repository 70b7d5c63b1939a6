using System.IO;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// One line read from a watched text log, with where it was found; saved as a monitor file
    /// when it is an error.
    /// </summary>
    public class MNTTextLog
    {
        /// <summary>
        /// The monitor folder under the home folder (c_FolderName)
        /// </summary>
        private const string c_FolderName = "Monitor";

        private WatcherTypeCode m_WatcherType;
        private string m_FileDescription;
        private bool m_IsNewMessage;

        public string FolderPath { get; private set; }
        public string FileName { get; private set; }
        public string Message { get; private set; }
        public UTCDateTime OccurredTime { get; private set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inWatcherType">監視の種類</param>
        /// <param name="inFolderPath">ファイルのフォルダ</param>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="inFileDescription">ファイル説明</param>
        /// <param name="inMessage">行</param>
        /// <param name="inIsNewMessage">true: the line is newly read from the file</param>
        /// <param name="inOccurredTime">発生時刻</param>
        public MNTTextLog(WatcherTypeCode inWatcherType, string inFolderPath, string inFileName, string inFileDescription, string inMessage, bool inIsNewMessage, UTCDateTime inOccurredTime)
        {
            m_WatcherType = inWatcherType;
            FolderPath = inFolderPath;
            FileName = inFileName;
            m_FileDescription = inFileDescription;
            Message = inMessage;
            m_IsNewMessage = inIsNewMessage;
            OccurredTime = inOccurredTime;
        }

        /// <summary>
        /// Writes the record into a monitor file of its own, named with a new GUID, in Monitor/
        /// under the home folder.
        /// </summary>
        public void SaveUCSMonitorFile()
        {
            INIFile iniFile = new INIFile(Path.Combine(UCSEnvironments.HomeFolderPath, c_FolderName), "UCSMonitor_" + GUID.GetGUID() + ".ini", false);
            iniFile["WatcherType"].SetStringSingleValue(m_WatcherType.ToString());
            iniFile["FolderPath"].SetStringSingleValue(FolderPath);
            iniFile["FileName"].SetStringSingleValue(FileName);
            iniFile["FileDescription"].SetStringSingleValue(m_FileDescription);
            iniFile["Message"].SetStringSingleValue(Message);
            iniFile["IsNewMessage"].SetBoolSingleValue(m_IsNewMessage);
            iniFile["OccurredTime"].SetStringSingleValue(OccurredTime.ToDisplayDateTimeWithMillisec(false));
            iniFile.Save(UCSEnvironments.SystemCD);
        }
    }
}
