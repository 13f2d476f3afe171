/*
 * Overrides only the factory, so new instances are ECLoopZone.
 */
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public class ECLoopZone : LoopZone
		{
			protected override ISettings xNew()
			{
				return new ECLoopZone();
			}
		}
	}
}
