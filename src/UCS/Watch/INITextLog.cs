/*
 * Loads, holds and saves the settings of a text-log watcher, which live in INI files: one shared
 * file for global settings and one file for each watch target. INITextLogWatch reads its file
 * once, in its static constructor, and exposes the values as static properties.
 * INITextLogWatch_File is built for each target file, either found by GetINITextLogWatch or named
 * by GetNewFileName; its constructor reads every key, and its Save writes back only the keys that
 * changed. In both classes a setter raises a dirty flag only when the new value differs, Save
 * writes just the flagged keys, and doClearUpdate then lowers every flag. The per-file class also
 * carries runtime state (running flag, message count, caches, alert times) that Load never reads
 * and Save never writes.
 */
namespace lorrevia.com.UCS.Watch
{
    #region Using
    using lorrevia.com.Bridge.Common;
    using lorrevia.com.UCS.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    #endregion

    /// <summary>
    /// INI_ファイルの読み込みを実施します。
    /// </summary>
    public class INITextLogWatch
    {
        /// <summary>
        /// Iniファイル名 (INI_INIFileName)
        /// </summary>
        public const string c_FileName = "UCSTextLogWatch.ini";
        /// <summary>
        /// Iniファイル (m_INIFile)
        /// </summary>
        private static INIFile s_INIFile;
        /// <summary>
        /// Iniファイル (INI_INIFile)
        /// </summary>
        public static INIFile INIFile
        {
            // The INIFile is created by the static constructor. Keys written through it directly
            // do not raise the dirty flags, so the static Save does not know about them.
            get { return INITextLogWatch.s_INIFile; }
        }

        /// <summary>
        /// 最大スレッド数 (c_MaxThreadCount)
        /// </summary>
        private const string c_MaxThreadCount = "MaxThreadCount";
        /// <summary>
        /// 最大スレッド数 (MaxThreadCount)
        /// </summary>
        private static int s_MaxThreadCount;
        /// <summary>
        /// 最大スレッド数の更新有無 (c_MaxThreadCount)
        /// </summary>
        private static bool s_UpdatedMaxThreadCount;
        /// <summary>
        /// 最大スレッド数 (MaxThreadCount)
        /// </summary>
        public static int MaxThreadCount
        {
            get { return INITextLogWatch.s_MaxThreadCount; }
            // The setter only marks a change when the value actually differs. For example, if
            // MaxThreadCount is 5, assigning 5 leaves the flag alone and Save skips the key, while
            // assigning 8 raises the flag and Save writes 8.
            set 
            {
                if (INITextLogWatch.s_MaxThreadCount != value)
                {
                    INITextLogWatch.s_MaxThreadCount = value;
                    // The flag stays raised even if the value is later set back to what was
                    // loaded. Only doClearUpdate lowers it, and doClearUpdate runs at the end of
                    // Load and of Save.
                    INITextLogWatch.s_UpdatedMaxThreadCount = true;
                }
            }
        }

        /// <summary>
        /// FolderPathMatchVersionコード情報 (c_FolderPathMatchVersion)
        /// </summary>
        private const string c_FolderPathMatchVersion = "FolderPathMatchVersion";
        /// <summary>
        /// FolderPathMatchVersionコード情報 (FolderPathMatchVersion)
        /// </summary>
        private static FolderPathMatchVersionCode s_FolderPathMatchVersion;
        /// <summary>
        /// FolderPathMatchVersionコード情報 (c_FolderPathMatchVersion)
        /// </summary>
        private static bool s_UpdatedFolderPathMatchVersion;
        /// <summary>
        /// FolderPathMatchVersionコード情報 (FolderPathMatchVersion)
        /// </summary>
        public static FolderPathMatchVersionCode FolderPathMatchVersion
        {
            get { return INITextLogWatch.s_FolderPathMatchVersion; }
            set
            {
                // Uses the same compare-then-flag rule as MaxThreadCount. Assigning the value that
                // is already held raises no flag, so Save leaves that key as it is in the file.
                if (INITextLogWatch.s_FolderPathMatchVersion != value)
                {
                    INITextLogWatch.s_FolderPathMatchVersion = value;
                    INITextLogWatch.s_UpdatedFolderPathMatchVersion = true;
                }
            }
        }

        /// <summary>
        /// staticコンストラクタです。
        /// </summary>
        static INITextLogWatch()
        {
            // The static constructor runs once per application domain, on the first use of any
            // static member. If Load throws here, for example on an unknown
            // FolderPathMatchVersion, the runtime wraps it in a TypeInitializationException, and
            // every later use of this class fails in the same way.
            INITextLogWatch.s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            // Load is reached only from the static constructor, so changes made to the file by
            // other means after that first load are not read again.
            INITextLogWatch.Load();
        }
        /// <summary>
        /// INI_ファイルを読み込みます。
        /// </summary>
        private static void Load()
        {
            // 5 is the value handed to GetIntSingleValue as its default for this key.
            INITextLogWatch.s_MaxThreadCount = INITextLogWatch.s_INIFile[c_MaxThreadCount].GetIntSingleValue(5);
            // The text is matched with ordinary case-sensitive string equality against exactly
            // three six-character codes, and "010700" is passed as the default.
            string sTemp = INITextLogWatch.s_INIFile[c_FolderPathMatchVersion].GetStringSingleValue("010700");
            if (sTemp == "010700")
            {
                INITextLogWatch.s_FolderPathMatchVersion = FolderPathMatchVersionCode.v010700;
            }
            else if (sTemp == "010600")
            {
                INITextLogWatch.s_FolderPathMatchVersion = FolderPathMatchVersionCode.v010600;
            }
            else if (sTemp == "010500")
            {
                INITextLogWatch.s_FolderPathMatchVersion = FolderPathMatchVersionCode.v010500;
            }
            else
            {
                // Any other text throws a UserException that names the file and the value read.
                // This includes an empty value, "10700", or "010600" with surrounding spaces;
                // "010800" would throw with "...Invalid Value:010800".
                throw new UserException(c_FileName + " FolderPathMatchVersion Invalid Value:" + sTemp);
            }
            // Load assigns the backing fields directly, so no setter has raised a flag. Clearing
            // here leaves both flags false after loading in any case.
            INITextLogWatch.doClearUpdate();
        }
        /// <summary>
        /// 更新情報をクリアします。
        /// </summary>
        private static void doClearUpdate()
        {
            INITextLogWatch.s_UpdatedMaxThreadCount = false;
            INITextLogWatch.s_UpdatedFolderPathMatchVersion = false;
        }
        /// <summary>
        /// 保存します。
        /// </summary>
        public static void Save()
        {
            // Only flagged keys are written, and every other key stays as the file holds it.
            if (INITextLogWatch.s_UpdatedMaxThreadCount)
            {
                INITextLogWatch.s_INIFile[c_MaxThreadCount].SetIntSingleValue(INITextLogWatch.s_MaxThreadCount);
            }
            if (INITextLogWatch.s_UpdatedFolderPathMatchVersion)
            {
                // v010700 is written as "010700" and v010600 as "010600". Every other value falls
                // to the else branch and is written as "010500", which also covers an integer cast
                // to the enum that matches none of the three.
                if (INITextLogWatch.s_FolderPathMatchVersion == FolderPathMatchVersionCode.v010700)
                {
                    INITextLogWatch.s_INIFile[c_FolderPathMatchVersion].SetStringSingleValue("010700");
                }
                else if (INITextLogWatch.s_FolderPathMatchVersion == FolderPathMatchVersionCode.v010600)
                {
                    INITextLogWatch.s_INIFile[c_FolderPathMatchVersion].SetStringSingleValue("010600");
                }
                else
                {
                    INITextLogWatch.s_INIFile[c_FolderPathMatchVersion].SetStringSingleValue("010500");
                }
            }
            // Unlike the per-file Save, this one has no early return, so INIFile.Save is called
            // even when neither flag is raised.
            INITextLogWatch.s_INIFile.Save(UCSEnvironments.SystemCD);
            // The flags are lowered only after the file save returns. If INIFile.Save throws, the
            // flags stay raised and the next Save writes the same keys again.
            INITextLogWatch.doClearUpdate();
        }
    }

