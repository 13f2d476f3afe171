/*
 * Runs one load, save or attach against an ISettingsZip as a task unit and turns the zip's
 * fractional progress into percentage steps on the task controller. The mode flags choose the
 * operation, with Load taking priority over AddAttachment, and AddAttachment over Save.
 * IgnoreAttachments and AutoConvert are read once in the constructor and only affect Load.
 */
using System;
using System.Linq;
using System.IO;

namespace Lorletor.Utils
{
    public class SettingsZipTask : TaskUnit
    {
        #region Constants

        [Flags]
        public enum MODE
        {
            None = 0,

            Load = 0x01,
            Save = 0x02,
            AddAttachment = 0x04,

            IgnoreAttachments = 0x08,
            AutoConvert = 0x10,
        }

        #endregion Constants
        #region Fields

        private bool mIgnoreAttachments;
        private bool mAutoConvert;
        private string mZipPathFile;

        #endregion Fields
        #region Properties

        public ISettingsZip Zip { get; private set; }
        public string ZipPath { get; private set; }
        public MODE ZipMode { get; private set; }

        #endregion Properties
        #region Methods

        public SettingsZipTask(ISettingsZip zip, string path, MODE mode) 
        {
            Zip = zip;
            ZipPath = path;
            ZipMode = mode;
            if (ZipPath != null)
            {
                // Only the file name is shown in the status message recorded before each
                // operation.
                mZipPathFile = Path.GetFileName(ZipPath);
            }
            mIgnoreAttachments = (mode & MODE.IgnoreAttachments) > 0;
            mAutoConvert = (mode & MODE.AutoConvert) > 0;
        }

        protected override void xProcess()
        {
            // Handles only the first matching operation, so a mode holding both Load and Save only
            // loads.
            mCtrl.StartFirstStage(100, 1);

            if ((ZipMode & MODE.Load) > 0)
            {
                xLoad();
            }
            else if ((ZipMode & MODE.AddAttachment) > 0)
            {
                xAddAttachment();
            }
            else if ((ZipMode & MODE.Save) > 0)
            {
                xSave();
            }
        }

        protected void xLoad()
        {
            mCtrl.RecordTry(Properties.Resources.Opening, mZipPathFile, true, true);
            Zip.Load(ZipPath, mIgnoreAttachments, mAutoConvert, xZipProgress);
        }

        protected void xSave()
        {
            mCtrl.RecordTry(Properties.Resources.Saving, mZipPathFile, true, true);
            Zip.Save(ZipPath, xZipProgress);
        }

        protected void xAddAttachment()
        {
            mCtrl.RecordTry(Properties.Resources.Attaching, mZipPathFile, true, true);
            // In this mode ZipPath is the file to attach, not the archive.
            Zip.AddAttachment(ZipPath);
            mCtrl.StartStep(100);
        }

        protected void xZipProgress(object sender, double percent)
        {
            // Checked before each progress report; throwing here inside a zip progress handler
            // cancels the zip operation.
            mCtrl.EnsureShouldContinue();
            // Example: 0.5 becomes step 50, while 0.004 truncates to 0 and is raised to 1 by
            // Math.Max.
            mCtrl.StartStep(Math.Max((int)(percent * 100), 1));
        }

        #endregion Methods
    }
}
