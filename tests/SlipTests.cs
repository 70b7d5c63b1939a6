/*
 * Checks that hashing a 3 GiB file, larger than Int32.MaxValue bytes, reads only its first
 * FileHashLength bytes. With the default of 1024, the expected hash is the SHA-512 of 1024 zero
 * bytes.
 */
using System.IO;
using System.Security.Cryptography;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class SlipTests
    {
        [Fact]
        public void AFileOfThreeGigabytesHashesItsFirstBytes()
        {
            using TestHome home = new TestHome();
            INITextLogWatch_File target = home.AddTarget("RetryCount=0");
            string filePath = Path.Combine(home.LogsFolderPath, "big.log");
            // SetLength fills the file with zeros to 3 GiB without writing any data.
            using (FileStream file = new FileStream(filePath, FileMode.Create)) { file.SetLength(3L * 1024 * 1024 * 1024); }
            WatchCache_LogRotation1 cache = new WatchCache_LogRotation1(new WorkerThread(target, home.LogWriter), new FileInfo(filePath));
            cache.SetFileHash();
            Assert.Equal(SHA512.HashData(new byte[1024]), cache.FileHash);
        }
    }
}