    /// <summary>
    /// 監視ログファイルINI_ファイルの読み込みを実施します。
    /// </summary>
    public class INITextLogWatch_File
    {
        /// <summary>
        /// ファイル名 (INI_INIFileName)
        /// </summary>
        public const string c_FileName_Mask = @"UCSTextLogWatch_[0-9A-F]{32,32}\.ini$";

        /// <summary>
        /// 新しいファイル名を払い出します。
        /// </summary>
        /// <returns>新しいファイル名</returns>
        public static string GetNewFileName()
        {
            // Only a name is produced; no file is created here. GetINITextLogWatch lists the file
            // later only if the text between "UCSTextLogWatch_" and ".ini" is 32 characters from
            // 0-9 and A-F, as c_FileName_Mask requires.
            return "UCSTextLogWatch_" + GUID.GetGUID() + ".ini";
        }
        /// <summary>
        /// INI_ファイルの読み込みの配列を払い出します。
        /// </summary>
        /// <returns>iNI_ファイルの読み込み</returns>
        public static INITextLogWatch_File[] GetINITextLogWatch()
        {
            List<INITextLogWatch_File> oList = new List<INITextLogWatch_File>();
            // Filtering takes two stages: the wildcard listing narrows the folder, then the
            // regular expression below rejects names that fit the wildcard but not the mask. For
            // example, "UCSTextLogWatch_old.ini" is listed but skipped.
            FileInfo[] aINIFileInfo = FileControl.GetSortingFilesByFileName(INISystem.INIFileFolderPath, "UCSTextLogWatch_*.ini");
            foreach (FileInfo oINIFileInfo in aINIFileInfo)
            {
                if (CheckMethod.RegularExpression(oINIFileInfo.Name, c_FileName_Mask, true))
                {
                    // Each accepted name is loaded straight away by the constructor. A
                    // UserException from any one file's Load leaves the loop, so the caller gets
                    // no array at all, not even for the files that loaded. The order follows the
                    // array returned by FileControl.GetSortingFilesByFileName.
                    oList.Add(new INITextLogWatch_File(oINIFileInfo.Name));
                }
            }
            // When no file matches, the result is an empty array, not null.
            return oList.ToArray();
        }

        #region 項目

        /// <summary>
        /// INIファイル (m_INIFile)
        /// </summary>
        private INIFile m_INIFile;
        /// <summary>
        /// INIファイル (INI_INIFile)
        /// </summary>
        public INIFile INIFile
        {
            // As with the static class, keys changed directly through this INIFile bypass the
            // dirty flags, and Save's early return ignores them.
            get { return m_INIFile; }
        }

        /// <summary>
        /// 更新情報 (m_Updated)
        /// </summary>
        private bool m_Updated;
        /// <summary>
        /// 更新情報 (INI_Updated)
        /// </summary>
        public bool Updated
        {
            // This becomes true on any setter change and false again after Load or Save. Right
            // after Load it reads false even when the Windows mask was trimmed and flagged,
            // because that path does not raise m_Updated.
            get { return this.m_Updated; }
        }

        /// <summary>
        /// ファイルバージョン情報 (c_FileVersion)
        /// </summary>
        private const string c_FileVersion = "FileVersion";
        /// <summary>
        /// ファイルバージョン情報 (INI_EL_FileVersion)
        /// </summary>
        public FileVersionCode FileVersion { get; private set; }

        /// <summary>
        /// ログローテーションの種類 (c_LogRotation)
        /// </summary>
        private const string c_LogRotation = "LogRotation";
        /// <summary>
        /// ログローテーションの種類 (m_LogRotation)
        /// </summary>
        private LogRotationCode m_LogRotation;
        /// <summary>
        /// ログローテーションの種類 (c_LogRotation)
        /// </summary>
        private bool m_UpdatedLogRotation;
        /// <summary>
        /// ログローテーションの種類 (INI_LogRotation)
        /// </summary>
        public LogRotationCode LogRotation
        {
            get { return m_LogRotation; }
            // Each setter in this class raises its own key flag and also m_Updated, the flag that
            // Save tests first. A change made without m_Updated would never be written.
            set { if (m_LogRotation != value) { m_LogRotation = value; m_UpdatedLogRotation = true; m_Updated = true; } }
        }

