/*
 * Holds a network event log: a collection of events plus the columns that display them. Each Event
 * keeps one logged occurrence, raises change notifications only when a value really changes, and
 * exposes its fields by name through a string indexer that the columns' Name strings resolve
 * against. A Search carries optional filters, and Event.DoesMatch applies them. Every nested type
 * overrides the same Settings hooks (xNew, xCopyFrom, xEquals, xHashCode, and
 * xEnumerateSubSettings where it has children), so they all copy, compare and hash the same way.
 * The event collection's Compile runs after the base post-load step.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Lorletor.Utils;

using PanelsResources = Lorletor.Panels.Common.Properties.Resources;

namespace Lorletor.Panels.Common
{
	public class NetworkLog : Lorletor.Utils.Settings
	{
		/// <summary>
		/// Owned event collection; Clone fills a new one through CopyLogs, and Compile delegates to
		/// it.
		/// </summary>
		public NetworkLogEvents Events { get; set; }
		/// <summary>
		/// Each Column.Name is a key for Event's string indexer, so the order here is the display
		/// order.
		/// </summary>
		public SettingsList<Column> Columns { get; set; }


		/// <summary>
		/// Each value is a distinct bit, so one event can carry several, e.g. Alarm | Fault = 128 +
		/// 16 = 144. Partial, Full, DisablesRequest, FaultEnd, AlarmEnd, PreAlarmEnd and
		/// Deactivated get neither text in sToString nor a colour in SuggestedBGColor.
		/// </summary>
		[Flags]
		public enum EVENTTYPE : int
		{
			None = 0,
			Normal = 1,
			Mute = 2,
			Reset = 4,
			Evac = 8,
			Fault = 16,
			Disable = 32,
			Enable = 64,
			Alarm = 128,
			PreAlarm = 256,
			TestStart = 512,
			TestEnd = 1024,
			ScheduledTest = 2048,
			TestFoundFaults = 4096,
			Partial = 8192,
			Full = 16384,
			DisablesRequest = 32768,
			FaultEnd = 65536,
			AlarmEnd = 131072,
			PreAlarmEnd = 262144,
			Activated = 524288,
			Deactivated = 1048576,
		}

		/// <summary>
		/// Ordered values; SuggestedBGColor compares with &lt;= Passive, and DoesMatch gives
		/// Critical its own path.
		/// </summary>
		public enum IMPORTANCE : int
		{
			Passive = 0,
			Important = 1,
			Critical = 2,
		}


		// Shortcut function to return an event-type string
		public static string sToString(EVENTTYPE type)
		{
			// One resource string is gathered per recognised bit that is set in type.
			var strs = new List<string>();
			foreach(EVENTTYPE e in EnumEx.sGetValues(typeof(EVENTTYPE)))
			{
				// Because None is 0, this test never passes for it, so None is never added as a
				// part.
				if((type & e) > 0)
				{
					// Bits with no case here are skipped without error, e.g. Alarm | FaultEnd
					// yields only the Alarm text.
					switch(e)
					{
						case EVENTTYPE.Alarm:
							strs.Add(PanelsResources.Alarm);
							break;

						case EVENTTYPE.Disable:
							strs.Add(PanelsResources.Disable);
							break;

						case EVENTTYPE.Enable:
							strs.Add(PanelsResources.Enable);
							break;

						case EVENTTYPE.Evac:
							strs.Add(PanelsResources.Evacuate);
							break;

						case EVENTTYPE.Fault:
							strs.Add(PanelsResources.Fault);
							break;

						case EVENTTYPE.Activated:
							strs.Add(PanelsResources.Activated);
							break;

						case EVENTTYPE.Mute:
							strs.Add(PanelsResources.Mute);
							break;

						case EVENTTYPE.Normal:
							strs.Add(PanelsResources.Normal);
							break;

						case EVENTTYPE.PreAlarm:
							strs.Add(PanelsResources.PreAlarm);
							break;

						case EVENTTYPE.Reset:
							strs.Add(PanelsResources.Reset);
							break;

						case EVENTTYPE.ScheduledTest:
							strs.Add(PanelsResources.ScheduledTest);
							break;

						case EVENTTYPE.TestEnd:
							strs.Add(PanelsResources.EndTest);
							break;

						case EVENTTYPE.TestFoundFaults:
							strs.Add(PanelsResources.FaultsFound);
							break;

						case EVENTTYPE.TestStart:
							strs.Add(PanelsResources.StartTest);
							break;
					}
				}
			}

			// When no recognised bit is set (None, or only unlisted bits), the None text is
			// returned; otherwise the parts are joined with EventTypeSep, e.g. Alarm | Mute gives
			// two parts joined by that separator.
			if(strs.Count <= 0)
				return PanelsResources.None;
			else
				return string.Join(PanelsResources.EventTypeSep, strs);
		}




		/// <summary>
		/// A single log entry; every property setter follows the same compare, assign, notify
		/// steps.
		/// </summary>
		public class Event : Lorletor.Utils.Settings
		{
			long mNetworkID;
			/// <summary>
			/// Offset added to EventID to form UniqueEventID. No property exposes it, so XML
			/// serialization does not store it; it stays 0 until SetUniqueEventIDBase is called,
			/// and then UniqueEventID equals EventID.
			/// </summary>
			long mEventIDBase;
			long mEventID;
			IMPORTANCE mImportance;
			DateTime mTime;
			FlexLocation mLocation;
			string mTypeName;
			EVENTTYPE mEventType;
			string mEventName;
			long mEventTypeID;
			string mText;
			string mAckedBy;
			SettingsList<ExtraData> mExtendedData;
			SettingsStructList<long> mRemovingEventTypeIDs;


			/// <summary>EventID - ID of the event within the specified network</summary>
			[XmlAttribute]
			public long EventID
			{
				get { return mEventID; }
				set
				{
					// Returning early on an equal value keeps repeated assignments from raising
					// change notifications.
					if(mEventID == value) return;
					mEventID = value;
					xPropertyChanged("EventID");
				}
			}

			/// <summary>Gives a unique event ID based on the network ID and the event ID</summary>
			[XmlIgnore]
			public long UniqueEventID
			{
				// Derived, not stored; e.g. base 1000000 and EventID 42 give 1000042.
				get { return sCreateUniqueEventID(mEventIDBase, EventID); }
			}


			/// <summary>Importance of this log</summary>
			[XmlAttribute]
			public IMPORTANCE Importance
			{
				get { return mImportance; }
				set
				{
					if(mImportance == value) return;
					mImportance = value;
					// SuggestedBGColor falls back on Importance when no coloured bit is set, so
					// its listeners are told too.
					xPropertyChanged("Importance");
					// Other color is referring to us, so update it too
					xPropertyChanged("SuggestedBGColor");
				}
			}


			/// <summary>Time the event was created</summary>
			[XmlAttribute]
			public DateTime Time
			{
				get { return mTime; }
				set
				{
					if(mTime == value) return;
					mTime = value;
					xPropertyChanged("Time");
					// TimeString is formatted from Time, so it is announced as changed together
					// with it.
					xPropertyChanged("TimeString");
				}
			}

			/// <summary>The network that this event originated from</summary>
			[XmlAttribute]
			public long NetworkID
			{
				get { return mNetworkID; }
				set
				{
					if(mNetworkID == value) return;
					mNetworkID = value;
					xPropertyChanged("NetworkID");
				}
			}

			/// <summary>
			/// Inverse of sCreateUniqueEventID: 1000042 - 1000000 gives back 42.
			/// </summary>
			public static long sExtractEventID(long baseValue, long uniqueEventID)
			{
				return uniqueEventID - baseValue;
			}

			public static long sCreateUniqueEventID(long baseValue, long eventID)
			{
				return baseValue + eventID;
			}

			/// <summary>
			/// Only this method changes the base. It notifies UniqueEventID because that value is
			/// computed from the base.
			/// </summary>
			public void SetUniqueEventIDBase(long baseValue)
			{
				if(mEventIDBase == baseValue) return;
				mEventIDBase = baseValue;
				xPropertyChanged("UniqueEventID");
			}


			/// <summary>Location that the event originated at; may be undefined/non-numeric</summary>
			public FlexLocation Location
			{
				get { return mLocation; }
				set
				{
					if(mLocation == value) return;
					mLocation = value;
					xPropertyChanged("Location");
				}
			}

			/// <summary>Type of device that the log exists for (i.e. addressable pull station, limited analog smoke detector)</summary>
			[XmlAttribute]
			public string TypeName
			{
				get { return mTypeName; }
				set
				{
					if(mTypeName == value) return;
					mTypeName = value;
					xPropertyChanged("TypeName");
				}
			}

			/// <summary>Status enumeration (i.e. normal, alarm, disabled)</summary>
			[XmlAttribute]
			public EVENTTYPE EventType
			{
				get { return mEventType; }
				set
				{
					if(mEventType == value) return;
					mEventType = value;
					xPropertyChanged("EventType");
					// Other color is referring to us, so update it too
					xPropertyChanged("SuggestedBGColor");
				}
			}

			/// <summary>Name of the event (i.e. ALARM)</summary>
			[XmlAttribute]
			public string EventName
			{
				get { return mEventName; }
				set
				{
					if(mEventName == value) return;
					mEventName = value;
					xPropertyChanged("EventName");
				}
			}

			/// <summary>ID for the event-type (i.e. an alarm)</summary>
			[XmlAttribute]
			public long EventTypeID
			{
				get { return mEventTypeID; }
				set
				{
					if(mEventTypeID == value) return;
					mEventTypeID = value;
					xPropertyChanged("EventTypeID");
				}
			}

			/// <summary>
			/// Stored under the element name RETypeIDs, so existing XML depends on that exact name.
			/// </summary>
			[XmlElement("RETypeIDs")]
			public SettingsStructList<long> RemovingEventTypeIDs
			{
				get { return mRemovingEventTypeIDs; }
				set
				{
					if(mRemovingEventTypeIDs == value) return;
					mRemovingEventTypeIDs = value;
					xPropertyChanged("RemovingEventTypeIDs");
				}
			}

			[XmlAttribute]
			public string Text
			{
				get { return mText; }
				set
				{
					if(mText == value) return;
					mText = value;
					xPropertyChanged("Text");
				}
			}


			/// <summary>If the event has been acknowledged, this may indicate the content of the ACK</summary>
			[XmlAttribute]
			public string AckedBy
			{
				get { return mAckedBy; }
				set
				{
					if(mAckedBy == value) return;
					mAckedBy = value;
					xPropertyChanged("AckedBy");
				}
			}

			// Extra data about this event
			public SettingsList<ExtraData> ExtendedData
			{
				get { return mExtendedData; }
				set
				{
					if(mExtendedData == value) return;
					mExtendedData = value;
					xPropertyChanged("ExtendedData");
				}
			}


			/// <summary>
			/// Lets columns read an event by name. Fixed names are checked first, so an ExtraData
			/// entry named like a fixed property (e.g. "Text") is never reached. Location.* names
			/// that need Location return a value only when Location is non-null.
			/// </summary>
			[XmlIgnore]
			public object this[string name]
			{
				get
				{
					if("NetworkID" == name) return NetworkID;
					if("EventID" == name) return EventID;
					if("UniqueEventID" == name) return UniqueEventID;
					if("Importance" == name) return Importance;
					if("Time" == name) return Time;
					if("TimeString" == name) return TimeString;
					if("Location" == name) return Location;
					if(Location != null && "Location.NetworkAddress" == name) return Location.NetworkAddress;
					if(Location != null && "Location.PanelAddress" == name) return Location.PanelAddress;
					if(Location != null && "Location.Board" == name) return Location.Board;
					if(Location != null && "Location.LoopNumber" == name) return Location.LoopNumber;
					if(Location != null && "Location.DeviceAddress" == name) return Location.DeviceAddress;
					if(Location != null && "Location.ZoneNumber" == name) return Location.ZoneNumber;
					if(Location != null && "Location.ChannelNumber" == name) return Location.ChannelNumber;
					if(Location != null && "Location.LineNumber" == name) return Location.LineNumber;
					if(Location != null && "Location.ZANumber" == name) return Location.ZANumber;
					if(Location != null && "Location.ZSNumber" == name) return Location.ZSNumber;
					if(Location != null && "Location.NetworkAddressNulled" == name) return Location.NetworkAddressNulled;
					if(Location != null && "Location.PanelAddressNulled" == name) return Location.PanelAddressNulled;
					if(Location != null && "Location.BoardNulled" == name) return Location.BoardNulled;
					if(Location != null && "Location.LoopNumberNulled" == name) return Location.LoopNumberNulled;
					if(Location != null && "Location.DeviceAddressNulled" == name) return Location.DeviceAddressNulled;
					if(Location != null && "Location.ZoneNumberNulled" == name) return Location.ZoneNumberNulled;
					if(Location != null && "Location.ChannelNumberNulled" == name) return Location.ChannelNumberNulled;
					if(Location != null && "Location.LineNumberNulled" == name) return Location.LineNumberNulled;
					if(Location != null && "Location.ZANumberNulled" == name) return Location.ZANumberNulled;
					if(Location != null && "Location.ZSNumberNulled" == name) return Location.ZSNumberNulled;
					if("TypeName" == name) return TypeName;
					if("EventType" == name) return EventType;
					if("EventName" == name) return EventName;
					if("EventTypeID" == name) return EventTypeID;
					if("Text" == name) return Text;
					if("AckedBy" == name) return AckedBy;
					if("Location.AsString" == name) return Location.AsString;
					if("Location.AsStringLong" == name) return Location.AsStringLong;
					if("SuggestedBGColor" == name) return SuggestedBGColor;
					// Returned as an array built from the list's current contents.
					if("RemovingEventTypeIDs" == name) return RemovingEventTypeIDs.ToArray();
					// Search extended data
					if(ExtendedData != null)
					{
						// Column names that are not fixed properties, such as "AV1", "Voltage" or
						// "Current", resolve here. The match is an exact string compare, and the
						// first entry wins when names repeat.
						var item = ExtendedData.FirstOrDefault(r => r.Name == name);
						if(item != null)
							return item.Data;
					}

					// A name that matches nothing, including a missing extended-data entry, yields
					// null.
					return null;
				}
			}


			/// <summary>Color that the row should be with this log</summary>
			[XmlIgnore]
			public System.Windows.Media.Color SuggestedBGColor
			{
				// The order of the checks sets the priority: an event with Alarm | Fault gets
				// COLOR_ALARM. All four test bits share COLOR_TEST.
				get
				{
					if((EventType & EVENTTYPE.Alarm) > 0)
						return NetworkStatus.COLOR_ALARM;
					if((EventType & EVENTTYPE.PreAlarm) > 0)
						return NetworkStatus.COLOR_PREALARM;
					if((EventType & EVENTTYPE.Fault) > 0)
						return NetworkStatus.COLOR_FAULT;
					if((EventType & EVENTTYPE.Disable) > 0)
						return NetworkStatus.COLOR_DISABLE;
					if((EventType & EVENTTYPE.Enable) > 0)
						return NetworkStatus.COLOR_ENABLE;
					if((EventType & EVENTTYPE.TestStart) > 0)
						return NetworkStatus.COLOR_TEST;
					if((EventType & EVENTTYPE.TestEnd) > 0)
						return NetworkStatus.COLOR_TEST;
					if((EventType & EVENTTYPE.ScheduledTest) > 0)
						return NetworkStatus.COLOR_TEST;
					if((EventType & EVENTTYPE.TestFoundFaults) > 0)
						return NetworkStatus.COLOR_TEST;
					if((EventType & EVENTTYPE.Activated) > 0)
						return NetworkStatus.COLOR_ACTIVATED;

					// Reached only when none of the bits above are set: Passive gives the passive
					// colour, and Important or Critical give normal, e.g. Normal | Mute at
					// Important returns COLOR_NORMAL.
					if(Importance <= IMPORTANCE.Passive)
						return NetworkStatus.COLOR_PASSIVE;

					return NetworkStatus.COLOR_NORMAL;
				}	
			}

			
			[XmlIgnore]
			public string TimeString
			{
				get
				{
					return DateTimeEx.ToStringDateTimeLong(Time);
				}
			}


			/// <summary>
			/// Parameterless form that XmlSerializer needs; starts at DateTime.MinValue with an
			/// empty location.
			/// </summary>
			public Event() : this(DateTime.MinValue, new FlexLocation()) { }


			/// <summary>
			/// Values are set through the properties, so notifications fire during construction.
			/// AckedBy null means not acknowledged, and both lists start non-null, which DoesMatch
			/// and xEquals rely on when they dereference them.
			/// </summary>
			public Event(DateTime time, FlexLocation location)
			{
				Time = time;
				Location = location;
				EventType = EVENTTYPE.Normal;
				Importance = IMPORTANCE.Important;
				Text = string.Empty;
				TypeName = string.Empty;

				EventName = string.Empty;
				EventTypeID = 0;
				AckedBy = null;
				ExtendedData = new SettingsList<ExtraData>();
				RemovingEventTypeIDs = new SettingsStructList<long>();
			}


			/// <summary>
			/// A search matches only if every criterion it sets passes. Null or empty criteria are
			/// skipped, and the first failing one returns false.
			/// </summary>
			public bool DoesMatch(Search search)
			{
				// If this event matches the following criteria then it matches the search
				// regardless of anything else (does not apply to events that have already
				// been cleared or anything)
				if(search.AlwaysMatchNetworkCritcalImportance
				   && Importance == IMPORTANCE.Critical)
				{
					// On the critical path only NetworkAddress and NetworkID are checked; time
					// range, text and all other filters are ignored.
					if(search.NetworkAddress != null)
						if(Location.NetworkAddress != search.NetworkAddress.Value)
							return false;

					if(search.NetworkID != null)
						if(NetworkID != search.NetworkID.Value)
							return false;

					// We matched
					return true;
				}


				// A non-empty AckedBy filter rejects events that have no AckedBy; otherwise the
				// test is ContainsI on the event's value.
				if(!string.IsNullOrEmpty(search.AckedBy))
				{
					if(string.IsNullOrEmpty(AckedBy)
					   || !AckedBy.ContainsI(search.AckedBy))
						return false;
				}

				// Both bounds are inclusive: an event exactly at EndTime or StartTime passes. With
				// a default Search, only the last seven days match.
				if(search.EndTime != null)
				{
					// Before the end time
					if(Time > search.EndTime.Value)
						return false;
				}
				if(search.StartTime != null)
				{
					// After the start time
					if(Time < search.StartTime.Value)
						return false;
				}

				// Compared with base + EventID, so events whose base was never set compare by
				// EventID alone.
				if(search.UniqueEventID != null)
				{
					if(UniqueEventID != search.UniqueEventID.Value)
						return false;
				}

				if(!string.IsNullOrEmpty(search.EventName))
				{
					if(string.IsNullOrEmpty(EventName)
					   || !EventName.ContainsI(search.EventName))
						return false;
				}

				// Any shared bit is enough: a search for Alarm | Fault matches an event that has
				// only Fault. A search for None shares no bit, so it matches nothing.
				if(search.EventType != null)
				{
					// If this event does not have what we want then we don't match
					var c = this.EventType & search.EventType;
					if(!(c > 0 && c != null))
						return false;
				}

				if(search.ExtendedDataContains != null)
				{
					// Search entries with empty Data are skipped, so a Name alone imposes nothing.
					// The event fails if it lacks that name, or if its value is empty or does not
					// contain the searched text.
					foreach(var searchItem in search.ExtendedDataContains.Where(r => !string.IsNullOrEmpty(r.Data)))
					{
						var item = ExtendedData.FirstOrDefault(r => r.Name == searchItem.Name);

						if(item == null
						   || string.IsNullOrEmpty(item.Data)
						   || !item.Data.ContainsI(searchItem.Data))
							return false;
					}
				}

				if(search.ExtendedDataExact != null)
				{
					// Same as above, but string.Equals makes it an exact, ordinal, case-sensitive
					// comparison.
					foreach(var searchItem in search.ExtendedDataExact.Where(r => !string.IsNullOrEmpty(r.Data)))
					{
						var item = ExtendedData.FirstOrDefault(r => r.Name == searchItem.Name);

						if(item == null
						   || string.IsNullOrEmpty(item.Data)
						   || !item.Data.Equals(searchItem.Data))
							return false;
					}
				}

				if(search.Importance != null)
				{
					if(this.Importance != search.Importance.Value)
						return false;
				}

				if(search.IsAcked != null)
				{
					// Acknowledged means a non-empty AckedBy; null and "" both count as not
					// acknowledged.
					var isAcked = !string.IsNullOrEmpty(AckedBy);
					if(isAcked != search.IsAcked.Value)
						return false;
				}

				if(search.NetworkID != null)
				{
					if(this.NetworkID != search.NetworkID.Value)
						return false;
				}

				if(!string.IsNullOrEmpty(search.Text))
				{
					if(string.IsNullOrEmpty(Text)
					   || !Text.ContainsI(search.Text))
						return false;
				}

				if(!string.IsNullOrEmpty(search.TypeName))
				{
					if(string.IsNullOrEmpty(TypeName)
					   || !TypeName.ContainsI(search.TypeName))
						return false;
				}

				// Location fields are compared by exact value; one check for each set address or
				// number.
				if(search.NetworkAddress != null)
				{
					if(Location.NetworkAddress != search.NetworkAddress.Value)
						return false;
				}
				if(search.PanelAddress != null)
				{
					if(Location.PanelAddress != search.PanelAddress.Value)
						return false;
				}
				if(search.LoopNumber != null)
				{
					if(Location.LoopNumber != search.LoopNumber.Value)
						return false;
				}
				if(search.DeviceAddress != null)
				{
					if(Location.DeviceAddress != search.DeviceAddress.Value)
						return false;
				}
				if(search.ZoneNumber != null)
				{
					if(Location.ZoneNumber != search.ZoneNumber.Value)
						return false;
				}
				if(search.ZANumber != null)
				{
					if(Location.ZANumber != search.ZANumber.Value)
						return false;
				}
				if(search.ZSNumber != null)
				{
					if(Location.ZSNumber != search.ZSNumber.Value)
						return false;
				}
				if(search.LineNumber != null)
				{
					if(Location.LineNumber != search.LineNumber.Value)
						return false;
				}
				if(search.ChannelNumber != null)
				{
					if(Location.ChannelNumber != search.ChannelNumber.Value)
						return false;
				}
				if(search.Board != null)
				{
					if(Location.Board != search.Board.Value)
						return false;
				}

				// Every criterion that was set has passed.
				return true;
			}



			/// <summary>
			/// Gives a blank Event with the same defaults as the parameterless constructor.
			/// </summary>
			protected override ISettings xNew() { return new Event(DateTime.MinValue, new FlexLocation()); }


			/// <summary>
			/// A non-Event argument throws InvalidCastException after base.xCopyFrom has already
			/// run. mEventIDBase is assigned directly, so no UniqueEventID notification is raised
			/// for it.
			/// </summary>
			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);
				var rhs = obj as Event;
				if(rhs == null) throw new InvalidCastException();

				this.mEventIDBase = rhs.mEventIDBase;
				this.NetworkID = rhs.NetworkID;
				this.EventID = rhs.EventID;
				this.Time = rhs.Time;
				this.Location = Settings.sSafeCopy(rhs.Location);
				this.EventType = rhs.EventType;
				this.Importance = rhs.Importance;
				this.Text = rhs.Text;
				this.TypeName = rhs.TypeName;

				this.EventName = rhs.EventName;
				this.EventTypeID = rhs.EventTypeID;
				this.AckedBy = rhs.AckedBy;
				this.ExtendedData = Settings.sSafeCopy<ExtraData>(rhs.ExtendedData);
				this.RemovingEventTypeIDs = Settings.sSafeCopy<long>(rhs.RemovingEventTypeIDs);
			}


			/// <summary>
			/// Because &amp;&amp; binds tighter than ||, the expression is (all fields equal) ||
			/// xRetNotEqual(), so any mismatch returns whatever xRetNotEqual gives.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if(!base.xEquals(obj)) return false;
				var rhs = obj as Event;
				if(rhs == null) return xRetNotEqual();
				return 
					this.NetworkID == rhs.NetworkID
					&& this.mEventIDBase == rhs.mEventIDBase
					&& this.EventID == rhs.EventID
					&& this.Time == rhs.Time
					&& Object.Equals(this.Location, rhs.Location)
					&& this.EventType == rhs.EventType
					&& this.Importance == rhs.Importance
					&& this.Text == rhs.Text
					&& this.TypeName == rhs.TypeName

					&& this.EventName == rhs.EventName
					&& this.EventTypeID == rhs.EventTypeID
					&& this.AckedBy == rhs.AckedBy
					&& this.ExtendedData.AllEquals(rhs.ExtendedData)
					&& this.RemovingEventTypeIDs.AllEquals(rhs.RemovingEventTypeIDs)

					|| xRetNotEqual();
			}
			/// <summary>
			/// XOR of the same fields that xEquals compares, so equal events hash alike. XOR lets
			/// equal parts cancel: NetworkID 5 and EventID 5 both hash to 5 and together add 0.
			/// </summary>
			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= this.NetworkID.GetHashCode();
				hash ^= this.EventID.GetHashCode();
				hash ^= this.mEventIDBase.GetHashCode();
				hash ^= this.Time.GetHashCode();
				hash ^= sSafeHash(this.Location);
				hash ^= this.EventType.GetHashCode();
				hash ^= this.Importance.GetHashCode();
				hash ^= sSafeHash(this.Text);
				hash ^= sSafeHash(this.TypeName);

				hash ^= sSafeHash(this.EventName);
				hash ^= this.EventTypeID.GetHashCode();
				hash ^= sSafeHash(this.AckedBy);
				hash ^= Lorletor.Utils.Collections.GetHashCode(this.ExtendedData);
				hash ^= Lorletor.Utils.Collections.GetHashCode(this.RemovingEventTypeIDs);

				return hash;
			}

			/// <summary>
			/// Yields Location and each ExtraData; RemovingEventTypeIDs holds plain longs and is
			/// not yielded.
			/// </summary>
			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach(var v in base.xEnumerateSubSettings())
					yield return v;

				yield return Location;

				foreach(var item in Settings.sSafeEnumerate(ExtendedData))
					yield return item;
			}
		}

		/// <summary>Extra information that is attached to a single source event</summary>
		public class ExtraData : Lorletor.Utils.Settings
		{
			[XmlAttribute]
			public string Name { get; set; }

			[XmlAttribute]
			public string Data { get; set; }


			/// <summary>
			/// Builds the name that joins a column to an extended-data entry, e.g. 1 gives "AV1".
			/// </summary>
			public static string sCreateAVName(int item) { return "AV" + item.ToString(); }


			public ExtraData()
			{
				Name = string.Empty;
				Data = null;
			}

			public ExtraData(string name)
			{
				Name = name;
				Data = null;
			}

			public ExtraData(string name, string data)
			{
				Name = name;
				Data = data;
			}


			protected override ISettings xNew() { return new ExtraData(); }


			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);
				var rhs = obj as ExtraData;
				if(rhs == null) throw new InvalidCastException();

				this.Name = rhs.Name;
				this.Data = rhs.Data;
			}


			/// <summary>
			/// Same (all equal) || xRetNotEqual() pattern as Event.xEquals.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if(!base.xEquals(obj)) return false;
				var rhs = obj as ExtraData;
				if(rhs == null) return xRetNotEqual();
				return
					this.Name == rhs.Name
					&& this.Data == rhs.Data

					|| xRetNotEqual();
			}
			/// <summary>
			/// Null Name or Data is hashed through sSafeHash instead of calling GetHashCode on
			/// them.
			/// </summary>
			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Settings.sSafeHash(this.Name);
				hash ^= Settings.sSafeHash(this.Data);
				return hash;
			}
		}


		/// <summary>Represents a column for sorting, name, etc information</summary>
		public class Column : Lorletor.Utils.Settings
		{
			/// <summary>XML name to bind column to event properties</summary>
			[XmlAttribute]
			public string Name { get; set; }

			/// <summary>Text to display as the header for the column</summary>
			[XmlAttribute]
			public string Display { get; set; }

			/// <summary>Width when lots of space available</summary>
			[XmlAttribute]
			public int WidthWeight { get; set; }

			/// <summary>Min width when columns show</summary>
			[XmlAttribute]
			public int WidthMin { get; set; }


			/// <summary>
			/// Widths default to weight 100 and minimum 50.
			/// </summary>
			public Column()
			{
				Name = string.Empty;
				Display = string.Empty;
				WidthWeight = 100;
				WidthMin = 50;
			}

			/// <summary>
			/// Chains to the default constructor so the width defaults still apply.
			/// </summary>
			public Column(string name, string display) : this()
			{
				Name = name;
				Display = display;
			}


			protected override ISettings xNew() { return new Column(); }


			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);
				var rhs = obj as Column;
				if(rhs == null) throw new InvalidCastException();

				this.Name = rhs.Name;
				this.Display = rhs.Display;
				this.WidthWeight = rhs.WidthWeight;
				this.WidthMin = rhs.WidthMin;
			}


			/// <summary>
			/// Compares all four fields; same (all equal) || xRetNotEqual() pattern.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if(!base.xEquals(obj)) return false;
				var rhs = obj as Column;
				if(rhs == null) return xRetNotEqual();
				return
					this.Name == rhs.Name
					&& this.Display == rhs.Display
					&& this.WidthWeight == rhs.WidthWeight
					&& this.WidthMin == rhs.WidthMin

					|| xRetNotEqual();
			}
			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Settings.sSafeHash(this.Name);
				hash ^= Settings.sSafeHash(this.Display);
				hash ^= this.WidthWeight.GetHashCode();
				hash ^= this.WidthMin.GetHashCode();
				return hash;
			}
		}



		/// <summary>
		/// Both members start non-null; xEquals and xHashCode call into Columns directly.
		/// </summary>
		public NetworkLog()
		{
			this.Events = new NetworkLogEvents();
			this.Columns = new SettingsList<Column>();
		}

		/// <summary>
		/// New log with the columns copied; only the start and end bounds passed to CopyLogs limit
		/// which events are brought over.
		/// </summary>
		public NetworkLog Clone(DateTime? start, DateTime? end)
		{
			var result = new NetworkLog();
			result.Columns = sSafeCopy(Columns);
			result.Events.CopyLogs(Events, start, end);
			return result;
		}

		/// <summary>
		/// Same columns, but Events is the empty collection created by the constructor.
		/// </summary>
		public NetworkLog CloneAllButLogs()
		{
			return new NetworkLog() { Columns = sSafeCopy(Columns) };
		}


		/// <summary>
		/// Filter criteria for DoesMatch; a null or empty value means that criterion is not
		/// applied.
		/// </summary>
		public class Search : Lorletor.Utils.Settings
		{
			/// <summary>Limit by a network ID</summary>
			[XmlAttribute]
			public long? NetworkID { get; set; }
			
			/// <summary>Limit to a specific event</summary>
			[XmlAttribute]
			public long? UniqueEventID { get; set; }	// Sync with Event.UniqueEventID

			/// <summary>Only load events after this time</summary>
			[XmlAttribute]
			public DateTime? StartTime { get; set; }
			/// <summary>Only load events before this time</summary>
			[XmlAttribute]
			public DateTime? EndTime { get; set; }

			/// <summary>
			/// Short attribute names are what appear in serialized XML, so renaming them changes
			/// the stored format.
			/// </summary>
			[XmlAttribute("Network")]
			public int? NetworkAddress { get; set; }
			[XmlAttribute("Panel")]
			public int? PanelAddress { get; set; }
			[XmlAttribute("Loop")]
			public int? LoopNumber { get; set; }
			[XmlAttribute("Device")]
			public int? DeviceAddress { get; set; }
			[XmlAttribute("Zone")]
			public int? ZoneNumber { get; set; }
			[XmlAttribute("ZA")]
			public int? ZANumber { get; set; }
			[XmlAttribute("ZS")]
			public int? ZSNumber { get; set; }
			[XmlAttribute("Line")]
			public int? LineNumber { get; set; }
			[XmlAttribute("Board")]
			public int? Board { get; set; }
			[XmlAttribute("Channel")]
			public int? ChannelNumber { get; set; }

			[XmlAttribute]
			public EVENTTYPE? EventType { get; set; }
			[XmlAttribute]
			public IMPORTANCE? Importance { get; set; }

			[XmlAttribute]
			public string Text { get; set; }			// Text
			[XmlAttribute]
			public string TypeName { get; set; }		// TypeName
			[XmlAttribute]
			public string EventName { get; set; }		// EventName
			[XmlAttribute]
			public string AckedBy { get; set; }			// AckedBy
			[XmlAttribute]
			public bool? IsAcked { get; set; }			// !string.IsNullOrEmpty(AckedBy)

			/// <summary>Filters to only include when the extended data also contains this information</summary>
			public SettingsList<ExtraData> ExtendedDataContains { get; set; }

			/// <summary>Filters to only include when the extended data exactly matches these values</summary>
			public SettingsList<ExtraData> ExtendedDataExact { get; set; }			 

			/// <summary>Always return network critical logs</summary>
			public bool AlwaysMatchNetworkCritcalImportance { get; set; }


			/// <summary>
			/// Defaults to the seven days before construction, e.g. built at noon means from noon
			/// seven days earlier to that noon. Clear both bounds to search all time.
			/// </summary>
			public Search()
			{
				EndTime = DateTime.Now;
				StartTime = EndTime.Value.AddDays(-7);

				ExtendedDataContains = new SettingsList<ExtraData>();
				ExtendedDataExact = new SettingsList<ExtraData>();
			}


			protected override ISettings xNew() { return new Search(); }

			/// <summary>
			/// Copies every criterion; a non-Search argument throws InvalidCastException.
			/// </summary>
			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);
				var rhs = obj as Search;
				if(rhs == null) throw new InvalidCastException();

				this.NetworkID = rhs.NetworkID;
				this.UniqueEventID = rhs.UniqueEventID;
				this.StartTime = rhs.StartTime;
				this.EndTime = rhs.EndTime;
				this.NetworkAddress = rhs.NetworkAddress;
				this.PanelAddress = rhs.PanelAddress;
				this.LoopNumber = rhs.LoopNumber;
				this.DeviceAddress = rhs.DeviceAddress;
				this.ZoneNumber = rhs.ZoneNumber;
				this.ZANumber = rhs.ZANumber;
				this.ZSNumber = rhs.ZSNumber;
				this.ChannelNumber = rhs.ChannelNumber;
				this.LineNumber = rhs.LineNumber;
				this.Board = rhs.Board;
				this.EventType = rhs.EventType;
				this.Importance = rhs.Importance;
				this.Text = rhs.Text;
				this.TypeName = rhs.TypeName;
				this.EventName = rhs.EventName;
				this.AckedBy = rhs.AckedBy;
				this.IsAcked = rhs.IsAcked;
				this.ExtendedDataContains = Settings.sSafeCopy<ExtraData>(rhs.ExtendedDataContains);
				this.ExtendedDataExact = Settings.sSafeCopy<ExtraData>(rhs.ExtendedDataExact);
				this.AlwaysMatchNetworkCritcalImportance = rhs.AlwaysMatchNetworkCritcalImportance;
			}


			protected override bool xEquals(object obj)
			{
				if(!base.xEquals(obj)) return false;
				var rhs = obj as Search;
				if(rhs == null) return xRetNotEqual();
				return
					this.NetworkID == rhs.NetworkID
					&& this.UniqueEventID == rhs.UniqueEventID
					&& this.StartTime == rhs.StartTime
					&& this.EndTime == rhs.EndTime
					&& this.NetworkAddress == rhs.NetworkAddress
					&& this.PanelAddress == rhs.PanelAddress
					&& this.LoopNumber == rhs.LoopNumber
					&& this.DeviceAddress == rhs.DeviceAddress
					&& this.ZoneNumber == rhs.ZoneNumber
					&& this.ZANumber == rhs.ZANumber
					&& this.ZSNumber == rhs.ZSNumber
					&& this.LineNumber == rhs.LineNumber
					&& this.ChannelNumber == rhs.ChannelNumber
					&& this.Board == rhs.Board
					&& this.EventType == rhs.EventType
					&& this.Importance == rhs.Importance
					&& this.Text == rhs.Text
					&& this.TypeName == rhs.TypeName
					&& this.EventName == rhs.EventName
					&& this.AckedBy == rhs.AckedBy
					&& this.IsAcked == rhs.IsAcked
					&& this.ExtendedDataContains.AllEquals(rhs.ExtendedDataContains)
					&& this.ExtendedDataExact.AllEquals(rhs.ExtendedDataExact)
					&& this.AlwaysMatchNetworkCritcalImportance == rhs.AlwaysMatchNetworkCritcalImportance

					|| xRetNotEqual();
			}
			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Settings.sSafeHash(this.NetworkID);
				hash ^= Settings.sSafeHash(this.UniqueEventID);
				hash ^= this.StartTime.GetHashCode();
				hash ^= this.EndTime.GetHashCode();
				// Location criteria are hashed as one int array; a null value contributes 0, so
				// null and 0 hash the same while xEquals still tells them apart.
				hash ^= Hashing.sGenHashCode(new int[] {
										this.NetworkAddress.GetValueOrDefault(),
										this.PanelAddress.GetValueOrDefault(),
										0,
										this.LoopNumber.GetValueOrDefault(),
										this.DeviceAddress.GetValueOrDefault(),
										this.ZoneNumber.GetValueOrDefault(),
										this.ZANumber.GetValueOrDefault(),
										this.ZSNumber.GetValueOrDefault(),
										this.LineNumber.GetValueOrDefault(),
										this.ChannelNumber.GetValueOrDefault(),
										this.Board.GetValueOrDefault()
										});

				hash ^= Settings.sSafeHash(this.EventType);
				hash ^= Settings.sSafeHash(this.Importance);
				hash ^= Settings.sSafeHash(this.Text);
				hash ^= Settings.sSafeHash(this.TypeName);
				hash ^= Settings.sSafeHash(this.EventName);
				hash ^= Settings.sSafeHash(this.AckedBy);
				hash ^= Settings.sSafeHash(this.IsAcked);
				hash ^= Lorletor.Utils.Collections.GetHashCode(this.ExtendedDataContains);
				hash ^= Lorletor.Utils.Collections.GetHashCode(this.ExtendedDataExact);
				hash ^= BoolEx.sGetCombinedHashCode(new bool[] { this.AlwaysMatchNetworkCritcalImportance });

				return hash;
			}

			/// <summary>
			/// Yields the ExtraData entries of both filter lists.
			/// </summary>
			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach(var c in base.xEnumerateSubSettings())
					yield return c;

				foreach(var item in Settings.sSafeEnumerate(ExtendedDataContains))
					yield return item;

				foreach(var item in Settings.sSafeEnumerate(ExtendedDataExact))
					yield return item;
			}
		}

		private class MergeColumn
		{
			public int Index { get; set; }
			public bool Exists { get; set; }
			public Column Col { get; set; }
		}

		/// <summary>
		/// Adds the columns that log has and this one lacks, matched by exact Name. Source columns
		/// are walked from last to first, and each missing one is inserted before the nearest later
		/// column both logs share. Trace: this [A, C], log [A, B, C, D]: t = 2; D is inserted at 2
		/// giving [A, C, D]; C sets t = 1; B is inserted at 1 giving [A, B, C, D]; A sets t = 0.
		/// </summary>
		public void CopyMissingColumnsFrom(NetworkLog log)
		{
			// Source index
			int t = this.Columns.Count;

			// A reversed array snapshot is iterated, so inserting into this.Columns does not
			// disturb the loop.
			foreach(var rhsCol in Enumerable.Reverse(log.Columns.ToArray()))
			{
				var col = this.Columns.FirstOrDefault(r => r.Name == rhsCol.Name);

				// We don't have this column yet, add it
				if(col == null)
				{
					this.Columns.Insert(t, rhsCol.Clone() as Column);
				}
				// We do have it, but it might be a different index...
				else
				{
					t = this.Columns.IndexOf(col);
				}
			}
		}



		/// <summary>
		/// All flags false gives nine columns: Time, Panel, Address, Zone, Text, Event, Type,
		/// LogID, AckedBy.
		/// </summary>
		public void LoadDefaultColumns()
		{
			LoadSMColumns(false, false, false, false);
		}

		/// <summary>
		/// Clears and rebuilds the column list. Names are Event indexer keys: the Location.*Nulled
		/// and fixed names resolve to properties, while AV1, AV2, Voltage and Current resolve
		/// through ExtendedData.
		/// </summary>
		public void LoadSMColumns(bool fire, bool lighting, bool multiNetwork, bool french)
		{
			// Zone / group gets attached to zone/group
			string zoneOrGroup;
			// Fire and lighting together use the combined label, lighting alone uses Group, and
			// everything else uses Zone.
			if(fire && lighting)
				zoneOrGroup = PanelsResources.ZoneGroup;
			else if(lighting)
				zoneOrGroup = PanelsResources.Group;
			else
				zoneOrGroup = PanelsResources.Zone;


			//
			// Start filling out the columns
			//
			this.Columns.Clear();
			this.Columns.Add(new NetworkLog.Column() { Name = "TimeString", Display = PanelsResources.Time, WidthWeight = 150 });

			if(multiNetwork)
				// Only show network info if there might be more than one network
				this.Columns.Add(new NetworkLog.Column() { Name = "Location.NetworkAddressNulled", Display = PanelsResources.Network, WidthWeight = 50 });

			this.Columns.Add(new NetworkLog.Column("Location.PanelAddressNulled", PanelsResources.Panel) { WidthWeight = 50 });
			if(fire)
			{
				// Only add NuGelec column for French panels
				if(french)
					this.Columns.Add(new NetworkLog.Column("Location.BoardNulled", PanelsResources.Nugelec) { WidthWeight = 50 });

				this.Columns.Add(new NetworkLog.Column("Location.LoopNumberNulled", PanelsResources.Loop) { WidthWeight = 50 });
			}
			this.Columns.Add(new NetworkLog.Column("Location.DeviceAddressNulled", PanelsResources.Address) { WidthWeight = 50 });

			// French fire panels replace the single zone column with three columns, ZD, ZA and ZS.
			if(fire && french)
			{
				this.Columns.Add(new NetworkLog.Column("Location.ZoneNumberNulled", PanelsResources.ZD) { WidthWeight = 50 });
				this.Columns.Add(new NetworkLog.Column("Location.ZANumberNulled", PanelsResources.ZA) { WidthWeight = 50 });
				this.Columns.Add(new NetworkLog.Column("Location.ZSNumberNulled", PanelsResources.ZS) { WidthWeight = 50 });
			}
			else
				this.Columns.Add(new NetworkLog.Column("Location.ZoneNumberNulled", zoneOrGroup) { WidthWeight = 50 });

			this.Columns.Add(new NetworkLog.Column("Text", PanelsResources.Text) { WidthWeight = 150 });
			this.Columns.Add(new NetworkLog.Column("EventName", PanelsResources.Event) { WidthWeight = 200 });
			this.Columns.Add(new NetworkLog.Column("TypeName", PanelsResources.Type) { WidthWeight = 100 });
			// Column names come from sCreateAVName, so they must match the names used for the
			// event's ExtraData entries.
			if(fire)
			{
				this.Columns.Add(new NetworkLog.Column { Name = NetworkLog.ExtraData.sCreateAVName(1), Display = PanelsResources.AV1, WidthWeight = 75 });

				// French AV2 is just PURPLE and we use that for NuGelec
				if(!french)
					this.Columns.Add(new NetworkLog.Column { Name = NetworkLog.ExtraData.sCreateAVName(2), Display = PanelsResources.AV2, WidthWeight = 75 });
			}

			if(lighting)
			{
				// No Event property has these names, so they show only when an ExtraData entry of
				// that name exists.
				this.Columns.Add(new Column("Voltage", PanelsResources.Voltage) { WidthWeight = 75 });
				this.Columns.Add(new Column("Current", PanelsResources.Current) { WidthWeight = 75 });
			}

			this.Columns.Add(new NetworkLog.Column("EventID", PanelsResources.LogID) { WidthWeight = 50 });
			this.Columns.Add(new NetworkLog.Column("AckedBy", PanelsResources.AcknowledgeByShort) { WidthWeight = 100 });
		}


		protected override Lorletor.Utils.ISettings xNew() { return new NetworkLog(); }


		/// <summary>
		/// Events and Columns are taken from rhs through sSafeCopy; a non-NetworkLog argument
		/// throws InvalidCastException.
		/// </summary>
		protected override void xCopyFrom(object obj)
		{
			base.xCopyFrom(obj);
			var rhs = obj as NetworkLog;
			if(rhs == null) throw new InvalidCastException();

			this.Events = Settings.sSafeCopy(rhs.Events);
			this.Columns = Settings.sSafeCopy(rhs.Columns);
		}


		/// <summary>
		/// Object.Equals treats two null Events as equal and one null as unequal before calling
		/// Equals.
		/// </summary>
		protected override bool xEquals(object obj)
		{
			if(!base.xEquals(obj)) return false;
			var rhs = obj as NetworkLog;
			if(rhs == null) return xRetNotEqual();
			return
				Object.Equals(this.Events, rhs.Events)
				&& this.Columns.AllEquals(rhs.Columns)

				|| xRetNotEqual();
		}
		protected override int xHashCode()
		{
			int hash = base.xHashCode();
			hash ^= Settings.sSafeHash(this.Events);
			hash ^= Lorletor.Utils.Collections.GetHashCode(this.Columns);
			return hash;
		}

		/// <summary>
		/// Yields the event collection itself, then each column.
		/// </summary>
		protected override IEnumerable<Lorletor.Utils.ISettings> xEnumerateSubSettings()
		{
			foreach(var c in base.xEnumerateSubSettings())
				yield return c;

			yield return this.Events;

			foreach(var col in Settings.sSafeEnumerate(Columns))
				yield return col;
		}

		public void Compile()
		{
			this.Events.Compile();
		}

		/// <summary>
		/// Base post-load work runs first, then Compile on the events.
		/// </summary>
		protected override void xPostLoadProcessing()
		{
			base.xPostLoadProcessing();
			this.Compile();
		}
	}

}
