/*
 * Checks how BinaryTextReader splits a file into lines. Each case writes bytes to a temp file,
 * opens a reader with a target size, a default encoding, a delimiter and a buffer size, seeks to
 * zero, and collects Lines from every successful Read. The cases cover a byte order mark that
 * overrides the default encoding, buffers smaller than one character, Shift_JIS, and a target size
 * that stops partway through the file. They also cover a missing file and a target size past the
 * end of the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class BinaryTextReaderTests
    {
        /// <summary>
        /// A negative inTargetFileSize means the whole file. Any other value is passed as the size
        /// the reader treats as the file's length.
        /// </summary>
        private static List<string> doReadLines(byte[] inFile, Encoding inDefaultEncoding, LineDelimiterTypeCode inLineDelimiterType, int inBufferSize, long inTargetFileSize = -1)
        {
            string filePath = Path.GetTempFileName();
            File.WriteAllBytes(filePath, inFile);
            List<string> lines = new List<string>();
            using (BinaryTextReader reader = new BinaryTextReader(filePath, inTargetFileSize < 0 ? inFile.Length : inTargetFileSize, inDefaultEncoding, inLineDelimiterType, inBufferSize))
            {
                // Lines are gathered only when Seek(0) succeeds, so a file the reader cannot
                // position in gives an empty list.
                if (reader.Seek(0))
                {
                    while (reader.Read()) { lines.AddRange(reader.Lines); }
                }
            }
            File.Delete(filePath);
            return lines;
        }

        private static byte[] doBytes(byte[] inBOM, Encoding inEncoding, string inText) => inBOM.Concat(inEncoding.GetBytes(inText)).ToArray();

        [Fact]
        public void LinesAreReadInEachEncodingAndDelimiterAcrossSmallReadsUpToTheTargetSize()
        {
            // The UTF-8 BOM wins over the ASCII default. With a 4-byte buffer the three-byte
            // Japanese characters fall across reads, yet the expected lines come back whole.
            Assert.Equal(new[] { "日本語の行", "second", "last" }, doReadLines(doBytes(BinaryTextReader.FileBOM_UTF8, Encoding.UTF8, "日本語の行\r\nsecond\r\nlast"), Encoding.ASCII, LineDelimiterTypeCode.CRLF, 4));
            Assert.Equal(new[] { "ab", "cd" }, doReadLines(doBytes(new byte[0], Encoding.UTF8, "ab\ncd\n"), Encoding.UTF8, LineDelimiterTypeCode.LF, 1024));
            // A big-endian UTF-16 BOM with a 6-byte buffer. The trailing CR ends the last line
            // without adding an empty one.
            Assert.Equal(new[] { "big", "endian" }, doReadLines(doBytes(BinaryTextReader.FileBOM_Unicode_BE, Encoding.BigEndianUnicode, "big\rendian\r"), Encoding.UTF8, LineDelimiterTypeCode.CR, 6));
            Assert.Equal(new[] { "little", "endian" }, doReadLines(doBytes(BinaryTextReader.FileBOM_Unicode_LE, Encoding.Unicode, "little\nendian\n"), Encoding.UTF8, LineDelimiterTypeCode.LF, 1024));
            // Shift_JIS double-byte characters with a 3-byte buffer, so characters straddle reads.
            Assert.Equal(new[] { "エラー発生", "終了" }, doReadLines(doBytes(new byte[0], TextEncode.Shift_JIS, "エラー発生\r\n終了\r\n"), TextEncode.Shift_JIS, LineDelimiterTypeCode.CRLF, 3));
            // A target of 6 bytes covers "one\ntw", so the last line is returned cut short and
            // without its delimiter.
            Assert.Equal(new[] { "one", "tw" }, doReadLines(Encoding.UTF8.GetBytes("one\ntwo\nthree\n"), Encoding.UTF8, LineDelimiterTypeCode.LF, 2, 6));
        }

        [Fact]
        public void AMissingFileOrATargetPastTheFileReadsNothing()
        {
            using (BinaryTextReader reader = new BinaryTextReader(Path.Combine(Path.GetTempPath(), "wtc-missing.log"), 10, Encoding.UTF8, LineDelimiterTypeCode.LF, 1024))
            {
                Assert.True(reader.FileNotFound);
                Assert.False(reader.Seek(0));
                Assert.False(reader.Read());
            }
            // A target of 100 bytes on a 6-byte file reads nothing.
            Assert.Empty(doReadLines(Encoding.UTF8.GetBytes("short\n"), Encoding.UTF8, LineDelimiterTypeCode.LF, 1024, 100));
        }
    }
}
