/*
 * Tests SettingsZip saving and loading through a minimal subclass. TestConfig holds a name and an
 * int dictionary, and TestZip passes its folder and file settings to the base class. The tests'
 * .zts files are saved as a zip and their .xts files as bare XML. The tests cover resaving in
 * place, bare XML, a failed save that keeps the old file, and the lock that stops a second
 * instance from using an unzipped folder.
 */
using System;
using System.IO;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.Utils
{
    public class TestConfig : SettingsIdentifiable
    {
        public string Name { get; set; }
        public SettingsDictionary<int, int> Map { get; set; } = new SettingsDictionary<int, int>();

        /// <summary>
        /// xNew gives a fresh object of the same type; TestZip's version passes on its AppDataPath
        /// so the new object uses the same folder.
        /// </summary>
        protected override ISettings xNew() { return new TestConfig(); }
    }

    public class TestZip : SettingsZip<TestConfig>
    {
        public TestZip(string appData) : base(appData, "unzipped", "settings.xts", "zts", "xts") { }

        public override string DisplayTitle { get { return Configuration?.Name; } }
        protected override ISettings xNew() { return new TestZip(AppDataPath); }
        /// <summary>
        /// The configuration is read straight from the XML file; the attachment folder path is not
        /// used.
        /// </summary>
        protected override TestConfig xLoadConfig(string path, string attachedDirPath) { return Settings.sLoad<TestConfig>(path); }
        /// <summary>
        /// Nothing needs doing before a save.
        /// </summary>
        protected override void xPreSave(string path, bool zipMode) { }
    }

    public class SettingsZipTests : IDisposable
    {
        /// <summary>
        /// Each test has its own temporary folder. Dispose ignores deletion errors, so a leftover
        /// lock or open file cannot fail the test.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "lorletor-tests-" + Guid.NewGuid().ToString("N"));

        public SettingsZipTests() { Directory.CreateDirectory(mDir); }
        public void Dispose() { try { Directory.Delete(mDir, true); } catch { } }

        private TestZip NewZip(string name)
        {
            var zip = new TestZip(mDir);
            // New() creates the Configuration, which is then filled in.
            zip.New();
            zip.Configuration.Name = name;
            // Checked after loading to show that the dictionary survives the round trip.
            zip.Configuration.Map[3] = 30;
            return zip;
        }

        private TestConfig LoadBack(string path)
        {
            // A separate, freshly made instance loads the file; its Configuration is returned and
            // still read after Dispose.
            using (var zip = new TestZip(mDir))
            {
                zip.Load(path, false, false, null);
                return zip.Configuration;
            }
        }

        [Fact]
        public void ZipSavesLoadsAndResavesInPlace()
        {
            string path = Path.Combine(mDir, "site.zts");
            using (var zip = NewZip("one"))
            {
                zip.Save(path);
                zip.Configuration.Name = "two";
                // Save() with no path writes back to the path given to the earlier Save(path).
                zip.Save();
            }
            TestConfig loaded = LoadBack(path);
            Assert.Equal("two", loaded.Name);
            Assert.Equal(30, loaded.Map[3]);
        }

        [Fact]
        public void BareXmlSavesAndLoads()
        {
            string path = Path.Combine(mDir, "site.xts");
            using (var zip = NewZip("bare"))
                zip.Save(path);
            Assert.StartsWith("<?xml", File.ReadAllText(path));
            TestConfig loaded = LoadBack(path);
            Assert.Equal("bare", loaded.Name);
            Assert.Equal(30, loaded.Map[3]);
        }

        [Fact]
        public void FailedSaveKeepsTheOldFile()
        {
            string path = Path.Combine(mDir, "site.zts");
            string extra = Path.Combine(mDir, "photo.png");
            File.WriteAllBytes(extra, new byte[] { 1, 2, 3 });
            using (var zip = NewZip("old"))
            {
                zip.Save(path);
                zip.Configuration.Name = "new";
                // An attachment whose file has gone makes the zip write throw.
                File.Delete(zip.GetFullPath(zip.AddAttachment(extra)));
                // The failing save throws from inside Save; the old file must be untouched.
                Assert.ThrowsAny<Exception>(() => zip.Save());
            }
            Assert.Equal("old", LoadBack(path).Name);
            // A single file matching site.zts* means no leftover temporary or backup copy next to
            // it.
            Assert.Single(Directory.GetFiles(mDir, "site.zts*"));
        }

        [Fact]
        public void SecondInstanceCannotLockAFolderInUse()
        {
            using (var zip = NewZip("held"))
            using (var other = new TestZip(mDir))
            {
                // Writing the unzipped XML sets up the unzipped folder, whose lock then stops the
                // other instance from attaching.
                zip.UpdateUnzippedXML();
                Assert.Throws<LockFile.Exception_LockFailed>(() => other.AttachUnzipped(zip.UnzippedPath));
                // The folder held by the first instance is not reported to the other as an unsaved
                // copy.
                Assert.Empty(other.FindOtherUnsaved());

                string folder = zip.UnzippedPath;
                // Clearing IsCleanupResponsible before Reset keeps the folder on disk. After Reset
                // the other instance can attach and read the unsaved name.
                zip.IsCleanupResponsible = false;
                zip.Reset();
                other.AttachUnzipped(folder);
                Assert.Equal("held", other.Configuration.Name);
            }
        }
    }
}
