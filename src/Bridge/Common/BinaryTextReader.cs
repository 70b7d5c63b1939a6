/*
 * Reads a text file in chunks of up to BufferSize bytes, stopping at a target byte size, and hands
 * back only complete lines on each call. The encoding comes from a UTF-8 or UTF-16 BOM, or from
 * the default encoding when there is none. The constructor opens the file, and a missing file is
 * recorded instead of thrown. Seek must run before Read: it detects the BOM, positions the reader,
 * clears the carry-over buffer and picks the splitter for the delimiter. Each Read decodes the
 * leftover bytes plus a new chunk, puts finished lines in Lines, and keeps the unfinished tail as
 * bytes for the next call.
 */
using System;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Text file reader class for UTF-8, Unicode BE, Unicode LE.
	/// </summary>
	public class BinaryTextReader : DisposeBase
	{
		public string FilePath { get; private set; }
		/// <summary>
		/// Byte offset where reading stops; Seek fails when the file on disk is shorter than this.
		/// </summary>
		public long TargetFileSize { get; private set; }
		public Encoding FileEncoding { get; private set; }
		public Encoding DefaultEncoding { get; private set; }
		public LineDelimiterTypeCode LineDelimiterType { get; private set; }
		public byte[] LineDelimiterBytes { get; private set; }
		public int BufferSize { get; private set; }
		/// <summary>
		/// Offset just past the last line put in Lines, or the start of a carried partial line, so
		/// it can be passed back to Seek to resume.
		/// </summary>
		public long CurrentPosition { get; private set; }
		public FileBOMTypeCode FileBOMType { get; private set; }
		/// <summary>
		/// Empty for NoBOM, so Seek's skip past the BOM does nothing for such files.
		/// </summary>
		public byte[] FileBOMBytes
		{
			get
			{
				if (FileBOMType == FileBOMTypeCode.UTF8)         return FileBOM_UTF8;
				if (FileBOMType == FileBOMTypeCode.Unicode_BE)   return FileBOM_Unicode_BE;
				if (FileBOMType == FileBOMTypeCode.Unicode_LE)   return FileBOM_Unicode_LE;
				return new byte[0];
			}
		}
		private static byte[] s_FileBOM_UTF8 = new byte[] { 0xEF, 0xBB, 0xBF };
		public static byte[] FileBOM_UTF8
		{
			get { return s_FileBOM_UTF8; }
		}
		private static byte[] s_FileBOM_Unicode_BE = new byte[] { 0xFE, 0xFF };
		public static byte[] FileBOM_Unicode_BE
		{
			get { return s_FileBOM_Unicode_BE; }
		}
		private static byte[] s_FileBOM_Unicode_LE = new byte[] { 0xFF, 0xFE };
		public static byte[] FileBOM_Unicode_LE
		{
			get { return s_FileBOM_Unicode_LE; }
		}
		public string[] Lines { get; private set; }
		public bool EOF { get; private set; }
		public bool FileNotFound { get; private set; }

		private BinaryTextReader.SplitString m_SplitString;
		/// <summary>
		/// Bytes of an unfinished trailing line, kept to be decoded together with the next chunk.
		/// </summary>
		private byte[] m_BeforeBuffer;
		private BinaryReader m_BinaryReader;

		/// <summary>
		/// CRLF is held as a string array because a two-character separator needs the string[]
		/// overload of String.Split.
		/// </summary>
		private static string[] s_LineDelimiterCRLF = new string[] { new string(new char[] { '\r', '\n' }) };
		private static char[] s_LineDelimiterCR = new char[] { '\r' };
		private static char[] s_LineDelimiterLF = new char[] { '\n' };

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inFilePath"></param>
		/// <param name="inTargetFileSize"></param>
		/// <param name="inDefaultEncoding"></param>
		/// <param name="inLineDelimiterType"></param>
		/// <param name="inBufferSize"></param>
		public BinaryTextReader(
			string inFilePath,
			long inTargetFileSize,
			Encoding inDefaultEncoding,
			LineDelimiterTypeCode inLineDelimiterType,
			int inBufferSize)
		{
			// Registering the release first means Dispose closes the reader however construction
			// ends.
			AddRelease(new ReleaseMethod(doRelease));

			try
			{
				FilePath       = inFilePath;
				TargetFileSize = inTargetFileSize;
				DefaultEncoding = inDefaultEncoding;
				LineDelimiterType = inLineDelimiterType;
				BufferSize = inBufferSize;

				try
				{
					m_BinaryReader = new BinaryReader(FilePath, FileShare.Read | FileShare.Write | FileShare.Delete);
				}
				catch(FileNotFoundException)
				{
					// A missing file does not throw; with these flags, Seek and Read just return
					// false.
					FileNotFound   = true;
					EOF            = true;
					m_BinaryReader = null;
					return;
				}
				catch
				{
					throw;
				}

				FileNotFound = false;
				EOF = false;
			}
			catch
			{
				// If anything fails after the file is opened, the reader is closed before the
				// exception propagates.
				doRelease();
				throw;
			}
		}

		private void doRelease()
		{
			// The null check lets doRelease run twice, from this catch and from the registered
			// release, without error.
			if(m_BinaryReader == null) return;
			m_BinaryReader.Dispose();
			m_BinaryReader = null;
			m_BeforeBuffer = null;
		}

		/// <summary>
		/// ファイル上での格納位置から読み込みを開始できるようにリセットする。
		/// </summary>
		/// <param name="inPosition"></param>
		public bool Seek(long inPosition)
		{
			if(FileNotFound)
			{
				EOF = true;
				return false;
			}

			if(TargetFileSize > m_BinaryReader.FileLength)
			{
				EOF = true;
				return false;
			}

			// This moves the reader to offset 0 to read the BOM; the position is set again below.
			doGetFileBOM();

			// If BOM exists, seek at BOM after
			if(inPosition < FileBOMBytes.Length)
			{
				// A position inside the BOM is moved past it; with a UTF-8 BOM, Seek(0) and
				// Seek(2) both start at 3.
				CurrentPosition = FileBOMBytes.Length;
			}
			else
			{
				CurrentPosition = inPosition;
			}

			// A position equal to TargetFileSize is accepted, but the next Read then finds nothing
			// left and returns false.
			if(TargetFileSize < CurrentPosition)
			{
				EOF = true;
				return false;
			}

			m_BinaryReader.Position = CurrentPosition;
			m_BeforeBuffer = new byte[0];
			Lines = new string[0];
			EOF = false;

			// LineDelimiterの設定
			if(LineDelimiterType == LineDelimiterTypeCode.CRLF)
			{
				// Delimiter bytes are encoded in the file's encoding, so CRLF is 2 bytes in UTF-8
				// but 4 in UTF-16; doRead uses this length to count the bytes it has used up.
				// NOCODE falls to the LF branch.
				LineDelimiterBytes = FileEncoding.GetBytes(s_LineDelimiterCRLF[0]);
				m_SplitString      = new SplitString(doSplit_CRLF);
			}
			else if(LineDelimiterType == LineDelimiterTypeCode.CR)
			{
				LineDelimiterBytes = FileEncoding.GetBytes(s_LineDelimiterCR);
				m_SplitString      = new SplitString(doSplit_CR);
			}
			else
			{
				LineDelimiterBytes = FileEncoding.GetBytes(s_LineDelimiterLF);
				m_SplitString      = new SplitString(doSplit_LF);
			}

			return true;
		}

		private delegate string[] SplitString(string inString);

		/// <summary>
		/// ファイルBOMから、ファイルエンコーディング、ファイルBOMの種類を求める。
		/// </summary>
		private void doGetFileBOM()
		{
			// Seek to Read File Top
			m_BinaryReader.Position = 0;
			// If three bytes cannot be read, the file is treated as having no BOM and the default
			// encoding applies.
			if (!m_BinaryReader.Read(3))
			{
				FileBOMType = FileBOMTypeCode.NoBOM;
				FileEncoding = DefaultEncoding;
				return;
			}

			// UTF-8 is tested first; the UTF-16 tests compare only the first two of the three
			// bytes read.
			if(doCheckFileBOM(m_BinaryReader.Binary, s_FileBOM_UTF8))
			{
				FileBOMType = FileBOMTypeCode.UTF8;
				FileEncoding = Encoding.UTF8;
				return;
			}
			if(doCheckFileBOM(m_BinaryReader.Binary, s_FileBOM_Unicode_BE))
			{
				FileBOMType = FileBOMTypeCode.Unicode_BE;
				FileEncoding = Encoding.BigEndianUnicode;
				return;
			}
			if(doCheckFileBOM(m_BinaryReader.Binary, s_FileBOM_Unicode_LE))
			{
				FileBOMType = FileBOMTypeCode.Unicode_LE;
				FileEncoding = Encoding.Unicode;
				return;
			}

			FileBOMType  = FileBOMTypeCode.NoBOM;
			FileEncoding = DefaultEncoding;
		}

		/// <summary>
		/// inFileのバイナリがinBOMバイナリと一致しているか判定。
		/// Check method returning true when it coincides with inBOM.
		/// </summary>
		/// <param name="inFile"></param>
		/// <param name="inBOM"></param>
		/// <returns></returns>
		private bool doCheckFileBOM(byte[] inFile, byte[] inBOM)
		{
			if(inFile.Length < inBOM.Length) return false;

			for(int i = 0; i < inBOM.Length; i++)
			{
				if(inFile[i] != inBOM[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// 現在位置から、1行以上読み込めるまでファイルを読み込む。
		/// </summary>
		public bool Read()
		{
            //Read until reading line number.
            do
            {
                // A chunk that holds no complete line is carried over and reading goes on, so one
                // call may read many chunks; Lines is null when nothing is left.
                if (!doRead())
                {
                    Lines = null;
                    return false;
                }
            } while (Lines.Length == 0);
            return true;
		}

		/// <summary>
		/// 現在位置から最大BufferSize分のデータをファイルから読みとる。
		/// </summary>
		private bool doRead()
		{
			// Check EOF flag
			if(EOF)
			{
				Lines = new string[0];
				return false;
			}

			// Calc read data size
			long remainder = TargetFileSize - m_BinaryReader.Position;
			if(remainder < 1)
			{
				Lines = new string[0];
				return false;
			}

			// The chunk is capped at BufferSize; with 10 bytes left and BufferSize 4096, only 10
			// are read.
			long sizeToRead = remainder;
			if(sizeToRead > BufferSize) sizeToRead = BufferSize;

			// Read File
			if(!m_BinaryReader.Read((int)sizeToRead))
			{
				// Out of file Size
				EOF = true;
				Lines = new string[0];
				CurrentPosition = TargetFileSize;
				return false;
			}

			// Reaching the target here sets EOF now, so a final line without a delimiter is
			// returned below instead of being carried over.
			if(TargetFileSize == m_BinaryReader.Position)
				EOF = true;

			// Buffer creation for split: before buffer + read
			byte[] buffer;
			// With no carry-over, the freshly read bytes are split without copying.
			if(m_BeforeBuffer.Length == 0)
			{
				buffer = m_BinaryReader.Binary;
			}
			else
			{
				buffer = new byte[m_BeforeBuffer.Length + m_BinaryReader.Binary.Length];
				Array.Copy(m_BeforeBuffer, 0, buffer, 0, m_BeforeBuffer.Length);
				Array.Copy(m_BinaryReader.Binary, 0, buffer, m_BeforeBuffer.Length, m_BinaryReader.Binary.Length);
			}
			// StringSplitOptions.None keeps empty entries, so text ending in a delimiter yields an
			// empty last element.
			string[] ret = m_SplitString(FileEncoding.GetString(buffer));

			// Split
			if(ret[ret.Length - 1].Length == 0)
			{
				// end data body
				m_BeforeBuffer = new byte[0];
				// Example: "a\r\nb\r\n" splits into "a", "b", "", so Lines gets two lines and
				// nothing is carried over.
				Lines = new string[ret.Length - 1];
				for(int i = 0; i < Lines.Length; i++)
				{
					Lines[i] = ret[i];
				}

				CurrentPosition = m_BinaryReader.Position;
				return true;
			}

			if(EOF)
			{
				// last data body (No CRLF at end )
				m_BeforeBuffer = new byte[0];
				// At EOF the last element is a real line with no delimiter after it, so all
				// elements are returned.
				Lines = ret;

				CurrentPosition = TargetFileSize;
				return true;
			}

			if(ret.Length == 1)
			{
				// No delimiter was found, so the whole buffer is kept and Read asks for another
				// chunk.
				m_BeforeBuffer = buffer;
				Lines = new string[0];
				return true;
			}

			Lines = new string[ret.Length - 1];

			//Calc data length to remove completed lines from end of buffer
			int length = 0;
			// The bytes used up are worked out by encoding each complete line again and adding the
			// delimiter length; with UTF-8 lines "ab" and "c" and CRLF, that is 4 + 3 = 7 bytes,
			// and the rest is carried over.
			for(int i = 0; i < ret.Length - 1; i++)
			{
				Lines[i] = ret[i];
				byte[] bytes = FileEncoding.GetBytes(ret[i]);
				length += bytes.Length;
				length += LineDelimiterBytes.Length;
			}

			// Split buffer to read buffer and uncompleted lines buffer
			int remain = buffer.Length - length;
			m_BeforeBuffer = new byte[remain];
			Array.Copy(buffer, length, m_BeforeBuffer, 0, remain);
			// The position steps back over the carried bytes, so it marks the start of the
			// unfinished line.
			CurrentPosition = m_BinaryReader.Position - remain;
			return true;
		}

		/// <summary>
		/// 文字列を改行文字で分割し、配列に設定して返す。
		/// </summary>
		/// <param name="inString"></param>
		/// <returns></returns>
		private string[] doSplit_CRLF(string inString)
		{
			// Only the full CR-LF pair splits here; a lone CR or LF stays inside the line text.
			return inString.Split(s_LineDelimiterCRLF, StringSplitOptions.None);
		}

		private string[] doSplit_CR(string inString)
		{
			return inString.Split(s_LineDelimiterCR, StringSplitOptions.None);
		}

		private string[] doSplit_LF(string inString)
		{
			return inString.Split(s_LineDelimiterLF, StringSplitOptions.None);
		}
	}

	/// <summary>
	/// File BOM Type
	/// </summary>
	public enum FileBOMTypeCode
	{
		/// <summary>
		/// UTF8 with BOM
		/// </summary>
		UTF8		    = 100,
		/// <summary>
		/// Unicode(Big endian) with BOM
		/// </summary>
		Unicode_BE	    = 200,
		/// <summary>
		/// Unicode(Little endian) with BOM
		/// </summary>
		Unicode_LE	    = 300,
		/// <summary>
		/// No BOM
		/// </summary>
		NoBOM = 900,
	}

	/// <summary>
	/// Line Delimiter Type
	/// </summary>
	public enum LineDelimiterTypeCode
	{
		/// <summary>
		/// \r\n
		/// </summary>
		CRLF = 100,
		/// <summary>
		/// \r
		/// </summary>
		CR = 200,
		/// <summary>
		/// \n
		/// </summary>
		LF = 300,
		/// <summary>
		/// Not set: read as LF
		/// </summary>
		NOCODE = 900,
	}
}
