using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// The condition tables: tab-separated files named after each table (.txt) in the INI folder,
    /// the first line naming the columns. A missing file is an empty table.
    /// </summary>
    public static class INIDefineUp
    {
        /// <summary>
        /// Tables read, by file path, with the write time of the file they were read from.
        /// </summary>
        private static Dictionary<string, Tuple<DateTime, DataTable>> s_Tables = new Dictionary<string, Tuple<DateTime, DataTable>>();

        /// <summary>
        /// FolderPath, FileName, Message, ErrorLevel
        /// </summary>
        public static DataTable TBLErrorConditions_Node_TextLog
        {
            get { return INIDefineUp.doGetTable("TBLErrorConditions_Node_TextLog"); }
        }
        /// <summary>
        /// FolderPath, FileName, Message, ErrorLevel
        /// </summary>
        public static DataTable TBLErrorConditions_Owner_TextLog
        {
            get { return INIDefineUp.doGetTable("TBLErrorConditions_Owner_TextLog"); }
        }
        /// <summary>
        /// FolderPath, FileName, Message
        /// </summary>
        public static DataTable TBLErrorExcepts_Node_TextLog
        {
            get { return INIDefineUp.doGetTable("TBLErrorExcepts_Node_TextLog"); }
        }
        /// <summary>
        /// FolderPath, FileName, Message
        /// </summary>
        public static DataTable TBLErrorExcepts_Owner_TextLog
        {
            get { return INIDefineUp.doGetTable("TBLErrorExcepts_Owner_TextLog"); }
        }

        /// <summary>
        /// The tables are asked for at every line read, so a file is read again only when its
        /// write time has changed.
        /// </summary>
        private static DataTable doGetTable(string inTableName)
        {
            string filePath = Path.Combine(INISystem.INIFileFolderPath, inTableName + ".txt");
            DateTime lastWriteTime = File.GetLastWriteTimeUtc(filePath);
            lock (INIDefineUp.s_Tables)
            {
                Tuple<DateTime, DataTable> cached;
                if (INIDefineUp.s_Tables.TryGetValue(filePath, out cached) && cached.Item1 == lastWriteTime)
                {
                    return cached.Item2;
                }
                DataTable table = new DataTable(inTableName);
                string[] lines = File.Exists(filePath) ? File.ReadAllLines(filePath) : new string[0];
                if (lines.Length != 0)
                {
                    foreach (string columnName in lines[0].Split('\t'))
                    {
                        table.Columns.Add(columnName.Trim());
                    }
                }
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Length == 0) { continue; }
                    string[] cells = lines[i].Split('\t');
                    DataRow row = table.NewRow();
                    for (int column = 0; column < table.Columns.Count; column++)
                    {
                        row[column] = column < cells.Length ? cells[column] : string.Empty;
                    }
                    table.Rows.Add(row);
                }
                INIDefineUp.s_Tables[filePath] = Tuple.Create(lastWriteTime, table);
                return table;
            }
        }
    }
}
