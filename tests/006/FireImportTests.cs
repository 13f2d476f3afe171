// Tests of 006 Lorletor.SI.FireFileImport as 009's Database > Open uses it:
// new FireImport(company, product).Import(path) on a site-installer fire database, here an SQLite
// file opened through the SQL Server Compact stand-in in stubs/.
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Lorletor.SI.Config;
using Lorletor.SI.FireFileImport;
using Mono.Data.Sqlite;
using Xunit;

namespace Lorletor.Tests.FireFileImport
{
    /// <summary>
    /// Each test gets its own temporary folder, created in the constructor and deleted with its
    /// contents in Dispose, which xUnit calls after each test.
    /// </summary>
    public class FireImportTests : IDisposable
    {
        readonly string mDir = Path.Combine(Path.GetTempPath(), "fi006-" + Guid.NewGuid().ToString("N"));

        public FireImportTests() { Directory.CreateDirectory(mDir); }

        public void Dispose() { Directory.Delete(mDir, true); }

        /// <summary>Makes a database from fire-site.sql, with extraSql run after it.</summary>
        string MakeDatabase(string name, string extraSql = "", [CallerFilePath] string source = "")
        {
            // The extension given (.sdf, .mdb) does not change the content: SqliteConnection
            // always writes an SQLite file here.
            string path = Path.Combine(mDir, name);
            using (var db = new SqliteConnection("Data Source=" + path))
            using (var cmd = db.CreateCommand())
            {
                db.Open();
                // CallerFilePath fills in this source file's path at compile time, so
                // fire-site.sql is read from beside it. extraSql is appended and runs in the same
                // batch after the schema and data.
                cmd.CommandText = File.ReadAllText(Path.Combine(Path.GetDirectoryName(source), "fire-site.sql")) + extraSql;
                cmd.ExecuteNonQuery();
            }
            return path;
        }

        static SISettings.FireSite Import(string path)
        {
            // Import returns an object, so it is cast to FireSite; the two strings go to the
            // FireImport constructor.
            return (SISettings.FireSite)new FireImport("Dallatia", "Loop Tester").Import(path);
        }

        [Fact]
        public void Import_ReadsThePanelItsLoopsZonesDevicesInputsAndOutputStages()
        {
            var site = Import(MakeDatabase("site.sdf"));

            Assert.Equal(new[] { "Old Mill", "Mill Lane 1", "AB1 2CD" }, new[] { site.Name, site.Address1, site.PostCode });
            var panel = (SISettings.FirePanel)site.Panels.Single();
            Assert.Equal("Main panel", panel.Text);
            Assert.Equal(TimeSpan.FromHours(20), panel.NightStart);
            Assert.Equal(7, panel.Inputs.Single().Trigger); // Evacuate
            var output = panel.Outputs.Single();
            Assert.Equal(new object[] { 1, 3, true, true }, new object[] { output.Trigger, output.Delay, output.DependencyTypeC, output.MCPOverride });
            // The panel output's allocation lists zones 2 and 3 in that order.
            Assert.Equal(new[] { 2, 3 }, output.Allocated.Select(a => a.Zone));

            // Zone 1 is on both loops: the panel holds it once, with the first name read.
            Assert.Equal(new[] { 1, 2 }, panel.Loops.Select(l => l.Number));
            Assert.Equal(new[] { "1 Ground floor", "2 First floor" }, panel.Zones.Select(z => z.Number + " " + z.Text));
            var smoke = panel.FindDevice(2, 1);
            Assert.Equal("Smoke", smoke.Text);
            Assert.Equal(2, smoke.ZoneNumber);

            var sounder = panel.FindDevice(1, 2);
            Assert.Equal(new[] { 5, 4 }, new[] { sounder.Sounder.Volume, sounder.Sounder.Tone });

            var io = panel.FindDevice(1, 1);
            var input = io.Inputs.Single();
            Assert.Equal(5, input.Trigger); // isolate addresses
            Assert.Equal(new[] { 7, 8 }, input.Allocated.Select(a => a.Address));
            // Stages are sorted by number so the test does not depend on the order the import
            // produced them in. StageCount is checked separately from the list.
            var stages = io.Outputs.Single().Stages.OrderBy(s => s.Number).ToList();
            Assert.Equal(2, io.Outputs.Single().StageCount);
            Assert.Equal(new object[] { 1, true, true }, new object[] { stages[0].Trigger, stages[0].DependencyTypeC, stages[0].MCPOverride });
            Assert.Equal(2, stages[0].Allocated.Single().Zone);
            Assert.Equal(new object[] { 4, 5, false }, new object[] { stages[1].Trigger, stages[1].Delay, stages[1].DependencyTypeC });
            Assert.Equal(9, stages[1].Allocated.Single().Address);
        }

        [Fact]
        public void Import_DatabaseMissingATable_ThrowsAndReturnsNoSite()
        {
            // Dropping tblTone after the data is loaded leaves a database that is otherwise
            // complete.
            string path = MakeDatabase("site.mdb", "DROP TABLE tblTone;");
            SISettings.FireSite site = null;

            // Any DbException subclass is accepted. The assignment inside the lambda only happens
            // if Import returns, so a null site shows that no partly read site came out.
            Assert.ThrowsAny<DbException>(() => site = Import(path));
            Assert.Null(site);
        }
    }
}
