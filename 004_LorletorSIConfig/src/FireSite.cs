/*
 * Holds a site's panels, grid map and input and output sets, all created non-null by the
 * constructor. Sorting and duplicate removal is delegated to each panel in list order.
 */
using Lorletor.Utils;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public partial class FireSite : Site
		{
			public SettingsList<FirePanel> Panels{get;set;}
			public FireGridMap GridMap{get;set;}
			public FireInputSets InputSets{get;set;}
			public FireOutputSets OutputSets{get;set;}

			public FireSite()
			{
				Panels = new SettingsList<FirePanel>();
				GridMap = new FireGridMap();
				InputSets = new FireInputSets();
				OutputSets = new FireOutputSets();
			}

			public override void SortAndRemoveDuplicates()
			{
				foreach( Panel p in Panels )
					p.SortAndRemoveDuplicates();
			}
		}
	}
}
