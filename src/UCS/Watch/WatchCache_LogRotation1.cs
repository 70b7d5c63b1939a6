/*
 * Decides how much of a rotating log file to read by comparing a fresh snapshot with the previous
 * snapshot of the same path. A first sighting goes through NewCache, which hashes the file's
 * prefix and reads all of it. Later sightings go through MatchCache, where doSetCondition compares
 * write ticks, sizes and prefix hashes to pick a condition code and a ReadRange, and the file is
 * then read from offset 0, from the previous size, or not at all. Each decision is logged through
 * EditFileProperty, except unchanged sightings that follow a new entry or another unchanged one.
 */
using System;
using System.IO;
using System.Text;

using lorrevia.com.Bridge;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Watch;

namespace lorrevia.com.UCS.Watch
{
    public class WatchCache_LogRotation1 : WatchCacheBase
    {
        /// <summary>
        /// Chosen by doSetCondition and acted on by MatchCache: All reads from offset 0, Append
        /// reads from the previous snapshot's size, and None reads nothing.
        /// </summary>
        public enum ReadRangeCode
        {
            All = 100,
            Append = 200,
            None = 300
        }

        /// <summary>
        /// Condition codes stored in PointCondition and written to the log; 1Z marks an unchanged
        /// file, and doCheckSkipWrite keys on it.
        /// </summary>
        private const string c_PointCondition_1A = "1A";
        private const string c_PointCondition_1B = "1B";
        private const string c_PointCondition_1C = "1C";
        private const string c_PointCondition_1D = "1D";
        private const string c_PointCondition_1E = "1E";
        private const string c_PointCondition_1F = "1F";
        private const string c_PointCondition_1G = "1G";
        private const string c_PointCondition_1H = "1H";
        private const string c_PointCondition_1Z = "1Z";

        /// <summary>
        /// The size requested for the last hash, not the number of bytes actually hashed, which
        /// GetFileHash caps at the configured limit: a 5000-byte file with a limit of 1024 stores
        /// 5000 here but hashes 1024 bytes.
        /// </summary>
        public int FileHashLength
        {
            get;
            private set;
        }
        public byte[] FileHash
        {
            get;
            private set;
        }

        public WatchCache_LogRotation1(WorkerThread inWorkerThread, System.IO.FileInfo inFileInfo) 
            :base(inWorkerThread, inFileInfo)
        {
        }

        #region WriteEntry

        /// <summary>
        /// An empty PointCondition marks a first sighting, so EditFileProperty omits the condition
        /// lines and a later doCheckSkipWrite treats it as having no previous condition.
        /// </summary>
        public void WriteNewEntry()
        {
            PointCondition = string.Empty;
            ReadRange = ReadRangeCode.None;
            WorkerThread.LogWriterForWTC.WriteLogInformationMessage((int)LogCodeWTC.Log_FileInformationNewCreate, EditFileProperty());
        }

        public string PointCondition
        {
            get;
            private set;
        }
        public ReadRangeCode ReadRange
        {
            get;
            private set;
        }

        /// <summary>
        /// The condition is stored before the skip check because doCheckSkipWrite and
        /// EditFileProperty both read it.
        /// </summary>
        public void WriteMatchEntry(string inPointCondition, ReadRangeCode inReadRange, WatchCache_LogRotation1 inBeforeWatchCache_LogRotation1)
        {
            this.PointCondition = inPointCondition;
            this.ReadRange = inReadRange;

            if (doCheckSkipWrite(inBeforeWatchCache_LogRotation1)) { return; }
            WorkerThread.LogWriterForWTC.WriteLogInformationMessage((int)LogCodeWTC.Log_FileInformationMatchChange, inBeforeWatchCache_LogRotation1.EditFileProperty(), EditFileProperty());
        }

        /// <summary>
        /// Logging is skipped only when this sighting is 1Z and the previous condition was empty or
        /// the same. For example, 1B then 1Z is logged, 1Z then 1Z is not, and a new entry then 1Z
        /// is not.
        /// </summary>
        private bool doCheckSkipWrite(WatchCache_LogRotation1 inBeforeWatchCache_LogRotation1)
        {
            if (string.IsNullOrEmpty(inBeforeWatchCache_LogRotation1.PointCondition) == false)
            {
                if (this.PointCondition != inBeforeWatchCache_LogRotation1.PointCondition)
                {
                    return false;
                }
            }

            if (this.PointCondition == c_PointCondition_1Z) { return true; }
            return false;
        }

