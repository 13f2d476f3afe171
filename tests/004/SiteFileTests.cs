// Tests of 004 Lorletor.SI.Config through its own code, as 009 uses it: site files loaded with
// SISettingsZip(dir).Load(path, true, true, null) and saved again, the sanity checks, and the
// automatic zone groups and grid map applied on load.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Lorletor.SI.Config;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.SIConfig
{
    public class SiteFileTests : IDisposable
    {
        readonly string mDir = Path.Combine(Path.GetTempPath(), "si004-" + Guid.NewGuid().ToString("N"));

        public SiteFileTests()
        {
            // As at the program's start: panel and device types are found in the assemblies beside it.
            Manage.Init(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(mDir);
        }

        public void Dispose() { Directory.Delete(mDir, true); }

        static string HandMadeSite([CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "site.xsi");
        }

        SISettingsZip Load(string path)
        {
            var zip = new SISettingsZip(mDir);
            zip.Load(path, true, true, null);
            return zip;
        }

        string WriteVariant(string name, string find, string replace)
        {
            string path = Path.Combine(mDir, name);
            File.WriteAllText(path, File.ReadAllText(HandMadeSite()).Replace(find, replace));
            return path;
        }

        [Theory]
        [InlineData("xsi")]
        [InlineData("zsi")]
        public void HandMadeSite_SavedAndLoadedAgain_KeepsItsContentAndIDs(string ext)
        {
            using (var first = Load(HandMadeSite()))
            {
                var panel = first.Configuration.FireSites.Single().FindPanel(1);
                var loop = panel.FindLoop(1);
                Assert.Equal(new[] { "Smoke 1", "MCP 2" }, loop.EnumerateFireDevices(true).Select(d => d.Text));
                // The zones the devices use are made on load, and every missing ID is filled in.
                Assert.Equal(new[] { 1, 2 }, panel.EnumerateFireZones(true).Select(z => z.Number));
                Assert.Equal(new[] { 1, 2 }, loop.EnumerateFireLoopZone(true).Select(z => z.Number));
                Assert.All(first.Configuration.GetAllSubSettings().OfType<SettingsIdentifiable>(), s => Assert.True(s.IsIDValid));

                string path = Path.Combine(mDir, "saved." + ext);
                first.Save(path);
                using (var second = Load(path))
                {
                    // Equality is deep: sites, panels, loops, devices, zones and every ID.
                    Assert.True(first.Configuration.Equals(second.Configuration));
                    Assert.Equal("Fitting 1", second.Configuration.ECSites.Single().FindPanel(1).FindLoop(1).FindDevice(1).Text);
                }
            }
        }

        [Theory]
        [InlineData("1.1.0.0", "The file was saved by a newer version and cannot be opened")]
        [InlineData("", "The file has no supported version")]
        public void FileVersion_NewerOrMissing_IsRefused(string version, string message)
        {
            string path = WriteVariant("version.xsi", "<FileVersion>1.0.1.0</FileVersion>", "<FileVersion>" + version + "</FileVersion>");

            var ex = Assert.ThrowsAny<Exception>(() => Load(path));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void SanityCheck_PassesCleanPanel_AndFindsTooLongDeviceText()
        {
            using (var zip = Load(HandMadeSite()))
            {
                var site = zip.Configuration.FireSites.Single();
                var panel = site.FindPanel(1);
                var panelType = new Lorletor.Panels.FireAll.DF6000();
                var sanity = new SanityTests.Fire(site, panelType.MaxSoundersPerLoop, panelType.MaxIOPerLoop, 250);

                Assert.Empty(sanity.PerformSanityCheck(panelType, panel, false));

                var device = panel.FindDevice(1, 2);
                device.Text = "Manual call point by the back door";
                var error = Assert.Single(sanity.PerformSanityCheck(panelType, panel, false));
                Assert.Same(device, error.Device);
                Assert.False(error.IsWarning);
            }
        }

        [Theory]
        [InlineData(0, 32)]
        // Zone 1 listed twice: the first group holds it once, and the second starts after the
        // whole run taken for the first.
        [InlineData(1, 31)]
        public void AutomaticZoneGroups_AreBuiltOnLoad(int repeats, int firstGroupSize)
        {
            string path = Path.Combine(mDir, "auto.zsi");
            using (var zip = new SISettingsZip(mDir))
            {
                // Built as 009 LoopSave builds a site: no zone groups until the file is loaded.
                zip.New();
                var site = new SISettings.FireSite();
                zip.Configuration.AddSite(site);
                var panel = (SISettings.FirePanel)site.AddPanel(1, "Panel 1", null, 1);
                panel.EnableAutomaticZoneGroups = true;
                var output = new SISettings.FirePanelOutput { IsUsingAutomaticZoneGroups = true, AreAutomaticZoneGroupsUnpacked = true };
                output.Allocated.AddRange(Enumerable.Repeat(1, repeats).Concat(Enumerable.Range(1, 40)).Select(z => new SISettings.AllocatedEntry(1, 0, z, 0)));
                panel.Outputs.Add(output);
                zip.Configuration.CreateAllMissingIDs();
                zip.Save(path);
            }

            using (var zip = Load(path))
            {
                var panel = zip.Configuration.FireSites.Single().FindPanel(1);
                var output = panel.Outputs.Single(o => o.IsUsingAutomaticZoneGroups);
                Assert.Null(panel.LastBuildAutoAGError);
                // 40 zones need two groups of at most 32, and the output now points at them.
                Assert.Equal(new[] { 1, 2 }, output.Allocated.Select(a => a.Zone));
                Assert.False(output.AreAutomaticZoneGroupsUnpacked);
                Assert.Equal(Enumerable.Range(1, firstGroupSize), panel.ZoneGroups.FindGroup(1).Allocated.Select(a => a.Zone));
                Assert.Equal(Enumerable.Range(firstGroupSize + 1, 40 - firstGroupSize), panel.ZoneGroups.FindGroup(2).Allocated.Select(a => a.Zone));
            }
        }

        [Fact]
        public void GridMap_IsAppliedOnLoad()
        {
            // An input set maps device 1.1.2 to zone 5 named Kitchen; the file carries no IDs.
            string path = WriteVariant("map.xsi", "<Name>Hand-made site</Name>", "<Name>Hand-made site</Name>"
                + "<GridMap><Enabled>true</Enabled></GridMap><InputSets><Sets><FireInputSet><Number>1</Number>"
                + "<ZoneNumber>5</ZoneNumber><Name>Kitchen</Name><Devices><AllocatedEntry><Panel>1</Panel><Loop>1</Loop>"
                + "<Address>2</Address></AllocatedEntry></Devices></FireInputSet></Sets></InputSets>");

            using (var zip = Load(path))
            {
                var site = zip.Configuration.FireSites.Single();
                var panel = site.FindPanel(1);
                Assert.False(site.GridMap.HasBuildError, site.GridMap.BuildErrorMsg);
                Assert.Equal(5, panel.FindDevice(1, 2).ZoneNumber);
                Assert.Equal("Kitchen", panel.FindZone(5).Text);
                Assert.NotNull(panel.FindLoop(1).FindZone(5));
                // The map replaced the panels with copies; they are linked to the site again.
                Assert.Same(site, panel.SettingsParent);
            }
        }

        [Fact]
        public void GridMap_UnlinkedOutputInZoneGroupMode_IsTriggeredByTheSpareZoneGroup()
        {
            // Zone base 2 puts the map in zone-group mode; output set 1 has no links, so its sounder
            // output must be triggered by the zone group that holds the spare zone.
            string path = WriteVariant("zg.xsi", "<Text>Panel 1</Text>", "<Text>Panel 1</Text><ZoneBaseAddress>2</ZoneBaseAddress>");
            File.WriteAllText(path, File.ReadAllText(path)
                .Replace("<Text>MCP 2</Text></FireDevice>", "<Text>MCP 2</Text></FireDevice><FireDevice><Address>3</Address><TypeID>16</TypeID>"
                    + "<ZoneNumber>1</ZoneNumber><Outputs><FireOutput><Number>1</Number></FireOutput></Outputs></FireDevice>")
                .Replace("<Name>Hand-made site</Name>", "<Name>Hand-made site</Name><GridMap><Enabled>true</Enabled></GridMap>"
                    + "<OutputSets><Sets><FireOutputSet><Number>1</Number><Name>Sounders</Name><Devices><AllocatedEntry><Panel>1</Panel>"
                    + "<Loop>1</Loop><Address>3</Address><AddressSub>1</AddressSub></AllocatedEntry></Devices></FireOutputSet></Sets></OutputSets>"));

            using (var zip = Load(path))
            {
                var site = zip.Configuration.FireSites.Single();
                var panel = site.FindPanel(1);
                Assert.False(site.GridMap.HasBuildError, site.GridMap.BuildErrorMsg);
                var trigger = panel.FindDevice(1, 3).FindOutput(1).Stages[0].Allocated.Single().Zone;
                // Devices use raw zones 1 and 2, so the spare is raw zone 3 (site zone 4); the trigger
                // is the number of the group that holds it, not the raw zone.
                var spare = panel.ZoneGroups.FindGroup(trigger).Allocated.Single();
                Assert.Equal(new[] { 1, 3 }, new[] { spare.Panel, spare.Zone });
            }
        }
    }
}
