/*
 * Keeps an in-memory list of X.509 certificates that mirrors the ".crt" files in one directory.
 * Open clears any earlier state, creates the directory and loads each file it can read. Add saves
 * a new file under a GUID name, Remove drops the first matching entry and deletes its file, and
 * Close forgets everything without touching disk. Every member takes lock(this), and Add, Exists
 * and Remove throw unless Open has succeeded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public class CertificateStore : IThreadSafe
    {
        #region Structs/Classes

        /// <summary>
        /// Pairs a certificate with the bare file name it was loaded from or saved under;
        /// xGetFullPath adds the directory.
        /// </summary>
        public class Entry
        {
            public X509Certificate Cert { get; set; }
            public String Filename { get; set; }
        }

        #endregion

        #region Data

        /// <summary>
        /// Serves as both the load filter and the suffix of new file names, so only files with this
        /// ending are picked up again.
        /// </summary>
        public const string EXTENSION = ".crt";

        private string mStoragePath;
        public string StoragePath
        {
            get
            {
                lock( this )
                {
                    return mStoragePath;
                }
            }
        }

        private bool mIsOpen;
        public bool IsOpen
        {
            get
            {
                lock( this )
                {
                    return mIsOpen;
                }
            }
        }

        private List<Entry> mCerts = new List<Entry>();

        #endregion

        #region Constructors
        
        public CertificateStore()
        {
            mStoragePath = String.Empty;
            mIsOpen = false;
        }

        #endregion

        #region Functions

        #region Open

        public void Open( string path )
        {
            lock( this )
            {
                // Resets the path, the flag and the list first, so a failed reopen never keeps
                // entries from the previous directory.
                xClose();

                try
                {
                    mStoragePath = path;

                    if( !String.IsNullOrEmpty( StoragePath ) )  
                    {
                        Directory.CreateDirectory( StoragePath );
                    }

                    var di = new DirectoryInfo( StoragePath );
                    foreach( var crtFile in di.GetFiles( "*" + EXTENSION ) )
                    {
                        // A file that cannot be parsed as a certificate is skipped, so one bad
                        // file does not stop the rest from loading.
                        try
                        {
                            var cert = X509Certificate.CreateFromCertFile( crtFile.FullName );
                            xAdd( cert, crtFile.Name );
                        }
                        catch
                        {
                            // intentionally blank
                        }
                    }

                    // Set only after every file has been tried. If anything above throws, Close
                    // runs (the lock is re-entrant) and the exception is rethrown with the store
                    // closed.
                    mIsOpen = true;
                }
                catch
                {
                    this.Close();
                    throw;
                }
            }
        }

        #endregion

        #region Close

        public void Close()
        {
            lock( this )
            {
                xClose();
            }
        }

        #endregion

        #region Add

        public void Add( X509Certificate cert )
        {
            lock( this )
            {
                if( !IsOpen )
                    throw new Exception( Resources.CertsNotOpen );

                // There is no duplicate check, so adding an equal certificate twice gives two
                // entries and two files.
                string filename = Guid.NewGuid().ToString() + EXTENSION;
                xAdd( cert, filename );

                // The entry is already in the list, so if writing fails the certificate stays
                // usable until Close but is not reloaded by the next Open.
                try
                {
                    Certificates.sSaveCert(
                        xGetFullPath( filename ),
                        cert );
                }
                catch
                {
                    // swallow
                }
            }
        }

        #endregion

        #region Exists

        public bool Exists( X509Certificate cert )
        {
            lock( this )
            {                
                if( !IsOpen )
                    throw new Exception( Resources.CertsNotOpen );

                // X509Certificate.Equals matches on issuer and serial number, not object identity.
                return mCerts.Any( r => { return r.Cert.Equals( cert ); } );
            }
        }

        #endregion

        #region Remove

        public void Remove( X509Certificate cert )
        {
            lock( this )
            {
                if( !IsOpen )
                    throw new Exception( Resources.CertsNotOpen );

                // Only the first match is removed; an earlier duplicate stays in the list and on
                // disk.
                var ce = mCerts.FirstOrDefault( r => { return r.Cert.Equals( cert ); } );
                if( ce != null )
                {
                    mCerts.Remove( ce );

                    // The entry leaves the list before the delete, so if File.Delete throws it is
                    // gone from memory but its file remains.
                    File.Delete( xGetFullPath( ce.Filename ) );
                }
            }
        }

        #endregion

        #region xGetFullPath

        /// <summary>
        /// With an empty storage path the bare name is returned, and it resolves against the
        /// current directory.
        /// </summary>
        private string xGetFullPath( string filename )
        {
            if( String.IsNullOrEmpty( StoragePath ) )
                return filename;

            return Path.Combine( StoragePath, filename );
        }

        #endregion

        #region xAdd

        private void xAdd( X509Certificate cert, string filename )
        {
            var ce = new Entry()
            {
                Cert = cert,
                Filename = filename,
            };
            mCerts.Add( ce );
        }

        #endregion

        #region xClose

        /// <summary>
        /// Callers must hold the lock; files on disk are left as they are.
        /// </summary>
        private void xClose()
        {
            mStoragePath = String.Empty;
            mIsOpen = false;

            mCerts.Clear();
        }

        #endregion        

        #endregion
    }
}
