using System;
using System.Collections.Generic;
using System.Linq;

using Lorletor.Utils;


namespace Lorletor.Panels.Common
{
	/// <summary>
	/// Status of a network item.
	/// </summary>
	public abstract class NetworkStateItem : Settings
	{


		/// <summary>
		/// A single state that is currently active.
		/// </summary>
		public class ActiveState : Settings
		{
			/// <summary>
			/// Acts as a "no real time" marker: CombinedStateDescription leaves the time out when
			/// OccurenceTime equals this value.
			/// </summary>
			public static readonly DateTime		DEFAULT_OCCURENCE	= new DateTime(2000, 1, 1);


			/// <summary>
			/// The two most important pieces of information: the state and its occurence time.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute()]	public NetworkStatus.STATE		State { get; set; }

			/// <summary>
			/// Other important information: what caused the state and where it occured.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute()]	public string				EventName { get; set; }
			[System.Xml.Serialization.XmlAttribute()]	public string				EventText { get; set; }
			public FlexLocation			Location { get; set; }

			[System.Xml.Serialization.XmlAttribute()]	public DateTime				OccurenceTime { get; set; }

			/// <summary>
			/// Other states that are removed by this one.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute()]	public long						EventTypeID { get; set; }
			[System.Xml.Serialization.XmlAttribute()]	public SettingsStructList<long>	RemovingEventTypeIDs { get; set; }


			/// <summary>
			/// The higher State wins; on equal State the later time wins; on a full tie the first
			/// argument wins.
			/// </summary>
			public static ActiveState	sDetermineMostSignificant(ActiveState lhsOrDefault, ActiveState rhs)
			{
				if (lhsOrDefault.State > rhs.State)					{ return lhsOrDefault; }
				if (rhs.State > lhsOrDefault.State)						{ return rhs; }
				if (lhsOrDefault.OccurenceTime > rhs.OccurenceTime)	{ return lhsOrDefault; }
				if (rhs.OccurenceTime > lhsOrDefault.OccurenceTime)	{ return rhs; }

				return lhsOrDefault;
			}


			/// <summary>
			/// DEFAULT CTOR
			/// </summary>
			public	ActiveState()
			{
				this.Location			= new FlexLocation();
				this.State				= NetworkStatus.STATE.OK;
				this.EventName			= string.Empty;
				this.EventText			= string.Empty;
				this.OccurenceTime		= DEFAULT_OCCURENCE;
				this.EventTypeID			= 0;
				this.RemovingEventTypeIDs	= new SettingsStructList<long>();
			}


			/// <summary>
			/// SPECIALIZED CTOR.
			/// </summary>
			public	ActiveState(NetworkStatus.STATE state) : this()
			{
				this.State				= state;
			}


			/// <summary>
			/// Creates new same type class.
			/// </summary>
			protected override ISettings xNew() { return new ActiveState(); }


			/// <summary>
			/// Copies the data from rhs into this object.
			/// Performs a deep copy.
			/// </summary>
			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				var		rhs	= obj as ActiveState;
				if (rhs == null) { throw new InvalidCastException(); }

				this.Location			= sSafeCopy(rhs.Location);
				this.State				= rhs.State;
				this.EventName			= rhs.EventName;
				this.EventText			= rhs.EventText;
				this.OccurenceTime		= rhs.OccurenceTime;
				this.EventTypeID			= rhs.EventTypeID;
				this.RemovingEventTypeIDs	= sSafeCopy(rhs.RemovingEventTypeIDs);
			}


			/// <summary>
			/// Checks if both objects are equal.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj)) { return false; }

				var		rhs	= obj as ActiveState;
				if (rhs == null) { return this.xRetNotEqual(); }

