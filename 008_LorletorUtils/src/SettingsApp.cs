/*
 * Adds an IsLoaded flag to the Settings copy, equality and hash chain, and keeps one static
 * application-wide settings object per T, stored as XML under the user's application-data folder.
 * sInit must supply the company and product names before any call that builds a default path.
 * sLoad copies loaded values into the existing default object instead of replacing it, so
 * references to sDefault stay current.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
    public abstract class SettingsAppData : Settings
    {
        [XmlIgnore]
        public bool IsLoaded { get; set; }

        /// <summary>
        /// Base fields are copied first, so an argument that is not SettingsAppData throws after
        /// that copy.
        /// </summary>
        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);
            var app = obj as SettingsAppData;

            if (app == null)
                throw new InvalidCastException();

            this.IsLoaded = app.IsLoaded;
        }

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
                return false;

            var app = obj as SettingsAppData;
            if (app == null)
                return xRetNotEqual();

            // IsLoaded is excluded from XML yet compared here, so a loaded object differs from an
            // otherwise equal fresh one.
            if (this.IsLoaded != app.IsLoaded)
                return false;

            return true;
        }

        protected override int xHashCode()
        {
            int hash = base.xHashCode();
            // A bool hashes to 1 or 0, so this flips only the lowest bit when IsLoaded is true.
            hash ^= this.IsLoaded.GetHashCode();
            return hash;
        }
    }

    public abstract class SettingsApp<T> where T : SettingsAppData, new()
    {
        #region Default

        public static T sDefault { get { return mDefault; } protected set { System.Threading.Interlocked.Exchange(ref mDefault, value); } }
        private static T mDefault = new T();

        #endregion

        #region FileName

        public static string sFileName { get { return mFileName; } protected set { System.Threading.Interlocked.Exchange(ref mFileName, value); } }
        private static string mFileName = "settings.xml";

        #endregion

        #region CompanyName

        public static string sCompanyName { get { return mCompanyName; } protected set { System.Threading.Interlocked.Exchange(ref mCompanyName, value); } }
        private static string mCompanyName = null;

        #endregion

        #region ProductName

        public static string sProductName { get { return mProductName; } protected set { System.Threading.Interlocked.Exchange(ref mProductName, value); } }
        private static string mProductName = null;

        #endregion

        #region Init

        public static void sInit( string companyName, string productName )
        {
            sCompanyName = companyName;
            sProductName = productName;
        }

        #endregion

        #region Load

        public static void sLoad()
        {
            sLoad(null);
        }

        public static void sLoad(string path)
        {
            T loaded = null;

            try
            {
                // xsGenPath runs inside the try, so a missing sInit, a missing file and unreadable
                // XML are all swallowed alike.
                loaded = Settings.sLoad<T>(path ?? xsGenPath());
            }
            catch
            {
                // doesn't matter, loaded==null
            }

            // On failure sDefault stays as it was, including its IsLoaded value.
            if (loaded != null)
            {
                sDefault.CopyFrom(loaded);
                // Set after CopyFrom, which would otherwise carry over the loaded object's own
                // IsLoaded value.
                sDefault.IsLoaded = true;
            }            
        }

        #endregion

        #region Save

        public static void sSave()
        {
            sSave(null);
        }

        public static void sSave(string path)
        {
            // Unlike sLoad, errors here, including the missing-sInit exception, reach the caller.
            Settings.sSave(path ?? xsGenPath(), sDefault);
        }

        #endregion

        #region GetAppPath

        public static String sGetAppPath()
        {
            if (sCompanyName == null || sProductName == null)
                throw new Exception("Please call SettingsApp.Init() before performing application directory actions.");
            // The parts are joined by hand: with company "C" and product "P" the result is the
            // ApplicationData folder followed by \C\P on Windows.
            return
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                    System.IO.Path.DirectorySeparatorChar +
                sCompanyName +
                    System.IO.Path.DirectorySeparatorChar +
                sProductName;
        }

        public static String sGetAppPath(String subDirOrFile)
        {
            // Path.Combine returns subDirOrFile unchanged when it is already a rooted path.
            return System.IO.Path.Combine(sGetAppPath(), subDirOrFile);
        }

        #endregion

        #region Private

        #region Genpath

        protected static string xsGenPath()
        {
            // Gives the default file, settings.xml unless a subclass sets sFileName, inside the
            // application folder.
            return System.IO.Path.Combine(sGetAppPath(), sFileName);
        }

        #endregion

        #endregion
    }
}
