/*
 * Checks the global settings file and the per-target watch files: defaults, parsing, refusal of
 * unknown values, saving, listing order and file name rules. Global settings are read once per
 * process, so each load goes through a fresh collectible AssemblyLoadContext. Its members are
 * reached by reflection, since the loaded type is not the test's own copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace lorrevia.com.UCS.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// INITextLogWatch reads its file once per process, so each load runs in a fresh copy of
        /// the program, as a new start would.
        /// </summary>
        private static Type doLoadGlobalSettings(string inHomeFolderPath)
        {
            // The new context has its own statics, so the settings are read again from disk.
            Assembly program = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(INITextLogWatch).Assembly.Location);
            // Set before any settings property is read, so the fresh copy uses the test home's INI
            // folder.
            program.GetType("lorrevia.com.UCS.Common.UCSEnvironments").GetProperty("HomeFolderPath").SetValue(null, inHomeFolderPath);
            return program.GetType(typeof(INITextLogWatch).FullName);
        }

        [Fact]
        public void GlobalSettingsHaveDefaultsRefuseAnUnknownVersionAndSaveOnlyChangedKeys()
        {
            using TestHome home = new TestHome();
            string filePath = Path.Combine(home.INIFolderPath, INITextLogWatch.c_FileName);
            Type settings = doLoadGlobalSettings(home.HomeFolderPath);
            // With no settings file, MaxThreadCount is 5 and FolderPathMatchVersion is v010700.
            Assert.Equal(5, settings.GetProperty("MaxThreadCount").GetValue(null));
            Assert.Equal("v010700", settings.GetProperty("FolderPathMatchVersion").GetValue(null).ToString());

            // The file stores the version without its leading v: 010600 reads as v010600.
            File.WriteAllLines(filePath, new[] { "MaxThreadCount=2", "FolderPathMatchVersion=010600" });
            settings = doLoadGlobalSettings(home.HomeFolderPath);
            Assert.Equal("v010600", settings.GetProperty("FolderPathMatchVersion").GetValue(null).ToString());
            settings.GetProperty("MaxThreadCount").SetValue(null, 8);
            settings.GetMethod("Save").Invoke(null, null);
            // Saving keeps the existing keys in their order, writes the new value 8, and appends
            // SystemCD=WTC.
            Assert.Equal(new[] { "MaxThreadCount=8", "FolderPathMatchVersion=010600", "SystemCD=WTC" }, File.ReadAllLines(filePath));

            File.WriteAllLines(filePath, new[] { "FolderPathMatchVersion=9" });
            // The failure surfaces at the first property read, wrapped twice. The type is compared
            // by FullName because the exception type comes from the other load context.
            Exception refused = Assert.Throws<TargetInvocationException>(() => doLoadGlobalSettings(home.HomeFolderPath).GetProperty("MaxThreadCount").GetValue(null));
            Assert.Equal(typeof(UserException).FullName, refused.InnerException.InnerException.GetType().FullName);
        }

        [Fact]
        public void WatchTargetFilesAreListedLoadedSavedAndDeleted()
        {
            using TestHome home = new TestHome();
            string newFileName = INITextLogWatch_File.GetNewFileName();
            Assert.Matches(INITextLogWatch_File.c_FileName_Mask, newFileName);
            // Listed in reverse name order on purpose, to show the listing is sorted by name.
            string[] names = { "UCSTextLogWatch_BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB.ini", "UCSTextLogWatch_AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA.ini" };
            string[] lines = { "FolderPath=/var/log", "RetryCount=3", "FileNameCheckType=WindowsFileMask", "FileNameByWindowsMask=app.log.*" };
            File.WriteAllLines(Path.Combine(home.INIFolderPath, names[0]), lines);
            File.WriteAllLines(Path.Combine(home.INIFolderPath, names[1]), new[] { "IsEnable=False" });
            File.WriteAllText(Path.Combine(home.INIFolderPath, INITextLogWatch.c_FileName), "MaxThreadCount=1");
            // Neither this short-named file nor the global settings file appears in the list.
            File.WriteAllText(Path.Combine(home.INIFolderPath, "UCSTextLogWatch_1234.ini"), "");

            INITextLogWatch_File[] targets = INITextLogWatch_File.GetINITextLogWatch();
            // Listed in ordinal name order, only names matching the watch-file mask.
            Assert.Equal(new[] { names[1], names[0] }, targets.Select(t => t.INIFile.INIFileName));
            INITextLogWatch_File target = targets[1];
            // Unset keys default to 500 ms between retries, a 10-minute error interval, a 5 MiB
            // read buffer and a 1024-byte hash length.
            Assert.Equal((3, 500, 10, 5 * 1024 * 1024, 1024), (target.RetryCount, target.RetryIntervalMilliSeconds, target.ErrorIntervalMinutes, target.ReadBufferSize, target.FileHashLength));
            Assert.Equal((true, false, INITextLogWatch_File.TextEncodeTypeCode.Auto, LineDelimiterTypeCode.CRLF), (target.IsWatchTargetFolder, target.IsWatchSubFolder, target.TextEncodeType, target.LineDelimiterType));

            // An unchanged save leaves every line as it was, including the app.log.* mask.
            target.Save();
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(home.INIFolderPath, names[0])));
            target.RetryCount = 4;
            target.Save();
            // After RetryCount changes, the save rewrites it, writes the mask as app.log, and
            // appends FileVersion=11600 and SystemCD=WTC.
            Assert.Equal(new[] { "FolderPath=/var/log", "RetryCount=4", "FileNameCheckType=WindowsFileMask", "FileNameByWindowsMask=app.log", "FileVersion=11600", "SystemCD=WTC" }, File.ReadAllLines(Path.Combine(home.INIFolderPath, names[0])));
            target.Delete();
            Assert.False(File.Exists(Path.Combine(home.INIFolderPath, names[0])));

            // An unknown TextEncodeType value makes loading throw a UserException that names the
            // file.
            File.WriteAllLines(Path.Combine(home.INIFolderPath, names[1]), new[] { "TextEncodeType=EBCDIC" });
            UserException refused = Assert.Throws<UserException>(() => new INITextLogWatch_File(names[1]));
            Assert.Contains(names[1], refused.Message);
        }

        [Fact]
        public void WatchFolderExpandsNamesAndFileNameConditionIsARegularExpressionOrAMask()
        {
            using TestHome home = new TestHome();
            Environment.SetEnvironmentVariable("WTC_TEST_LOGS", "/srv/logs");
            // A variable with no value expands to an empty string, leaving the trailing slash seen
            // below.
            Environment.SetEnvironmentVariable("WTC_TEST_UNSET", null);
            INITextLogWatch_File target = home.AddTarget("FileNamePattern=^app\\d+\\.log$");
            target.FolderPath = "%WTC_TEST_LOGS%/app/%WTC_TEST_UNSET%";
            Assert.Equal("/srv/logs/app/", target.WatchFolderPath);
            string[] unset;
            // The out array lists each referenced variable that has no value.
            INITextLogWatch_File.GetFolderPath_EnvironmentValue(target.FolderPath, out unset);
            Assert.Equal(new[] { "WTC_TEST_UNSET" }, unset);
            Assert.Equal("^app\\d+\\.log$", target.FileNameRegular);

            // With WindowsFileMask, FileNamePattern is ignored. The ? in the mask matches exactly
            // one character, and the match is anchored at both ends.
            INITextLogWatch_File masked = home.AddTarget("FileNameCheckType=WindowsFileMask", "FileNameByWindowsMask=app?.log", "FileNamePattern=unused");
            Assert.Matches(masked.FileNameRegular, "app1.log");
            Assert.DoesNotMatch(masked.FileNameRegular, "app12.log");
            Assert.DoesNotMatch(masked.FileNameRegular, "xapp1.log");
        }
    }
}
