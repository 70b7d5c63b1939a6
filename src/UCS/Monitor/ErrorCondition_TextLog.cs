using System.Data;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Watch;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// Holds a line read from a text log against the rows of the node and owner tables. A row
    /// matches when each of its cells does, an empty cell matching anything: FileName and Message
    /// are regular expressions, ignoring case, and FolderPath is held as the version says.
    /// </summary>
    public static class ErrorCondition_TextLog
    {
        /// <summary>
        /// The ErrorLevel of the first node row that matches, else of the first owner row that
        /// does, else Normal.
        /// </summary>
        public static ErrorLevelTypeCode CheckTextLogMonitorStatus(FolderPathMatchVersionCode inVersion, DataTable inNodeTable, DataTable inOwnerTable, UTCDateTime inOccurredTime, MNTTextLog inMNTTextLog)
        {
            DataRow row = doFindRow(inVersion, inNodeTable, inOwnerTable, inMNTTextLog);
            if (row == null) { return ErrorLevelTypeCode.Normal; }
            ErrorLevelTypeCode errorLevel;
            if (EnumMethod.TryParse((string)row["ErrorLevel"], true, out errorLevel) == false)
            {
                throw new UserException(row.Table.TableName + " Invalid --- ErrorLevel:" + row["ErrorLevel"]);
            }
            return errorLevel;
        }

        /// <summary>
        /// True when any row of either exception table matches.
        /// </summary>
        public static bool InterceptTextLog(FolderPathMatchVersionCode inVersion, DataTable inNodeTable, DataTable inOwnerTable, UTCDateTime inOccurredTime, MNTTextLog inMNTTextLog)
        {
            return doFindRow(inVersion, inNodeTable, inOwnerTable, inMNTTextLog) != null;
        }

        /// <summary>
        /// The first node row that matches, else the first owner row that does, else null.
        /// </summary>
        private static DataRow doFindRow(FolderPathMatchVersionCode inVersion, DataTable inNodeTable, DataTable inOwnerTable, MNTTextLog inMNTTextLog)
        {
            foreach (DataTable table in new DataTable[] { inNodeTable, inOwnerTable })
            {
                foreach (DataRow row in table.Rows)
                {
                    if (doIsMatch(inVersion, row, inMNTTextLog)) { return row; }
                }
            }
            return null;
        }

        private static bool doIsMatch(FolderPathMatchVersionCode inVersion, DataRow inRow, MNTTextLog inMNTTextLog)
        {
            // An empty regular expression matches anything already; an empty FolderPath needs its
            // own check.
            string folderPath = (string)inRow["FolderPath"];
            return (folderPath.Length == 0 || doIsFolderPathMatch(inVersion, folderPath, inMNTTextLog.FolderPath))
                && CheckMethod.RegularExpression(inMNTTextLog.FileName, (string)inRow["FileName"], true)
                && CheckMethod.RegularExpression(inMNTTextLog.Message, (string)inRow["Message"], true);
        }

        /// <summary>
        /// v010500: equal, ignoring case; v010600: the same once %NAME% in the cell is expanded;
        /// v010700: the expanded cell as a regular expression, ignoring case.
        /// </summary>
        private static bool doIsFolderPathMatch(FolderPathMatchVersionCode inVersion, string inCell, string inFolderPath)
        {
            if (inVersion == FolderPathMatchVersionCode.v010500)
            {
                return string.Equals(inCell, inFolderPath, System.StringComparison.OrdinalIgnoreCase);
            }
            string[] aErrorValueName;
            string expandedCell = INITextLogWatch_File.GetFolderPath_EnvironmentValue(inCell, out aErrorValueName);
            if (inVersion == FolderPathMatchVersionCode.v010600)
            {
                return string.Equals(expandedCell, inFolderPath, System.StringComparison.OrdinalIgnoreCase);
            }
            return CheckMethod.RegularExpression(inFolderPath, expandedCell, true);
        }
    }
}
