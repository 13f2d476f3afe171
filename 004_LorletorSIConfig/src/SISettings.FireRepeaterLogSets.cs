using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;
using System.Xml;
using System.Xml.Serialization;

namespace Lorletor.SI.Config {

	public partial class SISettings : SettingsIdentifiable {

		#region FireRepeater
		public partial class FireRepeater : SettingsIdentifiable {

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				// Sub settings are listed with the base class's own first, followed by each
				// channel.
				foreach (ISettings s in sSafeEnumerate(Channels)) yield return s;
			}

		}

		public class FireRepeaterChannel : SettingsIdentifiable {

			public enum LOGIC {
				Or = 0,
				And
			}

			public SettingsList<FireRepeaterRule> Rules { get; set; }
			public int Logic { get; set; }
			public int Number { get; set; }

			public FireRepeaterChannel() : base() {
				this.Rules = new SettingsList<FireRepeaterRule>();
				// The LOGIC enum is stored as an int, so a value outside Or and And is kept as it
				// is and compared as a plain number.
				this.Logic = (int) FireRepeaterChannel.LOGIC.Or;
				this.Number = 0;
			}

			protected override ISettings xNew() {
				return new FireRepeaterChannel();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireRepeaterChannel obj2 = obj as FireRepeaterChannel;
				if (obj2 == null) throw new InvalidCastException();

				this.Logic = obj2.Logic;
				this.Number = obj2.Number;
				// Rules is deep-copied rather than shared, so editing the copy's rules leaves the
				// source unchanged.
				this.Rules = Settings.sSafeCopy(obj2.Rules);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireRepeaterChannel obj2 = obj as FireRepeaterChannel;
				if (obj2 == null) return xRetNotEqual();

				if (!this.Logic.Equals(obj2.Logic)) return xRetNotEqual();
				if (!this.Number.Equals(obj2.Number)) return xRetNotEqual();
				if (!Collections.AllEquals(this.Rules, obj2.Rules)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				// Fields are combined with XOR, which gives the same hash whatever the order. Two
				// objects with their Logic and Number values swapped hash alike but are still told
				// apart by Equals.
				ret ^= this.Logic.GetHashCode();
				ret ^= this.Number.GetHashCode();
				ret ^= Collections.GetHashCode(this.Rules);
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(Rules)) yield return s;
			}
		}

		public class FireRepeaterRule : Settings {

			public int InputType { get; set; }
			public int Panel { get; set; }
			public int Loop { get; set; }
			public int Address { get; set; }
			public int Zone { get; set; }

			public FireRepeaterRule() : base() {
				// A new rule starts with InputType 1, while every other field starts at zero.
				this.InputType = 1;
				this.Panel = 0;
				this.Loop = 0;
				this.Address = 0;
				this.Zone = 0;
			}

			protected override ISettings xNew() {
				return new FireRepeaterRule();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireRepeaterRule obj2 = obj as FireRepeaterRule;
				if (obj2 == null) throw new InvalidCastException();

				this.InputType = obj2.InputType;
				this.Panel = obj2.Panel;
				this.Loop = obj2.Loop;
				this.Address = obj2.Address;
				this.Zone = obj2.Zone;
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireRepeaterRule obj2 = obj as FireRepeaterRule;
				if (obj2 == null) return xRetNotEqual();

				if (!this.InputType.Equals(obj2.InputType)) return xRetNotEqual();
				if (!this.Panel.Equals(obj2.Panel)) return xRetNotEqual();
				if (!this.Loop.Equals(obj2.Loop)) return xRetNotEqual();
				if (!this.Address.Equals(obj2.Address)) return xRetNotEqual();
				if (!this.Zone.Equals(obj2.Zone)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret ^= this.InputType.GetHashCode();
				ret ^= this.Panel.GetHashCode();
				ret ^= this.Loop.GetHashCode();
				ret ^= this.Address.GetHashCode();
				ret ^= this.Zone.GetHashCode();
				return ret;
			}

		}
		#endregion

		#region FireLogFileNode
		public class FirePanelLogEntry : Settings {

			public DateTime Time { get; set; }
			public String Content { get; set; }

			public FirePanelLogEntry() : base() {
				// DateTime.MinValue stands for a time that has not been set; equality compares the
				// full DateTime value.
				this.Time = DateTime.MinValue;
				this.Content = String.Empty;
			}

