/*
 * Wraps a list of ECTest entries in the settings pattern. xNew makes an empty instance, copy and
 * equality extend the base ones with the list, and sub-setting enumeration yields base entries
 * before each test.
 */
using System;
using System.Collections.Generic;
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public class ZOld_ECTests : SettingsIdentifiable
		{
			public SettingsList<ECTest> Tests{get;set;}

			public ZOld_ECTests()
			{
				Tests = new SettingsList<ECTest>();
			}

			protected override ISettings xNew()
			{
				return new ZOld_ECTests();
			}

			protected override void xCopyFrom( object obj )
			{
				base.xCopyFrom( obj );
				var o = obj as ZOld_ECTests;
				// The base copy has already run when a non-ZOld_ECTests source raises this.
				if( o == null ) throw new InvalidCastException();
				Tests = sSafeCopy<ECTest>( o.Tests );
			}

			protected override bool xEquals( object obj )
			{
				if( !base.xEquals( obj ) ) return xRetNotEqual();
				var o = obj as ZOld_ECTests;
				if( o == null ) return xRetNotEqual();
				// The two lists are compared with object.Equals on the list objects themselves.
				if( !object.Equals( Tests, o.Tests ) ) return xRetNotEqual();
				return true;
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= sSafeHash( Tests );
				return hash;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach( var s in base.xEnumerateSubSettings() )
					yield return s;

				foreach( var s in sSafeEnumerate( Tests ) )
					yield return s;
			}
		}
	}
}
