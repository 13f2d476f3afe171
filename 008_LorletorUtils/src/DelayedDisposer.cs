/*
 * Holds disposables in timestamped batches, each wrapped in its own Disposer, and disposes batches
 * once they are older than TTL_MS (30 seconds). Expiry is checked only when Add or AddAll is
 * called, so old batches stay alive until the next addition or until Dispose, which releases every
 * remaining batch at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lorletor.Utils
{
	/// <summary> Same as a disposer class, except after TTL, the items are guaranteed to be out of use, and are automatically disposed. </summary>
	public class DelayedDisposer : IDisposable
	{
		public const int TTL_MS = 1000 * 30;

		public void Dispose()
		{
			foreach ( var entry in mEntries )
			{
				entry.Contents.Dispose();
			}

			this.mEntries.Clear();
		}
		public void Add( IDisposable item )
		{
			// Expired batches are purged before the new batch is stored, so the new one is never
			// purged on the same call.
			this.xClearOld();

			var entry = new Entry();
			entry.Contents.Add( item );

			this.mEntries.Add( entry );
		}
		public void AddAll( ICollection items )
		{
			this.xClearOld();

			var entry = new Entry();
			entry.Contents.AddAll( items );

			this.mEntries.Add( entry );
		}
		private void xClearOld()
		{
			DateTime utcOld = DateTime.UtcNow.AddMilliseconds( -TTL_MS );
			// Iterates over a snapshot because expired entries are removed from the list inside
			// the loop.
			foreach ( var entry in mEntries.ToArray() )
			{
				if ( entry.CreateTimeUTC < utcOld )
				{
					entry.Contents.Dispose();
					this.mEntries.Remove( entry );
				}
			}
		}

		#region [ Storage ] class Entry

		readonly List<Entry> mEntries = new List<Entry>();
		class Entry
		{
			public Disposer Contents = new Disposer();
			public readonly DateTime CreateTimeUTC = DateTime.UtcNow;
		}

		#endregion
	}
}
