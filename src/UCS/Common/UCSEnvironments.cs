using System.IO;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// The code of this program and the home folder it works in.
    /// </summary>
    public static class UCSEnvironments
    {
        /// <summary>
        /// システムコード: recorded in the files the program saves
        /// </summary>
        public const string SystemCD = "WTC";

        /// <summary>
        /// ホームフォルダ (s_HomeFolderPath)
        /// </summary>
        private static string s_HomeFolderPath = Directory.GetCurrentDirectory();
        /// <summary>
        /// ホームフォルダ: holds INI/, Log/ and Monitor/; the current directory unless set
        /// </summary>
        public static string HomeFolderPath
        {
            get { return UCSEnvironments.s_HomeFolderPath; }
            set { UCSEnvironments.s_HomeFolderPath = value; }
        }
    }
}
