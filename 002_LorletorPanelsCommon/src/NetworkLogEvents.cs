using System;
using System.Collections.Generic;
using System.Linq;

using Lorletor.Utils;


namespace Lorletor.Panels.Common
{
	/// <summary>
	/// Logs of the network.
	/// Includes algorithms for finding various logs.
	/// </summary>
	public class NetworkLogEvents : Settings
	{


		/// <summary>
		/// The logs.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public IEnumerable<NetworkLog.Event>		Logs { get { return this.ZLogsDirect; } }


		/// <summary>
		/// The newst log.
		/// Or null is there were no logs.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public NetworkLog.Event		Newest
		{
			// Index 0 is the newest entry only after xSortLogs has put the list in descending time
			// order; entries added by GiveLogs sit at the end until Compile runs.
			get { return (this.ZLogsDirect.Count > 0) ? this.ZLogsDirect[0] : null; }
		}


		/// <summary>
		/// The oldest log.
		/// Or null is there were no logs.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public NetworkLog.Event		Oldest
		{
			// The last index is the oldest entry only while the list is sorted newest first, as
			// xSortLogs leaves it.
			get { return (this.ZLogsDirect.Count > 0) ? this.ZLogsDirect[this.ZLogsDirect.Count - 1] : null; }
		}


		/// <summary>
		/// The number of logs in the list.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]
		public int		LogCount { get { return this.ZLogsDirect.Count; } }









		/// <summary>
		/// The logs.
		/// For internal usage only.
		/// </summary>
		[System.Xml.Serialization.XmlElement("Logs")]
		public SettingsList<NetworkLog.Event>		ZLogsDirect
		{
			get { return this.mLogs; }
			// Replacing the list always rebuilds the unique ID map, so the map never points into a
			// list that is no longer held.
			set
			{
				this.mLogs	= value;
				this.xGenerateLogMap();
			}
		}


		/// <summary>
		/// DEFAULT CTOR
		/// </summary>
		public NetworkLogEvents()
		{
			this.ZLogsDirect	= new SettingsList<NetworkLog.Event>();
		}


		/// <summary>
		/// Gives logs to this object.
		/// </summary>
		public void GiveLogs(NetworkLog.Event log) { this.GiveLogs(new NetworkLog.Event[] {log}); }
		/// <summary>
		/// Does not sort; call Compile afterwards if Newest, Oldest or the newest-first searches
		/// must see the new entries in order.
		/// </summary>
		public void GiveLogs(IEnumerable<NetworkLog.Event> logs)
		{
			foreach (var r in logs)
			{
				NetworkLog.Event	temp;
				// A known unique event ID updates the stored entry in place, so repeated IDs never
				// make duplicate entries.
				if (this.mLogsMapByUniqueID.TryGetValue(r.UniqueEventID, out temp))
				{
					temp.CopyFrom(r);
				}
				else
				{
					// The passed object itself is stored, not a clone, so later changes made by
					// the caller show up here.
					this.ZLogsDirect.Add(r);
					this.mLogsMapByUniqueID[r.UniqueEventID] = r;
				}
			}
		}


		/// <summary>
		/// Copies logs into this object.
		/// Time span optional.
		/// Compilation is done at the end.
		/// </summary>
		public void CopyLogs(NetworkLog.Event log, DateTime? start = null, DateTime? end = null) { this.CopyLogs(new NetworkLog.Event[] {log}, start, end); }
		public void CopyLogs(NetworkLogEvents logs, DateTime? start = null, DateTime? end = null) { this.CopyLogs(logs.Logs, start, end); }
		public void CopyLogs(IEnumerable<NetworkLog.Event> logs, DateTime? start = null, DateTime? end = null)
		{
			// A null source is ignored and changes nothing.
			if (logs == null) { return; }

			if (this.ZLogsDirect == null)
			{
				// This branch does not apply the start and end bounds and does not sort.
				this.ZLogsDirect	= new SettingsList<NetworkLog.Event>(logs.Select(r => r.Clone() as NetworkLog.Event));
			}
			else
			{
				foreach (var r in logs)
				{
					// Both bounds are inclusive: an entry whose time equals start or end is kept.
					if (start.HasValue && (r.Time < start.Value)) { continue; }
					if (end.HasValue && (r.Time > end.Value)) { continue; }

					NetworkLog.Event	temp;
					if (this.mLogsMapByUniqueID.TryGetValue(r.UniqueEventID, out temp))
					{
						temp.CopyFrom(r);
					}
					else
					{
						// A clone is stored so the source collection keeps ownership of its own
						// entries.
						var	clone	= r.Clone() as NetworkLog.Event;
						this.ZLogsDirect.Add(clone);
						this.mLogsMapByUniqueID[clone.UniqueEventID]	= clone;
					}
				}

				// Sorting here keeps the newest-first order that Newest and the FindNewest
				// searches rely on.
				this.xSortLogs();
			}
		}