        /// <summary>
        /// 監視対象のフォルダのパス (c_FolderPath)
        /// </summary>
        private const string c_FolderPath = "FolderPath";
        /// <summary>
        /// 監視対象のフォルダのパス (m_FolderPath)
        /// </summary>
        private string m_FolderPath;
        /// <summary>
        /// 監視対象のフォルダのパス (c_FolderPath)
        /// </summary>
        private bool m_UpdatedFolderPath;
        /// <summary>
        /// 監視対象のフォルダのパス (INI_FolderPath)
        /// </summary>
        public string FolderPath
        {
            get { return m_FolderPath; }
            set { if (m_FolderPath != value) { m_FolderPath = value; m_UpdatedFolderPath = true; m_Updated = true; } }
        }
        /// <summary>
        /// 監視対象のフォルダのパス (m_WatchFolderPath)
        /// </summary>
        private string m_WatchFolderPath;
        /// <summary>
        /// 監視対象のフォルダのパス (m_WatchFolderPath)
        /// </summary>
        public string WatchFolderPath
        {
            get
            {
                // The expanded path is computed on the first read and then kept for the life of
                // the object. Setting FolderPath afterwards does not refresh it. For example,
                // FolderPath "%LOGROOT%\app" with LOGROOT set to "D:\logs" yields "D:\logs\app".
                if (m_WatchFolderPath == null)
                {
                    string[] aErrorValueName;
                    // The names of undefined variables are discarded here. An undefined variable
                    // therefore silently becomes empty text in the watched path, and only direct
                    // callers of GetFolderPath_EnvironmentValue see the error list.
                    m_WatchFolderPath = GetFolderPath_EnvironmentValue(m_FolderPath, out aErrorValueName);
                }
                return m_WatchFolderPath;
            }
        }
        /// <summary>
        /// 環境変数を取得する
        /// </summary>
        /// <param name="inFolderPath">監視対象のフォルダのパス</param>
        /// <param name="outErrorValueNames">エラーとなった環境変数名をすべて払い出します。</param>
        /// <returns>監視対象のフォルダのパス</returns>
        public static string GetFolderPath_EnvironmentValue(string inFolderPath, out string[] outErrorValueNames)
        {
            // Names go into this list once for each time they are looked up and not found, so
            // duplicates are possible.
            List<string> oErrorValueNameList = new List<string>();
            List<string> oListTarget = new List<string>();
            // bStart flips on every '%': the first one opens a name and the next one closes it. So
            // "a%b%c%d%" yields the names "b" and "d", and "c" stays plain text between the pairs.
            bool bStart = false;
            StringBuilder oValueName = new StringBuilder();
            // A null inFolderPath throws a NullReferenceException here when .Length is read.
            for (int i = 0; i < inFolderPath.Length; i++)
            {
                if (inFolderPath.Substring(i, 1) == "%")
                {
                    if (bStart)
                    {
                        // Closing adds whatever was gathered, so "%%" adds an empty name. A
                        // repeated variable is added once for each time it appears.
                        oListTarget.Add(oValueName.ToString());
                        oValueName.Clear();
                        bStart = false;
                    }
                    else
                    {
                        bStart = true;
                    }

                }
                else
                {
                    // Characters outside a pair are skipped. After an odd final '%', the gathered
                    // characters are never added, so that trailing fragment stays in the result
                    // unchanged.
                    if (bStart)
                    {
                        oValueName.Append(inFolderPath.Substring(i, 1));
                    }
                }
            }
            // Replacement works on a copy of the input. Text outside the percent pairs therefore
            // comes through exactly as given.
            string ret = inFolderPath;
            foreach (var t in oListTarget)
            {
                // The lookup reads the current process environment and returns null when the
                // variable is not defined.
                string sEnv = System.Environment.GetEnvironmentVariable(t);
                if (sEnv == null)
                {
                    oErrorValueNameList.Add(t);
                    // An undefined name is recorded and then replaced by empty text, so the path
                    // is still returned rather than failing. For example, "%TEMP%\x\%NOPE%" with
                    // TEMP="C:\t" and NOPE undefined gives "C:\t\x\" and the error list ["NOPE"].
                    sEnv = string.Empty;
                }
                // Replace substitutes every occurrence of "%name%" in one pass. A later pass for
                // the same name finds nothing left to replace, but if that name is undefined it
                // adds it to the error list again.
                ret = ret.Replace("%" + t + "%", sEnv);
            }
            // The result is an empty array when every name was found or when the path has no
            // percent pairs.
            outErrorValueNames = oErrorValueNameList.ToArray();
            return ret;
        }

        /// <summary>
        /// フォルダーを監視するかの設定値 (c_IsWatchTargetFolder)
        /// </summary>
        private const string c_IsWatchTargetFolder = "IsWatchTargetFolder";
        /// <summary>
        /// フォルダーを監視するかの設定値 (m_IsWatchTargetFolder)
        /// </summary>
        private bool m_IsWatchTargetFolder;
        /// <summary>
        /// フォルダーを監視するかの設定値 (c_IsWatchTargetFolder)
        /// </summary>
        private bool m_UpdatedIsWatchTargetFolder;
        /// <summary>
        /// フォルダーを監視するかの設定値 (INI_IsWatchTargetFolder)
        /// </summary>
        public bool IsWatchTargetFolder
        {
            get { return m_IsWatchTargetFolder; }
            // Follows the same flag rule as the other setters; the key is written only if the new
            // value differs from the one held.
            set { if (m_IsWatchTargetFolder != value) { m_IsWatchTargetFolder = value; m_UpdatedIsWatchTargetFolder = true; m_Updated = true; } }
        }

        /// <summary>
        /// サブフォルダーを監視するかの設定値 (c_IsWatchSubFolder)
        /// </summary>
        private const string c_IsWatchSubFolder = "IsWatchSubFolder";
        /// <summary>
        /// サブフォルダーを監視するかの設定値 (m_IsWatchSubFolder)
        /// </summary>
        private bool m_IsWatchSubFolder;
        /// <summary>
        /// サブフォルダーを監視するかの設定値 (c_IsWatchSubFolder)
        /// </summary>
        private bool m_UpdatedIsWatchSubFolder;
        /// <summary>
        /// サブフォルダーを監視するかの設定値 (INI_IsWatchSubFolder)
        /// </summary>
        public bool IsWatchSubFolder
        {
            get { return m_IsWatchSubFolder; }
            set { if (m_IsWatchSubFolder != value) { m_IsWatchSubFolder = value; m_UpdatedIsWatchSubFolder = true; m_Updated = true; } }
        }

        /// <summary>
        /// サブフォルダーを再帰するかの設定値 (c_IsWatchRecursiveSubFolder)
        /// </summary>
        private const string c_IsWatchRecursiveSubFolder = "IsWatchRecursiveSubFolder";
        /// <summary>
        /// サブフォルダーを再帰するかの設定値 (m_IsWatchRecursiveSubFolder)
        /// </summary>
        private bool m_IsWatchRecursiveSubFolder;
        /// <summary>
        /// サブフォルダーを再帰するかの設定値 (c_IsWatchRecursiveSubFolder)
        /// </summary>
        private bool m_UpdatedIsWatchRecursiveSubFolder;
        /// <summary>
        /// サブフォルダーを再帰するかの設定値 (INI_IsWatchRecursiveSubFolder)
        /// </summary>
        public bool IsWatchRecursiveSubFolder
        {
            get { return m_IsWatchRecursiveSubFolder; }
            set { if (m_IsWatchRecursiveSubFolder != value) { m_IsWatchRecursiveSubFolder = value; m_UpdatedIsWatchRecursiveSubFolder = true; m_Updated = true; } }
        }

