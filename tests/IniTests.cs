/*
 * Checks how Ini reads, edits and saves files, and how GlobalSetting.GetVersion finds its version,
 * each test working in a fresh random temporary folder.
 */
using System.IO;
using PowerPointAddIn1;
using Xunit;

namespace Tests
{
    public class IniTests
    {
        private static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void LoadsHeaderlessKeysCommentsAndSections()
        {
            var file = Path.Combine(TempFolder(), "a.ini");
            // The file mixes a key before any section, a comment, a value that itself holds '=',
            // and a key with no '=' at all.
            File.WriteAllText(file, "top=1\n; a comment\n[Main]\nkey=v=w\nflag\n");
            var ini = new Ini(file);

            Assert.Equal("1", ini.GetValue("top"));
            // The value is split at the first '=' only, and key and section names match regardless
            // of case.
            Assert.Equal("v=w", ini.GetValue("KEY", "main"));
            Assert.Equal("", ini.GetValue("flag", "Main"));
            // The third argument is the default, used both for a missing key and for a missing
            // section.
            Assert.Equal("none", ini.GetValue("missing", "Main", "none"));
            Assert.Equal("none", ini.GetValue("key", "Other", "none"));
        }

        [Fact]
        public void WritesSavesAndLoadsAgainKeepingComments()
        {
            var file = Path.Combine(TempFolder(), "a.ini");
            File.WriteAllText(file, "; a comment\n[Main]\nkey=1\n");
            var ini = new Ini(file);
            ini.WriteValue("key", "Main", "2");
            ini.WriteValue("top", "3");
            // The two-argument form writes outside any section, and writing into an unknown
            // section creates it; GetSections lists only named sections, in file order.
            ini.WriteValue("name", "New", "x");
            ini.Save();

            var again = new Ini(file);
            Assert.Equal("2", again.GetValue("key", "Main"));
            Assert.Equal("3", again.GetValue("top"));
            Assert.Equal("x", again.GetValue("name", "New"));
            Assert.Contains("; a comment", File.ReadAllText(file));
            Assert.Equal(new[] { "Main", "New" }, again.GetSections());
        }

        [Fact]
        public void GetVersionReadsVersionIniInTheRuntimeFolder()
        {
            var saved = GlobalSetting.exePath;
            try
            {
                // With no version.ini in the folder, "1.0.0" is expected; exePath is static, so
                // the finally block puts it back for the other tests.
                GlobalSetting.exePath = TempFolder();
                Assert.Equal("1.0.0", GlobalSetting.GetVersion());

                File.WriteAllText(Path.Combine(GlobalSetting.exePath, "version.ini"), "[versionInformation]\nversion=2.3.4\n");
                Assert.Equal("2.3.4", GlobalSetting.GetVersion());
            }
            finally
            {
                GlobalSetting.exePath = saved;
            }
        }
    }
}
