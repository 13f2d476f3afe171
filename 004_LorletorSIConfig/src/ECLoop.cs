/*
 * Keeps a loop's ECDevice and ECLoopZone lists and edits the device list by Address: it adds,
 * deletes, inserts (shifting upward), removes (shifting downward), moves devices between zones and
 * sorts. Copy, equality, hashing and sub-setting enumeration each extend the base versions with
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Devices.Common;
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public class ECLoop : Loop
		{
			public SettingsList<ECDevice> Devices{get;set;}
			public SettingsList<ECLoopZone> Zones{get;set;}

			public ECLoop()
			{
				Devices = new SettingsList<ECDevice>();
				Zones = new SettingsList<ECLoopZone>();
			}

			public override void SortAndRemoveDuplicates()
			{
				// The first device seen at each address wins and later duplicates are dropped.
				// SortedList returns the survivors in ascending address order, so addresses 5, 2,
				// 5 become 2, 5 with the first 5 kept.
				var devDic = new SortedList<int, ECDevice>();

				foreach( ECDevice d in Devices )
					if( !devDic.ContainsKey( d.Address ) ) devDic.Add( d.Address, d );

				Devices.Clear();
				Devices.AddRange( devDic.Values );


				// Zones are de-duplicated the same way, keyed by Number.
				var zoneDic = new SortedList<int, ECLoopZone>();
				foreach( ECLoopZone d in Zones )
					if( !zoneDic.ContainsKey( d.Number ) ) zoneDic.Add( d.Number, d );

				Zones.Clear();
				Zones.AddRange( zoneDic.Values );
			}

			public override IEnumerable<Device> EnumerateDevices( bool sort )
			{
				return EnumerateECDevices( sort );
			}

			public IEnumerable<ECDevice> EnumerateECDevices( bool sort )
			{
				// The method is an iterator, so the list is read only when the caller enumerates.
				// The sorted branch orders by Address through OrderBy.
				if( sort )
					foreach( var d in Devices.OrderBy( r => r.Address ) )
						yield return d;
				else
					foreach( ECDevice d in Devices )
						yield return d;
			}


			public IEnumerable<ECLoopZone> EnumerateECLoopZones( bool sort )
			{
				if( sort )
					foreach( var d in Zones.OrderBy( r => r.Number ) )
						yield return d;
				else
					foreach( ECLoopZone d in Zones )
						yield return d;
			}

			public override Device AddDevice( int address, int zone, string text, Lorletor.Devices.Common.Device device, int deviceTypeID )
			{
				// Clearing the target address first keeps at most one device per address.
				DeleteDevices( new List<int>() { address } );

				var ecd = new ECDevice();
				// The new device gets fresh IDs. The passed device is used only for the IScaelType
				// test.
				ecd.CreateAllNewIDs();

				ecd.Text = text;
				ecd.Address = address;
				ecd.ZoneNumber = zone;
				ecd.TypeID = deviceTypeID;

				ecd.IsScael = device is IScaelType;

				this.Devices.Add( ecd );
				return ecd;
			}

			public override void DeleteDevices( List<int> addresses )
			{
				// It walks a snapshot so that removing items does not change the sequence being
				// iterated.
				foreach( ECDevice d in Devices.ToArray() )
				{
					if( addresses.Contains( d.Address ) )
						Devices.Remove( d );
				} //foreach
			}

			public override void DeleteAllDevices()
			{
				Devices.Clear();
			}

			public override void InsertDevices( int address, int maxAddress, int count )
			{
				foreach( ECDevice d in Devices.ToArray() )
				{
					// Devices at or above the insertion point move up by count. The maxAddress
					// check then sees the shifted address: inserting 2 at 4 with max 10 turns 4
					// into 6 and 9 into 11, and 11 is removed.
					if( d.Address >= address )
						d.Address += count;

					if( d.Address > maxAddress )
						Devices.Remove( d );
				}
			}

			public override void MoveToZone( List<int> addresses, int zone )
			{
				// Only ZoneNumber changes. The Zones list is left as it is.
				foreach( ECDevice d in Devices )
				{
					if( addresses.Contains( d.Address ) )
						d.ZoneNumber = zone;
				}
			}

			/// <summary>
			/// Removes the listed addresses and shifts each remaining device down by the number of
			/// listed addresses below it. Removing 3 and 5 moves 4 to 3 and 10 to 8. Duplicate
			/// entries in the list still count toward the shift.
			/// </summary>
			public override void RemoveAddresses( List<int> addresses )
			{
				foreach( ECDevice d in Devices.ToArray() )
				{
					if( addresses.Contains( d.Address ) )
						Devices.Remove( d );
					else
						d.Address -= addresses.Count( a => a < d.Address );
				}
			}

			public override int CountDevices()
			{
				return Devices.Count;
			}

			public override int CountZones()
			{
				return Zones.Count;
			}

			public ECLoopZone FindZone( int number )
			{
				// It returns the first zone with a matching Number, or null when none exists.
				foreach( ECLoopZone zone in Zones )
				{
					if( zone.Number == number )
						return zone;
				}

				return null;
			}

			protected override ISettings xNew()
			{
				return new ECLoop();
			}

			protected override void xCopyFrom( object obj )
			{
				base.xCopyFrom( obj );
				var o = obj as ECLoop;
				if( o == null ) throw new InvalidCastException();
				// Both lists are replaced by what sSafeCopy returns for the source's lists.
				Devices = sSafeCopy<ECDevice>( o.Devices );
				Zones = sSafeCopy<ECLoopZone>( o.Zones );
			}

			protected override bool xEquals( object obj )
			{
				if( !base.xEquals( obj ) ) return xRetNotEqual();
				var o = obj as ECLoop;
				if( o == null ) return xRetNotEqual();
				// Device and zone list comparison is delegated to Collections.AllEquals, after the
				// base comparison.
				if( !Collections.AllEquals( Devices, o.Devices ) ) return xRetNotEqual();
				if( !Collections.AllEquals( Zones, o.Zones ) ) return xRetNotEqual();
				return true;
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Collections.GetHashCode( Devices );
				hash ^= Collections.GetHashCode( Zones );
				return hash;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				// Base sub-settings come first, then each device, then each zone.
				foreach( var s in base.xEnumerateSubSettings() )
					yield return s;

				foreach( var s in sSafeEnumerate( Devices ) )
					yield return s;

				foreach( var s in sSafeEnumerate( Zones ) )
					yield return s;
			}
		}
	}
}