        /// <summary>
        /// Builds the multi-line text used in the log messages; size, times and hash are added only
        /// for a found file, since LastWriteTime is null otherwise.
        /// </summary>
        public string EditFileProperty()
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(this.PointCondition) == false)
            {
                sb.Append("Condition Point : ");
                sb.Append(this.PointCondition);
                sb.Append(System.Environment.NewLine);

                sb.Append("Read Range : ");
                sb.Append(this.ReadRange.ToString());
                sb.Append(System.Environment.NewLine);
            }

            sb.Append("File Exists : ");
            sb.Append(FileFound);
            sb.Append(System.Environment.NewLine);

            sb.Append("Folder Path : ");
            sb.Append(FolderPath);
            sb.Append(System.Environment.NewLine);

            sb.Append("File Name : ");
            sb.Append(FileName);
            sb.Append(System.Environment.NewLine);

            if (FileFound)
            {
                sb.Append("File Size : ");
                sb.Append(FileControl.EditFileSizeExtension(FileSize));
                sb.Append(System.Environment.NewLine);

                sb.Append("File Last Write Time(UTC) : ");
                sb.Append(LastWriteTime.ToDisplayDateTimeWithMillisec(false));
                sb.Append(System.Environment.NewLine);

                sb.Append("File Last Write Time(Ticks) : ");
                sb.Append(LastUpdatedTime_Ticks.ToString("#,##0"));
                sb.Append(System.Environment.NewLine);

                sb.Append("File Hash : ");
                sb.Append(ConvertMethod.Byte2HexString(FileHash));
                sb.Append(System.Environment.NewLine);

                sb.Append("File Hash Length : ");
                sb.Append(FileHashLength.ToString("#,##0"));
                sb.Append(System.Environment.NewLine);
            }

