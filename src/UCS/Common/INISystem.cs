using System.IO;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// Where the settings files are.
    /// </summary>
    public static class INISystem
    {
        /// <summary>
        /// INIフォルダ: INI/ under the home folder
        /// </summary>
        public static string INIFileFolderPath
        {
            get { return Path.Combine(UCSEnvironments.HomeFolderPath, "INI"); }
        }
    }
}
