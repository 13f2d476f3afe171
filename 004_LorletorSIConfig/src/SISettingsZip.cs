/*
 * Specializes the generic settings zip for SISettings, passing its sub-directory, XML file name
 * and both extensions to the base. It builds a display title from site names and loads the
 * configuration through SISettings.sLoad.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorletor.SI.Config
{
	public class SISettingsZip : Lorletor.Utils.SettingsZip<SISettings>
	{
        #region Member Variables

        public const string UNZIPPED_SUB_DIR = "unzipped";
        public const string SISETTINGS_XML = "settings.xsi";
        public const string SISETTINGS_XML_EXT = "xsi";
        public const string SISETTINGS_ZIP_EXT = "zsi";
        public static readonly string[] SISETTINGS_EXTS = new string[] { SISETTINGS_XML_EXT, SISETTINGS_ZIP_EXT };
        #endregion

        #region Properties

        /// <summary>
        /// Joins non-null fire-site names, then EC-site names, with ";", so sites North and Annex
        /// give "North;Annex"; with no names it falls back to the Unnamed resource.
        /// </summary>
        public override string DisplayTitle
        {
            get 
            {
                List<string> names = new List<string>();
                if (Configuration != null)
                {
                    names.AddRange(Configuration.FireSites.Where(r => r.Name != null).Select(r => r.Name));
                    names.AddRange(Configuration.ECSites.Where(r => r.Name != null).Select(r => r.Name));
                }

                if (names.Count == 0)
                {
                    return Lorletor.SI.Config.Properties.Resources.Unnamed;
                }

                return string.Join(";", names);
            }
        }

        #endregion

        #region Constructors and cleanup

        public SISettingsZip(string appDataPath)
            : base(appDataPath, UNZIPPED_SUB_DIR, SISETTINGS_XML, SISETTINGS_ZIP_EXT, SISETTINGS_XML_EXT)
		{						
		}

        /// <summary>
        /// Passes the same AppDataPath so the new instance uses the same application data location.
        /// </summary>
        protected override Lorletor.Utils.ISettings xNew()
        {
            return new SISettingsZip(AppDataPath);
        }

        #endregion

        #region xLoadConfig
        
        /// <summary>
        /// Reads the configuration from path through SISettings.sLoad.
        /// </summary>
        protected override SISettings xLoadConfig(string path, string attachDirPath)
        {
            var config = SISettings.sLoad(path);
            return config;
        }
        #endregion

        #region xPreSave

        protected override void xPreSave(string path, bool zipMode)
        {
        }
        #endregion
    }
}