        /// <summary>
        /// 監視対象のサブフォルダー条件 (c_SubFolderNamePattern)
        /// </summary>
        private const string c_SubFolderNamePattern = "SubFolderNamePattern";
        /// <summary>
        /// 監視対象のサブフォルダー条件 (m_SubFolderNamePattern)
        /// </summary>
        private string m_SubFolderNamePattern;
        /// <summary>
        /// 監視対象のサブフォルダー条件 (c_SubFolderNamePattern)
        /// </summary>
        private bool m_UpdatedSubFolderNamePattern;
        /// <summary>
        /// 監視対象のサブフォルダー条件 (INI_SubFolderNamePattern)
        /// </summary>
        public string SubFolderNamePattern
        {
            get { return m_SubFolderNamePattern; }
            set { if (m_SubFolderNamePattern != value) { m_SubFolderNamePattern = value; m_UpdatedSubFolderNamePattern = true; m_Updated = true; } }
        }

        /// <summary>
        /// 監視対象のファイル名条件 (c_FileNamePattern)
        /// </summary>
        private const string c_FileNamePattern = "FileNamePattern";
        /// <summary>
        /// 監視対象のファイル名条件 (m_FileNamePattern)
        /// </summary>
        private string m_FileNamePattern;
        /// <summary>
        /// 監視対象のファイル名条件 (c_FileNamePattern)
        /// </summary>
        private bool m_UpdatedFileNamePattern;
        /// <summary>
        /// 監視対象のファイル名条件 (INI_FileNamePattern)
        /// </summary>
        public string FileNamePattern
        {
            get { return m_FileNamePattern; }
            set { if (m_FileNamePattern != value) { m_FileNamePattern = value; m_UpdatedFileNamePattern = true; m_Updated = true; } }
        }
        /// <summary>
        /// 監視対象のファイル名条件 (m_FileNameRegular)
        /// </summary>
        private string m_FileNameRegular;
        /// <summary>
        /// 監視対象のファイル名条件 (INI_FileNameRegular)
        /// </summary>
        public string FileNameRegular
        {
            get
            {
                // The cache is filled on the first read and never reset, so later changes to
                // FileNameCheckType, FileNameByWindowsMask or FileNamePattern do not change it.
                // The constructor's Load has already trimmed any trailing ".*" from the mask, so
                // the conversion sees the trimmed text.
                if (m_FileNameRegular == null)
                {
                    // With WindowsFileMask the mask is turned into a pattern by
                    // CheckMethod.GetWildCard2Regular. Any other check type returns
                    // FileNamePattern exactly as stored, for example "^app\d+\.log$".
                    if (m_FileNameCheckType == FileNameCheckTypeCode.WindowsFileMask)
                    {
                        m_FileNameRegular = CheckMethod.GetWildCard2Regular(m_FileNameByWindowsMask);
                    }
                    else
                    {
                        m_FileNameRegular = m_FileNamePattern;
                    }
                }
                return m_FileNameRegular;
            }
        }

        /// <summary>
        /// ファイル説明 (c_FileDescription)
        /// </summary>
        private const string c_FileDescription = "FileDescription";
        /// <summary>
        /// ファイル説明 (m_FileDescription)
        /// </summary>
        private string m_FileDescription;
        /// <summary>
        /// ファイル説明 (c_FileDescription)
        /// </summary>
        private bool m_UpdatedFileDescription;
        /// <summary>
        /// ファイル説明 (INI_FileDescription)
        /// </summary>
        public string FileDescription
        {
            get { return m_FileDescription; }
            set { if (m_FileDescription != value) { m_FileDescription = value; m_UpdatedFileDescription = true; m_Updated = true; } }
        }

        /// <summary>
        /// 監視対象のファイルの利用設定値 (c_IsEnable)
        /// </summary>
        private const string c_IsEnable = "IsEnable";
        /// <summary>
        /// 監視対象のファイルの利用設定値 (m_IsEnable)
        /// </summary>
        private bool m_IsEnable;
        /// <summary>
        /// 監視対象のファイルの利用設定値 (c_IsEnable)
        /// </summary>
        private bool m_UpdatedIsEnable;
        /// <summary>
        /// 監視対象のファイルの利用設定値 (INI_IsEnable)
        /// </summary>
        public bool IsEnable
        {
            get { return m_IsEnable; }
            set { if (m_IsEnable != value) { m_IsEnable = value; m_UpdatedIsEnable = true; m_Updated = true; } }
        }

        /// <summary>
        /// テキストのエンコードの種類 (c_TextEncodeType)
        /// </summary>
        private const string c_TextEncodeType = "TextEncodeType";
        /// <summary>
        /// テキストのエンコードの種類 (m_TextEncodeType)
        /// </summary>
        private TextEncodeTypeCode m_TextEncodeType;
        /// <summary>
        /// テキストのエンコードの種類 (c_TextEncodeType)
        /// </summary>
        private bool m_UpdatedTextEncodeType;
        /// <summary>
        /// テキストのエンコードの種類 (INI_TextEncodeType)
        /// </summary>
        public TextEncodeTypeCode TextEncodeType
        {
            get { return m_TextEncodeType; }
            set { if (m_TextEncodeType != value) { m_TextEncodeType = value; m_UpdatedTextEncodeType = true; m_Updated = true; } }
        }

        /// <summary>
        /// 行区切りの種類 (c_LineDelimiterType)
        /// </summary>
        private const string c_LineDelimiterType = "LineDelimiterType";
        /// <summary>
        /// 行区切りの種類 (m_LineDelimiterType)
        /// </summary>
        private LineDelimiterTypeCode m_LineDelimiterType;
        /// <summary>
        /// 行区切りの種類 (c_LineDelimiterType)
        /// </summary>
        private bool m_UpdatedLineDelimiterType;
        /// <summary>
        /// 行区切りの種類 (INI_LineDelimiterType)
        /// </summary>
        public LineDelimiterTypeCode LineDelimiterType
        {
            get { return m_LineDelimiterType; }
            set { if (m_LineDelimiterType != value) { m_LineDelimiterType = value; m_UpdatedLineDelimiterType = true; m_Updated = true; } }
        }

        /// <summary>
        /// リトライ回数 (c_RetryCount)
        /// </summary>
        private const string c_RetryCount = "RetryCount";
        /// <summary>
        /// リトライ回数 (m_RetryCount)
        /// </summary>
        private int m_RetryCount;
        /// <summary>
        /// リトライ回数 (c_RetryCount)
        /// </summary>
        private bool m_UpdatedRetryCount;
        /// <summary>
        /// リトライ回数 (INI_RetryCount)
        /// </summary>
        public int RetryCount
        {
            get { return m_RetryCount; }
            set { if (m_RetryCount != value) { m_RetryCount = value; m_UpdatedRetryCount = true; m_Updated = true; } }
        }

