/*
 * Manages a settings document stored either as a zip archive or as a bare config file, always
 * worked on from a private scratch directory. The directory is named with a fresh GUID under the
 * app data path. New, LoadConfig, LoadZip and AttachUnzipped each call Reset, point at a
 * directory, take a lock file inside it and read the config through the subclass's xLoadConfig;
 * the other top-level files become attachments. Saving writes the config into the scratch
 * directory, then either copies it to the target or zips it together with the attachments. A load
 * that throws resets the instance, and FindOtherUnsaved reopens scratch directories left behind by
 * other instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Threading;
using Ionic.Zip;

namespace Lorletor.Utils
{
    /// <summary>
    /// CONFIG must be a class with a parameterless constructor because the constructor and New
    /// create an empty configuration with new CONFIG().
    /// </summary>
    public abstract class SettingsZip<CONFIG> : SettingsZipBase, IDisposable, ISettingsZip
        where CONFIG : class, ISettingsIdentifiable, new()
    {
        #region Constants

        /// <summary>
        /// Name of the lock file kept inside the scratch directory. xLoadUnzipped skips files whose
        /// names end with it, and SaveZip skips attachments named exactly this, so the lock never
        /// becomes an attachment or an archive entry.
        /// </summary>
        public const string FILENAME_SYNC = "sync";

        #endregion Constants
        #region Fields

        /// <summary>
        /// Master attachment list; the image and audio lists below are subsets derived from it,
        /// where null means the subset has not been built yet.
        /// </summary>
        private SettingsListObservable<FileAttachment> mAttachments;
        private SettingsListObservable<FileAttachment> mAttachmentsImages;
        private SettingsListObservable<FileAttachment> mAttachmentsAudio;

        private readonly string mAppDataPath;
        /// <summary>
        /// Subdirectory of mAppDataPath that holds one GUID-named scratch directory per open
        /// document; FindOtherUnsaved scans all of its children.
        /// </summary>
        private readonly string mAppDataUnzippedSubDir;
        /// <summary>
        /// Name the config file takes inside the scratch directory and inside the archive; with
        /// ignoreAttachments it is the only entry LoadZip extracts.
        /// </summary>
        private readonly string mConfigFilename;
        private readonly string mZipExt;
        /// <summary>
        /// Extension that makes Load and Save treat a path as a bare config file rather than a zip;
        /// files with it are never listed as attachments.
        /// </summary>
        private readonly string mConfigExt;

        /// <summary>
        /// Held on the sync file of the current scratch directory. SaveConfig, SaveZip and
        /// UpdateUnzippedXML throw unless it is locked, so saving needs a prior New or load, and
        /// Reset releases it.
        /// </summary>
        private LockFile mSync = new LockFile();

        #endregion Fields
        #region Properties (Abstract)

        [XmlIgnore]
        public abstract string DisplayTitle { get; }

        #endregion Properties (Abstract)
        #region Methods (Abstract)

        /// <summary>
        /// Reads the configuration at path; attachedDirPath is the scratch directory, which
        /// LoadConfig passes even though the config itself lives elsewhere.
        /// </summary>
        protected abstract CONFIG xLoadConfig(string path, string attachedDirPath);
        /// <summary>
        /// Runs before the config is written: zipMode is true when called from SaveZip and false
        /// when called from SaveConfig.
        /// </summary>
        protected abstract void xPreSave(string path, bool zipMode);


        #endregion Methods (Abstract)
        #region Properties (XML)

        public CONFIG Configuration { get; set; }

        public IEnumerable<FileAttachment> Attachments
        {
            get { return mAttachments; }
            set
            {
                // A new observable list is built from the given sequence, so later changes go
                // through mAttachments rather than the caller's collection.
                mAttachments = value != null ? new SettingsListObservable<FileAttachment>(value) : null;
                xPropertyChanged("Attachments");
                // Nulling the derived subsets forces the getters to rebuild them from the new list
                // on the next read.
                AttachmentsAudio = null;
                AttachmentsImages = null;
            }
        }

        /// <summary>
        /// This is a temporary path designated by the program where the zip is extracted to and work is performed from, and then discarded. The user does not ever see this, unless he opens the folder directly. Files are stored here in their extracted state, and opened from here.
        /// </summary>
        public string UnzippedPath { get; set; }

        /// <summary>
        /// Null if the settings have never been saved.
        /// </summary>
        public string SaveLocation { get; set; }

        #endregion Properties (XML)
        #region Properties (No Save)

        /// <summary>
        /// True only after New, LoadConfig or LoadZip created the scratch directory. Reset deletes
        /// the directory only when this is set, so AttachUnzipped and xCopyFrom, which reuse
        /// another directory, leave it on disk.
        /// </summary>
        [XmlIgnore]
        public bool IsCleanupResponsible { get; set; }
        /// <summary>
        /// UTC time of the last write of the config; DateTime.MinValue after Reset, and the config
        /// file's write time after a zip or attached load.
        /// </summary>
        [XmlIgnore]
        public DateTime LastSaveTime { get; set; }

         /// <summary>
        /// Path to the app's data directory.
        /// </summary>
         [XmlIgnore]
         public string AppDataPath
         {
             get { return mAppDataPath; }
         }

        [XmlIgnore]
        public IEnumerable<FileAttachment> AttachmentsImages 
        {
            get
            {
                // Built lazily by filtering the master list on image extensions. It stays null
                // while there is no master list, and once built AddAttachment and RemoveAttachment
                // keep it in step.
                if (mAttachmentsImages == null && mAttachments != null)
                {
                    mAttachmentsImages = new SettingsListObservable<FileAttachment>(FindAttachmentsImages());
                }
                return mAttachmentsImages; 
            }
            set
            {
                mAttachmentsImages = value != null ? new SettingsListObservable<FileAttachment>(value) : null;
                xPropertyChanged("AttachmentsImages");
            }
        }

        [XmlIgnore]
        public IEnumerable<FileAttachment> AttachmentsAudio
        {
            get
            {
                // Same lazy filtering as the image subset, using the audio extensions.
                if (mAttachmentsAudio == null && mAttachments != null)
                {
                    mAttachmentsAudio = new SettingsListObservable<FileAttachment>(FindAttachmentsAudio());
                }
                return mAttachmentsAudio; 
            }
            set
            {
                mAttachmentsAudio = value != null ? new SettingsListObservable<FileAttachment>(value) : null;
                xPropertyChanged("AttachmentsAudio");
            }
        }

         [XmlIgnore]
         public bool IsLoading { get; set; }

        #endregion Properties (No Save)
        #region Methods (Pure)

        /// <summary>
        /// The instance starts with an empty configuration and attachment list, but with no scratch
        /// directory or lock, so every save method throws until New or a load succeeds.
        /// </summary>
        public SettingsZip(string appDataPath, string appDataUnzippedSubDir, string configFilename, string zipExt, string configExt)
        {
            mAppDataPath = appDataPath;
            mAppDataUnzippedSubDir = appDataUnzippedSubDir;
            mZipExt = zipExt;
            mConfigExt = configExt;
            mConfigFilename = configFilename;

            Configuration = new CONFIG();
            Attachments = new SettingsListObservable<FileAttachment>();
            IsCleanupResponsible = false;
        }

        public virtual void Dispose()
        {
            // Reset runs first so that the lock is released and any owned directory is deleted
            // before the lock object is disposed.
            Reset();            
            mSync.Dispose();
        }

        #endregion Methods (Pure)
        #region Loading

       

        /// <summary>
        /// Returns to an unloaded state: no configuration, no save location and no lock. Existing
        /// attachment lists are cleared in place rather than replaced, so anyone holding a
        /// reference to them sees them emptied.
        /// </summary>
        public virtual void Reset()
        {           
            mSync.Unlock();
            Configuration = null;
            if (mAttachments != null)
            {
                mAttachments.Clear();
            }
            else
            {
                Attachments = new SettingsListObservable<FileAttachment>();
            }
            if (mAttachmentsAudio != null)
            {
                mAttachmentsAudio.Clear();
            }
            if (mAttachmentsImages != null)
            {
                mAttachmentsImages.Clear();
            }
            SaveLocation = null;
            LastSaveTime = DateTime.MinValue;

            // Delete the Unzipped directory associated with THIS program instance
            if (UnzippedPath != null && IsCleanupResponsible)
            {
                xsTryDeleteUnzipped(UnzippedPath);
                UnzippedPath = null;
            }
            IsCleanupResponsible = false;
        }

        /// <summary>
        /// Ordering matters: the directory must exist before the lock file can be created inside
        /// it, and the lock must be held before UpdateUnzippedXML will write the new config, which
        /// carries fresh IDs from CreateAllNewIDs.
        /// </summary>
        public virtual void New()
        {
            Reset();
            
            xGenerateNewUnzippedPath();

            try
            {
                Directory.CreateDirectory(UnzippedPath);
                xLock();

                Configuration = new CONFIG();
                Configuration.CreateAllNewIDs();

                UpdateUnzippedXML();

                IsCleanupResponsible = true;
            }
            catch
            {
                Reset();
                throw;
            }
        }

        /// <summary>
        /// Chooses the loader by extension. If it throws and autoConvert is set, the first
        /// SettingsConvert implementor whose attribute lists the path's extension and targets
        /// exactly this runtime type converts the file into this instance and returns. Otherwise
        /// the original exception is rethrown, and by then the failed loader has already reset the
        /// instance.
        /// </summary>
        public virtual void Load(string path, bool ignoreAttachments, bool autoConvert, ProgressEvent onProgress)
        {   
            try
            {
                if (path.EndsWithI(mConfigExt))
                {
                    LoadConfig(path);
                }
                else
                {
                    LoadZip(path, ignoreAttachments, onProgress);
                }
            }
            catch
            {
                if (autoConvert)
                {
                    Type zipType = GetType();
                    string ext = Path.GetExtension(path);

                    foreach (Type t in Reflection.ImplementorsOf(typeof(SettingsConvert)))
                    {
                        var attr = t.GetCustomAttributes(typeof(SettingsConvertAttribute), false).FirstOrDefault() as SettingsConvertAttribute;

                        // The destination type must equal GetType() exactly, so converters
                        // declared for a base class are skipped.
                        if (attr == null || attr.Extensions == null || attr.DestinationSettingsType != zipType)
                        {
                            continue;
                        }

                        string[] exts = attr.Extensions;
                        // Example: for "notes.old", every entry in the converter's Extensions list
                        // is compared with ".old" using sIsSameExtension, and any single match
                        // selects the converter.
                        if (exts.Any(r => ext.sIsSameExtension(r)))
                        {
                            SettingsConvert convertor = Reflection.CreateObject<SettingsConvert>(t);
                            // When CreateObject yields null, the search moves on to the next
                            // implementor, and the exception is rethrown only after all of them
                            // fail to match.
                            if (convertor != null)
                            {
                                convertor.Convert(path, this);
                                return;
                            }
                        }
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// The config file stays where it is and a copy is written into the scratch directory by
        /// UpdateUnzippedXML. SaveLocation keeps the original path, so a later Save to it copies
        /// the config back, and no attachments are loaded in this mode.
        /// </summary>
        public virtual void LoadConfig(string path)
        {
            Reset();

            // Generate new unzipped directory
            xGenerateNewUnzippedPath();

            path = Path.GetFullPath(path);

            try
            {
                Directory.CreateDirectory(UnzippedPath);
                xLock();

                // Load configuration file
                Configuration = xLoadConfig(path, UnzippedPath);
                // Save XML files as a backup to the unzipped folder
                UpdateUnzippedXML();

                SaveLocation = path;
                IsCleanupResponsible = true;

                xPostLoadProcessing();
            }
            catch
            {
                Reset();
                throw;
            }
        }

        public virtual void LoadZip(string path, bool ignoreAttachments, ProgressEvent onProgress)
        {
            Reset();

            // Generate new unzipped directory
            xGenerateNewUnzippedPath();

            try
            {
                // Unzip to unzip directory
                Directory.CreateDirectory(UnzippedPath);
                xLock();

                ZipFile zip = new ZipFile(path);
                // Flattening extracts every entry directly into the scratch directory, which fits
                // xLoadUnzipped and xsTryDeleteUnzipped handling top-level files only.
                zip.FlattenFoldersOnExtract = true;

                using (zip.sUsing())
                {
                    xInitOpenProgress(zip, onProgress);

                    // Ownership is claimed before extraction starts, so if extraction throws, the
                    // Reset in the catch block deletes the partly filled directory.
                    SaveLocation = path;
                    IsCleanupResponsible = true;

                    if (ignoreAttachments)
                    {
                        // Ignore attachments
                        zip.ExtractSelectedEntries(mConfigFilename, string.Empty, UnzippedPath);
                    }
                    else
                    {
                        // Unzip directory using "overwrite" to keep all new changes
                        zip.ExtractAll(UnzippedPath, ExtractExistingFileAction.OverwriteSilently);
                    }    
                }

                xLoadUnzipped();
                xPostLoadProcessing();
            }
            catch
            {
                Reset();
                throw;
            }
        }

        /// <summary>
        /// Reuses an existing scratch directory without taking ownership, so a failed attach
        /// releases the lock but never deletes the directory.
        /// </summary>
        public virtual void AttachUnzipped(string path)
        {
            Reset();

            UnzippedPath = Path.GetFullPath(path);

            try
            {            
                xLock();
                xLoadUnzipped();
            }
            catch
            {
                Reset();
                throw;
            }
        }

        /// <summary>
        /// Best-effort removal: only top-level files are deleted, one at a time, and the
        /// non-recursive Directory.Delete fails, silently, if a subdirectory or an undeletable file
        /// remains.
        /// </summary>
        private static void xsTryDeleteUnzipped(string path)
        {
            try
            {
                // Delete files first -- recursively deleting the directory seems to cause access violation
                foreach (FileInfo fi in new DirectoryInfo(path).GetFiles())
                {
                    try
                    {
                        fi.Delete();
                    }
                    catch
                    {
                    }
                }

                Directory.Delete(path); 
            }
            catch
            {
            }
        }

        private void xLock()
        {
            
            // Every path that opens a document passes through here, so the sync file is always a
            // direct child of the current UnzippedPath.
            mSync.Lock(Path.Combine(UnzippedPath, FILENAME_SYNC));
        }

        private void xLoadUnzipped()
        {
            // Load configuration file
            string xmlPath = Path.Combine(UnzippedPath, mConfigFilename);
            // LastSaveTime comes from the config file's own write time, so it reflects the moment
            // the document was last written, not the moment it was loaded.
            Configuration = xLoadConfig(xmlPath, UnzippedPath);
            LastSaveTime = File.GetLastWriteTimeUtc(xmlPath);

            // Attachments
            foreach (FileInfo fi in new DirectoryInfo(UnzippedPath).GetFiles())
            {
                // Only the config extension and the sync file are excluded; any other top-level
                // file, including one left by another process, is listed as an attachment without
                // being copied.
                if (!fi.Extension.EndsWithI(mConfigExt) && !fi.Name.EndsWithI(FILENAME_SYNC))
                {
                    AddAttachment(new FileAttachment() { Filename = fi.Name, SizeBytes = fi.Length });
                }
            }
        }

        private void xGenerateNewUnzippedPath()
        {
            // The GUID keeps each instance's directory unique; FindOtherUnsaved later treats every
            // sibling directory as a possible leftover document.
            UnzippedPath = Path.GetFullPath(Path.Combine(mAppDataPath, mAppDataUnzippedSubDir, Guid.NewGuid().ToString()));
        }

        #endregion Loading
        #region Saving

        public virtual void Save()
        {
            // Saves back to SaveLocation, which LoadConfig, LoadZip and each earlier save set.
            Save(SaveLocation, null);
        }
        public virtual void Save(ProgressEvent onProgress)
        {
            Save(SaveLocation, onProgress);
        }

        public override void Save(string path)
        {
            Save(path, null);
        }
        /// <summary>
        /// The target's extension decides the format: a path ending in the config extension gets
        /// only the config, and any other path becomes a zip containing the config and all
        /// attachments.
        /// </summary>
        public virtual void Save(string path, ProgressEvent onProgress)
        {
            if (path.EndsWithI(mConfigExt))
            {
                SaveConfig(path);
                return;
            }

            SaveZip(path, onProgress);
        }

        public virtual void SaveConfig(string path)
        {
            // Attachments are not written anywhere in this mode; only the config is copied out.
            if (path == null || Configuration == null || !mSync.IsLocked)
            {
                throw new Exception("Invalid settings.");
            }

            path = Path.GetFullPath(path);

            // Pre-save processing
            xPreSave(path, false);

            // The config is written into the scratch directory first and then copied over the
            // target, so the scratch copy always matches the saved file.
            string xmlPath = Path.Combine(UnzippedPath, mConfigFilename);
 
            // Save temporary XML files
            Configuration.Save(xmlPath);
            
            File.Copy(xmlPath, path, true);

            SaveLocation = path;
            LastSaveTime = DateTime.UtcNow;
        }

        public virtual void SaveZip(string path, ProgressEvent onProgress)
        {
            // Each attachment must still exist as a file in the scratch directory, because its
            // archive entry is read from there.
            if (path == null || Configuration == null || UnzippedPath == null || Attachments == null || !mSync.IsLocked)
            {
                throw new Exception("Invalid settings.");
            }

            path = Path.GetFullPath(path);
            // Normalising the scratch path keeps the Path.Combine results below absolute,
            // independent of the current directory.
            UnzippedPath = Path.GetFullPath(UnzippedPath);
            
            // Pre-save processing
            xPreSave(path, true);

            // Save to unzip directory
            string xmlPath = Path.Combine(UnzippedPath, mConfigFilename);

            Configuration.Save(xmlPath);

            Files.sSafeSaveAction(path, () =>
                {
                    ZipFile zip = new ZipFile(path);
                    using (zip.sUsing())
                    {
                        // Add config file before all other files. This is so we can read the XML file very quickly without decompressing the rest of the file
                        zip.AddFile(xmlPath, string.Empty);

                        // Attachments
                        foreach (FileAttachment a in Attachments.Where(r => !r.Filename.EqualsI(mConfigFilename) && !r.Filename.EqualsI(FILENAME_SYNC)))
                        {
                            zip.AddFile(Path.Combine(UnzippedPath, a.Filename), string.Empty);
                        }

                        // Add progress monitoring
                        xInitSaveProgress(zip, onProgress);

                        zip.Save();
                    }
                });

            SaveLocation = path;
            LastSaveTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Refreshes the config copy in the scratch directory without touching SaveLocation, yet
        /// still stamps LastSaveTime.
        /// </summary>
        public virtual void UpdateUnzippedXML()
        {
            // Overwrite XML files in unzip directory
            if (Configuration == null || UnzippedPath == null || !mSync.IsLocked)
            {
                throw new Exception("Invalid settings.");
            }

            UnzippedPath = Path.GetFullPath(UnzippedPath);

            string xmlPath = Path.Combine(UnzippedPath, mConfigFilename);
            Configuration.Save(xmlPath);
            LastSaveTime = DateTime.UtcNow;
        }

        #endregion Saving
        #region Attachments

        public virtual FileAttachment AddAttachment(string path)
        {
            return AddAttachment(new FileInfo(path));
        }

        /// <summary>
        /// Copies a file into the scratch directory under a name no current attachment uses.
        /// Example: if "photo.jpg" is taken, the names "photo_2.jpg", "photo_3.jpg" and so on are
        /// tried, case-insensitively, always built from the original name, until one is free.
        /// </summary>
        public virtual FileAttachment AddAttachment(FileInfo fi)
        {
            FileAttachment attachment = new FileAttachment()
            {
                Filename = fi.Name,
                SizeBytes = fi.Length,
            };

            // If the attachment already exists, then generate a new name for it

            int i = 2;
            while (Attachments.Any(r => r.Filename.EqualsI(attachment.Filename)))
            {
                attachment.Filename = Path.GetFileNameWithoutExtension(fi.Name) + "_" + i + fi.Extension;
                i++;
            }
            
            // Copy the file to the unzipped folder

            string nfi = GetFullPath(attachment);

            // When the source already is the target file in the scratch directory, the copy is
            // skipped, since copying a file onto itself would fail.
            if (!string.Equals(nfi, fi.FullName, StringComparison.InvariantCultureIgnoreCase))
            {
                File.Copy(fi.FullName, nfi, true);
            }

            AddAttachment(attachment);

            return attachment;
        }

        public virtual void AddAttachment(FileAttachment attachment)
        {
            if (Attachments == null)
            {
                // With no master list the setter creates one and nulls the subsets, so the new
                // item appears in them when they are next built lazily.
                Attachments = new [] { attachment };
            }
            else
            {
                mAttachments.Add(attachment);
            }

            // The subsets are only appended to once they have been built; unbuilt subsets pick the
            // item up when first read.
            if (this.mAttachmentsImages != null && attachment.IsImage)
            {
                mAttachmentsImages.Add(attachment);
            }

            if (this.mAttachmentsAudio != null && attachment.IsAudio)
            {
                mAttachmentsAudio.Add(attachment);
            }
        }

        public virtual void RemoveAttachment(FileAttachment attachment)
        {
            // The file is deleted before the lists are touched, so if the deletion throws, the
            // attachment stays listed.
            File.Delete(GetFullPath(attachment));

            if (mAttachments != null)
            {
                mAttachments.Remove(attachment);
            }

            if (mAttachmentsAudio != null)
            {
                mAttachmentsAudio.Remove(attachment);
            }

            if (mAttachmentsImages != null)
            {
                mAttachmentsImages.Remove(attachment);
            }
        }

        public virtual string GetFullPath(FileAttachment attachment)
        {
            return GetFullPath(attachment.Filename);
        }

        public virtual string GetFullPath(string path)
        {
            // Attachment names are relative to the scratch directory; a rooted name is returned
            // unchanged by Path.Combine.
            return Path.Combine(UnzippedPath, path);
        }

        public virtual IEnumerable<FileAttachment> FindAttachmentsByExt(IEnumerable<string> exts)
        {
            // The query is deferred: it is evaluated against the current master list each time it
            // is enumerated, and comparisons ignore case.
            return Attachments.Where(a => exts.Any(e => a.Extension.EqualsI(e)));
        }

        public virtual IEnumerable<FileAttachment> FindAttachmentsImages()
        {
            return FindAttachmentsByExt(Files.IMAGE_EXTENSIONS);
        }
        public virtual IEnumerable<FileAttachment> FindAttachmentsAudio()
        {
            return FindAttachmentsByExt(Files.AUDIO_EXTENSIONS);
        }

        public virtual FileAttachment FindAttachment(string filename)
        {
            // Returns the first attachment whose name matches case-insensitively, or null when
            // none does.
            return Attachments.FirstOrDefault(r => r.Filename.EqualsI(filename));
        }  

        #endregion Attachments
        #region Settings Tree

        public virtual void BuildParentTreeAttachmentsOnly()
        {
            foreach (FileAttachment fa in Attachments)
            {
                // Links only the attachments to this parent, without walking the configuration.
                fa.SetSettingsParent(this);
            }
        }

        #endregion Settings Tree
        #region Other Unsaved

        /// <summary>
        /// Opens each sibling scratch directory except this instance's own in a fresh instance from
        /// xNew. A lock failure means another instance holds the directory, so it is skipped; any
        /// other failure marks it unreadable and deletes it. An error while listing the parent
        /// directory ends the scan with whatever was already collected. The returned instances keep
        /// their locks until they are reset or disposed.
        /// </summary>
        public virtual IEnumerable<ISettingsZip> FindOtherUnsaved()
        {
            List<ISettingsZip> unsaved = new List<ISettingsZip>();

            try
            {
                string dataDirPath = Path.Combine(mAppDataPath, mAppDataUnzippedSubDir);

                foreach (DirectoryInfo di in new DirectoryInfo(dataDirPath).GetDirectories())
                {
                    if (!di.FullName.EqualsI(UnzippedPath))
                    {
                        SettingsZip<CONFIG> zip = null;
                        try
                        {
                            zip = xNew() as SettingsZip<CONFIG>;
                            zip.AttachUnzipped(di.FullName);

                            unsaved.Add(zip);                               
                        }
                        catch (LockFile.Exception_LockFailed)
                        {
                            // ignore
                            if (zip != null)
                            {
                                zip.Reset();
                                zip = null;
                            }
                        }
                        catch (Exception)
                        {
                            // Settings are invalid. Delete the directory
                            if (zip != null)
                            {
                                zip.Reset();
                                zip = null;
                            }
                            SettingsZip<CONFIG>.xsTryDeleteUnzipped(di.FullName);
                        }
                    }
                }
            }
            catch
            {
            }

            return unsaved;
        }

        #endregion Other Unsaved
        #region Private/Protected

        /// <summary>
        /// Shared by the init methods and the two progress handlers; they are reset at the start of
        /// each operation, so one instance tracks one load or save at a time.
        /// </summary>
        private double mTempTotalSize;
        private long mTempEntryExtractedSize;
        private long mTempExtractedSize;
        private ProgressEvent mTempOnProgress;
        private bool mTempSaveComplete;

        private void xInitOpenProgress(ZipFile zip, ProgressEvent onProgress)
        {
            mTempOnProgress = onProgress;
            if (mTempOnProgress != null)
            {
                zip.ExtractProgress += zip_ExtractProgress;

                mTempExtractedSize = 0;
                mTempEntryExtractedSize = 0;
                // Uncompressed size of all entries, the denominator for extraction progress.
                mTempTotalSize = zip.CalculateTotalExtractedSize();                
            }
        }  
        
        private void xInitSaveProgress(ZipFile zip, ProgressEvent onProgress)
        {
            mTempOnProgress = onProgress;
            if (mTempOnProgress != null)
            {
                zip.SaveProgress += zip_SaveProgress;

                mTempSaveComplete = false;
                mTempExtractedSize = 0;
                mTempEntryExtractedSize = 0;
                // Saving uses the size of every file under the scratch directory, including the
                // lock file, as its denominator.
                mTempTotalSize = new DirectoryInfo(UnzippedPath).GetFiles("*.*", SearchOption.AllDirectories).Sum(r => r.Length);
            }
        }

        /// <summary>
        /// Progress is the bytes of finished entries plus the bytes read so far of the current one.
        /// Example: entries of 300 and 700 bytes give a total of 1000, and 350 bytes into the
        /// second entry the callback receives (300+350)/1000 = 0.65.
        /// </summary>
        void zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            try
            {
                if (mTempOnProgress == null || mTempSaveComplete)
                {
                    return;
                }

                if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                {
                    // Max keeps the per-entry count from moving backwards when read events arrive
                    // with a smaller figure.
                    mTempEntryExtractedSize = Math.Max(e.BytesTransferred, mTempEntryExtractedSize);
                }
                else if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                {
                    mTempExtractedSize += mTempEntryExtractedSize;
                    mTempEntryExtractedSize = 0;
                }
                else if (e.EventType == ZipProgressEventType.Saving_AfterSaveTempArchive)
                {
                    // Events that arrive after the temporary archive is written are ignored, so no
                    // further progress is reported once this flag is set.
                    mTempSaveComplete = true;
                    return;
                }
                else
                {
                    return;
                }

                ZipFile zip = sender as ZipFile;
                if (zip == null)
                {
                    return;
                }

                double percent = (mTempExtractedSize + mTempEntryExtractedSize) / mTempTotalSize;
                mTempOnProgress(this, percent);
            }
            catch
            {
                // Any exception from the callback sets Cancel so the zip library stops the save,
                // then propagates to the caller.
                e.Cancel = true;
                throw;
            }
        }

        void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            try
            {
                if (mTempOnProgress == null)
                {
                    return;
                }

                if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
                {
                    // Extraction events report the running byte count of the current entry, so the
                    // value is assigned rather than accumulated.
                    mTempEntryExtractedSize = e.BytesTransferred;
                }
                else if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                {
                    mTempExtractedSize += mTempEntryExtractedSize;
                    mTempEntryExtractedSize = 0;
                }
                else
                {
                    return;
                }

                ZipFile zip = sender as ZipFile;
                if (zip == null)
                {
                    return;
                }

                double percent = (mTempExtractedSize + mTempEntryExtractedSize) / mTempTotalSize;
                mTempOnProgress(this, percent);
            }
            catch
            {
                // Cancels extraction when the progress callback throws, then rethrows the same
                // exception.
                e.Cancel = true;
                throw;
            }
        }

        #endregion Private/Protected
        #region Overrides

        /// <summary>
        /// The copy shares the source's scratch directory path but takes neither its lock nor
        /// cleanup responsibility, so it cannot save until it locks a directory of its own, and
        /// resetting it never deletes the source's directory.
        /// </summary>
        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);

            SettingsZip<CONFIG> zip = obj as SettingsZip<CONFIG>;
            if (zip == null)
            {
                throw new InvalidCastException();
            }

            IsCleanupResponsible = false;
            mSync.Unlock();
            Configuration = Settings.sSafeCopy<CONFIG>(zip.Configuration);
            Attachments = Settings.sSafeCopy<FileAttachment>(zip.mAttachments);
            UnzippedPath = zip.UnzippedPath;
            SaveLocation = zip.SaveLocation;
            LastSaveTime = zip.LastSaveTime;
        }

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
            {
                return xRetNotEqual();
            }
            SettingsZip<CONFIG> zip = obj as SettingsZip<CONFIG>;
            if (zip == null)
            {
                return xRetNotEqual();
            }
            // LastSaveTime, IsLoading and IsCleanupResponsible do not take part in equality.
            return (object.Equals(Configuration, zip.Configuration)
                         && Collections.AllEquals(Attachments, zip.Attachments)
                         && object.Equals(UnzippedPath, zip.UnzippedPath)
                         && object.Equals(SaveLocation, zip.SaveLocation)
                         ) || xRetNotEqual();
        }

        protected override int xHashCode()
        {
            int h = base.xHashCode();
            // Folds in the same four values that xEquals compares, so equal instances hash alike.
            h ^= Settings.sSafeHash(Configuration);
            h ^= Collections.GetHashCode(Attachments);
            h ^= Settings.sSafeHash(UnzippedPath);
            h ^= Settings.sSafeHash(SaveLocation);
            return h;
        }

        /// <summary>
        /// Yields the base sub-settings, then the configuration when present, then each attachment.
        /// </summary>
        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (ISettings s in base.xEnumerateSubSettings())
            {
                yield return s;
            }
            if (Configuration != null)
            {
                yield return Configuration;
            }
            foreach (ISettings s in Settings.sSafeEnumerate(Attachments))
            {
                yield return s;
            }
        }

        #endregion Overrides
    }
}
