/*
 * Holds the settings for a fire loop and its devices. FireLoop owns a list of FireDevice entries
 * that its editing methods find by Address, and a list of FireLoopZone entries found by Number.
 * The xNew, xCopyFrom, xEquals, xHashCode and xEnumerateSubSettings overrides plug each class into
 * the base settings machinery for creating, copying, comparing, hashing and walking child
 * settings. FireDevice carries per-device sub-settings, input and output lists and a comment that
 * is serialized with its line breaks escaped. Both AddDevice and FireDevice.Configure take the
 * feature flags and the input and output counts from the interfaces and classes a device model
 * implements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.Panels.Common;

namespace Lorletor.SI.Config
{
	public partial class SISettings
	{
        public partial class FireLoop : SISettings.Loop
        {
            /// <summary>
            /// The list itself does not stop two devices from sharing an address; AddDevice deletes
            /// the old one first, and SortAndRemoveDuplicates removes any that remain.
            /// </summary>
            public SettingsList<SISettings.FireDevice> Devices { get; set; }
        
            public SettingsList<FireLoopZone> Zones { get; set; }

            /// <summary>
            /// The constructor gives LCCableType a default of 2 and LCLEDsIlluminatedInAlarm a
            /// default of 1; every other LC number starts at zero.
            /// </summary>
            public int LCCableType { get; set; }
            public decimal LCCableImpedance { get; set; }
            public int LCCableLengthToFirst { get; set; }
            public int LCEstCableLengthToFirst { get; set; }
            public int LCEstCableLengthFromLast { get; set; }
            public int LCEstCableLengthTotal { get; set; }
            public int LCLEDsIlluminatedInAlarm { get; set; }

            public SettingsList<SISettings.FireLCEstDevice> LCEstDevices { get; set; }

            /// <summary>
            /// All three lists start empty rather than null, so a new loop can be enumerated and
            /// counted at once.
            /// </summary>
            public FireLoop()
            {
                Devices = new SettingsList<FireDevice>();
                Zones = new SettingsList<FireLoopZone>();
                LCCableType = 2;
                LCCableImpedance = 0m;
                LCCableLengthToFirst = 0;
                LCEstCableLengthToFirst = 0;
                LCEstCableLengthFromLast = 0;
                LCEstCableLengthTotal = 0;
                LCLEDsIlluminatedInAlarm = 1;

                LCEstDevices = new SettingsList<FireLCEstDevice>();
            }

            /// <summary>
            /// Keeps the first entry for each key in list order and drops later ones, then rebuilds
            /// the list in ascending key order. For example, devices at addresses [7, 3, 7] become
            /// [3, 7], keeping the first 7.
            /// </summary>
            public override void SortAndRemoveDuplicates()
            {
                SortedList<int, FireDevice> devicesBAddr = new SortedList<int, FireDevice>();
                foreach (FireDevice device in Devices)
                    if (!devicesBAddr.ContainsKey(device.Address))
                        devicesBAddr.Add(device.Address, device);
                // The SortedList still holds the kept objects, so clearing Devices first loses
                // nothing; the same instances are added back.
                Devices.Clear();
                Devices.AddRange(devicesBAddr.Values);

                SortedList<int, FireLoopZone> zonesBNumber = new SortedList<int, FireLoopZone>();
                foreach (FireLoopZone loopzone in Zones)
                    if (!zonesBNumber.ContainsKey(loopzone.Number))
                        zonesBNumber.Add(loopzone.Number, loopzone);
                Zones.Clear();
                Zones.AddRange(zonesBNumber.Values);
            }

            public override IEnumerable<Device> EnumerateDevices(bool sort)
            {
                return EnumerateFireDevices(sort);
            }

            /// <summary>
            /// With sort set, OrderBy is stable, so devices that share an address keep their list
            /// order. Without it, devices come back in list order. Either way nothing runs until
            /// the result is enumerated.
            /// </summary>
            public IEnumerable<FireDevice> EnumerateFireDevices(bool sort)
            {
                if (sort)
                {
                    foreach (SISettings.FireDevice device in Devices.OrderBy(r => r.Address))
                        yield return device;
                    yield break;
                }
                foreach (FireDevice device in Devices)
                    yield return device;
            }

            /// <summary>
            /// Works like EnumerateFireDevices, but the sorted path orders by zone Number.
            /// </summary>
            public IEnumerable<FireLoopZone> EnumerateFireLoopZone(bool sort)
            {
                if (sort)
                {
                    foreach (FireLoopZone loopZone in Zones.OrderBy(r => r.Number))
                        yield return loopZone;
                    yield break;
                }
                foreach (FireLoopZone loopZone in Zones)
                    yield return loopZone;
            }

            /// <summary>
            /// Removes any device at the same address, builds a FireDevice from the model's type,
            /// and appends it. The new device goes at the end of Devices rather than at its address
            /// position, so callers that need address order use EnumerateFireDevices(true).
            /// </summary>
            public override SISettings.Device AddDevice(int address, int zone, string text, Lorletor.Devices.Common.Device device, int deviceTypeID)
            {
                //the new device will replace any old one that has the same address.
                DeleteDevices(new List<int>(new int[] { address }));

                // A model that does not implement IInputDevice or IOutputDevice gets zero inputs
                // or outputs.
                int maxInputs = 0;
                IInputDevice inputDev = device as IInputDevice;
                if (inputDev != null)
                {
                    maxInputs = inputDev.MaxInputs;
                }
                int maxOutputs = 0;
                IOutputDevice outputDev = device as IOutputDevice;
                if (outputDev != null)
                {
                    maxOutputs = outputDev.MaxOutputs;
                }

                // The arguments follow the constructor's order: sounder, fan controller, repeater,
                // ARO, hybrid. A GasReleasePanel model sets the ARO flag. A model type can match
                // more than one test, so several flags may be true.
                FireDevice fireDevice = new FireDevice(
                    device is ISounderType,
                    device is FanController,
                    device is Repeater,
                    device is GasReleasePanel,
                    device is IRFHybridType,
                    maxInputs, maxOutputs);

                fireDevice.CreateAllNewIDs();
                fireDevice.Text = text;
                fireDevice.Address = address;
                fireDevice.ZoneNumber = zone;
                fireDevice.TypeID = deviceTypeID;

                Devices.Add(fireDevice);

                return fireDevice;
            }

            /// <summary>
            /// The base handling always runs. Only a FireDevice is then reconfigured from the new
            /// model; other kinds of device return after the base call.
            /// </summary>
            public override void ChangeDeviceType(SISettings.Device device, Lorletor.Devices.Common.Device toDevice)
            {
                base.ChangeDeviceType(device, toDevice);

                FireDevice fireDevice = device as FireDevice;
                if (fireDevice == null) 
                    return;

                fireDevice.Configure(toDevice);
            }

            /// <summary>
            /// Loops over a ToArray snapshot so that removing from Devices does not disturb the
            /// loop. Every device at a listed address is removed, duplicates included. An empty
            /// list removes nothing.
            /// </summary>
            public override void DeleteDevices(List<int> addresses)
            {
                foreach (FireDevice device in Devices.ToArray())
                {
                    if (addresses.Contains(device.Address))
                        Devices.Remove(device);
                }
            }

            public override void DeleteAllDevices()
            {
                Devices.Clear();
            }

            /// <summary>
            /// Shifts every device at or above address up by count, then drops any device whose
            /// address now exceeds maxAddress. For example, with address 5, count 2 and maxAddress
            /// 10, devices at 3, 5 and 9 end at 3, 7 and 11, and the device at 11 is removed. A
            /// device already above maxAddress is removed even if it was not shifted.
            /// </summary>
            public override void InsertDevices(int address, int maxAddress, int count)
            {
                foreach (FireDevice device in Devices.ToArray())
                {
                    if (device.Address >= address)
                        device.Address += count;

                    if (device.Address > maxAddress)
                        Devices.Remove(device);
                }
            }

            /// <summary>
            /// Only ZoneNumber changes. Nothing here checks that the zone exists in Zones.
            /// </summary>
            public override void MoveToZone(List<int> addresses, int zone)
            {
                foreach (FireDevice device in Devices)
                    if (addresses.Contains(device.Address))
                        device.ZoneNumber = zone;
            }

            /// <summary>
            /// Unlike DeleteDevices, this also closes the gaps left by the removed addresses. It
            /// works on a snapshot, so removing devices is safe while the loop runs.
            /// </summary>
            public override void RemoveAddresses(List<int> addresses)
            {
                foreach (FireDevice device in Devices.ToArray())
                {
                    if (addresses.Contains(device.Address))
                    {
                        Devices.Remove(device);
                    }
                    else
                    {
                        // Each remaining device closes up by the number of listed addresses below
                        // it; e.g. removing 5 and 7 moves 6 to 5 and 9 to 7. A repeated entry in
                        // the list makes the shift larger.
                        device.Address -= addresses.Count(a => a < device.Address);
                    }
                }
            }

            /// <summary>
            /// The count includes any duplicate addresses that SortAndRemoveDuplicates has not yet
            /// removed.
            /// </summary>
            public override int CountDevices()
            {
                return Devices.Count;
            }

            public override int CountZones()
            {
                return Zones.Count;
            }

            /// <summary>
            /// Returns the first zone in list order with that number, or null if there is none.
            /// </summary>
            public FireLoopZone FindZone(int number)
            {
                foreach (FireLoopZone z in Zones)
                    if (z.Number == number)
                        return z;
                return null;
            }

            /// <summary>
            /// Returns the first device in list order at that address, or null if there is none.
            /// </summary>
            public FireDevice FindDevice(int address)
            {
                foreach (FireDevice device in Devices)
                    if (device.Address == address)
                        return device;
                return null;
            }

            /// <summary>
            /// Yields the devices in ascending address order, and works lazily, as
            /// EnumerateFireDevices does.
            /// </summary>
            public IEnumerable<FireDevice> GetDevicesOnZone(int zone)
            {
                foreach (FireDevice d in EnumerateFireDevices(true))
                {
                    if (d.ZoneNumber == zone)
                    {
                        yield return d;
                    }
                }
            }

            /// <summary>
            /// Each matching device is wrapped in a new SetFireDevice that links it to this loop
            /// and the given panel. Enumerating again creates new wrapper objects.
            /// </summary>
            public IEnumerable<SISettings.SetFireDevice> GetDeviceSetsOnZone(FirePanel panel, int zone)
            {
                foreach (FireDevice dev in EnumerateFireDevices(true))
                {
                    if (dev.ZoneNumber == zone)
                    {
                        SISettings.SetFireDevice sr = new SISettings.SetFireDevice();
                        sr.Device = dev;
                        sr.Loop = this;
                        sr.Panel = panel;
                        yield return sr;
                    }
                }
            }

            /// <summary>
            /// Returns a FireLoop with the constructor defaults, so an instance created through
            /// this hook keeps the FireLoop type.
            /// </summary>
            protected override ISettings xNew()
            {
                return new FireLoop();
            }

            /// <summary>
            /// The base copy runs before the type check, so a non-FireLoop argument throws after
            /// the base fields have already been copied. The three lists are assigned from what
            /// Settings.sSafeCopy returns for the matching lists of rhs.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                FireLoop rhs = obj as FireLoop;
                if (rhs == null)
                    throw new InvalidCastException();

                LCCableType = rhs.LCCableType;
                LCCableImpedance = rhs.LCCableImpedance;
                LCCableLengthToFirst = rhs.LCCableLengthToFirst;
                LCEstCableLengthToFirst = rhs.LCEstCableLengthToFirst;
                LCEstCableLengthFromLast = rhs.LCEstCableLengthFromLast;
                LCEstCableLengthTotal = rhs.LCEstCableLengthTotal;
                LCLEDsIlluminatedInAlarm = rhs.LCLEDsIlluminatedInAlarm;

                Devices = Settings.sSafeCopy<SISettings.FireDevice>(rhs.Devices);
                Zones = Settings.sSafeCopy(rhs.Zones);
                LCEstDevices = Settings.sSafeCopy(rhs.LCEstDevices);
            }

            /// <summary>
            /// Checks the base fields, then the type, then each scalar, then the three lists, and
            /// returns at the first mismatch. Decimal Equals ignores scale, so an impedance of 1.0m
            /// equals 1.00m.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                FireLoop rhs = obj as FireLoop;
                if (rhs == null)
                    return xRetNotEqual();

                if (!LCCableType.Equals(rhs.LCCableType))
                    return xRetNotEqual();
                if (!LCCableImpedance.Equals(rhs.LCCableImpedance))
                    return xRetNotEqual();
                if (!LCCableLengthToFirst.Equals(rhs.LCCableLengthToFirst))
                    return xRetNotEqual();
                if (!LCEstCableLengthToFirst.Equals(rhs.LCEstCableLengthToFirst))
                    return xRetNotEqual();
                if (!LCEstCableLengthFromLast.Equals(rhs.LCEstCableLengthFromLast))
                    return xRetNotEqual();
                if (!LCEstCableLengthTotal.Equals(rhs.LCEstCableLengthTotal))
                    return xRetNotEqual();
                if (!LCLEDsIlluminatedInAlarm.Equals(rhs.LCLEDsIlluminatedInAlarm))
                    return xRetNotEqual();

                if (!Collections.AllEquals(Devices, rhs.Devices))
                    return xRetNotEqual();

                if (!Collections.AllEquals(Zones, rhs.Zones))
                    return xRetNotEqual();

                if (!Collections.AllEquals(LCEstDevices, rhs.LCEstDevices))
                    return xRetNotEqual();

                return true;
            }

            /// <summary>
            /// XORs the base hash with the hash of each field that xEquals compares. Because
            /// decimal hashes also ignore scale, values that compare equal hash the same.
            /// </summary>
            protected override int xHashCode()
            {
                int hashCode = base.xHashCode();
                hashCode = hashCode ^ LCCableType.GetHashCode();
                hashCode = hashCode ^ LCCableImpedance.GetHashCode();
                hashCode = hashCode ^ LCCableLengthToFirst.GetHashCode();
                hashCode = hashCode ^ LCEstCableLengthToFirst.GetHashCode();
                hashCode = hashCode ^ LCEstCableLengthFromLast.GetHashCode();
                hashCode = hashCode ^ LCEstCableLengthTotal.GetHashCode();
                hashCode = hashCode ^ LCLEDsIlluminatedInAlarm.GetHashCode();

                hashCode = hashCode ^ Collections.GetHashCode(Devices);
                hashCode = hashCode ^ Collections.GetHashCode(Zones);
                hashCode = hashCode ^ Collections.GetHashCode(LCEstDevices);
                return hashCode;
            }

            /// <summary>
            /// Yields the base class's sub-settings first, then the devices, zones and LC estimate
            /// devices, in that order.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings set in base.xEnumerateSubSettings())
                    yield return set;
                foreach (ISettings set in Settings.sSafeEnumerate(Devices))
                    yield return set;
                foreach (ISettings set in Settings.sSafeEnumerate(Zones))
                    yield return set;
                foreach (ISettings set in Settings.sSafeEnumerate(LCEstDevices))
                    yield return set;
                yield break;
            }
        }

        /// <summary>
        /// Overrides only xNew, so an instance created through the base machinery is a FireLoopZone
        /// rather than a plain LoopZone.
        /// </summary>
        public class FireLoopZone : LoopZone
        {
            protected override ISettings xNew()
            {
                return new FireLoopZone();
            }
        }

        public class FireZone : Zone
        {
            protected override ISettings xNew()
            {
                return new FireZone();
            }
        }

        public partial class FireDevice : SISettings.Device
        {
            /// <summary>
            /// The zone address range is 1 to 999. The constructor sets ZoneAddress to 0, which is
            /// outside that range, and nothing in this class enforces the bounds.
            /// </summary>
            public const int MIN_ZONEADDRESS = 1;
            public const int MAX_ZONEADDRESS = 999;
            public int ZoneAddress { get; set; }

            /// <summary>
            /// These feature sub-settings start as null in the constructor.
            /// </summary>
            public SISettings.FireSounder Sounder { get; set; }
            public SISettings.FireLoopFC FanController { get; set; }
            public SISettings.FireRepeater Repeater { get; set; }
            public SISettings.FireARO ARO { get; set; }
            public SISettings.HybridSettings Hybrid { get; set; }

            public SettingsList<SISettings.FireInput> Inputs { get; set; }
            public SettingsList<SISettings.FireOutput> Outputs { get; set; }

            public string DateOfFirstUse { get; set; }
            public string DateOfLastIntervention { get; set; }
            /// <summary>
            /// XmlSerializer skips this property. Its value is written and read through _RawComment
            /// under the element name Comment.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public string Comment { get; set; }
            [System.Xml.Serialization.XmlElement("Comment")]
            public string _RawComment
            {
                // Escapes line breaks when serializing and restores them when deserializing, so a
                // multi-line comment survives a save and reload.
                get { return Lorletor.Utils.Formatters.EscapeLineBreaks(Comment); }
                set { Comment = Lorletor.Utils.Formatters.DeEscapeLineBreaks(value); }
            }

            public int LCCableLengthToNext { get; set; }

            public string LCProductCode { get; set; }

            public int LCSpurLength { get; set; }

            public SettingsList<SISettings.FireLCAddable> LCExtraProds { get; set; }

            /// <summary>
            /// Strings start empty rather than null and lists start empty, so an unconfigured
            /// device still compares and serializes.
            /// </summary>
            public FireDevice()
            {
                ZoneAddress = 0;
                Sounder = null;
                FanController = null;
                Repeater = null;
                ARO = null;
                Hybrid = null;

                Inputs = new SettingsList<SISettings.FireInput>();
                Outputs = new SettingsList<SISettings.FireOutput>();

                DateOfFirstUse = string.Empty;
                DateOfLastIntervention = string.Empty;
                Comment = string.Empty;

                LCCableLengthToNext = 0;
                LCProductCode = string.Empty;
                LCSpurLength = 0;

                LCExtraProds = new SettingsList<SISettings.FireLCAddable>();
            }

            /// <summary>
            /// The call to this() sets every default before Configure derives the features from the
            /// model.
            /// </summary>
            public FireDevice(Lorletor.Devices.Common.Device device) : this()
            {
                Configure(device);
            }

            public FireDevice(bool isSounder, bool isFC, bool isRepeater, bool isARO, bool isHybrid, int inputs, int outputs) : this()
            {
                Configure(isSounder, isFC, isRepeater, isARO, isHybrid, inputs, outputs);
            }

            /// <summary>
            /// Compares only the Outputs lists; every other field is ignored.
            /// </summary>
            public virtual bool OutputsEqual(FireDevice rhs)
            {
                if (!Collections.AllEquals(Outputs, rhs.Outputs))
                    return false;

                return true;
            }

            /// <summary>
            /// Returns the first input with that number, or null if there is none.
            /// </summary>
            public FireInput FindInput(int number)
            {
                foreach (FireInput input in Inputs)
                    if (input.Number == number)
                        return input;
                return null;
            }

            /// <summary>
            /// Returns the first output with that number, or null if there is none.
            /// </summary>
            public FireOutput FindOutput(int number)
            {
                foreach (FireOutput output in Outputs)
                    if (output.Number == number)
                        return output;
                return null;
            }

            /// <summary>
            /// Derives the flags and counts the same way AddDevice does, with zero inputs or
            /// outputs when the model lacks IInputDevice or IOutputDevice.
            /// </summary>
            public void Configure(Lorletor.Devices.Common.Device device)
            {
                int maxInputs = 0;
                IInputDevice inputDev = device as IInputDevice;
                if (inputDev != null)
                {
                    maxInputs = inputDev.MaxInputs;
                }
                int maxOutputs = 0;
                IOutputDevice outputDev = device as IOutputDevice;
                if (outputDev != null)
                {
                    maxOutputs = outputDev.MaxOutputs;
                }

                Configure(device is ISounderType, device is Lorletor.Devices.Fire.FanController, device is Lorletor.Devices.Fire.Repeater, device is GasReleasePanel, device is IRFHybridType,
                    maxInputs, maxOutputs);
            }
        }
    }
}
