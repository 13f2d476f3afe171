using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lorletor.Utils
{
	/// <summary>
	/// Counts login failures per remote IP. An IP is blocked once its count reaches MaxFails, and
	/// it stays blocked until BlockTimeMS passes after its last failure.
	/// </summary>
	public class Antihammering : IThreadSafe
	{
		public class State
		{
			/// <summary>
			/// A new State already counts the failure that created it.
			/// </summary>
			public DateTime LastFailure	= DateTime.Now;
			public int Failures				= 1;
		}

		private Dictionary<IPAddress, State> mIPs	= new Dictionary<IPAddress,State>();
		public int BlockTimeMS				= 10*60*1000;
		public int FailMemoryTimeMS		=  1*60*1000;
		public int MaxFails					= 5;
		public bool IgnoreLocalConnections	= true;
		// ---------------------------------------

		public Antihammering()
		{}

		public Antihammering(bool ignoreLocalConnections)
		{
			IgnoreLocalConnections = ignoreLocalConnections;
		}
		public Antihammering(bool ignoreLocalConnections, int blockTimeMS, int failMemoryTimeMS, int maxFails)
		{
			BlockTimeMS				= blockTimeMS;
			FailMemoryTimeMS		= failMemoryTimeMS;
			MaxFails					= maxFails;
			IgnoreLocalConnections	= ignoreLocalConnections;
		}

		// ---------------------------------------

		public void LogLoginFailure(IPAddress localIP, IPAddress remoteIP)
		{
			bool local = localIP.Equals(remoteIP);

			lock(this)
			{
				// Expired entries are purged before every update or lookup, so a count never
				// outlives its time window.
				xRemoveOld();
				//should we ignore?
				if(local && IgnoreLocalConnections)
					return;
				//insert or update
				if(mIPs.ContainsKey(remoteIP))
				{
					//this IP already failed before, consider timeout
					mIPs[remoteIP].LastFailure	= DateTime.Now;
					// Each failure restarts the clock, so an IP that keeps failing while blocked
					// stays blocked.
					mIPs[remoteIP].Failures++;
				}
				else
					//new IP
					mIPs[remoteIP] = new State();
			}//lock
		}//LogLoginFailure()

		public void LogLoginSuccess(IPAddress localIP, IPAddress remoteIP)
		{
		}

		public bool IsIPBlocked(IPAddress localIP, IPAddress remoteIP)
		{
			lock(this)
			{
				xRemoveOld();
				//does not exist? => not blocked
				State st;
				// While IgnoreLocalConnections is set, local failures are never recorded, so local
				// callers always read as not blocked.
				if(!mIPs.TryGetValue(remoteIP, out st))
					return false;
				//blocked!
				return (st.Failures >= MaxFails);
			}//lock
		}//IsIPBlocked()

		// --------------------------

		private void xRemoveOld()
		{
			List<IPAddress> rem	= new List<IPAddress>();
			foreach(KeyValuePair<IPAddress, State> pair in mIPs)
			{
				int elapsed = (int)(DateTime.Now - pair.Value.LastFailure).TotalMilliseconds;
				//blocked? -> check block expiration
				if(pair.Value.Failures >= MaxFails)
				{
					if(elapsed >= BlockTimeMS)
						rem.Add(pair.Key);
				}
				//not blocked yet? check time since last fail (forget attacks in long time history)
				else
				{
					// Below MaxFails, an entry is dropped after FailMemoryTimeMS with no new
					// failure. With the defaults, 4 failures followed by a 60 s pause start over
					// from zero.
					if(elapsed >= FailMemoryTimeMS)
						rem.Add(pair.Key);
				}
			}//foreach
			//really remove from memory
			foreach(IPAddress ip in rem)
				mIPs.Remove(ip);
		}//xRemoveOld()
	}//class Antihammering
}
