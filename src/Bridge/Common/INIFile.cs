using System;
using System.Collections.Generic;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// A settings file of Key=Value lines: read once, changed in memory, written back by Save.
	/// Lines that hold no key, and keys never set, are written back as they were read.
	/// </summary>
	public class INIFile
	{
		private const string c_SystemCD = "SystemCD";

		private string m_FolderPath;
		private List<string> m_Lines = new List<string>();
		private StringComparison m_KeyComparison;

		public string INIFileName { get; private set; }

		/// <summary>
		/// コンストラクタ: reads the file; a missing file has no keys.
		/// </summary>
		/// <param name="inFolderPath"></param>
		/// <param name="inFileName"></param>
		/// <param name="inIsCaseSensitiveKey">false: "maxthreadcount" finds MaxThreadCount.</param>
		public INIFile(string inFolderPath, string inFileName, bool inIsCaseSensitiveKey)
		{
			m_FolderPath = inFolderPath;
			INIFileName = inFileName;
			m_KeyComparison = inIsCaseSensitiveKey ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if(File.Exists(doGetFilePath()))
			{
				m_Lines.AddRange(File.ReadAllLines(doGetFilePath()));
			}
		}

		/// <summary>
		/// The entry of a key, present in the file or not.
		/// </summary>
		/// <param name="inKey"></param>
		public INIFileEntry this[string inKey]
		{
			get { return new INIFileEntry(this, inKey); }
		}

		/// <summary>
		/// The value of the key, or null when the file does not hold it.
		/// </summary>
		internal string GetValue(string inKey)
		{
			int index = doFindLine(inKey);
			if(index < 0) return null;
			return m_Lines[index].Substring(m_Lines[index].IndexOf('=') + 1).Trim();
		}

		internal void SetValue(string inKey, string inValue)
		{
			int index = doFindLine(inKey);
			if(index < 0)
			{
				m_Lines.Add(inKey + "=" + inValue);
			}
			else
			{
				m_Lines[index] = inKey + "=" + inValue;
			}
		}

		/// <summary>
		/// Writes the lines back, recording the code of the system that saved them, and creates the
		/// folder when it is missing.
		/// </summary>
		/// <param name="inSystemCD"></param>
		public void Save(string inSystemCD)
		{
			SetValue(c_SystemCD, inSystemCD);
			Directory.CreateDirectory(m_FolderPath);
			File.WriteAllLines(doGetFilePath(), m_Lines);
		}

		public void Delete()
		{
			File.Delete(doGetFilePath());
		}

		private string doGetFilePath()
		{
			return Path.Combine(m_FolderPath, INIFileName);
		}

		private int doFindLine(string inKey)
		{
			for(int i = 0; i < m_Lines.Count; i++)
			{
				int separator = m_Lines[i].IndexOf('=');
				if(0 < separator && string.Equals(m_Lines[i].Substring(0, separator).Trim(), inKey, m_KeyComparison)) return i;
			}
			return -1;
		}
	}
}
