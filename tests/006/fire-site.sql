-- A small site-installer fire database: the tables and columns FireImport reads, with one site,
-- one panel and two loops. Load it with: sqlite3 site.sdf < fire-site.sql
CREATE TABLE tblSite (Name TEXT, Address1 TEXT, Address2 TEXT, Address3 TEXT, PostCode TEXT, Tel TEXT, Fax TEXT, EMail TEXT, Comments TEXT);
CREATE TABLE tblPanel (PanelID INTEGER, PanelTypeID INTEGER, Address INTEGER, Name TEXT, DayStart DATETIME, NightStart DATETIME,
  RFSerialNo INTEGER, RFSystemID INTEGER, RFFreqCh INTEGER, RFFreqCalibOff INTEGER, RFRSSICalibOff INTEGER, SendPanelData INTEGER,
  ZoneBaseAddress INTEGER, ProductCode TEXT, BatteryIdleTime INTEGER, BatteryAlarmTime INTEGER, BatteryCap INTEGER, CalculationMode INTEGER);
CREATE TABLE tblConvSounderProds (PanelID INTEGER, ProductCode TEXT, Amount INTEGER);
CREATE TABLE tblAuxBoardProds (PanelID INTEGER, ProductCode TEXT, Amount INTEGER);
CREATE TABLE tblAccessoryProds (PanelID INTEGER, ProductCode TEXT, Amount INTEGER);
CREATE TABLE tblPanelData (PanelID INTEGER, ContextID INTEGER, PacketID INTEGER, Data BLOB);
CREATE TABLE tblPanelInputs (PanelID INTEGER, PanelInputTypeID INTEGER, DayNight BIT, Fire BIT, Fault BIT, Reset BIT, Silence BIT,
  PreAlarm BIT, Evacuate BIT, Isolate BIT);
CREATE TABLE tblPanelOutputs (PanelOutputID INTEGER, PanelID INTEGER, PanelOutputTypeID INTEGER, Continuous BIT, DelayValue INTEGER,
  Coincidence BIT, DoubleKnock BIT, DelayOverride BIT, byZone BIT);
CREATE TABLE tblAllocatedPanelOutputList (PanelOutputID INTEGER, AddressZone INTEGER);
CREATE TABLE tblPanelNAC (PanelID INTEGER, Number INTEGER, Silence BIT, Fire BIT, Aux BIT, Supervisory BIT, Cadence INTEGER);
CREATE TABLE tblPanelRelays (PanelID INTEGER, Number INTEGER, Silence BIT, Fire BIT, Supervisory BIT, Trouble BIT);
CREATE TABLE tblZoneGroups (ZoneGroupID INTEGER, PanelID INTEGER, Number INTEGER, Comment TEXT);
CREATE TABLE tblZoneGroupZones (ZoneGroupID INTEGER, PanelAddress INTEGER, ZoneNumber INTEGER);
CREATE TABLE tblLoop (LoopID INTEGER, PanelID INTEGER, LoopNumber INTEGER, CableType INTEGER, CableImpedance DECIMAL, CableLengthToFirst INTEGER,
  EstCableLengthFromLast INTEGER, EstCableLengthToFirst INTEGER, EstCableLengthTotal INTEGER, LEDsIlluminatedInAlarm INTEGER);
CREATE TABLE tblEstimatedDevice (EstimatedDeviceID INTEGER, LoopID INTEGER, DeviceType INTEGER, ProductCode TEXT, Config TEXT, Amount INTEGER, SpurLength INTEGER);
CREATE TABLE tblEstimatedDeviceExtraProds (EstimatedDeviceID INTEGER, ProductCode TEXT, Amount INTEGER);
CREATE TABLE tblZone (ZoneID INTEGER, LoopID INTEGER, Number INTEGER, Name TEXT);
CREATE TABLE tblZonedDevice (ZonedDeviceID INTEGER, ZoneID INTEGER, DeviceID INTEGER, Address INTEGER, DeviceText TEXT, Comment TEXT,
  FirstUse TEXT, LastIntervention TEXT, CableLengthToNext INTEGER, ProductCode TEXT, SpurLength INTEGER, RFSerialNo INTEGER,
  SourceAddress INTEGER, ZoneAddress INTEGER, Sensitivity INTEGER);
CREATE TABLE tblTone (ZonedDeviceID INTEGER, Tone INTEGER);
CREATE TABLE tblZonedDeviceExtraProds (ZonedDeviceID INTEGER, ProductCode TEXT, Amount INTEGER);
CREATE TABLE tblZonedDeviceInputs (ZonedDeviceInputID INTEGER, ZonedDeviceID INTEGER, InputIndex INTEGER, InputTriggerActionID INTEGER,
  DayNight BIT, NonLatching BIT);