			protected override ISettings xNew() {
				return new FirePanelLogEntry();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FirePanelLogEntry obj2 = obj as FirePanelLogEntry;
				if (obj2 == null) throw new InvalidCastException();

				this.Time = obj2.Time;
				this.Content = obj2.Content;
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FirePanelLogEntry obj2 = obj as FirePanelLogEntry;
				if (obj2 == null) return xRetNotEqual();

				if (!this.Time.Equals(obj2.Time)) return xRetNotEqual();
				if (!Object.Equals(this.Content, obj2.Content)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret ^= this.Time.GetHashCode();
				ret ^= sSafeHash(this.Content);
				return ret;
			}
		}

		public class FirePanelLog : SettingsIdentifiable {

			public DateTime Created { get; set; }
			[XmlIgnore]
			public String Comment { get; set; }
			[XmlElement("Comment")]
			public String _RawComment {
				get {
					return Formatters.EscapeLineBreaks(this.Comment);
				}
				set {
					this.Comment = Formatters.DeEscapeLineBreaks(value);
				}
			}
			public SettingsList<FirePanelLogEntry> LogEntries { get; set; }

			public FirePanelLog() : base() {
				this.Created = DateTime.MinValue;
				this.Comment = String.Empty;
				this.LogEntries = new SettingsList<FirePanelLogEntry>();
			}

			protected override ISettings xNew() {
				return new FirePanelLog();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FirePanelLog obj2 = obj as FirePanelLog;
				if (obj2 == null) throw new InvalidCastException();

				this.Created = obj2.Created;
				this.Comment = obj2.Comment;
				// LogEntries is copied the same way, so entries are not shared between the two
				// logs.
				this.LogEntries = Settings.sSafeCopy(obj2.LogEntries);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FirePanelLog obj2 = obj as FirePanelLog;
				if (obj2 == null) return xRetNotEqual();

				if (!this.Created.Equals(obj2.Created)) return xRetNotEqual();
				if (!Object.Equals(this.Comment, obj2.Comment)) return xRetNotEqual();
				if (!Collections.AllEquals(this.LogEntries, obj2.LogEntries)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret ^= this.Created.GetHashCode();
				ret ^= sSafeHash(this.Comment);
				ret ^= Collections.GetHashCode(this.LogEntries);
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(LogEntries)) yield return s;
			}
		}
		#endregion

		#region FireLoopCalcs
		public class FireLCEstDevice : Settings {

			public int DeviceTypeID { get; set; }
			public string ProductCode { get; set; }
			public string Config { get; set; }
			public int Amount { get; set; }
			public int SpurLength { get; set; }
			public SettingsList<FireLCAddable> ExtraProds { get; set; }

			public FireLCEstDevice() {
				this.DeviceTypeID = 0;
				this.ProductCode = string.Empty;
				this.Config = string.Empty;
				this.Amount = 0;
				this.SpurLength = 0;
				this.ExtraProds = new SettingsList<FireLCAddable>();
			}

			protected override ISettings xNew() {
				return new FireLCEstDevice();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireLCEstDevice obj2 = obj as FireLCEstDevice;
				if (obj2 == null) throw new InvalidCastException();

				this.DeviceTypeID = obj2.DeviceTypeID;
				this.ProductCode = obj2.ProductCode;
				this.Config = obj2.Config;
				this.Amount = obj2.Amount;
				this.SpurLength = obj2.SpurLength;
				this.ExtraProds = Settings.sSafeCopy(obj2.ExtraProds);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireLCEstDevice obj2 = obj as FireLCEstDevice;
				if (obj2 == null) return xRetNotEqual();

				if (!this.DeviceTypeID.Equals(obj2.DeviceTypeID)) return xRetNotEqual();
				if (!Object.Equals(this.ProductCode, obj2.ProductCode)) return xRetNotEqual();
				if (!Object.Equals(this.Config, obj2.Config)) return xRetNotEqual();
				if (!this.Amount.Equals(obj2.Amount)) return xRetNotEqual();
				if (!this.SpurLength.Equals(obj2.SpurLength)) return xRetNotEqual();
				if (!Collections.AllEquals(this.ExtraProds, obj2.ExtraProds)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret ^= this.DeviceTypeID.GetHashCode();
				ret ^= sSafeHash(this.ProductCode);
				ret ^= sSafeHash(this.Config);
				ret ^= this.Amount.GetHashCode();
				ret ^= this.SpurLength.GetHashCode();
				ret ^= Collections.GetHashCode(this.ExtraProds);
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(ExtraProds)) yield return s;
			}
		}
		