				return	Equals(this.Location, rhs.Location)								&&
						this.State == rhs.State											&&
						Equals(this.EventName, rhs.EventName)								&&
						Equals(this.EventText, rhs.EventText)								&&
						Equals(this.OccurenceTime, rhs.OccurenceTime)						&&
						(this.EventTypeID == rhs.EventTypeID)								&&
						Collections.AllEquals(this.RemovingEventTypeIDs, rhs.RemovingEventTypeIDs)	|| this.xRetNotEqual();
			}


			/// <summary>
			/// Generate appropriate hash code for class and its contents.
			/// </summary>
			protected override int xHashCode()
			{
				int		result	= base.xHashCode();

				result			^= sSafeHash(this.Location);
				result			^= this.State.GetHashCode();
				result			^= sSafeHash(this.EventName);
				result			^= sSafeHash(this.EventText);
				result			^= this.OccurenceTime.GetHashCode();
				result			^= this.EventTypeID.GetHashCode();
				result			^= Collections.GetHashCode(this.RemovingEventTypeIDs);

				return result;
			}


			/// <summary>
			/// Enumerates all sub-settings.
			/// </summary>
			protected override IEnumerable<ISettings>		xEnumerateSubSettings()
			{
				foreach (var r in base.xEnumerateSubSettings()) { yield return r; }
				yield return this.Location;
			}
		}


		/// <summary>
		/// Each subclass decides how all of its states return to default at the given time.
		/// </summary>
		public abstract void		ResetAllStates(DateTime now);


		public SettingsList<ActiveState>	States { get; set; }
		[System.Xml.Serialization.XmlIgnore()]
		public ActiveState				SignificantState
		{
			get
			{
				// States is kept sorted by State and then time, both descending, so the first
				// entry is the most significant.
				var		active	= this.States.FirstOrDefault();
				// When the list is empty a fresh OK state is returned, so callers never get null.
				return (active != null) ? active : new ActiveState();
			}
		}

		/// <summary>
		/// Significant state, but also an override state if ancestors also have important states.
		/// </summary>
		public ActiveState		CombinedSignificantState { get; set; }

		/// <summary>
		/// The description of the current state based upon combined or self.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public string			CombinedStateDescription
		{
			get
			{
				// Order is important, and combined state should always override significant state if necessary
				var		state	= this.CombinedSignificantState ?? this.SignificantState;

				string	result;
				if (state.State == NetworkStatus.STATE.OK)
				{
					// An OK state shows only the state name, with no event, time or location.
					result	= NetworkStatus.sToString(state.State);
				}
				else
				{
					var		eventName	= !string.IsNullOrEmpty(state.EventName) ? state.EventName : Lorletor.Panels.Common.Properties.Resources.Unknown;
					if (!string.IsNullOrEmpty(state.EventText))
					{
						eventName	= string.Format(Lorletor.Panels.Common.Properties.Resources.TextBracketText, eventName, state.EventText);
					}

					// A state built with the default time shows no time, because that value
					// carries no real occurrence.
					if (state.OccurenceTime != ActiveState.DEFAULT_OCCURENCE)
					{
						result	= string.Format(Lorletor.Panels.Common.Properties.Resources.StateDesc, NetworkStatus.sToString(state.State),
												eventName, state.OccurenceTime.ToString(Lorletor.Panels.Common.Properties.Resources.DateFormat));
					}
					else
					{
						result	= string.Format(Lorletor.Panels.Common.Properties.Resources.TextColonText, NetworkStatus.sToString(state.State), eventName);
					}

					// Do not print linked item location as it's not necessary for people to be seeing
					var		networkItem	= this as NetworkItem;
					// A location is added only when the state came from a different location than
					// this item, or when this item is not a NetworkItem.
					if ((networkItem == null) || !networkItem.Location.Equals(state.Location))
					{
						// Looks up the parent status on demand; this throws if there is no
						// NetworkStatus ancestor.
						this.xFindStatusIfReq();

						result	= string.Format(Lorletor.Panels.Common.Properties.Resources.TextDashText, result, state.Location.GenerateLocationText(this.mStatus, true));
					}
				}

				return result;
			}
		}




		/// <summary>
		/// DEFAULT CTOR.
		/// </summary>
		public	NetworkStateItem()
		{
			this.States			= new SettingsList<ActiveState>();
			// Every item starts with exactly one OK state at the default time, so the list is
			// never empty.
			this.ResetState(ActiveState.DEFAULT_OCCURENCE);
		}




		/// <summary>
		/// Resets the network item back to default.
		/// </summary>
		public virtual void		ResetState(DateTime now)
		{
			this.States.Clear();
			this.States.Add(new ActiveState() { OccurenceTime = now });
			// Takes a clone so later changes to States do not change the combined state.
			this.CombinedSignificantState	= this.SignificantState.Clone() as ActiveState;
		}


		/// <summary>
		/// Adjusts enabled state.
		/// </summary>
		public virtual void		AdjustEnabledState(EnableDisableStateChange change, DateTime now)
		{
			if (change.Enabled)
			{
				// The zone never has it's disabled state removed
				if (!(this is NetworkItem.Zone))
				{
					this.xRemoveDisableState(now);
				}
			}
			else
			{
				// Any existing Disabled state is removed before the new one is added, so at most
				// one is held at a time.
				this.xRemoveDisableState(now);
				this.xAddDisableState(now, change.Location);
			}
		}


		/// <summary>
		/// Adjusts the state of this network item based on log.
		/// </summary>
		public virtual void		AdjustState(NetworkLog.Event log)
		{
			if ((log.EventType & NetworkLog.EVENTTYPE.Alarm) > 0)
			{
				this.xAddState(NetworkStatus.STATE.Alarm, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.AlarmEnd) > 0)
			{
				// Only states with the same location whose removing IDs include this event's type
				// ID are cleared, so one clear does not remove alarms from other locations.
				this.xRemoveState(NetworkStatus.STATE.Alarm, log.EventTypeID, log.Location, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.Mute) > 0)
			{
				// Supervisory events are recorded as Alarm, because there is no separate
				// supervisory state.
				this.xAddState(NetworkStatus.STATE.Alarm, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.Fault) > 0)
			{
				this.xAddState(NetworkStatus.STATE.Fault, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.FaultEnd) > 0)
			{
				this.xRemoveState(NetworkStatus.STATE.Fault, log.EventTypeID, log.Location, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.Activated) > 0)
			{
				this.xAddState(NetworkStatus.STATE.Activated, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.Deactivated) > 0)
			{
				// Removing Activated clears every Activated state, whatever its location or ID.
				this.xRemoveState(NetworkStatus.STATE.Activated, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.PreAlarm) > 0)
			{
				this.xAddState(NetworkStatus.STATE.PreAlarm, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.PreAlarmEnd) > 0)
			{
				this.xRemoveState(NetworkStatus.STATE.PreAlarm, log.EventTypeID, log.Location, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.TestStart) > 0)
			{
				this.xAddState(NetworkStatus.STATE.Test, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.TestFoundFaults) > 0)
			{
				this.xAddState(NetworkStatus.STATE.Test, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.TestEnd) > 0)
			{
				this.xRemoveState(NetworkStatus.STATE.Test, log);
			}
			if ((log.EventType & NetworkLog.EVENTTYPE.TestEnd) > 0)
			{
				this.xRemoveState(NetworkStatus.STATE.Test, log);
			}
			// Clearing Disabled needs both Enable and Passive importance, and never happens for a
			// Zone.
			if (((log.EventType & NetworkLog.EVENTTYPE.Enable) > 0) && (log.Importance == NetworkLog.IMPORTANCE.Passive) && !(this is NetworkItem.Zone))
			{
				this.xRemoveState(NetworkStatus.STATE.Disabled, log);
			}
			if (((log.EventType & NetworkLog.EVENTTYPE.Disable) > 0) && (log.Importance == NetworkLog.IMPORTANCE.Passive))
			{
				// Removing before adding means a repeated disable event replaces the old Disabled
				// state instead of stacking a second one.
				this.xRemoveState(NetworkStatus.STATE.Disabled, log);
				this.xAddState(NetworkStatus.STATE.Disabled, log);
			}
		}


		/// <summary>
		/// Adds the given state.
		/// </summary>
		public void		AddState(ActiveState state)
		{
			// If ok, then that is the only state
			if (this.SignificantState.State == NetworkStatus.STATE.OK)
			{
				// The default OK placeholder is dropped so it never sits next to a real state; if
				// OK is not first, other states stay in the list.
				this.States.Clear();
			}

			this.States.Add(state);

			// The list is re-sorted by State then time, both descending, to keep the order
			// SignificantState relies on.
			var		sorted	= this.States.OrderByDescending(r => r.State).ThenByDescending(r => r.OccurenceTime).ToArray();
			this.States.Clear();
			this.States.AddRange(sorted);
		}


		/// <summary>
		/// Removes the states of a specific state.
		/// </summary>
		public void		RemoveState(NetworkStatus.STATE state, DateTime now)
		{
			// ToArray takes a snapshot, so entries can be removed from States while looping over
			// it.
			foreach (var r in this.States.Where(r => (r.State == state)).ToArray())
			{
				this.States.Remove(r);
			}

			// If no states, we must have an ok state
			if (this.States.Count == 0)
			{
				// Emptying the list puts back a single OK state at the given time, so the list is
				// never empty.
				this.ResetState(now);
			}
		}


		/// <summary>
		/// Removes the states of a specific state.
		/// </summary>
		public void		RemoveState(NetworkStatus.STATE state, long eventTypeID, DateTime now)
		{
			// Only states of this kind whose RemovingEventTypeIDs include eventTypeID are removed;
			// others stay.
			foreach (var r in this.States.Where(r => (r.State == state) && r.RemovingEventTypeIDs.Any(r2 => r2 == eventTypeID)).ToArray())
			{
				this.States.Remove(r);
			}

			// If no states, we must have an ok state
			if (this.States.Count == 0)
			{
				this.ResetState(now);
			}
		}


		/// <summary>
		/// Removes the states of a specific state.
		/// </summary>
		public void		RemoveState(NetworkStatus.STATE state, long eventTypeID, FlexLocation loc, DateTime now)
		{
			// Adds a location match to the ID match, so equal events from other locations are
			// untouched.
			foreach (var r in this.States.Where(r => (r.State == state) && r.RemovingEventTypeIDs.Any(r2 => r2 == eventTypeID) && Equals(r.Location, loc)).ToArray())
			{
				this.States.Remove(r);
			}

			// If no states, we must have an ok state
			if (this.States.Count == 0)
			{
				this.ResetState(now);
			}
		}


		/// <summary>
		/// Determines the significant state based upon active states and from ancestors.
		/// Override this function to implement additional states.
		/// Call `Compile` and not this function.
		/// </summary>
		public virtual ActiveState		CalculateCombinedSigState() { return this.CombinedSignificantState = this.SignificantState.Clone() as ActiveState; }


		/// <summary>
		/// Compiles.
		/// </summary>
		public virtual void		Compile()
		{
			// Clears the cached parent status so the next description looks it up again in case
			// the tree changed.
			this.mStatus		= null;

			// Compiles child state items recursively through the sub-settings tree.
			foreach (var r in sSafeEnumerate(this.xEnumerateSubSettings()).OfType<NetworkStateItem>())
			{
				r.Compile();
			}
		}


		/// <summary>
		/// Copies only information relevant to status information.
		/// </summary>
		public virtual void		CopyStatusInfoOnly(NetworkItem rhs)
		{
			this.States						= sSafeCopy(rhs.States);
			this.CombinedSignificantState	= sSafeCopy(rhs.CombinedSignificantState);
		}




		/// <summary>
		/// Finds the status parent if required.
		/// </summary>
		protected void		xFindStatusIfReq()
		{
			if (this.mStatus != null) { return; }

			this.mStatus	= this.xFindParent<NetworkStatus>();
			if (this.mStatus == null) { throw new Exception("Network item is unable to find NetworkStatus parent."); }
		}


		/// <summary>
		/// Helper functions to more easily add states.
		/// </summary>
		protected void		xAddState(NetworkStatus.STATE state, NetworkLog.Event log)
		{
			this.AddState(new ActiveState()
			{
				State					= state,
				EventName				= log.EventName ?? string.Empty,
				EventText				= log.Text ?? string.Empty,
				OccurenceTime			= log.Time,
				Location				= log.Location.Clone() as FlexLocation,
				EventTypeID				= log.EventTypeID,
				RemovingEventTypeIDs	= new SettingsStructList<long>(log.RemovingEventTypeIDs)
			});
		}
		protected void		xAddDisableState(DateTime occurence, FlexLocation location)
		{
			// No removing IDs are set, so only the Disabled-clearing paths remove this state and
			// ID-based removals do not.
			this.AddState(new ActiveState()
			{
				State					= NetworkStatus.STATE.Disabled,
				EventName				= Lorletor.Panels.Common.Properties.Resources.Disabled,
				EventText				= String.Empty,
				OccurenceTime			= occurence,
				Location				= location.Clone() as FlexLocation,
			});
		}


		/// <summary>
		/// Helper functions to more easily remove states.
		/// </summary>
		protected void		xRemoveDisableState(DateTime occurence)
		{
			this.RemoveState(NetworkStatus.STATE.Disabled, occurence);
		}
		protected void		xRemoveState(NetworkStatus.STATE state, NetworkLog.Event log)
		{
			this.RemoveState(state, log.Time);
		}
		protected void		xRemoveState(NetworkStatus.STATE state, long eventTypeID, NetworkLog.Event log)
		{
			this.RemoveState(state, eventTypeID, log.Time);
		}
		protected void		xRemoveState(NetworkStatus.STATE state, long eventTypeID, FlexLocation loc, NetworkLog.Event log)
		{
			this.RemoveState(state, eventTypeID, loc, log.Time);
		}


		/// <summary>
		/// Copies the data from rhs into this object.
		/// Performs a deep copy.
		/// </summary>
		protected override void xCopyFrom(object obj)
		{
			base.xCopyFrom(obj);

			var		rhs	= obj as NetworkStateItem;
			if (rhs == null) { throw new InvalidCastException(); }

			this.States						= sSafeCopy(rhs.States);
			this.CombinedSignificantState	= sSafeCopy(rhs.CombinedSignificantState);
		}


		/// <summary>
		/// Checks if both objects are equal.
		/// </summary>
		protected override bool xEquals(object obj)
		{
			if (!base.xEquals(obj)) { return false; }

			var		rhs	= obj as NetworkStateItem;
			if (rhs == null) { return this.xRetNotEqual(); }

			return	Collections.AllEquals(this.States, rhs.States)	&&
					Equals(this.CombinedSignificantState, rhs.CombinedSignificantState)	|| this.xRetNotEqual();
		}


		/// <summary>
		/// Generate appropriate hash code for class and its contents.
		/// </summary>
		protected override int xHashCode()
		{
			int		result	= base.xHashCode();

			result			^= Collections.GetHashCode(this.States);
			result			^= sSafeHash(this.CombinedSignificantState);

			return result;
		}


		/// <summary>
		/// Enumerates all sub-settings.
		/// </summary>
		protected override IEnumerable<ISettings>		xEnumerateSubSettings()
		{
			foreach (var r in base.xEnumerateSubSettings()) { yield return r; }
			foreach (var r in sSafeEnumerate(this.States)) { yield return r; }
			yield return this.CombinedSignificantState;
		}




		NetworkStatus		mStatus;

	}
}