CREATE TABLE tblIsolateZoneDevice (ZonedDeviceInputID INTEGER, AddressZone INTEGER);
CREATE TABLE tblDeviceOutputs (DeviceOutputID INTEGER, ZonedDeviceID INTEGER, OutputIndex INTEGER);
CREATE TABLE tblZonedDeviceStages (ZonedDeviceStageID INTEGER, DeviceOutputID INTEGER, Stage INTEGER, Continuous BIT, DelayValue INTEGER,
  Coincidence BIT, DoubleKnock BIT, DelayOverride BIT, PulseOnDuration INTEGER, PulseOffDuration INTEGER, Address BIT, Zone BIT,
  Global BIT, Panel BIT, T1T2Dependent BIT, ExcludeFromEvac BIT);
CREATE TABLE tblAllocatedDeviceList (ZonedDeviceStageID INTEGER, AddressZonePanel INTEGER);
CREATE TABLE tblFanControllerPanel (FanCtrlrID INTEGER, ZonedDeviceID INTEGER, Address INTEGER, Password2 TEXT, Password3 TEXT, Text TEXT, PanelType INTEGER);
CREATE TABLE tblFanControllerChannel (FanCtrlrID INTEGER, DeviceOutputID INTEGER, Channel INTEGER, Enabled BIT, Text TEXT,
  ConfirmPanelAddr INTEGER, ConfirmLoop INTEGER, ConfirmAddr INTEGER, TargetPanelAddr INTEGER, TargetLoop INTEGER, TargetAddr INTEGER);
CREATE TABLE tblRepeaters (RepeaterID INTEGER, ZonedDeviceID INTEGER, Type INTEGER);
CREATE TABLE tblRepeaterOutputs (RepeaterID INTEGER, Channel INTEGER, Logic INTEGER, TriggerOn INTEGER, NetworkAddress INTEGER, Loop INTEGER, Zone INTEGER, Address INTEGER);
CREATE TABLE tblHybrid (ZonedDeviceID INTEGER, SequenceNo INTEGER, Config TEXT);

INSERT INTO tblSite (Name, Address1, PostCode, Tel) VALUES ('Old Mill', 'Mill Lane 1', 'AB1 2CD', '0123 456');
INSERT INTO tblPanel VALUES (10, 1, 1, 'Main panel', '1899-12-30 08:00:00', '1899-12-30 20:00:00', NULL, NULL, NULL, NULL, NULL, 0, 0, 'P1', NULL, NULL, NULL, NULL);
-- An input that evacuates, a zone-triggered output with type C dependency and MCP override.
INSERT INTO tblPanelInputs VALUES (10, 0, 1, 0, 0, 0, 0, 0, 1, 0);
INSERT INTO tblPanelOutputs VALUES (20, 10, 0, 1, 3, 1, 0, 1, 1);
INSERT INTO tblAllocatedPanelOutputList VALUES (20, 2), (20, 3);
INSERT INTO tblLoop (LoopID, PanelID, LoopNumber) VALUES (30, 10, 1), (31, 10, 2);
-- Zone 1 is on both loops, zone 2 on loop 2 only.
INSERT INTO tblZone VALUES (40, 30, 1, 'Ground floor'), (41, 31, 1, 'Ground floor east'), (42, 31, 2, 'First floor');
-- An I/O unit (type 10), a sounder (type 17) and an optical detector (type 1).
INSERT INTO tblZonedDevice (ZonedDeviceID, ZoneID, DeviceID, Address, DeviceText, Sensitivity) VALUES
  (50, 40, 10, 1, 'Plant room I/O', NULL), (51, 40, 17, 2, 'Sounder', 53), (52, 42, 1, 1, 'Smoke', NULL);
INSERT INTO tblTone VALUES (51, 4);
-- The I/O unit's input isolates addresses 7 and 8.
INSERT INTO tblZonedDeviceInputs VALUES (60, 50, 1, 5, 0, 1);
INSERT INTO tblIsolateZoneDevice VALUES (60, 7), (60, 8);
-- Its output: stage 1 by zone 2 (coincidence, MCP override), stage 2 by device address 9.
INSERT INTO tblDeviceOutputs VALUES (70, 50, 1);
INSERT INTO tblZonedDeviceStages VALUES (80, 70, 1, 1, 0, 1, 0, 1, 0, 0, 0, 1, 0, 0, 1, 0),
  (81, 70, 2, 1, 5, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0);
INSERT INTO tblAllocatedDeviceList VALUES (80, 2), (81, 9);