		public class FireLCAddable : Settings {

			public int Amount { get; set; }
			public string ProductCode { get; set; }

			public FireLCAddable() {
				this.Amount = 0;
				this.ProductCode = string.Empty;
			}

			protected override ISettings xNew() {
				return new FireLCAddable();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireLCAddable obj2 = obj as FireLCAddable;
				if (obj2 == null) throw new InvalidCastException();

				this.Amount = obj2.Amount;
				this.ProductCode = obj2.ProductCode;
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireLCAddable obj2 = obj as FireLCAddable;
				if (obj2 == null) return xRetNotEqual();

				// Amount is compared with != in the same way the other classes use Equals; for an
				// int the two give the same result.
				if (this.Amount != obj2.Amount) return xRetNotEqual();
				if (!Object.Equals(this.ProductCode, obj2.ProductCode)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret ^= this.Amount.GetHashCode();
				ret ^= sSafeHash(this.ProductCode);
				return ret;
			}
		}
		#endregion
		
		#region FireARO
		public class FireARO : SettingsIdentifiable {

			public enum ACF_ACTIVATION {

				/// <summary>
				/// AREs set themselves
				/// </summary>
				AtStage2,

				/// <summary>
				/// AREs set themselves
				/// </summary>
				AtStage1And2,

				/// <summary>
				/// AREs set only when output activated by agent release set is activated. Prevents the need for mains power for remote unit to make it work
				/// </summary>
				AtAgentReleaseOutput,

			}

			/// <summary>
			/// This reflects the setting of a single ARO on the CIE. If this is getting passed to an ARO module it
			/// must be converted to a bitmask because we can selectively enable/disable them in filters
			/// </summary>
			public enum AUTOMATICS_MODE {
				DoubleKnockByZone,
				DoubleKnockByAddress,
				FirstFireByZone,
				FirstFireByAddress,
				TripleKnockByZone,
				TripleKnockByAddress
			}

			/// <summary>
			/// This enum represents how the isolate button behaves. In the toggle case the isolate button turns the
			/// delay on and off via a single button press/release. In pressAndHold mode it's similar to an emergency
			/// stop button, the button must be held down for <interlock time> to activate the delay and then must
			/// be held still for <interlock time> before it will actually release the delay
			/// </summary>
			public enum ISOLATE_BUTTON_ACTIVATION {

				/// <summary>
				/// Each press of the isolate button toggles the agent release delay state. If this happens during the
				/// delay then the delay is cancelled, if it happens during the output then the output is cancelled
				/// </summary>
				Toggle,

				/// <summary>
				/// The button must be pressed and held for <interlock time> before the delay is activated. In this
				/// case releasing the button during the delay has no affect. The button must be pressed and held still
				/// for <interlock timed> before the agent release is released, regardless of how long it's already
				/// been since the interlock delay started.
				/// </summary>
				PressAndHold

			}
			

			public int AutomaticsMode { get; set; }
			public int AutomaticsDelaySecs { get; set; }
			public int ManualDelaySecs { get; set; }
			public int DurationSecs { get; set; }

			/// <summary>
			/// How many seconds the "press and hold" solenoid interlock must be held for to confirm the delay
			/// countdown or agent release
			/// </summary>
			public int InterlockTimeoutSecs { get; set; }

			public int ACFActivationMode { get; set; }
			public bool SignOutputLatch { get; set; }
			public bool IsolateBtnResetsDelay { get; set; }
			public int IsolateBtnMode { get; set; }
			public SettingsStructList<int> AddressZones { get; set; }
			public SettingsList<FireAROSlave> Slaves { get; set; }

			public FireARO() {
				// All mode fields hold enum values as plain ints. The defaults are double knock by
				// zone, activation at stage 2, toggle isolate mode, and a 10 second interlock.
				this.AutomaticsMode = (int) FireARO.AUTOMATICS_MODE.DoubleKnockByZone;
				this.AutomaticsDelaySecs = 0;
				this.ManualDelaySecs = 0;
				this.DurationSecs = 0;
				this.InterlockTimeoutSecs = 10;
				this.ACFActivationMode = (int) FireARO.ACF_ACTIVATION.AtStage2;
				this.SignOutputLatch = false;
				// The isolate button resets the delay by default.
				this.IsolateBtnResetsDelay = true;
				this.IsolateBtnMode = (int) FireARO.ISOLATE_BUTTON_ACTIVATION.Toggle;
				this.AddressZones = new SettingsStructList<int>();
				this.Slaves = new SettingsList<FireAROSlave>();
			}