        /// <summary>
        /// リトライ間隔ミリ秒 (c_RetryIntervalMilliSeconds)
        /// </summary>
        private const string c_RetryIntervalMilliSeconds = "RetryIntervalMilliSeconds";
        /// <summary>
        /// リトライ間隔ミリ秒 (m_RetryIntervalMilliSeconds)
        /// </summary>
        private int m_RetryIntervalMilliSeconds;
        /// <summary>
        /// リトライ間隔ミリ秒 (c_RetryIntervalMilliSeconds)
        /// </summary>
        private bool m_UpdatedRetryIntervalMilliSeconds;
        /// <summary>
        /// リトライ間隔ミリ秒 (INI_RetryIntervalMilliSeconds)
        /// </summary>
        public int RetryIntervalMilliSeconds
        {
            get { return m_RetryIntervalMilliSeconds; }
            set { if (m_RetryIntervalMilliSeconds != value) { m_RetryIntervalMilliSeconds = value; m_UpdatedRetryIntervalMilliSeconds = true; m_Updated = true; } }
        }

        /// <summary>
        /// エラー表示間隔分 (c_ErrorIntervalMinutes)
        /// </summary>
        private const string c_ErrorIntervalMinutes = "ErrorIntervalMinutes";
        /// <summary>
        /// エラー表示間隔分 (m_ErrorIntervalMinutes)
        /// </summary>
        private int m_ErrorIntervalMinutes;
        /// <summary>
        /// エラー表示間隔分 (c_ErrorIntervalMinutes)
        /// </summary>
        private bool m_UpdatedErrorIntervalMinutes;
        /// <summary>
        /// エラー表示間隔分 (INI_ErrorIntervalMinutes)
        /// </summary>
        public int ErrorIntervalMinutes
        {
            get { return m_ErrorIntervalMinutes; }
            set { if (m_ErrorIntervalMinutes != value) { m_ErrorIntervalMinutes = value; m_UpdatedErrorIntervalMinutes = true; m_Updated = true; } }
        }

        /// <summary>
        /// 監視対象のファイル名条件設定の種類 (c_FileNameCheckType)
        /// </summary>
        private const string c_FileNameCheckType = "FileNameCheckType";
        /// <summary>
        /// 監視対象のファイル名条件設定の種類 (m_FileNameCheckType)
        /// </summary>
        private FileNameCheckTypeCode m_FileNameCheckType;
        /// <summary>
        /// 監視対象のファイル名条件設定の種類 (c_FileNameCheckType)
        /// </summary>
        private bool m_UpdatedFileNameCheckType;
        /// <summary>
        /// 監視対象のファイル名条件設定の種類 (INI_FileNameCheckType)
        /// </summary>
        public FileNameCheckTypeCode FileNameCheckType
        {
            get { return m_FileNameCheckType; }
            set { if (m_FileNameCheckType != value) { m_FileNameCheckType = value; m_UpdatedFileNameCheckType = true; m_Updated = true; } }
        }

        /// <summary>
        /// WindowsのファイルマスクのFileNamePattern (c_FileNameByWindowsMask)
        /// </summary>
        private const string c_FileNameByWindowsMask = "FileNameByWindowsMask";
        /// <summary>
        /// WindowsのファイルマスクのFileNamePattern (m_FileNameByWindowsMask)
        /// </summary>
        private string m_FileNameByWindowsMask;
        /// <summary>
        /// WindowsのファイルマスクのFileNamePattern (c_FileNameByWindowsMask)
        /// </summary>
        private bool m_UpdatedFileNameByWindowsMask;
        /// <summary>
        /// WindowsのファイルマスクのFileNamePattern (INI_FileNameByWindowsMask)
        /// </summary>
        public string FileNameByWindowsMask
        {
            get { return m_FileNameByWindowsMask; }
            set { if (m_FileNameByWindowsMask != value) { m_FileNameByWindowsMask = value; m_UpdatedFileNameByWindowsMask = true; m_Updated = true; } }
        }

        /// <summary>
        /// 読み込みバッファクリアサイズMB (c_ReadBufferMB)
        /// </summary>
        private const string c_ReadBufferMB = "ReadBufferMB";
        /// <summary>
        /// 読み込みバッファクリアサイズMB (m_ReadBufferMB)
        /// </summary>
        private int m_ReadBufferMB;
        /// <summary>
        /// 読み込みバッファクリアサイズMB (c_ReadBufferMB)
        /// </summary>
        private bool m_UpdatedReadBufferMB;
        /// <summary>
        /// 読み込みバッファクリアサイズMB (INI_ReadBufferMB)
        /// </summary>
        public int ReadBufferMB
        {
            get { return m_ReadBufferMB; }
            set { if (m_ReadBufferMB != value) { m_ReadBufferMB = value; m_UpdatedReadBufferMB = true; m_Updated = true; } }
        }

        /// <summary>
        /// 読み込みバッファクリアサイズByte (INI_ReadBufferSize)
        /// </summary>
        public int ReadBufferSize
        {
            // Unlike the cached paths, this is computed again on every read from the current
            // ReadBufferMB, which defaults to 5. It goes through FileControl.GetFileSize with the
            // MByte unit and is then cast to int.
            get { return (int)FileControl.GetFileSize(m_ReadBufferMB, FileControl.SizeUnit.MByte); }
        }

        /// <summary>
        /// ファイルサイズ変化なし時更新情報チェック有無 (c_ReadSameSizeUpdateFuture2)
        /// </summary>
        private const string c_ReadSameSizeUpdateFuture2 = "ReadSameSizeUpdateFuture2";
        /// <summary>
        /// ファイルサイズ変化なし時更新情報チェック有無 (m_ReadSameSizeUpdateFuture2)
        /// </summary>
        private bool m_ReadSameSizeUpdateFuture2;
        /// <summary>
        /// ファイルサイズ変化なし時更新情報チェック有無 (c_ReadSameSizeUpdateFuture2)
        /// </summary>
        private bool m_UpdatedReadSameSizeUpdateFuture2;
        /// <summary>
        /// ファイルサイズ変化なし時更新情報チェック有無 (INI_ReadSameSizeUpdateFuture2)
        /// </summary>
        public bool ReadSameSizeUpdateFuture2
        {
            get { return m_ReadSameSizeUpdateFuture2; }
            set { if (m_ReadSameSizeUpdateFuture2 != value) { m_ReadSameSizeUpdateFuture2 = value; m_UpdatedReadSameSizeUpdateFuture2 = true; m_Updated = true; } }
        }

