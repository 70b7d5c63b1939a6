namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// How the FolderPath of a condition row is held against a file's folder
    /// </summary>
    public enum FolderPathMatchVersionCode
    {
        /// <summary>
        /// Equal, ignoring case
        /// </summary>
        v010500 = 10500,
        /// <summary>
        /// Equal, ignoring case, after %NAME% is expanded
        /// </summary>
        v010600 = 10600,
        /// <summary>
        /// A regular expression, ignoring case, after %NAME% is expanded
        /// </summary>
        v010700 = 10700,
    }
}
