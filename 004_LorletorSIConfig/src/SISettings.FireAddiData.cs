/*
 * Turns the raw data blocks that a fire panel holds into typed settings objects. Each FireAddiData
 * subclass looks up one or more blocks on the panel with FindData and a pair of keys, and checks
 * that each block exists and is long enough. It then unpacks single bytes, 16-bit values, bit
 * flags and bitmaps into properties, and returns false if a check fails. SetFireAddiData runs all
 * eleven loaders against the same panel and keeps null for any loader that returns false.
 * SetFireDevice groups a panel, loop and device, and HybridState holds hybrid values, with its
 * Version properties round-tripped through XML as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        //===== General Fire ========================================

        public partial class FireAddiDataT1T2 : FireAddiData
        {
            public bool AutoDisableDelays { get; set; }
            public bool AutoEnableDelays { get; set; }
            public TimeSpan AutoDisable { get; set; }
            public TimeSpan AutoEnable { get; set; }

            public int ItalianT1Secs { get; set; }
            public int ItalianT2Secs { get; set; }

            public FireAddiDataT1T2() { }

            /// <summary>
            /// Reads the block under keys 7 and 1 and needs at least 10 entries, because the last
            /// read is Data[9]. A missing or shorter block returns false before any property is
            /// assigned.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(7, 1);
                if (pd == null || pd.Data == null || pd.Data.Count < 10)
                    return false;

                // The second entry counts in steps of ten seconds, so a raw 12 gives T2Secs = 120.
                // T1Secs on the next line takes entry 0 as plain seconds.
                int t2Secs = pd.Data[1];
                T2Secs = t2Secs * 10;

                T1Secs = (int)pd.Data[0];
                // Entry 2 packs five output flags, one per bit from 0x01 to 0x10. Higher bits are
                // not read.
                FRE = (pd.Data[2] & 0x01) > 0;
                FPE = (pd.Data[2] & 0x02) > 0;
                AuxRelay = (pd.Data[2] & 0x04) > 0;
                Sounder1 = (pd.Data[2] & 0x08) > 0;
                Sounder2 = (pd.Data[2] & 0x10) > 0;
                T1T2MCPOverride = (pd.Data[3] & 0x01) > 0;
                T1T2Level1AckButton = (pd.Data[3] & 0x02) > 0;

                // Entry 3 carries these two delay switches in bits 0x04 and 0x08, next to the two
                // T1T2 bits read just above.
                AutoDisableDelays = (pd.Data[3] & 0x04) > 0;
                AutoEnableDelays = (pd.Data[3] & 0x08) > 0;
                // Each TimeSpan is built from an hours entry and a minutes entry with zero
                // seconds, so entries 7 and 30 give 07:30:00. The entries are not range-checked,
                // so an hours value of 25 gives a span of one day and one hour.
                AutoDisable = new TimeSpan((int)pd.Data[4], (int)pd.Data[5], 0);
                // The Italian timers sit between the two time pairs, at entries 6 and 7, which
                // pushes AutoEnable to entries 8 and 9.
                ItalianT1Secs = (int)pd.Data[6];
                ItalianT2Secs = (int)pd.Data[7];
                AutoEnable = new TimeSpan((int)pd.Data[8], (int)pd.Data[9], 0);

                return true;
            }
        }

        public class FireAddiDataSounder : FireAddiData
        {
            public int VolumePercent { get; set; }
            public int ToneID { get; set; }
            public bool UseBellTone { get; set; }

            // descriptions...

            [XmlIgnore]
            public string ToneDescription
            {
                // Rebuilt on every read by casting ToneID to the TONE enum. The empty setter
                // discards any assignment, and XmlIgnore keeps the property out of the serialized
                // form.
                get { return FireSounder.sToString((FireSounder.TONE)ToneID); }
                set { }
            }

            public FireAddiDataSounder() { }

            /// <summary>
            /// Needs the block under keys 7 and 2 with at least three entries: volume, tone ID, and
            /// a flag byte whose lowest bit selects the bell tone.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(7, 2);
                if (pd == null || pd.Data == null || pd.Data.Count < 3)
                    return false;

                VolumePercent = (int)pd.Data[0];
                ToneID = (int)pd.Data[1];
                UseBellTone = (pd.Data[2] & 0x01) > 0;

                return true;
            }
        }

        public class FireAddiDataHMOAVF : FireAddiData
        {
            /// <summary>
            /// Projection that LoadFrom uses to turn the panel's zone objects into their zone
            /// numbers.
            /// </summary>
            private static Func<FireZone, int> fx = r => r.Number;

            public int HMOResetTimeoutSecs { get; set; }
            [XmlIgnore]
            public string HMOResetTimeoutSecsDescription
            {
                get
                {
                    // A timeout of zero or below shows the localized Off text instead of a number.
                    if (HMOResetTimeoutSecs <= 0)
                        return SI.Config.Properties.Resources.Off;
                    else
                        return HMOResetTimeoutSecs.ToString();
                }
                set { }
            }
            public bool UseHMOClassChange { get; set; }
            public int AVFResetTimeoutSecs { get; set; }
            public bool EnableAVF { get; set; }
            // this is a list of zone numbers that are active for HMO, AVF uses its own
            public List<int> Zones { get; set; }

            public FireAddiDataHMOAVF()
            {
                // Starts empty, so Zones is not null before LoadFrom has run.
                Zones = new List<int>();
            }

            /// <summary>
            /// Both blocks, under keys 7,3 and 7,4, must be present. The second needs 35 entries
            /// because its zone bitmap runs from entry 3 to entry 34, which is 32 bytes or 256
            /// bits.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(7, 3);
                if (pd == null || pd.Data == null || pd.Data.Count < 3)
                    return false;
                FirePanelData pd2 = panel.FindData(7, 4);
                if (pd2 == null || pd2.Data == null || pd2.Data.Count < 35)
                    return false;

                // Timeouts are 16-bit values with the low byte first, so entries 0x2C and 0x01
                // give 44 + 256 = 300 seconds.
                HMOResetTimeoutSecs = pd.Data[0] + (pd.Data[1] << 8);
                UseHMOClassChange = (pd.Data[2] & 0x01) > 0;

                AVFResetTimeoutSecs = pd2.Data[0] + (pd2.Data[1] << 8);
                EnableAVF = (pd2.Data[2] & 0x01) > 0;

                // The list is rebuilt rather than merged, so zones from an earlier load do not
                // carry over.
                Zones = new List<int>();
                foreach (int z in panel.Zones.Select(fx))
                {
                    // Zone z maps to bit (z-1)%8 of entry 3+(z-1)/8, so zone 10 tests mask 0x02 of
                    // entry 4. A zone is added when its bit is clear, and a zone numbered above
                    // 250 is never added.
                    if (z <= 250 && (pd2.Data[3 + ((z - 1) / 8)] & (1 << ((z - 1) % 8))) == 0)
                        Zones.Add(z);
                }

                return true;
            }
        }

        public class FireAddiDataInputs : FireAddiData
        {
            public int OpticalDetectorSensitivity { get; set; }
            public bool DKOverridesSmokes { get; set; }
            public bool DKOverridesHeats { get; set; }
            public bool DKOverridesOptoHeats { get; set; }
            public bool DKOverridesMCP { get; set; }
            public bool DKOverridesIOs { get; set; }
            public int RFAlarmIntegSteps { get; set; }
            public int OpticalDetectFaultThreshold { get; set; }
            public int OpticalDetectFireThreshold { get; set; }
            public int RFDeviceMissingIntegSteps { get; set; }

            // descriptions...

            [XmlIgnore]
            public string OpticalDetectFireThresholdDescription
            {
                get 
                {
                    // LoadFrom has already added 52 to this threshold, so a raw zero arrives here
                    // as 52 and shows as Off. A raw 10 shows as 62.
                    if (OpticalDetectFireThreshold <= 52)
                    {
                        return SI.Config.Properties.Resources.Off;
                    }
                    else
                    {
                        return OpticalDetectFireThreshold.ToString();
                    }
                }
                set { }
            }
            [XmlIgnore]
            public string OpticalDetectFaultThresholdDescription
            {
                get
                {
                    // A fault threshold of zero or below shows the localized Off text.
                    if (OpticalDetectFaultThreshold <= 0)
                    {
                        return SI.Config.Properties.Resources.Off;
                    }
                    else
                    {
                        return OpticalDetectFaultThreshold.ToString();
                    }
                }
                set { }
            }

            public FireAddiDataInputs() { }

            /// <summary>
            /// Only two entries are required. A block of two to five entries returns true right
            /// after the override flags, and the four later properties keep whatever they held,
            /// which is 0 on a new object.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(7, 5);
                if (pd == null || pd.Data == null || pd.Data.Count < 2)
                    return false;

                OpticalDetectorSensitivity = pd.Data[0];
                DKOverridesSmokes = (pd.Data[1] & 0x01) > 0;
                DKOverridesHeats = (pd.Data[1] & 0x02) > 0;
                DKOverridesOptoHeats = (pd.Data[1] & 0x04) > 0;
                DKOverridesMCP = (pd.Data[1] & 0x08) > 0;
                DKOverridesIOs = (pd.Data[1] & 0x10) > 0;
                if (pd.Data.Count < 6)
                    return true;

                RFAlarmIntegSteps = pd.Data[2];
                OpticalDetectFaultThreshold = pd.Data[3];
                // The fire threshold is offset by 52 on load, and its description uses the same 52
                // as the cut-off for Off.
                OpticalDetectFireThreshold = pd.Data[4] + 52;
                RFDeviceMissingIntegSteps = pd.Data[5];
                return true;
            }
        }

        public class FireAddiDataNetwork : FireAddiData
        {
            public int ProtocolVersion { get; set; }
            public bool IgnoreReset { get; set; }
            public bool IgnoreEvac { get; set; }
            public bool IgnoreSilence { get; set; }
            public bool IgnoreFire { get; set; }
            public bool IgnoreFault { get; set; }
            public bool IgnorePreAlarm { get; set; }
            public List<int> IgnoreStatusPanels { get; set; }
            public List<int> IgnoreCommandsPanels { get; set; }

            public FireAddiDataNetwork()
            {
                IgnoreStatusPanels = new List<int>();
                IgnoreCommandsPanels = new List<int>();
            }

            /// <summary>
            /// The blocks under keys 8,1, 8,2 and 8,3 must all be present. If any is missing or too
            /// short, false is returned before any property changes.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(8, 1);
                if (pd == null || pd.Data == null || pd.Data.Count < 1)
                    return false;
                FirePanelData pd2 = panel.FindData(8, 2);
                if (pd2 == null || pd2.Data == null || pd2.Data.Count < 2)
                    return false;
                FirePanelData pd3 = panel.FindData(8, 3);
                if (pd3 == null || pd3.Data == null || pd3.Data.Count < 32)
                    return false;

                // The first block supplies only this single entry.
                ProtocolVersion = pd.Data[0];

                // The six ignore flags sit in bits 0x01 to 0x20 of the second block's first entry.
                IgnoreReset = (pd2.Data[0] & 0x01) > 0;
                IgnoreEvac = (pd2.Data[0] & 0x02) > 0;
                IgnoreSilence = (pd2.Data[0] & 0x04) > 0;
                IgnoreFire = (pd2.Data[0] & 0x08) > 0;
                IgnoreFault = (pd2.Data[0] & 0x10) > 0;
                IgnorePreAlarm = (pd2.Data[0] & 0x20) > 0;

                // Panels 1 to 128 map onto the first 16 entries of the third block. Panel i tests
                // bit (i-1)%8 of entry (i-1)/8, so panel 9 checks mask 0x01 of entry 1. Unlike the
                // HMO zone map, a set bit puts the panel in the list.
                IgnoreStatusPanels = new List<int>();
                for (int i = 1; i <= 128; i++)
                {
                    if ((pd3.Data[(i - 1) / 8] & (1 << ((i - 1) % 8))) > 0)
                    {
                        IgnoreStatusPanels.Add(i);
                    }
                }
                IgnoreCommandsPanels = new List<int>();
                for (int i = 1; i <= 128; i++)
                {
                    // Same layout shifted by 16 entries, so panel 9 checks mask 0x01 of entry 17
                    // and panel 128 checks mask 0x80 of entry 31.
                    bool commands= (pd3.Data[16 + (i - 1) / 8] & (1 << ((i - 1) % 8))) > 0;

                    // A panel is in the command ignore list when its bit in the second 16-byte map
                    // (offset 16) is set, whatever its bit in the status map.
                    if (commands)
                        IgnoreCommandsPanels.Add(i);
                }

                return true;
            }
        }

        public class FireAddiDataPasscodes : FireAddiData
        {
            public string Level2Passcode { get; set; }
            public string Level3Passcode { get; set; }

            public FireAddiDataPasscodes()
            {
                // Both passcodes are empty rather than null until a panel block is loaded.
                Level2Passcode = String.Empty;
                Level3Passcode = String.Empty;
            }

            /// <summary>
            /// Needs 16 entries. Each passcode is the ASCII text of eight fixed entries, 0–7 for
            /// level 2 and 8–15 for level 3, passed through xCapToNull before it is stored.
            /// </summary>
            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 1);
                if (pd == null || pd.Data == null || pd.Data.Count < 16)
                    return false;

                Level2Passcode = xCapToNull(Encoding.ASCII.GetString(pd.Data.ToArray(), 0, 8));
                Level3Passcode = xCapToNull(Encoding.ASCII.GetString(pd.Data.ToArray(), 8, 8));
                return true;
            }
        }

        public class FireAddiDataFeatureLock : FireAddiData
        {
            public bool LockEvac { get; set; }
            public bool LockAutoLearn { get; set; }
            public bool LockRF { get; set; }

            public FireAddiDataFeatureLock() { }

            /// <summary>
            /// One entry, with evac, auto-learn and RF locks in bits 0x01, 0x02 and 0x04.
            /// </summary>
            public override bool LoadFrom(SISettings.FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 2);
                if (pd == null || pd.Data == null || pd.Data.Count < 1)
                    return false;

                LockEvac = (pd.Data[0] & 0x01) > 0;
                LockAutoLearn = (pd.Data[0] & 0x02) > 0;
                LockRF = (pd.Data[0] & 0x04) > 0;

                return true;
            }
        }

        public class FireAddiDataStandards : FireAddiData
        {
            public bool IsUL { get; set; }
            public bool IsBS { get; set; }

            public FireAddiDataStandards() { }

            /// <summary>
            /// Reads two bits of one entry independently, so IsUL and IsBS can both be true or both
            /// be false.
            /// </summary>
            public override bool LoadFrom(SISettings.FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 3);
                if (pd == null || pd.Data == null || pd.Data.Count < 1)
                    return false;

                IsUL = (pd.Data[0] & 0x01) > 0;
                IsBS = (pd.Data[0] & 0x02) > 0;

                return true;
            }
        }

        public class FireAddiDataAuxBoards : FireAddiData
        {
            public bool HasAuxBoards { get; set; }
            public bool HasExtBoards { get; set; }
            public bool HasFREBoards { get; set; }

            public FireAddiDataAuxBoards() { }

            public override bool LoadFrom(SISettings.FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 4);
                if (pd == null || pd.Data == null || pd.Data.Count < 1)
                    return false;

                // This bit is inverted: aux boards count as present when bit 0x01 is clear. The
                // other two board flags are present when their bit is set.
                HasAuxBoards = (pd.Data[0] & 0x01) == 0;
                HasExtBoards = (pd.Data[0] & 0x02) > 0;
                HasFREBoards = (pd.Data[0] & 0x04) > 0;

                return true;
            }
        }

        public class FireAddiDataMiscFlags : FireAddiData
        {
            public bool EnableOZMode { get; set; }
            public bool EnableSwedishMode { get; set; }
            public bool EnableItalianMode { get; set; }
            public bool EnablePrintAuto { get; set; }
            public bool EnableScreenCover { get; set; }
            public bool EnableBuzzer { get; set; }
            public bool EnableLocalZones { get; set; }
            public bool EnableClassChangeNormalInSwedish { get; set; }
            public bool EnableOZFBFAddressView { get; set; }
            public bool EnableAlwaysBacklit { get; set; }
            public bool EnableNonlatchingFaults { get; set; }
            public bool EnableAutoDaylightSavingTime { get; set; }
            public bool EvacActivateSounders { get; set; }
            public bool EvacActivateFRE { get; set; }
            public bool EvacActivateFPELoopIO { get; set; }
            public bool EvacActivateAuxRelay { get; set; }
            public bool EnableNetMonitoring { get; set; }
            public bool ActivateConvSoundersOnLocalFiresOnly { get; set; }
            public bool IsPanelRFSyncMaster { get; set; }
            public bool ActiveNetworkSoundersOnTest { get; set; }
            public bool EnableFastAutomatics { get; set; }
            public bool EnableAbnormalLoopComms { get; set; }
            public bool EnableBuzzerPulseOnDisable { get; set; }

            public FireAddiDataMiscFlags() { }

            /// <summary>
            /// The length check asks for seven entries, while the flags below come from entries 0
            /// to 3.
            /// </summary>
            public override bool LoadFrom(SISettings.FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 5);
                if (pd == null || pd.Data == null || pd.Data.Count < 7)
                    return false;

                EnableOZMode = (pd.Data[0] & 0x01) > 0;
                EnableSwedishMode = (pd.Data[0] & 0x02) > 0;
                EnableItalianMode = (pd.Data[0] & 0x04) > 0;
                EnablePrintAuto = (pd.Data[0] & 0x08) > 0;
                EnableScreenCover = (pd.Data[0] & 0x10) > 0;
                // Inverted bit: the buzzer counts as enabled when 0x20 is clear.
                EnableBuzzer = (pd.Data[0] & 0x20) == 0;
                EnableLocalZones = (pd.Data[0] & 0x40) > 0;
                EnableClassChangeNormalInSwedish = (pd.Data[0] & 0x80) > 0;
                EnableOZFBFAddressView = (pd.Data[1] & 0x01) > 0;
                EnableAlwaysBacklit = (pd.Data[1] & 0x02) > 0;
                EnableNonlatchingFaults = (pd.Data[1] & 0x04) > 0;
                EnableAutoDaylightSavingTime = (pd.Data[1] & 0x08) > 0;
                EvacActivateSounders = (pd.Data[2] & 0x01) > 0;
                EvacActivateFRE = (pd.Data[2] & 0x02) > 0;
                EvacActivateFPELoopIO = (pd.Data[2] & 0x04) > 0;
                EvacActivateAuxRelay = (pd.Data[2] & 0x08) > 0;
                // Inverted bit: net monitoring counts as on when bit 0x01 of entry 3 is clear.
                // EnableBuzzerPulseOnDisable below is inverted the same way.
                EnableNetMonitoring = (pd.Data[3] & 0x01) == 0;
                ActivateConvSoundersOnLocalFiresOnly = (pd.Data[3] & 0x02) > 0;
                IsPanelRFSyncMaster = (pd.Data[3] & 0x04) > 0;
                ActiveNetworkSoundersOnTest = (pd.Data[3] & 0x08) > 0;
                EnableFastAutomatics = (pd.Data[3] & 0x10) > 0;
                EnableAbnormalLoopComms = (pd.Data[3] & 0x20) > 0;
                // Inverted bit: the pulse counts as enabled when 0x40 of entry 3 is clear.
                EnableBuzzerPulseOnDisable = (pd.Data[3] & 0x40) == 0;
                return true;
            }
        }

        public class FireAddiDataDayNight : FireAddiData
        {
            public int DelaySecs { get; set; }

            public FireAddiDataDayNight() { }

            public override bool LoadFrom(FirePanel panel)
            {
                FirePanelData pd = panel.FindData(9, 6);
                if (pd == null || pd.Data == null || pd.Data.Count < 1)
                    return false;

                // A single byte, so the delay ranges from 0 to 255 seconds.
                DelaySecs = pd.Data[0];
                return true;
            }
        }

        //===== additional duty checks ==============================

        /// <summary>
        /// additional info passed along with a device.
        /// </summary>
        public class SetFireDevice
        {
            public FirePanel Panel { get; set; }
            public FireLoop Loop { get; set; }
            public FireDevice Device { get; set; }
        }

        public class SetFireAddiData
        {
            /// <summary>
            /// Each of these properties is null when its block could not be read, so callers must
            /// check it before use.
            /// </summary>
            public FireAddiDataT1T2           T1T2 { get; set; }
            public FireAddiDataSounder   Sounders { get; set; }
            public FireAddiDataHMOAVF     HMOAVF { get; set; }
            public FireAddiDataInputs       Inputs { get; set; }
            public FireAddiDataNetwork     Network { get; set; }
            public FireAddiDataPasscodes Passcodes { get; set; }
            public FireAddiDataFeatureLock FeatureLock { get; set; }
            public FireAddiDataStandards   Standards { get; set; }
            public FireAddiDataAuxBoards   AuxBoards { get; set; }
            public FireAddiDataMiscFlags   MiscFlags { get; set; }
            public FireAddiDataDayNight     DayNight { get; set; }

            public SetFireAddiData() { }

            /// <summary>
            /// The loaders run independently. One that returns false leaves only its own property
            /// null, and the others still load. Every property is reassigned, so a reload replaces
            /// all results from an earlier call.
            /// </summary>
            public void LoadFrom(FirePanel panel)
            {
                T1T2        = this.xLoad<FireAddiDataT1T2>(panel);
                Sounders    = this.xLoad<FireAddiDataSounder>(panel);
                HMOAVF      = this.xLoad<FireAddiDataHMOAVF>(panel);
                Inputs      = this.xLoad<FireAddiDataInputs>(panel);
                Network     = this.xLoad<FireAddiDataNetwork>(panel);
                Passcodes   = this.xLoad<FireAddiDataPasscodes>(panel);
                FeatureLock = this.xLoad<FireAddiDataFeatureLock>(panel);
                Standards   = this.xLoad<FireAddiDataStandards>(panel);
                AuxBoards   = this.xLoad<FireAddiDataAuxBoards>(panel);
                MiscFlags   = this.xLoad<FireAddiDataMiscFlags>(panel);
                DayNight    = this.xLoad<FireAddiDataDayNight>(panel);
            }
            /// <summary>
            /// Creates a fresh T and returns it only if its LoadFrom succeeded. Otherwise it
            /// returns default(T), which is null for these class types.
            /// </summary>
            private T xLoad<T>(FirePanel panel) where T : FireAddiData, new()
            {
                T retVal = new T();
                if (!retVal.LoadFrom(panel))
                    return default(T);
                return retVal;
            }
        }

        //===== hybrid design state at the end of the job ===========
        public partial class HybridState : Settings
        {
            public const int MAX_CHANNEL = 14;

            public bool IsRetrieved { get; set; }

            public MODE Mode { get; set; }
            public byte ModeAddress { get; set; }

            public RFSerial HybridSerial { get; set; }

            /// <summary>
            /// The Version properties are excluded from XML; the ...Text properties below carry
            /// them through serialization instead.
            /// </summary>
            [XmlIgnore]
            public Version LoopVersion { get; set; }
            [XmlIgnore]
            public Version DisplayVersion { get; set; }
            [XmlIgnore]
            public Version RFVersion { get; set; }

            /// <summary>
            /// Text form of the version for XML; the Version itself is ignored by the serializer.
            /// Null or an empty string (what a missing version saves as) clears it, and any other
            /// string must parse as a Version or the setter throws.
            /// </summary>
            public string LoopVersionText
            {
                get { return LoopVersion != null ? LoopVersion.ToString() : String.Empty; }
                set
                {
                    if (string.IsNullOrEmpty(value)) { this.LoopVersion = null; return; }
                    this.LoopVersion = new Version(value);
                }
            }
            /// <summary>
            /// Same text round trip as LoopVersionText, applied to the display version.
            /// </summary>
            public string DisplayVersionText
            {
                get { return DisplayVersion != null ? DisplayVersion.ToString() : String.Empty; }
                set
                {
                    if (string.IsNullOrEmpty(value)) { this.DisplayVersion = null; return; }
                    this.DisplayVersion = new Version(value);
                }
            }
            /// <summary>
            /// Same text round trip as LoopVersionText, applied to the RF version.
            /// </summary>
            public string RFVersionText
            {
                get { return RFVersion != null ? RFVersion.ToString() : String.Empty; }
                set
                {
                    if (string.IsNullOrEmpty(value)) { this.RFVersion = null; return; }
                    this.RFVersion = new Version(value);
                }
            }

            public byte SystemID { get; set; }
            public byte SystemFreq { get; set; }
            public bool LatchedFaults { get; set; }
            public bool LatchedFires { get; set; }
            public SounderTone GlobalTone { get; set; }
            public SounderVolume GlobalVolume { get; set; }

            public byte SyncID { get; set; }
            public byte SyncFreq { get; set; }

            public byte Status1 { get; set; }
            public byte Status2 { get; set; }

            [XmlIgnore]
            public string ModeDescription { get { return sGenModeDescription(this.Mode, this.ModeAddress); } }
            [XmlIgnore]
            public string StatusDescription { get { return sGenStatusDescription(this.Status1, this.Status2); } }
        }
    }
}
