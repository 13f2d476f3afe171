/*
 * Extends the shared Device settings with electrical and cell fields plus the IsScael flag, and
 * plugs them into the settings pattern. xNew supplies a blank instance, xCopyFrom copies every
 * field after the base fields, and xEquals and xHashCode cover the same seven fields on top of the
 * base result.
 */
using System;
using Lorletor.Devices.Common;
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public class ECDevice : Device
		{
			public bool IgnoreCurrent{get;set;}
			public int Current{get;set;}
			public int Cells{get;set;}
			public int CellTypeID{get;set;}
			public int Voltage{get;set;}
			public int Power{get;set;}
			public bool IsScael{get;set;}

			public ECDevice()
			{
				IgnoreCurrent =false;
				Current = 0;
				// Cells starts at 1, while every other numeric field starts at 0.
				Cells = 1;
				CellTypeID =0;
				Voltage =0;
				Power =0;
				IsScael = false;
			}


			protected override ISettings xNew()
			{
				return new ECDevice();
			}

			protected override void xCopyFrom( object obj )
			{
				// The base fields are copied before the type check, so a non-ECDevice source still
				// overwrites them before the exception.
				base.xCopyFrom( obj );
				var o = obj as ECDevice;
				if( o == null ) throw new InvalidCastException();

				IgnoreCurrent = o.IgnoreCurrent;
				Current = o.Current;
				Cells = o.Cells;
				CellTypeID = o.CellTypeID;
				Voltage = o.Voltage;
				Power = o.Power;
				IsScael = o.IsScael;
			}

			protected override bool xEquals( object obj )
			{
				// The base comparison runs first, and each field check returns on its first
				// mismatch.
				if( !base.xEquals( obj ) ) return xRetNotEqual();
				var o = obj as ECDevice;
				if( o == null ) return xRetNotEqual();

				if( IgnoreCurrent != o.IgnoreCurrent ) return xRetNotEqual();
				if( Current != o.Current ) return xRetNotEqual();
				if( Cells != o.Cells ) return xRetNotEqual();
				if( CellTypeID != o.CellTypeID ) return xRetNotEqual();
				if( Voltage != o.Voltage ) return xRetNotEqual();
				if( Power != o.Power ) return xRetNotEqual();
				if( IsScael != o.IsScael ) return xRetNotEqual();
				return true;
			}

			protected override int xHashCode()
			{
				// Each field is XOR-folded into the base hash. These are the same fields xEquals
				// compares, so equal devices hash equally.
				int hash = base.xHashCode();
				hash ^= IgnoreCurrent.GetHashCode();
				hash ^= Current.GetHashCode();
				hash ^= Cells.GetHashCode();
				hash ^= CellTypeID.GetHashCode();
				hash ^= Voltage.GetHashCode();
				hash ^= Power.GetHashCode();
				hash ^= IsScael.GetHashCode();

				return hash;
			}
		}
	}
}
