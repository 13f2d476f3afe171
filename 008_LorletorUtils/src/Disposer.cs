/*
 * Collects IDisposable items and disposes them together; Dispose empties the list afterwards, so a
 * second call disposes nothing again. DisposeNotContained disposes the items in a given set that
 * this disposer does not hold. The static sDisposeAll is the shared dispose loop for any
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lorletor.Utils
{
	/// <summary> Convenience class for keeping track of disposable items.</summary>
	public class Disposer : IDisposable
	{
		readonly List<IDisposable> mItems = new List<IDisposable>();
		public void Dispose()
		{
			sDisposeAll( this.mItems );
			this.mItems.Clear();
		}
		public void Add( IDisposable item )
		{
			this.mItems.Add( item );
		}
		public void AddAll( ICollection items )
		{
			// The first pass casts every element to IDisposable, so a non-disposable element
			// throws before anything is added; null elements pass the cast and are skipped by the
			// second loop.
			var items2 = new List<IDisposable>( items.Count );
			foreach ( IDisposable item in items ) { items2.Add(item); }

			foreach ( IDisposable item in items2 )
			{
				if ( item != null ) { this.Add( item ); }
			}
		}
		/// <summary>
		/// Removing an item only stops tracking it; it is not disposed.
		/// </summary>
		public void Remove( IDisposable item )
		{
			this.mItems.Remove( item );
		}
		public bool Contains( IDisposable item )
		{
			return this.mItems.Contains( item );
		}
		public void DisposeNotContained( ICollection items )
		{
			var items2 = new List<IDisposable>( items.Count );
			foreach ( IDisposable item in items ) { items2.Add(item); }

			this.DisposeNotContained( (IEnumerable<IDisposable>)items2 );
		}
		public void DisposeNotContained( IEnumerable<IDisposable> items )
		{
			foreach ( IDisposable item in items )
			{
				// Membership uses the list's default equality, so only items this disposer holds
				// are spared; nulls are ignored.
				if ( item != null && ! this.Contains( item ) ) { item.Dispose(); }
			}
		}
		public static void sDisposeAll( ICollection items )
		{
			// Copying first means a failed cast throws before any item has been disposed.
			var items2 = new List<IDisposable>( items.Count );
			foreach ( IDisposable item in items ) { items2.Add(item); }

			foreach ( IDisposable item in items2 )
			{
				if ( item != null ) { item.Dispose(); }
			}
		}
	}
}