        /// <summary>
        /// 先頭と末尾の更新情報を比較する有無 (c_ReadSmallSizeUpdateFuture2)
        /// </summary>
        private const string c_ReadSmallSizeUpdateFuture2 = "ReadSmallSizeUpdateFuture2";
        /// <summary>
        /// 先頭と末尾の更新情報を比較する有無 (m_ReadSmallSizeUpdateFuture2)
        /// </summary>
        private bool m_ReadSmallSizeUpdateFuture2;
        /// <summary>
        /// 先頭と末尾の更新情報を比較する有無 (c_ReadSmallSizeUpdateFuture2)
        /// </summary>
        private bool m_UpdatedReadSmallSizeUpdateFuture2;
        /// <summary>
        /// 先頭と末尾の更新情報を比較する有無 (INI_ReadSmallSizeUpdateFuture2)
        /// </summary>
        public bool ReadSmallSizeUpdateFuture2
        {
            get { return m_ReadSmallSizeUpdateFuture2; }
            set { if (m_ReadSmallSizeUpdateFuture2 != value) { m_ReadSmallSizeUpdateFuture2 = value; m_UpdatedReadSmallSizeUpdateFuture2 = true; m_Updated = true; } }
        }

        /// <summary>
        /// ファイルハッシュバイト (c_FileHashLength)
        /// </summary>
        private const string c_FileHashLength = "FileHashLength";
        /// <summary>
        /// ファイルハッシュバイト (m_FileHashLength)
        /// </summary>
        private int m_FileHashLength;
        /// <summary>
        /// ファイルハッシュバイト (c_FileHashLength)
        /// </summary>
        private bool m_UpdatedFileHashLength;
        /// <summary>
        /// ファイルハッシュバイト (INI_FileHashLength)
        /// </summary>
        public int FileHashLength
        {
            get { return m_FileHashLength; }
            set { if (m_FileHashLength != value) { m_FileHashLength = value; m_UpdatedFileHashLength = true; m_Updated = true; } }
        }

        /// <summary>
        /// ファイル名条件LogRotation3ファイル (c_LogRotation3_FileName)
        /// </summary>
        private const string c_LogRotation3_FileName = "LogRotation3_FileName";
        /// <summary>
        /// ファイル名条件LogRotation3ファイル (m_LogRotation3_FileName)
        /// </summary>
        private string m_LogRotation3_FileName;
        /// <summary>
        /// ファイル名条件LogRotation3ファイル (c_LogRotation3_FileName)
        /// </summary>
        private bool m_UpdatedLogRotation3_FileName;
        /// <summary>
        /// ファイル名条件LogRotation3ファイル (INI_LogRotation3_FileName)
        /// </summary>
        public string LogRotation3_FileName
        {
            get { return m_LogRotation3_FileName; }
            set { if (m_LogRotation3_FileName != value) { m_LogRotation3_FileName = value; m_UpdatedLogRotation3_FileName = true; m_Updated = true; } }
        }

