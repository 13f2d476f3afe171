using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Xml.Serialization;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    #region UI map interfaces

    public interface ISettingsUIMapLabelled
    {
        string Label { get; }
        bool NeedsLabel { get; }
    }

    public interface ISettingsUIMapFramepartSingle
    {
        SettingsUIMap.Element Child { get; }
    }

    public interface ISettingsUIMapFramepartMulti
    {
        List<SettingsUIMap.Element> Children { get; }
    }

    #endregion

    #region Interfaces

    /// <summary>
    /// Cancel may be called from a thread other than the one doing the work.
    /// </summary>
    public interface IAmCancellable
    {
        /// <summary>
        /// Must be Thread-Safe
        /// </summary>
        void Cancel();
    }

    public interface IDebugLog
    {
        void PrintDebugLine(string line);
    }

    public interface IDisplayPopupMessages
    {
        void PopupMessage(string message, string caption);
    }

    public interface IDisplayStageMessages
    {
        void NewStage(string stage);
        void UpdateStage(string stage);
    }

    public interface IHandleLogFiles
    {
        void WriteLogEvent(string format, params object[] args);
    }

    public interface IThreadSafe
    {
    }

    public class Feature<T>
    {
    }

    public interface IHaveExtraFeatures<T>
    {
        List<Feature<T>> Features();
    }

    public interface IPostLoadProcessing
    {
        void PostLoadProcessing();
    }

    /// <summary>
    /// Settings object tree that can be copied, compared, hashed, serialized and observed for
    /// changes.
    /// </summary>
    public interface ISettings : ICloneable, 
        IViewModel, 
        INotifyPropertyChanged,
        IPostLoadProcessing
    {
        /// <summary>
        /// Calls this.xCopyFrom.
        /// </summary>
        /// <param name="obj"></param>
        void CopyFrom(object obj);

        [XmlIgnore]
        ISettings SettingsParent { get; }

        /// <summary>
        /// Used by the ID helpers to reach child settings; what they reach depends on how deep this
        /// goes.
        /// </summary>
        IEnumerable<ISettings> GetAllSubSettings();

        /// <summary>
        /// Calls xPostLoadProcessing on this object (only).
        /// </summary>
        void PostLoadProcessingSelfOnly();

        [XmlIgnore]
        bool SettingsIsHashCodeObjectRef { get; }

        /// <summary>
        /// When enabled, the hash code follows the object reference rather than the data, which
        /// allows keying on objects whose data changes.
        /// </summary>
        void SetObjectRefHashCode(bool enabled);

        /// <summary>
        /// This populates the parent data member.
        /// </summary>
        void BuildParentTree();

        void Save(string path);

        byte[] SerializeToBinary();

        /// <summary>
        /// Useful function if objects cannot be deleted
        /// (because the event was subscribed by an 'object',
        /// then the object 'leaked').
        /// 
        /// Goes into debugger at the end
        /// 
        /// Prints out names of objects to debug console.
        /// </summary>
        void DEBUGPrintDelegateLeaks();
    }

    /// <summary>
    /// For use with a quick generic function for copying lists back and forth.
    /// </summary>
    public interface ISettingsCollection
    {
        #region Functions

        // CopyFrom, should call .CopyFrom on individual ISettings
        // and properly replicate on all sizes

        /// <summary>
        /// Copies data in obj to this object. Should call .CopyFrom in most cases, especially
        /// for ISettings type objects as calling the constructor will produce an error.
        /// </summary>
        /// <param name="obj"></param>
        void CopyFrom(object obj);

        // Clone, should call clone on individual ISettings
        // and properly replicate on all sizes

        /// <summary>
        /// Should call .Clone on all ISettings.
        /// </summary>
        /// <returns></returns>
        object Clone();

        // New, just call the constructor

        /// <summary>
        /// Calls the constructor: or, msgbox("not implemented")
        /// </summary>
        /// <returns></returns>
        object New();

        // AllEquals, should call .Equals on ISettings and expect all size to match

        /// <summary>
        /// Calls .Equals on all values: if 1 fails, returns false. returns true at
        /// the end so sizes must match.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool AllEquals(ISettingsCollection obj);

        // GetAllHashCodes, should provide a reorder-independent combination of .GetHashCode
        // for all values

        int GetAllHashCodes();

        // GetSubSettings, returns all ISettings data members, should call xPostLoadProcessingSelfOnly
        // on the returned values

        IEnumerable<ISettings> GetSubSettings();

        #endregion
    }

    /// <summary>
    /// Note requirement to call EnsureIDIsValid in overloaded cloning, equaling, and hashing
    /// methods.
    /// </summary>
    public interface ISettingsIdentifiable : ISettings, ICloneable, IViewModel, INotifyPropertyChanged, IPostLoadProcessing
    {
        /// <summary>
        /// Read-only here; CreateNewID and CreateNewChildID are the ways to set it through this
        /// interface.
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Sets the ID to a new 128-bit universal
        /// identifier.
        /// </summary>
        void CreateNewID();

        /// <summary>
        /// ensures an id for this item and
        /// for children missing one
        /// </summary>
        void CreateAllMissingIDs();

        /// <summary>
        /// reassigns ids for self and all children
        /// </summary>
        void CreateAllNewIDs();

        /// <summary>
        /// ensures given parent has valid ID
        /// sets own ID to be parent + "_" + sub
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="sub"></param>
        void CreateNewChildID(ISettingsIdentifiable parent, string sub);

        bool IsSameID(ISettingsIdentifiable rhs);

        bool IsSameID(string id);

        bool IsIDValid { get; }

        /// <summary>
        /// Throws Exception_InvalidID when IsIDValid is false.
        /// </summary>
        void EnsureIDIsValid();
    }

    public interface ISettingsUIMap : ISettings, ICloneable, IViewModel, INotifyPropertyChanged,
        IPostLoadProcessing
    {
        /// <summary>
        /// Adds the UI elements for data under map; parentPropPath is the property path of the
        /// parent.
        /// </summary>
        void GenerateUIMap(object data, string parentPropPath, ISettingsUIMapFramepartMulti map);
    }

    #region ISettingsZip

    public interface ISettingsZip
    {
        #region Attributes

        string AppDataPath { get; }
                
        string SaveLocation { get; set; }
        
        string UnzippedPath { get; set; }

        /// <summary>
        /// Says whether this instance should delete UnzippedPath when it is disposed.
        /// </summary>
        bool IsCleanupResponsible { get; set; }

        DateTime LastSaveTime { get; set; }

        string DisplayTitle { get; }

        #endregion

        #region Interface

        void Dispose();
        void AttachUnzipped(string path);
        string GetFullPath(string path);
        void Load(string path, bool ignoreAttachments, bool autoConvert, SettingsZipBase.ProgressEvent onProgress);
        void LoadConfig(string path);
        void LoadZip(string path, bool ignoreAttachments, SettingsZipBase.ProgressEvent onProgress);
        void New();
        void Reset();
        void Save();
        void Save(SettingsZipBase.ProgressEvent onProgress);
        void Save(string path, SettingsZipBase.ProgressEvent onProgress);
        void SaveConfig(string path);
        void SaveZip(string path, SettingsZipBase.ProgressEvent onProgress);
        void UpdateUnzippedXML();
        IEnumerable<ISettingsZip> FindOtherUnsaved();

        SettingsZipBase.FileAttachment AddAttachment(string path);
        SettingsZipBase.FileAttachment AddAttachment(System.IO.FileInfo fi);
        void AddAttachment(SettingsZipBase.FileAttachment attachment);
        void RemoveAttachment(SettingsZipBase.FileAttachment attachment);

        #endregion
    }

    #endregion

    public interface IShowProgressBars
    {
        void AddProgressBar(int steps);
        void ProgressMade(int step);
        void ProgressTick();
    }

    /// <summary>
    /// Change notification that tracks its listeners, so leaked subscriptions can be counted and
    /// printed.
    /// </summary>
    public interface IViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Interface

        /// <summary>
        /// Subscribes to the PropertyChanged event.
        /// </summary>
        /// <param name="listener">Responsible for not losing references
        ///     to this object when complete. If <see cref="UnsubscribePropertyChanged"/>
        ///     is not called when the listener is no longer needed, this object
        ///     will be leaked and the program may experience undefined behavior.</param>
        /// <param name="callback">Function to call when the data in this object
        ///     has been changed.</param>
        void SubscribePropertyChanged(object listener, System.ComponentModel.PropertyChangedEventHandler callback);

        /// <summary>
        /// Unsubscribes from the PropertyChanged event.
        /// </summary>
        /// <param name="listener">The same object as passed in to SubscribePropertyChanged</param>
        /// <param name="callback">The same method as passed in to SubscribePropertyChanged</param>
        void UnsubscribePropertyChanged(object listener, System.ComponentModel.PropertyChangedEventHandler callback);

        #endregion

        #region Attributes

        /// <summary>
        /// Real and recorded counts that differ point to a subscription made outside
        /// SubscribePropertyChanged or one never removed.
        /// </summary>
        [XmlIgnore]
        int SettingsPropChangedRealListenCount { get; }

        [XmlIgnore]
        int SettingsPropChangedRecordedListenCount { get; }

        [XmlIgnore]
        object[] SettingsPropChangedRecordedListeners { get; }

        void DEBUGPrintDelegateLeak();

        #endregion
    }

    public interface IWriteLogFiles
    {
        string LogFileName();
    }

    /// <summary>
    /// Services given to device tools: the serial port, the database, progress, user messages and
    /// settings.
    /// </summary>
    public interface InterfaceProvider
    {
        string SerialPort { get; }

        /// <summary>
        /// Expected to be checked before SerialPort is used.
        /// </summary>
        bool ValidateComPort();
        
        IDbConnection Database { get; }
        ProgressReporter GetProgressReporter();
        void UserMessage(string msg, string caption);
        UserSettings Settings { get; }             
      
    }

    #endregion
}