			protected override ISettings xNew() {
				return new FireARO();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireARO obj2 = obj as FireARO;
				if (obj2 == null) throw new InvalidCastException();

				this.AutomaticsMode = obj2.AutomaticsMode;
				this.AutomaticsDelaySecs = obj2.AutomaticsDelaySecs;
				this.ManualDelaySecs = obj2.ManualDelaySecs;
				this.DurationSecs = obj2.DurationSecs;
				this.ACFActivationMode = obj2.ACFActivationMode;
				this.SignOutputLatch = obj2.SignOutputLatch;
				this.IsolateBtnResetsDelay = obj2.IsolateBtnResetsDelay;
				this.IsolateBtnMode = obj2.IsolateBtnMode;
				// InterlockTimeoutSecs is copied after the other scalars, but the copy still
				// covers every field that Equals and the hash compare; a new field needs adding to
				// all three methods.
				this.InterlockTimeoutSecs = obj2.InterlockTimeoutSecs;
				this.AddressZones = Settings.sSafeCopy(obj2.AddressZones);
				this.Slaves = Settings.sSafeCopy(obj2.Slaves);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireARO obj2 = obj as FireARO;
				if (obj2 == null) return xRetNotEqual();

				if (!this.AutomaticsMode.Equals(obj2.AutomaticsMode)) return xRetNotEqual();
				if (!this.AutomaticsDelaySecs.Equals(obj2.AutomaticsDelaySecs)) return xRetNotEqual();
				if (!this.ManualDelaySecs.Equals(obj2.ManualDelaySecs)) return xRetNotEqual();
				if (!this.DurationSecs.Equals(obj2.DurationSecs)) return xRetNotEqual();
				if (!this.ACFActivationMode.Equals(obj2.ACFActivationMode)) return xRetNotEqual();
				if (!this.SignOutputLatch.Equals(obj2.SignOutputLatch)) return xRetNotEqual();
				if (!this.IsolateBtnResetsDelay.Equals(obj2.IsolateBtnResetsDelay)) return xRetNotEqual();
				if (!this.IsolateBtnMode.Equals(obj2.IsolateBtnMode)) return xRetNotEqual();
				if (!this.InterlockTimeoutSecs.Equals(obj2.InterlockTimeoutSecs)) return xRetNotEqual();
				if (!Collections.AllEquals(this.AddressZones, obj2.AddressZones)) return xRetNotEqual();
				if (!Collections.AllEquals(this.Slaves, obj2.Slaves)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret = ret ^ this.AutomaticsMode.GetHashCode();
				ret = ret ^ this.AutomaticsDelaySecs.GetHashCode();
				ret = ret ^ this.ManualDelaySecs.GetHashCode();
				ret = ret ^ this.DurationSecs.GetHashCode();
				ret = ret ^ this.ACFActivationMode.GetHashCode();
				ret = ret ^ this.SignOutputLatch.GetHashCode();
				ret = ret ^ this.IsolateBtnResetsDelay.GetHashCode();
				ret = ret ^ this.IsolateBtnMode.GetHashCode();
				ret = ret ^ Collections.GetHashCode(this.AddressZones);
				ret = ret ^ Collections.GetHashCode(this.Slaves);
				// With XOR the order of the steps does not change the result, so
				// InterlockTimeoutSecs can sit last here.
				ret = ret ^ this.InterlockTimeoutSecs.GetHashCode();
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(Slaves)) yield return s;
			}
		}

		public class FireAROSlave : Settings {

			public int Address { get; set; }
			public int TypeID { get; set; }

			public FireAROSlave() {
				this.Address = 0;
				this.TypeID = 0;
			}

			protected override ISettings xNew() {
				return new FireAROSlave();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireAROSlave obj2 = obj as FireAROSlave;
				if (obj2 == null) throw new InvalidCastException();

				this.Address = obj2.Address;
				this.TypeID = obj2.TypeID;
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireAROSlave obj2 = obj as FireAROSlave;
				if (obj2 == null) return xRetNotEqual();

				if (this.Address != obj2.Address) return xRetNotEqual();
				if (this.TypeID != obj2.TypeID) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret = ret ^ this.Address.GetHashCode();
				ret = ret ^ this.TypeID.GetHashCode();
				return ret;
			}
		}
		#endregion

