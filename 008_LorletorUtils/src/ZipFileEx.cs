using System;
using System.Linq;
using Ionic.Zip;

namespace Lorletor.Utils
{
    /// <summary>
    /// Extension helpers for DotNetZip archives.
    /// </summary>
    public static class ZipFileEx
    {
        /// <summary>
        /// Important! Use only in very controlled situations when
        /// you are sure that the zip file contains no directories;
        /// otherwise a 0-length folder will be added to the dir.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static long CalculateTotalExtractedSize( this ZipFile o )
        {
            // Adds UncompressedSize over all entries, directories included, and an empty archive
            // gives 0.
            return o.Entries.Sum( r => { return r.UncompressedSize; } );
        }

        /// <summary>
        /// For using blocks: disposing the result disposes the archive.
        /// </summary>
        public static IDisposable sUsing( this ZipFile o )
        {
            return o;
        }
    }
}