        /// <summary>
        /// ファイルバージョンのコード
        /// </summary>
        public enum FileVersionCode
        {
            /// <summary>
            /// 1.15.0 00 (v1.15.0 00)
            /// </summary>
            v011500 = 11500,
            /// <summary>
            /// 1.16.0 00 (v1.16.0 00)
            /// </summary>
            v011600 = 11600,
        }
        /// <summary>
        /// ログローテーションのコード
        /// </summary>
        public enum LogRotationCode
        {
            /// <summary>
            /// 切り替わる (LogRotation1)
            /// </summary>
            LogRotation1 = 100,
            /// <summary>
            /// 上書きされる (LogRotation3)
            /// </summary>
            LogRotation3 = 300,
        }
        /// <summary>
        /// テキストのエンコードのコード
        /// </summary>
        public enum TextEncodeTypeCode
        {
            /// <summary>
            /// 自動 (TextEncodeType_Auto)
            /// </summary>
            Auto = 100,
            /// <summary>
            /// UTF-8 (TextEncodeType_UTF8)
            /// </summary>
            UTF8 = 200,
            /// <summary>
            /// Unicode ビッグエンディアン (Unicode_BE)
            /// </summary>
            Unicode_BE = 300,
            /// <summary>
            /// Unicode リトルエンディアン (Unicode_LE)
            /// </summary>
            Unicode_LE = 400,
            /// <summary>
            /// ASCII (TextEncodeType_ASCII)
            /// </summary>
            ASCII = 500,
            /// <summary>
            /// ShiftJIS (TextEncodeType_Shift_JIS)
            /// </summary>
            Shift_JIS = 1000,
        }
        /// <summary>
        /// ファイル名条件設定の種類
        /// </summary>
        public enum FileNameCheckTypeCode
        {
            /// <summary>
            /// 正規表現 (FileNameCheckType_RegularExpression)
            /// </summary>
            RegularExpression = 100,
            /// <summary>
            /// Windowsのファイルマスク (FileNameCheckType_WindowsFileMask)
            /// </summary>
            WindowsFileMask = 200,
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inFileName">ファイル名</param>
        public INITextLogWatch_File(string inFileName)
        {
            // The file is looked up in the same folder as the global settings file. Load runs
            // inside the constructor, so an invalid enum text makes construction itself throw and
            // no object is returned.
            m_INIFile = new INIFile(INISystem.INIFileFolderPath, inFileName, false);
            this.Load();
        }
        /// <summary>
        /// INI_ファイルを読み込みます。
        /// </summary>
        private void Load()
        {
            // FileVersion and LogRotation are stored as integers and cast with no range check, so
            // any integer loads. For example, 12000 becomes an unnamed FileVersionCode and skips
            // the upgrade block below.
            this.FileVersion = (FileVersionCode)m_INIFile[c_FileVersion].GetIntSingleValue((int)FileVersionCode.v011500);
            m_LogRotation = (LogRotationCode)m_INIFile[c_LogRotation].GetIntSingleValue((int)LogRotationCode.LogRotation1);
            m_FolderPath = m_INIFile[c_FolderPath].GetStringSingleValue(string.Empty);
            // Boolean defaults passed here are: IsWatchTargetFolder true, IsWatchSubFolder false,
            // IsWatchRecursiveSubFolder false, and further down IsEnable true.
            m_IsWatchTargetFolder = m_INIFile[c_IsWatchTargetFolder].GetBoolSingleValue(true);
            m_IsWatchSubFolder = m_INIFile[c_IsWatchSubFolder].GetBoolSingleValue(false);
            m_IsWatchRecursiveSubFolder = m_INIFile[c_IsWatchRecursiveSubFolder].GetBoolSingleValue(false);
            m_SubFolderNamePattern = m_INIFile[c_SubFolderNamePattern].GetStringSingleValue(string.Empty);
            m_FileNamePattern = m_INIFile[c_FileNamePattern].GetStringSingleValue(string.Empty);
            m_FileDescription = m_INIFile[c_FileDescription].GetStringSingleValue(string.Empty);
            m_IsEnable = m_INIFile[c_IsEnable].GetBoolSingleValue(true);
            // The three keys TextEncodeType, LineDelimiterType and FileNameCheckType are stored as
            // enum names. Each default is the name text of an enum member, such as "Auto". If
            // EnumMethod.TryParse fails, a UserException naming the file is thrown.
            if (!EnumMethod.TryParse(m_INIFile[c_TextEncodeType].GetStringSingleValue(TextEncodeTypeCode.Auto.ToString()), true, out m_TextEncodeType))
            {
                throw new UserException(m_INIFile.INIFileName + " Invalid --- TextEncodeType Charactor Error");
            }
            // The default text is LineDelimiterTypeCode.CRLF.ToString(), which is "CRLF".
            if (!EnumMethod.TryParse(m_INIFile[c_LineDelimiterType].GetStringSingleValue(LineDelimiterTypeCode.CRLF.ToString()), true, out m_LineDelimiterType))
            {
                throw new UserException(m_INIFile.INIFileName + " Invalid --- LineDelimiterType Charactor Error");
            }
            // The defaults passed are 10 retries, 500 ms between retries, and 10 minutes for the
            // error interval.
            m_RetryCount = m_INIFile[c_RetryCount].GetIntSingleValue(10);
            m_RetryIntervalMilliSeconds = m_INIFile[c_RetryIntervalMilliSeconds].GetIntSingleValue(500);
            m_ErrorIntervalMinutes = m_INIFile[c_ErrorIntervalMinutes].GetIntSingleValue(10);
            // "RegularExpression" is the default, so a file without this key uses FileNamePattern
            // as its pattern.
            if (!EnumMethod.TryParse(m_INIFile[c_FileNameCheckType].GetStringSingleValue(FileNameCheckTypeCode.RegularExpression.ToString()), true, out m_FileNameCheckType))
            {
                throw new UserException(m_INIFile.INIFileName + " Invalid --- FileNameCheckType Charactor Error");
            }
            m_FileNameByWindowsMask = m_INIFile[c_FileNameByWindowsMask].GetStringSingleValue(string.Empty);
            // The defaults passed are 5 MB for the read buffer, false and true for the two Future2
            // checks, 1024 for the hash length, and empty text for the LogRotation3 file name.
            m_ReadBufferMB = m_INIFile[c_ReadBufferMB].GetIntSingleValue(5);
            m_ReadSameSizeUpdateFuture2 = m_INIFile[c_ReadSameSizeUpdateFuture2].GetBoolSingleValue(false);
            m_ReadSmallSizeUpdateFuture2 = m_INIFile[c_ReadSmallSizeUpdateFuture2].GetBoolSingleValue(true);
            m_FileHashLength = m_INIFile[c_FileHashLength].GetIntSingleValue(1024);
            m_LogRotation3_FileName = m_INIFile[c_LogRotation3_FileName].GetStringSingleValue(string.Empty);

            // 更新
            if (this.FileVersion == FileVersionCode.v011500)
            {
                // The version is raised in memory without setting m_Updated, so a Save straight
                // after loading still writes nothing. The next Save after any change writes
                // FileVersion, and the trimmed mask, which is flagged after doClearUpdate below.
                this.FileVersion = FileVersionCode.v011600;
                // The trim applies only to WindowsFileMask files whose mask is longer than two
                // characters and ends in ".*" but not "*.*". "app.log.*" becomes "app.log"; "*.*"
                // and "log*.*" stay as they are; ".*" fails the length test.
                if (m_FileNameCheckType == FileNameCheckTypeCode.WindowsFileMask && 2 < m_FileNameByWindowsMask.Length
                    && m_FileNameByWindowsMask.EndsWith(".*")
                    && !m_FileNameByWindowsMask.EndsWith("*.*")
                )
                {
                    // Exactly the last two characters, ".*", are removed.
                    m_FileNameByWindowsMask = m_FileNameByWindowsMask.Substring(0, m_FileNameByWindowsMask.Length - 2);
                }
            }

            // Clearing comes after reading so that the values just read count as unchanged. A Save
            // straight after loading then writes nothing.
            this.doClearUpdate();
            // The flag is raised only if the trim changed the stored text, found by reading the
            // key again and comparing. "app.log.*" in the file against "app.log" in memory gives
            // true, and an untouched mask gives false.
            m_UpdatedFileNameByWindowsMask = m_FileNameByWindowsMask != m_INIFile[c_FileNameByWindowsMask].GetStringSingleValue(string.Empty);
        }
        /// <summary>
        /// 更新情報をクリアします。
        /// </summary>
        private void doClearUpdate()
        {
            // Only the flags are lowered. The WatchFolderPath and FileNameRegular caches and the
            // runtime state stay as they are.
            m_Updated = false;
            m_UpdatedLogRotation = false;
            m_UpdatedFolderPath = false;
            m_UpdatedIsWatchTargetFolder = false;
            m_UpdatedIsWatchSubFolder = false;
            m_UpdatedIsWatchRecursiveSubFolder = false;
            m_UpdatedSubFolderNamePattern = false;
            m_UpdatedFileNamePattern = false;
            m_UpdatedFileDescription = false;
            m_UpdatedIsEnable = false;
            m_UpdatedTextEncodeType = false;
            m_UpdatedLineDelimiterType = false;
            m_UpdatedRetryCount = false;
            m_UpdatedRetryIntervalMilliSeconds = false;
            m_UpdatedErrorIntervalMinutes = false;
            m_UpdatedFileNameCheckType = false;
            m_UpdatedFileNameByWindowsMask = false;
            m_UpdatedReadBufferMB = false;
            m_UpdatedReadSameSizeUpdateFuture2 = false;
            m_UpdatedReadSmallSizeUpdateFuture2 = false;
            m_UpdatedFileHashLength = false;
            m_UpdatedLogRotation3_FileName = false;
        }
        /// <summary>
        /// 保存します。
        /// </summary>
        public void Save()
        {
            // With no setter change, nothing is written, the file is not saved, and no flag is
            // lowered.
            if (!this.m_Updated)
            {
                return;
            }
            // FileVersion is written on every save that passes the check, whether or not it
            // changed. This is how an upgraded v011600 reaches the file.
            m_INIFile[c_FileVersion].SetIntSingleValue((int)this.FileVersion);
            if (this.m_UpdatedLogRotation)
            {
                // LogRotation is written as its integer, 100 or 300, which matches how Load reads
                // it back.
                m_INIFile[c_LogRotation].SetIntSingleValue((int)this.m_LogRotation);
            }
            if (this.m_UpdatedFolderPath)
            {
                m_INIFile[c_FolderPath].SetStringSingleValue(this.m_FolderPath);
            }
            if (this.m_UpdatedIsWatchTargetFolder)
            {
                m_INIFile[c_IsWatchTargetFolder].SetBoolSingleValue(this.m_IsWatchTargetFolder);
            }
            if (this.m_UpdatedIsWatchSubFolder)
            {
                m_INIFile[c_IsWatchSubFolder].SetBoolSingleValue(this.m_IsWatchSubFolder);
            }
            if (this.m_UpdatedIsWatchRecursiveSubFolder)
            {
                m_INIFile[c_IsWatchRecursiveSubFolder].SetBoolSingleValue(this.m_IsWatchRecursiveSubFolder);
            }
            if (this.m_UpdatedSubFolderNamePattern)
            {
                m_INIFile[c_SubFolderNamePattern].SetStringSingleValue(this.m_SubFolderNamePattern);
            }
            if (this.m_UpdatedFileNamePattern)
            {
                m_INIFile[c_FileNamePattern].SetStringSingleValue(this.m_FileNamePattern);
            }
            if (this.m_UpdatedFileDescription)
            {
                m_INIFile[c_FileDescription].SetStringSingleValue(this.m_FileDescription);
            }
            if (this.m_UpdatedIsEnable)
            {
                m_INIFile[c_IsEnable].SetBoolSingleValue(this.m_IsEnable);
            }
            if (this.m_UpdatedTextEncodeType)
            {
                // The enum is written by name, for example "UTF8", so that Load's TryParse reads
                // it back.
                m_INIFile[c_TextEncodeType].SetStringSingleValue(this.m_TextEncodeType.ToString());
            }
            if (this.m_UpdatedLineDelimiterType)
            {
                m_INIFile[c_LineDelimiterType].SetStringSingleValue(this.m_LineDelimiterType.ToString());
            }
            if (this.m_UpdatedRetryCount)
            {
                m_INIFile[c_RetryCount].SetIntSingleValue(this.m_RetryCount);
            }
            if (this.m_UpdatedRetryIntervalMilliSeconds)
            {
                m_INIFile[c_RetryIntervalMilliSeconds].SetIntSingleValue(this.m_RetryIntervalMilliSeconds);
            }
            if (this.m_UpdatedErrorIntervalMinutes)
            {
                m_INIFile[c_ErrorIntervalMinutes].SetIntSingleValue(this.m_ErrorIntervalMinutes);
            }
            if (this.m_UpdatedFileNameCheckType)
            {
                m_INIFile[c_FileNameCheckType].SetStringSingleValue(this.m_FileNameCheckType.ToString());
            }
            if (this.m_UpdatedFileNameByWindowsMask)
            {
                // This flag is raised either by the setter or by Load when it trimmed a trailing
                // ".*" from the mask.
                m_INIFile[c_FileNameByWindowsMask].SetStringSingleValue(this.m_FileNameByWindowsMask);
            }
            if (this.m_UpdatedReadBufferMB)
            {
                m_INIFile[c_ReadBufferMB].SetIntSingleValue(this.m_ReadBufferMB);
            }
            if (this.m_UpdatedReadSameSizeUpdateFuture2)
            {
                m_INIFile[c_ReadSameSizeUpdateFuture2].SetBoolSingleValue(this.m_ReadSameSizeUpdateFuture2);
            }
            if (this.m_UpdatedReadSmallSizeUpdateFuture2)
            {
                m_INIFile[c_ReadSmallSizeUpdateFuture2].SetBoolSingleValue(this.m_ReadSmallSizeUpdateFuture2);
            }
            if (this.m_UpdatedFileHashLength)
            {
                m_INIFile[c_FileHashLength].SetIntSingleValue(this.m_FileHashLength);
            }
            if (this.m_UpdatedLogRotation3_FileName)
            {
                m_INIFile[c_LogRotation3_FileName].SetStringSingleValue(this.m_LogRotation3_FileName);
            }
            // The whole file is saved in one call, after every flagged key has been set.
            m_INIFile.Save(UCSEnvironments.SystemCD);
            // If INIFile.Save throws, this line is not reached, so the flags stay raised and a
            // later Save writes the same keys again.
            this.doClearUpdate();
        }