		#region FireInputSets
		public class FireInputSets : SettingsIdentifiable {
			public SettingsList<FireInputSet> Sets { get; set; }
			public int NextNumber { get; set; }

			public FireInputSets() : base() {
				this.Sets = new SettingsList<FireInputSet>();
				this.NextNumber = 1;
			}

			public void AddSet(FireInputSet set) {

				// The set is numbered from NextNumber and the counter moves on afterwards, so
				// numbers keep rising and a removed set's number is never given out again. For
				// example, with NextNumber at 3 the new set gets 3 and the counter becomes 4.
				set.Number = NextNumber++;

				// New IDs are created before the set joins the list, so a set copied from another
				// one does not share IDs with its source.
				set.CreateAllNewIDs();
				Sets.Add(set);
			}

			/// <summary>
			/// Find the first set in whose device list contains a device wuth the given panel/loop/address
			/// </summary>
			/// <param name="panel"></param>
			/// <param name="loop"></param>
			/// <param name="address"></param>
			/// <returns></returns>
			public FireInputSet FindSetForDevice(int panel, int loop, int address) {
				// Returns the first matching set in list order, or null when no set holds the
				// address. Only panel, loop and address are compared here; the output-set overload
				// also compares a sub address.
				return Sets.FirstOrDefault(r => r.Devices.Any(r2 => r2.IsSameAddress(panel, loop, address)));
			}

			/// <summary>
			/// Find the set, if any, that writes to the identified zone. Some sets let the user specify a zone that
			/// should be mapped to their inputs, but sometimes the set isn't doing any monitoring itself and instead
			/// it's taking existing zone data from within the zone mapper. In this case the set will say it doesn't
			/// map to any zone and this method will not return them
			/// </summary>
			/// <param name="combinedZone"></param>
			/// <returns></returns>
			public FireInputSet FindSetForZone(int combinedZone) {
				// A set is only found when its SetZoneName flag is on, so a set that takes zone
				// data from elsewhere is skipped even when its ZoneNumber matches. Returns null
				// when nothing matches.
				return Sets.FirstOrDefault(r => r.ZoneNumber.Equals(combinedZone) && r.SetZoneName);
			}

			public void ReAddressPanel(int oldAddress, int newAddress) {
				foreach (FireInputSet s in this.Sets) {
					foreach (AllocatedEntry d in s.Devices) {
						// Only the Panel part of each device address is rewritten; loop and
						// address stay as they are. Devices already on newAddress are left alone,
						// so two panels can merge into one.
						if (d.Panel == oldAddress) d.Panel = newAddress;
					}
				}
			}

			public bool DoesApplyToPanel(int address) {
				return Sets.Any((r) => r.DoesApplyToPanel(address));
			}


			protected override ISettings xNew() {
				return new FireInputSets();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireInputSets obj2 = obj as FireInputSets;
				if (obj2 == null) throw new InvalidCastException();

				// NextNumber is copied so that a copied collection carries on numbering from the
				// same point. Equals and the hash do not compare it, though, so two collections
				// that differ only in NextNumber count as equal.
				this.NextNumber = obj2.NextNumber;
				this.Sets = Settings.sSafeCopy(obj2.Sets);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireInputSets obj2 = obj as FireInputSets;
				if (obj2 == null) return xRetNotEqual();

				if (!Collections.AllEquals(this.Sets, obj2.Sets)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret = ret ^ Collections.GetHashCode(this.Sets);
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(Sets)) yield return s;
			}

		}
		#endregion

		#region FireOutputSets
		public class FireOutputSets : SettingsIdentifiable {
			public SettingsList<FireOutputSet> Sets { get; set; }
			public int NextNumber { get; set; }

			public FireOutputSets() : base() {
				this.Sets = new SettingsList<FireOutputSet>();
				this.NextNumber = 1;
			}

			public void AddSet(FireOutputSet set) {

				// Numbering here follows the same rule as input sets: the set takes NextNumber and
				// the counter then moves on by one, so numbers only go up.
				set.Number = NextNumber++;

				set.CreateAllNewIDs();
				// Missing stages are created before the set is stored, so every set in the list
				// has a complete stage layout from the time it is added.
				set.OutputMode.CreateMissingStages();
				Sets.Add(set);
			}

