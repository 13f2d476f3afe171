/*
 * Adds a three-value input mode enum and lazy enumerators over the panel's Loops and Zones. With
 * sort true they yield items ordered by Number. Otherwise they keep list order, casting each item
 * to ECLoop or ECZone.
 */
using System.Collections.Generic;
using System.Linq;
using Lorletor.Devices.Common;
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public partial class ECPanel : Panel
		{
			public enum INPUTMODE
			{
				DoNothing,
				SystemDisable,
				EmergencyMode,
			}

			public IEnumerable<ECLoop> EnumerateECLoops( bool sort )
			{
				if( sort )
					foreach( var l in Loops.OrderBy( r => r.Number ) )
						yield return l;
				else
					foreach( ECLoop l in Loops )
						yield return l;
			}


			public IEnumerable<ECZone> EnumerateECZones( bool sort )
			{
				if( sort )
					foreach( var l in Zones.OrderBy( r => r.Number ) )
						yield return l;
				else
					foreach( ECZone l in Zones )
						yield return l;
			}
		}
	}
}
