using System;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Appends entries to one log file. Passes that run at once share one writer, and each entry
	/// is written whole: a line of local time, level and code, then each value on its own lines.
	/// </summary>
	public class LogWriter
	{
		private string m_FolderPath;
		private string m_FileName;
		private object m_Lock = new object();

		/// <summary>
		/// コンストラクタ: the folder is created at the first entry.
		/// </summary>
		/// <param name="inFolderPath"></param>
		/// <param name="inFileName"></param>
		public LogWriter(string inFolderPath, string inFileName)
		{
			m_FolderPath = inFolderPath;
			m_FileName = inFileName;
		}

		public void WriteLogInformationMessage(int inCode, params string[] inValues)
		{
			doWrite("Information", inCode, inValues);
		}

		public void WriteLogWarningMessage(int inCode, params string[] inValues)
		{
			doWrite("Warning", inCode, inValues);
		}

		public void WriteLogErrorMessage(int inCode, params string[] inValues)
		{
			doWrite("Error", inCode, inValues);
		}

		private void doWrite(string inLevel, int inCode, string[] inValues)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(UTCDateTime.NowDateTime.ToDisplayDateTimeWithMillisec(true));
			sb.Append('\t').Append(inLevel);
			sb.Append('\t').Append(inCode);
			sb.Append(Environment.NewLine);
			foreach(string value in inValues)
			{
				sb.Append(value.TrimEnd());
				sb.Append(Environment.NewLine);
			}
			lock(m_Lock)
			{
				Directory.CreateDirectory(m_FolderPath);
				File.AppendAllText(Path.Combine(m_FolderPath, m_FileName), sb.ToString());
			}
		}
	}
}