            return sb.ToString();
        }

        #endregion WriteEntry

        public void SetFileHash()
        {
            // Sizes of 2 GB or more are held at int.MaxValue before the cast, so they do not wrap;
            // GetFileHash then caps the length at FileHashLength.
            SetFileHash((int)Math.Min(FileSize, int.MaxValue));
        }

        /// <summary>
        /// The hash and its requested length are replaced together, so a later comparison knows
        /// which prefix the hash covers.
        /// </summary>
        public void SetFileHash(int inFileHashSize)
        {
            FileHash = GetFileHash(FolderPath, FileName, inFileHashSize);
            FileHashLength = inFileHashSize;
        }

        /// <summary>
        /// The hash must exist before WriteNewEntry formats it; the whole file is then read from
        /// offset 0, using the size taken at construction.
        /// </summary>
        public override bool NewCache()
        {
            SetFileHash();
            WriteNewEntry();
            WorkerThread.LogWriterForWTC.WriteLogInformationMessage((int)LogCodeWTC.Log_ProcessingOutputReadFileTextLog, this.WorkerThread.INITextLogWatch_File.INIFile.INIFileName, FilePath);
            return ReadAndWrite(this.FolderPath, this.FileSize, this.FileName, 0);
        }

        /// <summary>
        /// The previous snapshot must be a WatchCache_LogRotation1 or the cast throws
        /// InvalidCastException; a ReadRange of None returns true without reading.
        /// </summary>
        public override bool MatchCache(WatchCacheBase inBeforeWatchTargetFile)
        {
            doSetCondition((WatchCache_LogRotation1)inBeforeWatchTargetFile);

            if (ReadRange == ReadRangeCode.All)
            {
                WorkerThread.LogWriterForWTC.WriteLogInformationMessage(3010, this.WorkerThread.INITextLogWatch_File.INIFile.INIFileName, FilePath);
                return ReadAndWrite(this.FolderPath, this.FileSize, this.FileName, 0);
            }

            if (ReadRange == ReadRangeCode.Append)
            {
                WorkerThread.LogWriterForWTC.WriteLogInformationMessage(3020, this.WorkerThread.INITextLogWatch_File.INIFile.INIFileName, FilePath);
                // Append starts at the previous snapshot's size: if the sizes were 500 and then
                // 800, reading starts at byte 500 of the 800-byte file.
                return ReadAndWrite(this.FolderPath, this.FileSize, this.FileName, inBeforeWatchTargetFile.FileSize);
            }

            return true;
        }

        /// <summary>
        /// The cases are tested in order, so a write time that moved backward decides the outcome
        /// even when the size also changed.
        /// </summary>
        private void doSetCondition(WatchCache_LogRotation1 inBeforeWatchTargetFile)
        {
            if (inBeforeWatchTargetFile.LastUpdatedTime_Ticks > LastUpdatedTime_Ticks) // UPDATE TIME IS PAST
            {
                SetFileHash();
                WriteMatchEntry(c_PointCondition_1A, ReadRangeCode.None, inBeforeWatchTargetFile);
                return;
            }

            if (inBeforeWatchTargetFile.FileSize < FileSize) // FILE SIZE IS BIGGER
            {
                SetFileHash();

                byte[] oldHash;
                // When the previous hash covered fewer bytes than the limit, the current file is
                // hashed again over that same shorter prefix so both hashes span equal lengths.
                // With a limit of 1024, a previous size of 500 and a current size of 800, the
                // first 500 bytes are hashed again and compared; otherwise both hashes already
                // span the full limit.
                if (inBeforeWatchTargetFile.FileHashLength < this.WorkerThread.INITextLogWatch_File.FileHashLength)
                {
                    oldHash = GetFileHash(this.FolderPath, this.FileName, inBeforeWatchTargetFile.FileHashLength);
                }
                else
                {
                    oldHash = this.FileHash;
                }

                // A matching prefix is taken to mean the old content is still in place and has
                // only grown, giving Append; a different prefix gives a full read.
                if (CheckMethod.CompareBytes(oldHash, inBeforeWatchTargetFile.FileHash) == true)
                {
                    WriteMatchEntry(c_PointCondition_1B, ReadRangeCode.Append, inBeforeWatchTargetFile);
                    return;
                }

                WriteMatchEntry(c_PointCondition_1C, ReadRangeCode.All, inBeforeWatchTargetFile);
                return;
            }

            if (inBeforeWatchTargetFile.FileSize == FileSize)
            {
                // Same size but a newer write time: equal hashes defer to the
                // ReadSameSizeUpdateFuture2 setting (1G reads all, 1H reads nothing), and
                // different hashes give 1F and a full read.
                if (inBeforeWatchTargetFile.LastUpdatedTime_Ticks < LastUpdatedTime_Ticks) // UPDATE TIME IS FUTURE
                {
                    SetFileHash();
                    if (CheckMethod.CompareBytes(this.FileHash, inBeforeWatchTargetFile.FileHash) == true)
                    {
                        if (this.WorkerThread.INITextLogWatch_File.ReadSameSizeUpdateFuture2)
                        {
                            WriteMatchEntry(c_PointCondition_1G, ReadRangeCode.All, inBeforeWatchTargetFile);
                            return;
                        }
                        else
                        {
                            WriteMatchEntry(c_PointCondition_1H, ReadRangeCode.None, inBeforeWatchTargetFile);
                            return;
                        }
                    }

                    WriteMatchEntry(c_PointCondition_1F, ReadRangeCode.All, inBeforeWatchTargetFile);
                    return;

                }
                else // NOT UPDATE
                {
                    // Nothing changed, so the previous hash and length are carried over without
                    // opening the file.
                    this.FileHash = inBeforeWatchTargetFile.FileHash;
                    this.FileHashLength = inBeforeWatchTargetFile.FileHashLength;
                    WriteMatchEntry(c_PointCondition_1Z, ReadRangeCode.None, inBeforeWatchTargetFile);
                    return;
                }
            }

            // Reached only when the file shrank and its write time did not move backward; the
            // ReadSmallSizeUpdateFuture2 setting chooses a full read (1D) or none (1E).
            SetFileHash(); // FILE SIZE IS SMALLER
            if (this.WorkerThread.INITextLogWatch_File.ReadSmallSizeUpdateFuture2)
            {
                WriteMatchEntry(c_PointCondition_1D, ReadRangeCode.All, inBeforeWatchTargetFile);
            }
            else
            {
                WriteMatchEntry(c_PointCondition_1E, ReadRangeCode.None, inBeforeWatchTargetFile);
            }
            return;
        }

    }
}
