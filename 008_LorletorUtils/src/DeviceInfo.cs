/*
 * Keeps one shared settings object per type T and moves it to and from an XML file at the path
 * that object reports through FilePath. Load replaces the shared object and Save writes it,
 * creating its folder if needed.
 */
using System.IO;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
    public abstract class AppDataBasic
    {
        public abstract string FilePath { get; }
        /// <summary>
        /// True only after Load has read the object from a file; a fresh object made because no
        /// file exists keeps false.
        /// </summary>
        public bool IsLoaded;

        public virtual void PostLoadProcessing() { }
    }

    public abstract class AppSettingsBasic<T> where T : AppDataBasic, new()
    {
        public static T Default
        {
            get { return AppSettingsBasic<T>.mDefault; }
            private set { AppSettingsBasic<T>.mDefault = value; }
        }
        /// <summary>
        /// This field is static in a generic class, so each T has its own default instance.
        /// </summary>
        private static T mDefault = new T();

        #region Load

        public static void Load()
        {
            var def = AppSettingsBasic<T>.Default;
            // The path is read from the current default before that object is replaced.
            string path = def.FilePath;

            if( !File.Exists( path ) )
            {
                // With no file, a fresh T is used and PostLoadProcessing still runs, so the hook
                // runs on every Load.
                AppSettingsBasic<T>.Default = new T();
                AppSettingsBasic<T>.Default.PostLoadProcessing();
                return;
            }

            using( var input = File.OpenRead( path ) )
            {
                var serializer = new XmlSerializer( typeof( T ) );
                AppSettingsBasic<T>.Default = serializer.Deserialize( input ) as T;
                // Set before PostLoadProcessing so the hook can tell loaded data from defaults.
                AppSettingsBasic<T>.Default.IsLoaded = true;
                AppSettingsBasic<T>.Default.PostLoadProcessing();
            }
        }

        #endregion

        #region Save

        public static void Save()
        {
            var def = AppSettingsBasic<T>.Default;
            var path = def.FilePath;
            // A bare filename gives an empty directory name: the file goes in the current
            // directory, and there is nothing to create.
            var dirpath = Path.GetDirectoryName( path );
            if( !string.IsNullOrEmpty( dirpath ) && !Directory.Exists( dirpath ) )
            {
                Directory.CreateDirectory( dirpath );
            }
            // FileMode.Create truncates an existing file.
            using( var output = new FileStream( path, FileMode.Create, FileAccess.Write ) )
            {
                var serializer = new XmlSerializer( typeof( T ) );
                serializer.Serialize( output, AppSettingsBasic<T>.Default );
            }
        }

        #endregion
    }
}