			/// <summary>
			/// Find the first set in whose device list contains a device wuth the given panel/loop/address
			/// </summary>
			/// <param name="panel"></param>
			/// <param name="loop"></param>
			/// <param name="address"></param>
			/// <returns></returns>
			public FireOutputSet FindSetForDevice(int panel, int loop, int address, int subAddress) {
				// The first set in list order whose device matches all four parts of the address,
				// or null.
				return Sets.FirstOrDefault(r => r.Devices.Any(r2 => r2.IsSameSubAddress(panel, loop, address, subAddress)));
			}

			/// <summary>
			/// Find the first set in whose device list contains a device wuth the given panel/loop/address
			/// </summary>
			/// <param name="panel"></param>
			/// <param name="loop"></param>
			/// <param name="address"></param>
			/// <returns></returns>
			public FireOutputSet FindSetForDevice(int panel, int loop, int address) {
				return Sets.FirstOrDefault(r => r.Devices.Any(r2 => r2.IsSameAddress(panel, loop, address)));
			}

			/// <summary>
			/// FireOutput has no concept of zone monitoring so it will never return anything
			/// </summary>
			/// <param name="combinedZone"></param>
			/// <returns></returns>
			public FireOutputSet FindSetForZone(int combinedZone) {
				// Always null, because output sets do not monitor zones. The method keeps the same
				// shape as the input-set lookup.
				return null;
			}

			public void ReAddressPanel(int oldAddress, int newAddress) {
				foreach (FireOutputSet s in this.Sets) {
					foreach (AllocatedEntry d in s.Devices) {
						// Only the Panel part of each device address changes, so devices from two
						// panels can end up on the same address.
						if (d.Panel == oldAddress) d.Panel = newAddress;
					}
				}
			}

			public bool DoesApplyToPanel(int address) {
				return Sets.Any((r) => r.DoesApplyToPanel(address));
			}


			protected override ISettings xNew() {
				return new FireOutputSets();
			}

			protected override void xCopyFrom(object obj) {
				base.xCopyFrom(obj);
				FireOutputSets obj2 = obj as FireOutputSets;
				if (obj2 == null) throw new InvalidCastException();

				// NextNumber is copied so that numbering carries on from the same point, but
				// Equals and the hash do not compare it.
				this.NextNumber = obj2.NextNumber;
				this.Sets = Settings.sSafeCopy(obj2.Sets);
			}

			protected override bool xEquals(object obj) {
				if (!base.xEquals(obj)) return xRetNotEqual();
				FireOutputSets obj2 = obj as FireOutputSets;
				if (obj2 == null) return xRetNotEqual();

				if (!Collections.AllEquals(this.Sets, obj2.Sets)) return xRetNotEqual();

				return true;
			}

			protected override int xHashCode() {
				int ret = base.xHashCode();
				ret = ret ^ Collections.GetHashCode(this.Sets);
				return ret;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings() {
				foreach (ISettings s in base.xEnumerateSubSettings()) yield return s;
				foreach (ISettings s in sSafeEnumerate(Sets)) yield return s;
			}

		}
		#endregion FireOutputSets
		
		#region FireInput
		public partial class FireInputSet : SettingsIdentifiable {

			/// <summary>
			/// Zero marks a set with no zone. A new set starts with this value, so
			/// FindSetForZone(0) can match sets that have SetZoneName turned on.
			/// </summary>
			public const int INVALID_ZONE = 0;
			
			public int Number { get; set; }
			
			/// <summary>
			/// Which zone should the inputs in this set be mapped to? This is a combined zone descriptor
			/// holding both the panel address and the zone number
			/// </summary>
			public int ZoneNumber { get; set; }

			/// <summary>
			/// Should the ZoneNumber property be written back to the negotiated FireZoneSet? (The user might
			/// have specified a zone using the set UI, and then changed the InputMode to be flame, and the
			/// zone should remain the same regardless of what mode is selected)
			/// </summary>
			public bool SetZoneName { get; set; }
			
			public String Name { get; set; }
			public SettingsList<AllocatedEntry> Devices { get; set; }
			public FireInput InputMode { get; set; }
			
			public FireInputSet() : base() {
				// -1 means the set has not been numbered yet; AddSet replaces it with NextNumber.
				this.Number = -1;
				this.ZoneNumber = FireInputSet.INVALID_ZONE;
				// SetZoneName starts on, so a new set with a zone writes it back unless this flag
				// is turned off.
				this.SetZoneName = true;
				this.Name = String.Empty;
				this.Devices = new SettingsList<AllocatedEntry>();
				this.InputMode = new FireInput();
			}
		}
		#endregion
	}
}
