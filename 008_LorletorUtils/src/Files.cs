using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Lorletor.Utils
{
    public static class Files
    {
        /// <summary>
        /// Attachment extensions, with the dot, as Path.GetExtension returns them.
        /// </summary>
        public static readonly IEnumerable<string> IMAGE_EXTENSIONS = new[] { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };
        public static readonly IEnumerable<string> AUDIO_EXTENSIONS = new[] { ".wav", ".mp3", ".wma", ".ogg" };

        /// <summary>
        /// Moves an existing file at path aside, runs write, and deletes the old copy when write
        /// succeeds; when it throws, whatever it left is removed and the old file is put back.
        /// </summary>
        public static void sSafeSaveAction(string path, Action write)
        {
            string backup = null;
            if (File.Exists(path))
            {
                backup = path + "." + Guid.NewGuid().ToString("N") + ".bak";
                File.Move(path, backup);
            }

            try
            {
                write();
            }
            catch
            {
                if (backup != null)
                {
                    File.Delete(path);
                    File.Move(backup, path);
                }
                throw;
            }

            if (backup != null)
                File.Delete(backup);
        }

        public static bool sIsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// The volume serial number of a drive letter as hex, or "" where Windows cannot give it.
        /// </summary>
        public static string sGetDriveSerialNo(char drive)
        {
            try
            {
                uint serial, maxLen, flags;
                if (GetVolumeInformation(drive + @":\", null, 0, out serial, out maxLen, out flags, null, 0))
                    return serial.ToString("X8");
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
            return string.Empty;
        }
    }
}