		/// <summary>
		/// Finds a log with the given unique event ID.
		/// Returns null is not found.
		/// </summary>
		public NetworkLog.Event FindLogByUniqueEventID(long id)
		{
			NetworkLog.Event	result;
			this.mLogsMapByUniqueID.TryGetValue(id, out result);
			return result;
		}


		/// <summary>
		/// Find newest log that was a reset.
		/// </summary>
		public NetworkLog.Event FindNewestReset()
		{
			// FirstOrDefault gives the newest match only because the list is kept sorted newest
			// first; returns null if there is none.
			return this.ZLogsDirect.FirstOrDefault(r => (r.EventType & NetworkLog.EVENTTYPE.Reset) > 0);
		}


		/// <summary>
		/// Find newest log that was a mute.
		/// </summary>
		public NetworkLog.Event FindNewestMute()
		{
			return this.ZLogsDirect.FirstOrDefault(r => (r.EventType & NetworkLog.EVENTTYPE.Mute) > 0);
		}


		/// <summary>
		/// Finds the log entries up until a reset.
		/// </summary>
		public IEnumerable<NetworkLog.Event>		GetReleventLogs(int networkAddress)
		{
			// Walks from newest to oldest and stops after the first reset at this address, so that
			// reset is the last entry yielded.
			foreach (var e in this.Logs)
			{
				if (e.Location.NetworkAddress != networkAddress) { continue; }

				yield return e;
				if ((e.EventType & NetworkLog.EVENTTYPE.Reset) > 0) { break; }
			}
		}


		/// <summary>
		/// Finds all the logs that match the look up.
		/// </summary>
		public IEnumerable<NetworkLog.Event>		Search(NetworkLog.Search search)
		{
			return this.Logs.Where(r => r.DoesMatch(search));
		}


		/// <summary>
		/// Sets the base value to the given one.
		/// </summary>
		public void SetUniqueEventIDBase(long baseValue)
		{
			// Changing the base can change every unique ID, so the map must be rebuilt afterwards.
			foreach (var r in this.Logs)
			{
				r.SetUniqueEventIDBase(baseValue);
			}

			// Compile rebuilds the ID map from the changed IDs; without it, lookups would use the
			// old keys.
			this.Compile();
		}


		/// <summary>
		/// Compiles.
		/// </summary>
		public void Compile()
		{
			// Sorting comes before the map rebuild, but the map is keyed by ID, so either order
			// gives the same result.
			this.xSortLogs();
			this.xGenerateLogMap();
		}


		/// <summary>
		/// Creates new same type class.
		/// </summary>
		protected override ISettings xNew() { return new NetworkLogEvents(); }


		/// <summary>
		/// Copies the data from rhs into this object.
		/// Performs a deep copy.
		/// </summary>
		protected override void xCopyFrom(object obj)
		{
			base.xCopyFrom(obj);

			var		rhs	= obj as NetworkLogEvents;
			if (rhs == null) { throw new InvalidCastException(); }

			// Assigning through the property also rebuilds the ID map for the copied entries.
			this.ZLogsDirect			= sSafeCopy(rhs.ZLogsDirect);
		}


		/// <summary>
		/// Checks if both objects are equal.
		/// </summary>
		protected override bool xEquals(object obj)
		{
			if (!base.xEquals(obj)) { return false; }

			var		rhs	= obj as NetworkLogEvents;
			if (rhs == null) { return this.xRetNotEqual(); }

			return	(Collections.AllEquals(this.ZLogsDirect, rhs.ZLogsDirect))				|| this.xRetNotEqual();
		}


		/// <summary>
		/// Generate appropriate hash code for class and its contents.
		/// </summary>
		protected override int xHashCode()
		{
			int		result	= base.xHashCode();

			result			^= Collections.GetHashCode(this.ZLogsDirect);

			return result;
		}


		/// <summary>
		/// Enumerates all sub-settings.
		/// </summary>
		protected override IEnumerable<ISettings>		xEnumerateSubSettings()
		{
			foreach (var r in base.xEnumerateSubSettings()) { yield return r; }
			foreach (var r in sSafeEnumerate(this.ZLogsDirect)) { yield return r; }
		}



		void		xGenerateLogMap()
		{
			// When two entries share an ID, the later one in the list wins, so the map holds one
			// entry per ID.
			this.mLogsMapByUniqueID	= new SortedList<long, NetworkLog.Event>();
			if (this.ZLogsDirect != null)
			{
				foreach (var r in this.ZLogsDirect)
				{
					this.mLogsMapByUniqueID[r.UniqueEventID]	= r;
				}
			}
		}


		void		xSortLogs()
		{
			// OrderByDescending is a stable sort, so entries with equal times keep their relative
			// order.
			var		sortedArray	= this.ZLogsDirect.OrderByDescending(r => r.Time).ToArray();
			this.ZLogsDirect.Clear();
			this.ZLogsDirect.AddRange(sortedArray);
		}




		SettingsList<NetworkLog.Event>		mLogs;
		SortedList<long, NetworkLog.Event>	mLogsMapByUniqueID;

	}
}
