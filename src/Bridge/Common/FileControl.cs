using System;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// File listing and file sizes.
	/// </summary>
	public static class FileControl
	{
		/// <summary>
		/// Size unit, valued at its number of bytes
		/// </summary>
		public enum SizeUnit : long
		{
			MByte = 1024 * 1024,
		}

		/// <summary>
		/// The files of the folder that match inSearchPattern, sorted by name; none for a missing
		/// folder.
		/// </summary>
		/// <param name="inFolderPath"></param>
		/// <param name="inSearchPattern"></param>
		public static FileInfo[] GetSortingFilesByFileName(string inFolderPath, string inSearchPattern)
		{
			if(!Directory.Exists(inFolderPath)) return new FileInfo[0];
			FileInfo[] files = new DirectoryInfo(inFolderPath).GetFiles(inSearchPattern);
			Array.Sort(files, (inFile1, inFile2) => string.CompareOrdinal(inFile1.Name, inFile2.Name));
			return files;
		}

		public static long GetFileSize(int inSize, SizeUnit inSizeUnit)
		{
			return inSize * (long)inSizeUnit;
		}

		/// <summary>
		/// The size in its largest whole unit, with the exact byte count: "1.50 KB (1,536 Byte)".
		/// </summary>
		/// <param name="inFileSize"></param>
		public static string EditFileSizeExtension(long inFileSize)
		{
			string[] units = new string[] { "Byte", "KB", "MB", "GB", "TB" };
			double size = inFileSize;
			int unit = 0;
			while(1024 <= size && unit < units.Length - 1)
			{
				size /= 1024;
				unit++;
			}
			if(unit == 0) return inFileSize.ToString("#,##0") + " Byte";
			return size.ToString("#,##0.00") + " " + units[unit] + " (" + inFileSize.ToString("#,##0") + " Byte)";
		}
	}
}
