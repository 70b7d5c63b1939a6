using System.IO;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Reads a file as bytes from a position that can be set.
	/// </summary>
	public class BinaryReader : DisposeBase
	{
		private FileStream m_FileStream;

		/// <summary>
		/// The bytes of the last successful Read.
		/// </summary>
		public byte[] Binary { get; private set; }

		public long FileLength
		{
			get { return m_FileStream.Length; }
		}

		public long Position
		{
			get { return m_FileStream.Position; }
			set { m_FileStream.Position = value; }
		}

		/// <summary>
		/// Opens the file for reading; a missing file throws FileNotFoundException.
		/// </summary>
		/// <param name="inFilePath"></param>
		/// <param name="inFileShare"></param>
		public BinaryReader(string inFilePath, FileShare inFileShare)
		{
			AddRelease(new ReleaseMethod(doRelease));
			m_FileStream = new FileStream(inFilePath, FileMode.Open, FileAccess.Read, inFileShare);
			Binary = new byte[0];
		}

		/// <summary>
		/// Fills Binary with exactly inSize bytes from Position; returns false when fewer are left.
		/// </summary>
		/// <param name="inSize"></param>
		public bool Read(int inSize)
		{
			if(m_FileStream.Length - m_FileStream.Position < inSize) return false;
			Binary = new byte[inSize];
			m_FileStream.ReadExactly(Binary, 0, inSize);
			return true;
		}

		private void doRelease()
		{
			m_FileStream.Dispose();
		}
	}
}
