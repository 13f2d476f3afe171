/*
 * Overrides only the factory, so new instances are ECZone.
 */
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public class ECZone : Zone
		{
			protected override ISettings xNew()
			{
				return new ECZone();
			}
		}
	}
}
