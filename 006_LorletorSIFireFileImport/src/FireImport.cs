/*
 * Reads a configuration database file into a new FireSite object tree. It loads the site details
 * first, then each panel with its product lists, panel data, inputs, outputs, zone groups and
 * loops. Under each loop it loads estimated devices, zones and zoned devices, and each device gets
 * its inputs, output stages and optional fan controller, repeater and hybrid parts. Import copies
 * the file to the temp folder and opens the copy into mDB, then walks the tables top-down: each
 * reader queries a child table by its parent row's key and attaches what it builds to the parent
 * object. The connection in mDB and the site in mSite are shared by all readers and belong to one
 * Import call, while the device-type cache in mDeviceCache is kept across calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.SI.Config;
using static Lorletor.SI.Config.SISettings;
using Lorletor.Utils;
using Device = Lorletor.Devices.Common.Device;
using FireDevice = Lorletor.SI.Config.SISettings.FireDevice;

namespace Lorletor.SI.FireFileImport
{
    /// <summary>
    /// Importer for one company and product pair, which is passed to FileImport and used as
    /// mCompany and mProduct to build the display name and file filter from resource format
    /// strings.
    /// </summary>
    public class FireImport : FileImport
    {
        /// <summary>
        /// Connection to the temporary copy, set by xOpenDB. Every command below runs on it, and
        /// Import's finally block closes, disposes and clears it.
        /// </summary>
        private IDbConnection mDB;
        /// <summary>
        /// Site being built. Import assigns a new FireSite on each call and returns it, so a site
        /// returned by an earlier call is a separate object.
        /// </summary>
        private FireSite mSite;

        /// <summary>
        /// The resource format string is filled with the company and product given to the
        /// constructor; FileFilter below does the same with its own resource string.
        /// </summary>
        public override string Name
        {
            get { return string.Format(Properties.Resources.ImportNameCompanyProduct, mCompany, mProduct); }
        }

        public override string FileFilter
        {
            get { return string.Format(Properties.Resources.ImportFileFilterCompanyProduct, mCompany, mProduct); }
        }

        public FireImport(String company, String product)
            : base(company, product)
        { }

        /// <summary>
        /// Reads the file at path into a new FireSite and returns it. Any exception from copying,
        /// opening or reading reaches the caller. If it is raised inside the try, the finally block
        /// has already closed the connection and deleted the copy by then.
        /// </summary>
        public override Site Import(String path)
        {
            // Work on a copy.
            FileInfo fileInfo = new FileInfo(path);
            // The copy's name comes from a temporary file name whose extension is replaced with
            // the source's. For example, a source ending in .dat gives a temp path ending in .dat.
            String copyPath = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
            copyPath = Path.ChangeExtension(copyPath, fileInfo.Extension);
            File.Copy(path, copyPath);

            // The try begins only after the copy exists, so the finally block can delete it on
            // both success and failure. The site must be created before xReadPanels, because that
            // method adds into mSite.Panels.
            try
            {
                // Open the database...
                xOpenDB(copyPath);

                // Read all about the site.
                mSite = new FireSite();
                // CreateAllNewIDs gives the new site fresh identifiers. Most objects built below
                // get the same call right after they are constructed.
                mSite.CreateAllNewIDs();
                // Reads the site row first; this step does not depend on the panels.
                xReadSiteDetails(); // Top level.

                xReadPanels(); // Panels (fire panel, peripherals) and above.
            }
            finally
            {
                // Close the database...
                if (mDB != null && mDB.State != ConnectionState.Closed)
                {
                    // Closing, disposing and nulling the connection leaves mDB empty for the next
                    // Import call. A connection already in the Closed state is not touched here.
                    mDB.Close();
                    mDB.Dispose();
                    mDB = null;
                }

                // Delete the copy.
                if (copyPath != null)
                    File.Delete(copyPath);
            }
            // Reached only when every read succeeded; it returns the site that the readers filled.
            return mSite;
        }

        /// <summary>
        /// Stores the opened connection in mDB, where every reader and Import's finally block find
        /// it.
        /// </summary>
        private void xOpenDB(String path)
        {
            // Connect to the MS Access database.
            mDB = Panel.ConfigTransfer.UK.Database.OpenExisting(path, true, true);
        }

        /// <summary>
        /// Each tblSite row overwrites the same site properties. With several rows the last one
        /// read wins, and with no rows the new site keeps its initial values. Country is set to
        /// empty because no column is read for it.
        /// </summary>
        private void xReadSiteDetails()
        {
            // No parameters are bound; the query reads the whole table.
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblSite", mDB))
            using (IDataReader rdr = cmd.ExecuteReader())
                while (rdr.Read())
                {
                    mSite.Address1 = xReadString(rdr, "Address1");
                    mSite.Address2 = xReadString(rdr, "Address2");
                    mSite.Address3 = xReadString(rdr, "Address3");
                    mSite.Comments = xReadString(rdr, "Comments");
                    mSite.Country = String.Empty;
                    mSite.Email = xReadString(rdr, "EMail");
                    mSite.Fax = xReadString(rdr, "Fax");
                    mSite.Name = xReadString(rdr, "Name");
                    mSite.PostCode = xReadString(rdr, "PostCode");
                    mSite.Telephone = xReadString(rdr, "Tel");
                }
        }

        /// <summary>
        /// Builds one FirePanel per tblPanel row and fills its columns, then calls the child
        /// readers with the row's PanelID. PanelID serves only as the key for the child queries and
        /// is not stored on the panel. The panel is added to mSite.Panels only after all its
        /// children are read.
        /// </summary>
        private void xReadPanels()
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanel", mDB))
            using (IDataReader rdr = cmd.ExecuteReader())
                while (rdr.Read())
                {
                    FirePanel panel = new FirePanel();
                    panel.CreateAllNewIDs();
                    // PanelID is the key for every child query below.
                    int panelID = xReadInt32(rdr, "PanelID");

                    panel.TypeID = xReadInt32(rdr, "PanelTypeID");
                    panel.Address = xReadInt32(rdr, "Address");
                    // DayStart and NightStart go through Convert.ToDateTime with no null check, so
                    // these columns must hold a value. Only the time of day is kept; for example,
                    // a stored value of 07:30 on any date becomes 07:30:00.
                    panel.DayStart = Convert.ToDateTime(rdr["DayStart"]).TimeOfDay;
                    panel.NightStart = Convert.ToDateTime(rdr["NightStart"]).TimeOfDay;
                    panel.Text = xReadString(rdr, "Name");

                    // The RF columns are tested for null here instead of relying on xReadInt32's
                    // default of 0. A null therefore leaves the property at the value the new
                    // FirePanel holds, rather than setting it to 0.
                    if (rdr.IsDBNull(rdr.GetOrdinal("RFSerialNo")) == false)
                        panel.RFSerial = xReadInt32(rdr, "RFSerialNo");
                    if (rdr.IsDBNull(rdr.GetOrdinal("RFSystemID")) == false)
                        panel.RFSystemID = xReadInt32(rdr, "RFSystemID");
                    if (rdr.IsDBNull(rdr.GetOrdinal("RFFreqCh")) == false)
                        panel.RFSystemFreq = xReadInt32(rdr, "RFFreqCh");
                    if (rdr.IsDBNull(rdr.GetOrdinal("RFFreqCalibOff")) == false)
                        panel.RFOffsetCalibrationFreq = xReadInt32(rdr, "RFFreqCalibOff");
                    if (rdr.IsDBNull(rdr.GetOrdinal("RFRSSICalibOff")) == false)
                        panel.RFOffsetCalibrationRSSI = xReadInt32(rdr, "RFRSSICalibOff");

                    // These columns use the plain xReadInt32 and xReadString, so a null becomes 0
                    // or an empty string.
                    panel.DataMode = xReadInt32(rdr, "SendPanelData");
                    panel.ZoneBaseAddress = xReadInt32(rdr, "ZoneBaseAddress");
                    panel.LCProductCode = xReadString(rdr, "ProductCode");
                    // Passing the property's current value as the default keeps the FirePanel's
                    // own value when the column is null. For example, a null BatteryCap leaves
                    // LCBatteryCap as it was after construction.
                    panel.LCBatteryIdleTime = xReadInt32(rdr, "BatteryIdleTime", panel.LCBatteryIdleTime);
                    panel.LCBatteryAlarmTime = xReadInt32(rdr, "BatteryAlarmTime", panel.LCBatteryAlarmTime);
                    panel.LCBatteryCap = xReadInt32(rdr, "BatteryCap", panel.LCBatteryCap);
                    panel.LCCalculationMode = xReadInt32(rdr, "CalculationMode", panel.LCCalculationMode);

                    // Each child reader receives the tblPanel key. xReadLoops runs last and fills
                    // panel.Loops, and it also fills panel.Zones by way of FindZone.
                    xReadLCConvSounderProds(panel, panelID);
                    xReadLCAuxBoardProds(panel, panelID);
                    xReadLCAccessoryProds(panel, panelID);
                    xReadPanelData(panel, panelID);
                    xReadPanelInputs(panel, panelID);
                    xReadPanelOutputs(panel, panelID);
                    xReadZoneGroups(panel, panelID);
                    xReadLoops(panel, panelID);
                    mSite.Panels.Add(panel);
                }
        }

        /// <summary>
        /// Reads the panel's tblConvSounderProds rows into LCConvSounderProds as product code and
        /// amount pairs. The single ? placeholder is bound by the one parameter added before the
        /// command runs.
        /// </summary>
        private void xReadLCConvSounderProds(FirePanel panel, Int32 panelID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblConvSounderProds WHERE PanelID = ?", mDB))
            {
                // The PanelID from tblPanel selects this panel's rows only.
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        // No CreateAllNewIDs call is made on these product entries; each holds
                        // only a code and an amount.
                        FireLCAddable addable = new FireLCAddable();
                        addable.ProductCode = xReadString(rdr, "ProductCode");
                        addable.Amount = xReadInt32(rdr, "Amount");
                        panel.LCConvSounderProds.Add(addable);
                    }
            }
        }

        /// <summary>
        /// Same pattern as xReadLCConvSounderProds, reading tblAuxBoardProds rows into
        /// LCAuxBoardProds.
        /// </summary>
        private void xReadLCAuxBoardProds(FirePanel panel, Int32 panelID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblAuxBoardProds WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLCAddable addable = new FireLCAddable();
                        addable.ProductCode = xReadString(rdr, "ProductCode");
                        addable.Amount = xReadInt32(rdr, "Amount");
                        panel.LCAuxBoardProds.Add(addable);
                    }
            }
        }

        /// <summary>
        /// Same pattern again, reading tblAccessoryProds rows into LCAccessoryProds.
        /// </summary>
        private void xReadLCAccessoryProds(FirePanel panel, Int32 panelID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblAccessoryProds WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLCAddable addable = new FireLCAddable();
                        addable.ProductCode = xReadString(rdr, "ProductCode");
                        addable.Amount = xReadInt32(rdr, "Amount");
                        panel.LCAccessoryProds.Add(addable);
                    }
            }
        }

        /// <summary>
        /// Replaces panel.Data with a new list and adds one FirePanelData per tblPanelData row,
        /// keeping its context and packet numbers and its raw bytes.
        /// </summary>
        private void xReadPanelData(FirePanel panel, Int32 panelID)
        {
            panel.Data = new SettingsList<FirePanelData>();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanelData WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FirePanelData data = new FirePanelData();
                        data.CreateAllNewIDs();
                        data.ContextID = xReadInt32(rdr, "ContextID");
                        data.PacketID = xReadInt32(rdr, "PacketID");
                        // A null Data column becomes an empty byte list through xReadByteArray, so
                        // the list is never built from a null array.
                        data.Data = new SettingsStructList<Byte>(xReadByteArray(rdr, "Data"));
                        panel.Data.Add(data);
                    }
            }
            panel.ZoneGroups.CreateMissingGroups();
        }

        /// <summary>
        /// panel.Inputs is replaced with a new list, so any inputs the new FirePanel held are
        /// dropped before the rows are added.
        /// </summary>
        private void xReadPanelInputs(FirePanel panel, Int32 panelID)
        {
            panel.Inputs = new SettingsList<FirePanelInput>();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanelInputs WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FirePanelInput input = new FirePanelInput();
                        input.CreateAllNewIDs();
                        input.Type = xReadInt32(rdr, "PanelInputTypeID");
                        input.DayNight = xReadBool(rdr, "DayNight");

                        // The first true flag in this order sets the trigger. For example, a row
                        // with both Fault and Silence set gets Fault. A row with no flag set keeps
                        // the Trigger the new FirePanelInput was created with, and null flags read
                        // as false.
                        if (xReadBool(rdr, "Fire") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Fire;
                        else if (xReadBool(rdr, "Fault") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Fault;
                        else if (xReadBool(rdr, "Reset") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Reset;
                        else if (xReadBool(rdr, "Silence") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Silence;
                        else if (xReadBool(rdr, "PreAlarm") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.PreAlarm;
                        else if (xReadBool(rdr, "Evacuate") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Evacuate;
                        else if (xReadBool(rdr, "Isolate") == true)
                            input.Trigger = (int)EFirePanelInputTrigger.Isolate;

                        panel.Inputs.Add(input);
                    }
            }
            panel.ZoneGroups.CreateMissingGroups();
        }

        /// <summary>
        /// Builds panel.Outputs from three tables appended in a fixed order. General outputs come
        /// first in reader order, then NAC outputs in ascending number, then relay outputs in
        /// ascending number.
        /// </summary>
        private void xReadPanelOutputs(FirePanel panel, Int32 panelID)
        {
            panel.Outputs = new SettingsList<FirePanelOutput>();

            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanelOutputs WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FirePanelOutput output = new FirePanelOutput();
                        output.CreateAllNewIDs();
                        // PanelOutputID is used only to read this output's allocated zones.
                        Int32 panelOutputID = xReadInt32(rdr, "PanelOutputID");

                        output.Continuous = xReadBool(rdr, "Continuous");
                        output.Delay = xReadInt32(rdr, "DelayValue");
                        output.DependencyTypeC = xReadBool(rdr, "Coincidence");
                        output.DoubleKnock = xReadBool(rdr, "DoubleKnock");
                        output.MCPOverride = xReadBool(rdr, "DelayOverride");
                        output.Type = xReadInt32(rdr, "PanelOutputTypeID");

                        // Only the byZone flag is mapped: true gives Zone, and false or null gives
                        // None.
                        if (xReadBool(rdr, "byZone") == true)
                            output.Trigger = (Int32)EFireOutputInputTrigger.Zone;
                        else
                            output.Trigger = (Int32)EFireOutputInputTrigger.None;

                        // The allocated zones are read into the output before it joins the panel's
                        // list.
                        xReadPanelOutputsAllocated(output, panelOutputID);
                        panel.Outputs.Add(output);
                    }
            }

            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanelNAC WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    // Use the NAC number to sort the outputs.
                    SortedList<int, FirePanelOutput> outputs = new SortedList<int, FirePanelOutput>();
                    while (rdr.Read())
                    {
                        FirePanelOutput output = new FirePanelOutput();
                        output.CreateAllNewIDs();
                        // Every tblPanelNAC row becomes an output of type NAC, whatever its
                        // columns say.
                        output.Type = (int)EFireOutputType.NAC;
                        output.ULNumber = xReadInt32(rdr, "Number");
                        output.ULSilence = xReadBool(rdr, "Silence");
                        output.ULFire = xReadBool(rdr, "Fire");
                        output.ULAux = xReadBool(rdr, "Aux");
                        output.ULSupervisory = xReadBool(rdr, "Supervisory");
                        output.ULCadence = xReadInt32(rdr, "Cadence");
                        outputs[output.ULNumber] = output;
                    }

                    foreach (FirePanelOutput output in outputs.Values)
                        panel.Outputs.Add(output);
                }
            }

            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblPanelRelays WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    // Use the relay number to sort the outputs.
                    SortedList<int, FirePanelOutput> outputs = new SortedList<int, FirePanelOutput>();
                    while (rdr.Read())
                    {
                        FirePanelOutput output = new FirePanelOutput();
                        output.CreateAllNewIDs();
                        output.Type = (int)EFireOutputType.Relay;
                        output.ULNumber = xReadInt32(rdr, "Number");
                        output.ULSilence = xReadBool(rdr, "Silence");
                        output.ULFire = xReadBool(rdr, "Fire");
                        output.ULSupervisory = xReadBool(rdr, "Supervisory");
                        output.ULTrouble = xReadBool(rdr, "Trouble");
                        outputs[output.ULNumber] = output;
                    }

                    foreach (FirePanelOutput output in outputs.Values)
                        panel.Outputs.Add(output);
                }
            }
        }

        /// <summary>
        /// Each tblAllocatedPanelOutputList row for the output adds an AllocatedEntry with only
        /// Zone set, taken from AddressZone.
        /// </summary>
        private void xReadPanelOutputsAllocated(FirePanelOutput output, Int32 panelOutputID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblAllocatedPanelOutputList
                                                             WHERE PanelOutputID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelOutputID", panelOutputID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        AllocatedEntry allocated = new AllocatedEntry();
                        allocated.Zone = xReadInt32(rdr, "AddressZone");
                        output.Allocated.Add(allocated);
                    }
            }
        }

        /// <summary>
        /// Starts a fresh FireZoneGroups for the panel and adds one group per tblZoneGroups row,
        /// with its zones. CreateMissingGroups then runs on this filled object.
        /// </summary>
        private void xReadZoneGroups(FirePanel panel, Int32 panelID)
        {
            panel.ZoneGroups = new FireZoneGroups();
            panel.ZoneGroups.CreateAllNewIDs();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblZoneGroups WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireZoneGroup group = new FireZoneGroup();
                        group.CreateAllNewIDs();
                        // ZoneGroupID is used only to read the group's zones.
                        Int32 zoneGroupID = xReadInt32(rdr, "ZoneGroupID");
                        group.Number = xReadInt32(rdr, "Number");
                        group.Comment = xReadString(rdr, "Comment");
                        xReadZoneGroupZones(group, zoneGroupID);
                        panel.ZoneGroups.Groups.Add(group);
                    }
            }
            panel.ZoneGroups.CreateMissingGroups();
        }

        /// <summary>
        /// Each tblZoneGroupZones row adds an entry that carries both the panel address and the
        /// zone number.
        /// </summary>
        private void xReadZoneGroupZones(FireZoneGroup group, Int32 zoneGroupID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblZoneGroupZones WHERE ZoneGroupID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZoneGroupID", zoneGroupID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        AllocatedEntry allocated = new AllocatedEntry();
                        allocated.Panel = xReadInt32(rdr, "PanelAddress");
                        allocated.Zone = xReadInt32(rdr, "ZoneNumber");
                        group.Allocated.Add(allocated);
                    }
            }
        }

        /// <summary>
        /// For each tblLoop row, reads the loop's cable and estimate properties, then its estimated
        /// devices, then its zones and devices. The loop is added to the panel after all its
        /// children are read.
        /// </summary>
        private void xReadLoops(FirePanel panel, Int32 panelID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblLoop WHERE PanelID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "PanelID", panelID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLoop loop = new FireLoop();
                        loop.CreateAllNewIDs();
                        // LoopID is the key for the estimated device and zone queries.
                        int loopID = xReadInt32(rdr, "LoopID");

                        loop.Number = xReadInt32(rdr, "LoopNumber");
                        // As with the panel, each default is the loop's current value, so a null
                        // column leaves the FireLoop's own value. CableImpedance is read as a
                        // decimal.
                        loop.LCCableType = xReadInt32(rdr, "CableType", loop.LCCableType);
                        loop.LCCableImpedance = xReadDecimal(rdr, "CableImpedance", loop.LCCableImpedance);
                        loop.LCCableLengthToFirst = xReadInt32(rdr, "CableLengthToFirst", loop.LCCableLengthToFirst);
                        loop.LCEstCableLengthFromLast = xReadInt32(rdr, "EstCableLengthFromLast", loop.LCEstCableLengthFromLast);
                        loop.LCEstCableLengthToFirst = xReadInt32(rdr, "EstCableLengthToFirst", loop.LCEstCableLengthToFirst);
                        loop.LCEstCableLengthTotal = xReadInt32(rdr, "EstCableLengthTotal", loop.LCEstCableLengthTotal);
                        loop.LCLEDsIlluminatedInAlarm = xReadInt32(rdr, "LEDsIlluminatedInAlarm", loop.LCLEDsIlluminatedInAlarm);

                        xReadLCEstDevices(loop, loopID);
                        xReadZonesAndDevices(panel, loop, loopID);
                        panel.Loops.Add(loop);
                    }
            }
        }

        /// <summary>
        /// Each tblEstimatedDevice row becomes a FireLCEstDevice. Its extra products are read by
        /// the row's key before it is added to the loop.
        /// </summary>
        private void xReadLCEstDevices(FireLoop loop, Int32 loopID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblEstimatedDevice WHERE LoopID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "LoopID", loopID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLCEstDevice ed = new FireLCEstDevice();
                        int estDeviceID = xReadInt32(rdr, "EstimatedDeviceID");

                        ed.Amount = xReadInt32(rdr, "Amount");
                        ed.Config = xReadString(rdr, "Config");
                        ed.DeviceTypeID = xReadInt32(rdr, "DeviceType");
                        ed.ProductCode = xReadString(rdr, "ProductCode");
                        ed.SpurLength = xReadInt32(rdr, "SpurLength");

                        xReadLCEstDevicesExtraProds(ed, estDeviceID);
                        loop.LCEstDevices.Add(ed);
                    }
            }
        }

        /// <summary>
        /// Same product-line pattern as the panel lists, keyed by the estimated device row and
        /// added to ExtraProds.
        /// </summary>
        private void xReadLCEstDevicesExtraProds(FireLCEstDevice ed, Int32 estDeviceID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblEstimatedDeviceExtraProds
                                                             WHERE EstimatedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "EstimatedDeviceID", estDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLCAddable addable = new FireLCAddable();
                        addable.ProductCode = xReadString(rdr, "ProductCode");
                        addable.Amount = xReadInt32(rdr, "Amount");
                        ed.ExtraProds.Add(addable);
                    }
            }
        }

        /// <summary>
        /// Turns each tblZone row of the loop into a FireLoopZone holding its devices. The panel
        /// also keeps one FireZone per zone number, created only when FindZone returns none, so the
        /// Name of the first row read for that number wins. For example, loop 1 zone 3 named East,
        /// read before loop 2 zone 3 named West, gives panel zone 3 the text East.
        /// </summary>
        private void xReadZonesAndDevices(FirePanel panel, FireLoop loop, Int32 loopID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblZone WHERE LoopID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "LoopID", loopID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLoopZone zone = new FireLoopZone();
                        zone.CreateAllNewIDs();
                        Int32 zoneID = xReadInt32(rdr, "ZoneID");

                        // Number must be set before xReadDevices, because each device copies it
                        // into ZoneNumber.
                        zone.Number = xReadInt32(rdr, "Number");
                        xReadDevices(loop, zone, zoneID);
                        loop.Zones.Add(zone);

                        FireZone plainZone = panel.FindZone(zone.Number);
                        if (plainZone == null)
                        {
                            plainZone = new FireZone();
                            plainZone.CreateAllNewIDs();
                            plainZone.Number = zone.Number;
                            plainZone.Text = xReadString(rdr, "Name");
                            panel.Zones.Add(plainZone);
                        }
                    }
            }
        }

        /// <summary>
        /// Reads the zone's devices joined to their tone. The left outer join keeps devices that
        /// have no tone row, and their null Tone reads as 0. A device with several tone rows
        /// returns once per tone row, and each row builds its own FireDevice.
        /// </summary>
        private void xReadDevices(FireLoop loop, FireLoopZone loopZone, Int32 zoneID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT d.*, t.Tone as Tone
                                                             FROM tblZonedDevice d
                                                             LEFT OUTER JOIN tblTone t ON t.ZonedDeviceID = d.ZonedDeviceID
                                                             WHERE ZoneID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZoneID", zoneID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        // ZonedDeviceID is the key for the extra product, input, output, fan
                        // controller, repeater and hybrid queries below.
                        Int32 zdID = xReadInt32(rdr, "ZonedDeviceID");
                        // The DeviceID column is used as the device type key: it selects the
                        // cached Device and is also stored in TypeID.
                        Int32 deviceID = xReadInt32(rdr, "DeviceID");
                        Device device = xGetDevice(deviceID);

                        // Reference the physical device.
                        FireDevice zd = new FireDevice(device);
                        // Each zoned device gets its own identifiers, while the Device it wraps
                        // comes from the cache and can be shared.
                        zd.CreateAllNewIDs();
                        zd.ZoneNumber = loopZone.Number;
                        zd.TypeID = deviceID;

                        zd.Address = xReadInt32(rdr, "Address");
                        zd.Comment = xReadString(rdr, "Comment");
                        zd.DateOfFirstUse = xReadString(rdr, "FirstUse");
                        zd.DateOfLastIntervention = xReadString(rdr, "LastIntervention");
                        // Columns read with the property as default keep the FireDevice's own
                        // value when null. The others fall back to 0 or an empty string.
                        zd.LCCableLengthToNext = xReadInt32(rdr, "CableLengthToNext", zd.LCCableLengthToNext);
                        zd.LCProductCode = xReadString(rdr, "ProductCode");
                        zd.LCSpurLength = xReadInt32(rdr, "SpurLength", zd.LCSpurLength);
                        zd.RFSerial = xReadInt32(rdr, "RFSerialNo");
                        zd.SourceAddress = xReadInt32(rdr, "SourceAddress", zd.SourceAddress);
                        zd.Text = xReadString(rdr, "DeviceText");
                        zd.ZoneAddress = xReadInt32(rdr, "ZoneAddress", zd.ZoneAddress);

                        // Read sounder settings.
                        if (zd.Sounder != null)
                        {
                            // The mask keeps only the low four bits of Sensitivity. For example,
                            // 0x25 gives 5 and 0x0F gives 15.
                            zd.Sounder.Volume = xReadInt32(rdr, "Sensitivity") & 0x0F;
                            zd.Sounder.Tone = xReadInt32(rdr, "Tone");
                        }

                        // Extra products, inputs and outputs are read for every device. The fan
                        // controller, repeater and hybrid tables are read only when the device has
                        // that part, because those readers write into it.
                        xReadDevicesLCExtraProds(zd, zdID);
                        xReadDevicesInputs(zd, zdID);
                        xReadDevicesOutputs(zd, zdID);
                        if (zd.FanController != null)
                            xReadDevicesFC(zd, zdID);
                        if (zd.Repeater != null)
                            xReadDevicesRepeater(zd, zdID);
                        if (zd.Hybrid != null)
                            xReadDevicesHybrid(zd, zdID);

                        loop.Devices.Add(zd);
                    }
            }
        }

        /// <summary>
        /// Adds the device's tblZonedDeviceExtraProds rows to LCExtraProds as product code and
        /// amount pairs.
        /// </summary>
        private void xReadDevicesLCExtraProds(FireDevice device, Int32 zonedDeviceID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblZonedDeviceExtraProds
                                                             WHERE ZonedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLCAddable addable = new FireLCAddable();
                        addable.ProductCode = xReadString(rdr, "ProductCode");
                        addable.Amount = xReadInt32(rdr, "Amount");
                        device.LCExtraProds.Add(addable);
                    }
            }
        }

        /// <summary>
        /// Clears the device's inputs, reads its rows into a list sorted by InputIndex, and then
        /// merges them. An input that FindInput returns for that number takes the read values
        /// through CopyFrom; any other is appended.
        /// </summary>
        private void xReadDevicesInputs(FireDevice device, Int32 zonedDeviceID)
        {
            device.Inputs.Clear();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblZonedDeviceInputs
                                                             WHERE ZonedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    // Use the input index to sort the list.
                    SortedList<int, FireInput> inputs = new SortedList<int, FireInput>();
                    while (rdr.Read())
                    {
                        FireInput input = new FireInput();
                        input.CreateAllNewIDs();
                        // ZonedDeviceInputID is used only to read the input's allocated entries.
                        Int32 inputID = xReadInt32(rdr, "ZonedDeviceInputID");

                        input.DayNight = xReadBool(rdr, "DayNight");
                        input.NonLatching = xReadBool(rdr, "NonLatching");
                        input.Number = xReadInt32(rdr, "InputIndex");
                        // Trigger is set before the allocated entries are read, because
                        // xReadDevicesInputsAllocated chooses the target field by it.
                        input.Trigger = xReadInt32(rdr, "InputTriggerActionID");

                        xReadDevicesInputsAllocated(input, inputID);
                        // A repeated InputIndex replaces the earlier row, so only the last row
                        // read for each index is kept.
                        inputs[input.Number] = input;
                    }

                    // Inputs are merged in ascending number order.
                    foreach (FireInput preinput in inputs.Values)
                    {
                        FireInput input = device.FindInput(preinput.Number);
                        if (input != null)
                            input.CopyFrom(preinput);
                        else
                            device.Inputs.Add(preinput);
                    }
                }
            }
        }

        /// <summary>
        /// Each tblIsolateZoneDevice row fills one field from AddressZone, chosen by the input's
        /// trigger: Address for Isolate, Zone for anything else. For example, an Isolate input row
        /// holding 12 gives Address 12.
        /// </summary>
        private void xReadDevicesInputsAllocated(FireInput input, Int32 zonedDeviceInputID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblIsolateZoneDevice
                                                             WHERE ZonedDeviceInputID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceInputID", zonedDeviceInputID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        AllocatedEntry allocated = new AllocatedEntry();
                        if (input.Trigger == (Int32)EFireInputTrigger.Isolate)
                            allocated.Address = xReadInt32(rdr, "AddressZone");
                        else
                            allocated.Zone = xReadInt32(rdr, "AddressZone");
                        input.Allocated.Add(allocated);
                    }
            }
        }

        /// <summary>
        /// Shared by device outputs and fan controller channels. When zonedDeviceID has a value, it
        /// reads all outputs of that device; otherwise it reads the single row with deviceOutputID.
        /// If both are null, deviceOutputID.Value throws InvalidOperationException. The list is
        /// cleared first, so the caller receives only this read.
        /// </summary>
        private void xReadDevicesAllOutputs(List<FireOutput> outputs, Int32? zonedDeviceID, Int32? deviceOutputID)
        {
            // Reset all reads.
            outputs.Clear();

            // Get all the outputs.
            String query;
            if (zonedDeviceID.HasValue)
                query = "SELECT * FROM tblDeviceOutputs WHERE ZonedDeviceID = ?";
            else
                query = "SELECT * FROM tblDeviceOutputs WHERE DeviceOutputID = ?";
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(query, mDB))
            {
                if (zonedDeviceID.HasValue)
                    Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID.Value);
                else
                    Lorletor.Utils.Database.AddParameter(cmd, "DeviceOutputID", deviceOutputID.Value);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireOutput output = new FireOutput();
                        output.CreateAllNewIDs();
                        // DeviceOutputID is the key for this output's stages.
                        Int32 outputID = xReadInt32(rdr, "DeviceOutputID");

                        output.Number = xReadInt32(rdr, "OutputIndex");

                        xReadDevicesOutputStages(output, outputID);
                        outputs.Add(output);
                    }
            }
        }

        /// <summary>
        /// Loads the device's outputs through xReadDevicesAllOutputs, orders them by OutputIndex,
        /// and merges them the same way inputs are merged.
        /// </summary>
        private void xReadDevicesOutputs(FireDevice device, Int32 zonedDeviceID)
        {
            // Reset the array.
            device.Outputs.Clear();

            // Get all the outputs.
            List<FireOutput> loadOutputs = new List<FireOutput>();
            xReadDevicesAllOutputs(loadOutputs, zonedDeviceID, null);

            // Sort the output outputs into the lowest index first.
            SortedList<int, FireOutput> newOutputs = new SortedList<int, FireOutput>();
            // A repeated OutputIndex keeps the last output read for that index.
            foreach (FireOutput outputToAdd in loadOutputs)
                newOutputs[outputToAdd.Number] = outputToAdd;

            // Add the outputs to this device.
            foreach (FireOutput newOutput in newOutputs.Values)
            {
                FireOutput output = device.FindOutput(newOutput.Number);
                if (output != null)
                    output.CopyFrom(newOutput);
                else
                    device.Outputs.Add(newOutput);
            }
        }

        /// <summary>
        /// Clears the output's stages, reads its tblZonedDeviceStages rows with their allocations,
        /// orders them by Stage, and merges them by FindStage. StageCount becomes the highest stage
        /// number seen; for example, stages 1, 2 and 4 give 4, and with no rows it stays unchanged.
        /// </summary>
        private void xReadDevicesOutputStages(FireOutput output, Int32 deviceOutputID)
        {
            output.Stages.Clear();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblZonedDeviceStages
                                                             WHERE DeviceOutputID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "DeviceOutputID", deviceOutputID);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    // Use the stage number to sort the stage.
                    SortedList<int, FireOutputStage> stages = new SortedList<int, FireOutputStage>();
                    while (rdr.Read())
                    {
                        FireOutputStage stage = new FireOutputStage();
                        // ZonedDeviceStageID is used only to read the stage's allocated entries.
                        Int32 stageID = xReadInt32(rdr, "ZonedDeviceStageID");

                        stage.Continuous = xReadBool(rdr, "Continuous");
                        stage.Delay = xReadInt32(rdr, "DelayValue");
                        stage.DependencyTypeC = xReadBool(rdr, "Coincidence");
                        stage.DoubleKnock = xReadBool(rdr, "DoubleKnock");
                        stage.MCPOverride = xReadBool(rdr, "DelayOverride");
                        stage.Number = xReadInt32(rdr, "Stage");
                        stage.PulsingOffDuration = xReadInt32(rdr, "PulseOffDuration");
                        stage.PulsingOnDuration = xReadInt32(rdr, "PulseOnDuration");

                        // The first matching rule sets the trigger. Address wins over every other
                        // flag, and Zone with Global wins over Panel. For example, Zone true,
                        // Global false and Panel true gives Panel, while Zone and Global both true
                        // gives ZoneFanoutLocal.
                        if (xReadBool(rdr, "Address") == true)
                            stage.Trigger = (Int32)EFireOutputInputTrigger.Isolate;
                        else if (xReadBool(rdr, "Zone") == true &&
                                 xReadBool(rdr, "Global") == true)
                            stage.Trigger = (Int32)EFireOutputInputTrigger.ZoneFanoutLocal;
                        else if (xReadBool(rdr, "Panel") == true)
                            stage.Trigger = (Int32)EFireOutputInputTrigger.Panel;
                        else if (xReadBool(rdr, "Zone") == true)
                            stage.Trigger = (Int32)EFireOutputInputTrigger.Zone;
                        else
                            stage.Trigger = (Int32)EFireOutputInputTrigger.None;

                        // The trigger must already be set here, because
                        // xReadDevicesOutputStageAllocated picks the field to fill, or skips the
                        // row, by it.
                        xReadDevicesOutputStageAllocated(stage, stageID);
                        stages[stage.Number] = stage;

                        // T1T2Dependent and ExcludeFromEvac are taken only from rows whose stage
                        // number is 1 or less. If several such rows exist, the last one read wins;
                        // if none exist, these output values stay unchanged.
                        if (stage.Number <= 1) // Global properties.
                        {
                            output.T1T2Dependent = xReadBool(rdr, "T1T2Dependent");
                            output.ExcludeFromEvac = xReadBool(rdr, "ExcludeFromEvac");
                        }
                        output.StageCount = Math.Max(output.StageCount, stage.Number);
                    }

                    // Stages are merged in ascending number order. A stage that FindStage returns
                    // takes the read values through CopyFrom; any other is appended.
                    foreach (FireOutputStage prestage in stages.Values)
                    {
                        FireOutputStage stage = output.FindStage(prestage.Number);
                        if (stage != null)
                            stage.CopyFrom(prestage);
                        else
                            output.Stages.Add(prestage);
                    }
                }
            }
        }

        /// <summary>
        /// Puts each row's AddressZonePanel into the field that matches the stage's trigger: Zone
        /// for Zone and ZoneFanoutLocal, Address for Isolate, Panel for Panel. A None trigger
        /// discards the row. Because the trigger is always one of these five, every row for any
        /// other trigger adds one entry.
        /// </summary>
        private void xReadDevicesOutputStageAllocated(FireOutputStage stage, Int32 zonedDeviceStageID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand(@"SELECT * FROM tblAllocatedDeviceList
                                                             WHERE ZonedDeviceStageID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceStageID", zonedDeviceStageID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        AllocatedEntry allocated = new AllocatedEntry();
                        switch (stage.Trigger)
                        {
                            case (Int32)EFireOutputInputTrigger.ZoneFanoutLocal:
                                allocated.Zone = xReadInt32(rdr, "AddressZonePanel");
                                break;

                            case (Int32)EFireOutputInputTrigger.Isolate:
                                allocated.Address = xReadInt32(rdr, "AddressZonePanel");
                                break;

                            case (Int32)EFireOutputInputTrigger.None:
                                allocated = null;
                                break;

                            case (Int32)EFireOutputInputTrigger.Panel:
                                allocated.Panel = xReadInt32(rdr, "AddressZonePanel");
                                break;

                            case (Int32)EFireOutputInputTrigger.Zone:
                                allocated.Zone = xReadInt32(rdr, "AddressZonePanel");
                                break;
                        }
                        if (allocated != null)
                            stage.Allocated.Add(allocated);
                    }
            }
        }

        /// <summary>
        /// Adds one FireLoopFCSlave per tblFanControllerPanel row to the device's fan controller,
        /// each with its channels read by the row's key.
        /// </summary>
        private void xReadDevicesFC(FireDevice device, Int32 zonedDeviceID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblFanControllerPanel WHERE ZonedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLoopFCSlave slave = new FireLoopFCSlave();
                        slave.CreateAllNewIDs();
                        // FanCtrlrID is used only to read this slave's channels.
                        Int32 fanCtrlrID = xReadInt32(rdr, "FanCtrlrID");

                        slave.Address = xReadInt32(rdr, "Address");
                        slave.Password1 = xReadString(rdr, "Password2");
                        slave.Password2 = xReadString(rdr, "Password3");
                        slave.Text = xReadString(rdr, "Text");
                        slave.TypeID = xReadInt32(rdr, "PanelType");

                        xReadDevicesFCSlaveChns(slave, fanCtrlrID);
                        device.FanController.Slaves.Add(slave);
                    }
            }
        }

        /// <summary>
        /// Builds each channel of the slave from tblFanControllerChannel, including its confirm and
        /// target locations and the output it drives.
        /// </summary>
        private void xReadDevicesFCSlaveChns(FireLoopFCSlave slave, Int32 fanCtrlrID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblFanControllerChannel WHERE FanCtrlrID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "FanCtrlrID", fanCtrlrID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        FireLoopFCChannel channel = new FireLoopFCChannel();
                        channel.CreateAllNewIDs();
                        // The channel's DeviceOutputID selects its output row in tblDeviceOutputs,
                        // including that row's stages.
                        Int32 channelOutputID = xReadInt32(rdr, "DeviceOutputID");

                        channel.ConfirmAddress = xReadInt32(rdr, "ConfirmAddr");
                        channel.ConfirmLoop = xReadInt32(rdr, "ConfirmLoop");
                        channel.ConfirmPanel = xReadInt32(rdr, "ConfirmPanelAddr");
                        channel.Enabled = xReadBool(rdr, "Enabled");
                        channel.Number = xReadInt32(rdr, "Channel");
                        channel.TargetAddress = xReadInt32(rdr, "TargetAddr");
                        channel.TargetLoop = xReadInt32(rdr, "TargetLoop");
                        channel.TargetPanel = xReadInt32(rdr, "TargetPanelAddr");
                        channel.Text = xReadString(rdr, "Text");

                        // Confirm and target are each marked in use only when all three of their
                        // parts are nonzero. For example, address 5, loop 2 and panel 1 give true,
                        // while address 5, loop 0 and panel 1 give false.
                        channel.UseConfirm = (channel.ConfirmAddress != 0 && channel.ConfirmLoop != 0 && channel.ConfirmPanel != 0);
                        channel.UseTarget = (channel.TargetAddress != 0 && channel.TargetLoop != 0 && channel.TargetPanel != 0);

                        List<FireOutput> allOutputs = new List<FireOutput>();
                        xReadDevicesAllOutputs(allOutputs, null, channelOutputID);

                        // The last output read is used. When no output row matches, Output is left
                        // as the new channel held it.
                        if (allOutputs.Count > 0)
                            channel.Output = allOutputs[allOutputs.Count - 1];

                        slave.Channels.Add(channel);
                    }
            }
        }

        /// <summary>
        /// Each tblRepeaters row sets the repeater Type and creates any channels missing up to the
        /// maximum that sGetMaxChannels gives for that type. Its rules are read afterwards, so the
        /// channel lookups can find them.
        /// </summary>
        private void xReadDevicesRepeater(FireDevice device, Int32 zonedDeviceID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblRepeaters WHERE ZonedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        // RepeaterID is used only to read the rules.
                        Int32 repeaterID = xReadInt32(rdr, "RepeaterID");
                        device.Repeater.Type = xReadInt32(rdr, "Type");
                        device.Repeater.CreateMissingChannels(Lorletor.Devices.Fire.Repeater.sGetMaxChannels(device.Repeater.Type));
                        xReadDevicesRepeaterRulesChns(device.Repeater, repeaterID);
                    }
            }
        }

        private void xReadDevicesRepeaterRulesChns(FireRepeater repeater, Int32 repeaterID)
        {
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblRepeaterOutputs WHERE RepeaterID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "RepeaterID", repeaterID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                    {
                        // Rows whose Channel number has no matching channel are skipped.
                        FireRepeaterChannel channel = repeater.FindChannel(xReadInt32(rdr, "Channel"));
                        if (channel != null)
                        {
                            FireRepeaterRule rule = new FireRepeaterRule();
                            rule.Address = xReadInt32(rdr, "Address");
                            rule.InputType = xReadInt32(rdr, "TriggerOn");
                            rule.Loop = xReadInt32(rdr, "Loop");
                            rule.Panel = xReadInt32(rdr, "NetworkAddress");
                            rule.Zone = xReadInt32(rdr, "Zone");
                            // Logic is read only while the channel has no rules yet, so the first
                            // row added to a channel sets it and later rows do not change it.
                            if (channel.Rules.Count == 0)
                                channel.Logic = xReadInt32(rdr, "Logic");
                            channel.Rules.Add(rule);
                        }
                    }
            }
        }

        /// <summary>
        /// Collects the tblHybrid Config fragments in SequenceNo order and joins them with no
        /// separator. For example, SequenceNo 2 with B and SequenceNo 1 with A give AB, and a
        /// repeated SequenceNo keeps the last row read. The joined text is loaded into the device's
        /// hybrid settings.
        /// </summary>
        private void xReadDevicesHybrid(FireDevice device, Int32 zonedDeviceID)
        {
            SortedList<Int32, String> lines = new SortedList<Int32, String>();
            using (IDbCommand cmd = Lorletor.Utils.Database.CreateCommand("SELECT * FROM tblHybrid WHERE ZonedDeviceID = ?", mDB))
            {
                Lorletor.Utils.Database.AddParameter(cmd, "ZonedDeviceID", zonedDeviceID);
                using (IDataReader rdr = cmd.ExecuteReader())
                    while (rdr.Read())
                        lines[xReadInt32(rdr, "SequenceNo")] = xReadString(rdr, "Config");
            }
            StringBuilder sb = new StringBuilder();
            foreach (String line in lines.Values)
                sb.Append(line);
            // Any exception from sLoad replaces the hybrid part with new default settings that
            // have fresh identifiers. This lets the import go on with the remaining devices.
            try
            {
                using (StringReader sr = new StringReader(sb.ToString()))
                    HybridSettings.sLoad(device.Hybrid, sr, true);
            }
            catch
            {
                // This load fails sometimes because of bad input in files.
                device.Hybrid = new HybridSettings();
                device.Hybrid.CreateAllNewIDs();
            }
        }

        /// <summary>
        /// Returns an empty array for a null column. Otherwise it casts the value, so the column
        /// must hold a byte array.
        /// </summary>
        Byte[] xReadByteArray(IDataReader r, String name)
        {
            return (r.IsDBNull(r.GetOrdinal(name)) ? new Byte[] { } : (Byte[])r[name]);
        }

        /// <summary>
        /// A null column reads as false. Convert.ToBoolean turns a nonzero number into true.
        /// </summary>
        Boolean xReadBool(IDataReader r, String name)
        {
            return xReadBool(r, name, false);
        }

        /// <summary>
        /// Like the other helpers, this looks up the column with GetOrdinal, so a missing column
        /// raises an exception instead of giving the default.
        /// </summary>
        Boolean xReadBool(IDataReader r, String name, Boolean defVal)
        {
            return (r.IsDBNull(r.GetOrdinal(name)) ? defVal : Convert.ToBoolean(r[name]));
        }

        /// <summary>
        /// A null column reads as 0. Convert.ToInt32 rounds a fractional value to the nearest even
        /// integer, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        Int32 xReadInt32(IDataReader r, String name)
        {
            return xReadInt32(r, name, 0);
        }

        /// <summary>
        /// defVal is used only for a database null. A present value is converted even when it is
        /// zero.
        /// </summary>
        Int32 xReadInt32(IDataReader r, String name, Int32 defVal)
        {
            return (r.IsDBNull(r.GetOrdinal(name)) ? defVal : Convert.ToInt32(r[name]));
        }

        /// <summary>
        /// A null column reads as 0.
        /// </summary>
        Decimal xReadDecimal(IDataReader r, String name)
        {
            return xReadDecimal(r, name, 0.0M);
        }

        /// <summary>
        /// Same null handling as xReadInt32, with a decimal result.
        /// </summary>
        Decimal xReadDecimal(IDataReader r, String name, Decimal defVal)
        {
            return (r.IsDBNull(r.GetOrdinal(name)) ? defVal : Convert.ToDecimal(r[name]));
        }

        /// <summary>
        /// A null column becomes an empty string, so no property set through this helper receives
        /// null from a database null.
        /// </summary>
        String xReadString(IDataReader r, String name)
        {
            return (r.IsDBNull(r.GetOrdinal(name)) ? String.Empty : Convert.ToString(r[name]));
        }

        /// <summary>
        /// Cache of Device objects keyed by type id. It lives as long as this FireImport and is not
        /// cleared by Import, so zoned devices of the same type share one Device, even across
        /// imports.
        /// </summary>
        Dictionary<int, Device> mDeviceCache = new Dictionary<int, Device>();
        /// <summary>
        /// Device.sCreate runs at most once per typeID for each instance. Later calls return the
        /// cached object.
        /// </summary>
        Device xGetDevice(int typeID)
        {
            Device device;
            if (mDeviceCache.TryGetValue(typeID, out device))
                return device;

            device = Device.sCreate(typeof(Lorletor.Devices.Fire.FireDevice), typeID, Device.FAILACTION.Fault);
            mDeviceCache[typeID] = device;
            return device;
        }
    }
}