        /// <summary>
        /// ファイルを削除
        /// </summary>
        public void Delete()
        {
            // Only the file is removed through INIFile.Delete. This object keeps its loaded values
            // and runtime state.
            m_INIFile.Delete();
        }

        /// <summary>
        /// 稼働しているか (m_IsRunning)
        /// </summary>
        private bool m_IsRunning;
        /// <summary>
        /// 稼働しているか (INI_IsRunning)
        /// </summary>
        public bool IsRunning
        {
            // IsRunning is runtime state only; Load never reads it and Save never writes it.
            get { return m_IsRunning; }
            set { m_IsRunning = value; }
        }

        /// <summary>
        /// 過去のメッセージ数(INI_BeforeMessage)
        /// </summary>
        private int m_BeforeMessage;
        /// <summary>
        /// 過去のメッセージ数(INI_BeforeMessage)
        /// </summary>
        public int BeforeMessage
        {
            get { return this.m_BeforeMessage; }
            // BeforeMessage is runtime state only and is not stored in the file.
            set { this.m_BeforeMessage = value; }
        }

        /// <summary>
        /// キャッシュリスト(m_WatchCaches)
        /// </summary>
        private WatchCacheBase[] m_WatchCaches;
        /// <summary>
        /// キャッシュリスト(m_WatchCaches)
        /// </summary>
        public WatchCacheBase[] WatchCaches
        {
            // The array is returned as the same reference, not a copy, and it is null until
            // something assigns it.
            get { return this.m_WatchCaches; }
            set { this.m_WatchCaches = value; }
        }

        /// <summary>
        /// 次回アラート時刻ディクショナリ
        /// </summary>
        private Dictionary<string, UTCDateTime> m_NextAlertTimeDictionary;
        /// <summary>
        /// 次回アラート時刻ディクショナリ
        /// </summary>
        public Dictionary<string, UTCDateTime> NextAlertTimeDictionary
        {
            get
            {
                // The dictionary is created on the first read, and the same instance is returned
                // on every later read. Load, Save and Delete leave it untouched.
                if (m_NextAlertTimeDictionary == null)
                {
                    m_NextAlertTimeDictionary = new Dictionary<string, UTCDateTime>();
                }
                return m_NextAlertTimeDictionary;
            }
        }

        #endregion
    }
}
