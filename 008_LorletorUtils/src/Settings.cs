/*
 * Provides the base for settings objects that are stored as XML, copied deeply, compared by value
 * and arranged into a tree of nested settings. Static helpers read a file or byte array through
 * XmlSerializer and then call PostLoadProcessing, which links each child to its parent before
 * running each node's post-load hook. Saving writes the object's runtime type back through
 * XmlSerializer. Subclasses supply behaviour by overriding the x-prefixed hooks and calling the
 * base first, as SettingsHost does, so copying, equality, hashing and child enumeration add up
 * along the inheritance chain. The sSafeCopy family turns null into null and anything else into a
 * fresh copy, for use inside xCopyFrom.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public abstract class Settings : ViewModel, ISettings, ICloneable, IPostLoadProcessing
    {
        /// <summary>
        /// Set by BuildParentTree on each child, and null for a root or for an object that has not
        /// been through post-load processing. XmlIgnore keeps this back reference out of the XML,
        /// so the serialized graph does not loop back to the parent.
        /// </summary>
        [XmlIgnore]
        public ISettings SettingsParent { get; protected set; }
        /// <summary>
        /// When true, GetHashCode uses the base class hash instead of the value-based xHashCode. It
        /// is changed only through SetObjectRefHashCode and is not serialized.
        /// </summary>
        [XmlIgnore]
        public bool SettingsIsHashCodeObjectRef { get; private set; }

        public static T sLoad<T>(string path)
            where T : class, ISettings
        {
            return sLoad(typeof(T), path) as T;
        }
        public static ISettings sLoad(Type type, string path)
        {
            // A missing file is reported before any stream is opened.
            if (!File.Exists(path))
                throw new FileNotFoundException();

            using (FileStream reader = File.OpenRead(path))
            {
                var serializer = new XmlSerializer(type);
                ISettings ret = null;
                try
                {
                    ret = serializer.Deserialize(reader) as ISettings;
                }
                catch (Exception ex)
                {
                    // Errors from Deserialize are rethrown with a resource-formatted message that
                    // embeds the original message, and the original is kept as InnerException.
                    throw new Exception(string.Format(
                        Resources.UnsupportedXMLFileFormatText,
                        ex.Message), ex);
                }
                // XmlSerializer only fills properties, so parent links and each node's
                // xPostLoadProcessing are set up here, after the whole tree exists.
                ret.PostLoadProcessing();
                return ret;
            }
        }
        public static void sSave(string path, ISettings settings)
        {
            // GetFullPath resolves a relative path against the current directory, so even a bare
            // name like settings.xml gives a real folder to create.
            var dirPath = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // The write is handed to Files.sSafeSaveAction as a callback. FileMode.Create
            // truncates any existing file at path.
            Files.sSafeSaveAction(path, () =>
                {
                    using (var writer = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        // The runtime type is used rather than ISettings, so the derived class's
                        // properties are written and the root element matches what sLoad expects
                        // for that type.
                        var serializer = new XmlSerializer(settings.GetType());
                        serializer.Serialize(writer, settings);
                    }
                });
        }

        /// <summary>
        /// Each overload below returns null for null input and otherwise a new object, so
        /// subclasses can copy members in xCopyFrom without null checks.
        /// </summary>
        public static T? sSafeCopy<T>(T? rhs)
            where T : struct
        {
            if (!rhs.HasValue)
                return null;
            // For a value type, Value yields a copy, so the result shares nothing with rhs.
            return new T?(rhs.Value);
        }
        public static T sSafeCopy<T>(T rhs)
            where T : class, ISettings
        {
            if (rhs == null)
                return null;
            // Clone builds a fresh instance through xNew and fills it through CopyFrom, so nested
            // settings are copied as far as each xCopyFrom goes.
            return rhs.Clone() as T;
        }
        public static SettingsList<T> sSafeCopy<T>(SettingsList<T> rhs)
            where T : class, ISettings
        {
            if (rhs == null)
                return null;
            // The collection types are copied by creating an empty instance and calling its
            // CopyFrom. How deeply the elements are copied is left to that CopyFrom.
            var ret = new SettingsList<T>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsStructList<T> sSafeCopy<T>(SettingsStructList<T> rhs)
        {
            if (rhs == null)
                return null;
            var ret = new SettingsStructList<T>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsStructListObservable<T> sSafeCopy<T>(SettingsStructListObservable<T> rhs)
        {
            if (rhs == null)
                return null;
            var ret = new SettingsStructListObservable<T>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsListObservable<T> sSafeCopy<T>(SettingsListObservable<T> rhs)
            where T : class, ISettings
        {
            if (rhs == null)
                return null;
            var ret = new SettingsListObservable<T>();
            ret.CopyFrom(rhs);
            return ret;
        }
        /// <summary>
        /// These are named sSafeCopyDictionary rather than sSafeCopy. The four variants differ in
        /// whether the keys, the values, both or neither are constrained to ISettings.
        /// </summary>
        public static SettingsDictionary<T1, T2> sSafeCopyDictionary<T1, T2>(SettingsDictionary<T1, T2> rhs)
        {
            if (rhs == null)
                return null;
            var ret = new SettingsDictionary<T1, T2>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsDictionaryKey<T1, T2> sSafeCopyDictionary<T1, T2>(SettingsDictionaryKey<T1, T2> rhs)
            where T1 : class, ISettings
        {
            if (rhs == null)
                return null;
            var ret = new SettingsDictionaryKey<T1, T2>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsDictionaryValue<T1, T2> sSafeCopyDictionary<T1, T2>(SettingsDictionaryValue<T1, T2> rhs)
            where T2 : class, ISettings
        {
            if (rhs == null)
                return null;
            var ret = new SettingsDictionaryValue<T1, T2>();
            ret.CopyFrom(rhs);
            return ret;
        }
        public static SettingsDictionaryBoth<T1, T2> sSafeCopyDictionary<T1, T2>(SettingsDictionaryBoth<T1, T2> rhs)
            where T1 : class, ISettings
            where T2 : class, ISettings
        {
            if (rhs == null)
                return null;
            var ret = new SettingsDictionaryBoth<T1, T2>();
            ret.CopyFrom(rhs);
            return ret;
        }

        /// <summary>
        /// Null contributes 0, so XOR-combining an absent member leaves a hash unchanged.
        /// </summary>
        public static int sSafeHash(object rhs)
        {
            if (rhs == null)
                return 0;
            return rhs.GetHashCode();
        }

        /// <summary>
        /// Null becomes an empty sequence, so callers can use foreach without a check.
        /// </summary>
        public static IEnumerable<ISettings> sSafeEnumerate(IEnumerable<ISettings> rhs)
        {
            if (rhs == null)
                return new ISettings[0];
            return rhs;
        }
        /// <summary>
        /// Applies to the given items only, not to their sub-settings.
        /// </summary>
        public static void sSetObjectRefHashCode(IEnumerable<ISettings> settings, bool enabled)
        {
            foreach (var s in settings)
                s.SetObjectRefHashCode(enabled);
        }

        /// <summary>
        /// The bytes are the XML text produced by XmlSerializer, not a separate binary format.
        /// sDeserializeFromBinary reverses it.
        /// </summary>
        public static byte[] sSerializeToBinary(ISettings settings)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                var serializer = new XmlSerializer(settings.GetType());
                serializer.Serialize(stream, settings);
                return stream.ToArray();
            }
        }
        public static T sDeserializeFromBinary<T>(byte[] data)
            where T : class, ISettings
        {
            // An empty array yields null instead of reaching XmlSerializer.
            if (data.Length == 0)
                return default(T);
            using (MemoryStream stream = new MemoryStream(data))
            {
                stream.Seek(0, SeekOrigin.Begin);
                var serializer = new XmlSerializer(typeof(T));
                var ret = serializer.Deserialize(stream) as T;
                // Runs the same post-load step as sLoad, so parent links exist on the result.
                ret.PostLoadProcessing();
                return ret;
            }
        }

        public Settings()
            : base()
        {
            SettingsIsHashCodeObjectRef = false;
        }

        /// <summary>
        /// Subclasses override xCopyFrom rather than this method, chaining to the base so that each
        /// level copies its own fields.
        /// </summary>
        public virtual void CopyFrom(object obj)
        {
            xCopyFrom(obj);
        }

        /// <summary>
        /// The clone has whatever type the most derived xNew override returns, and CopyFrom then
        /// fills it from this object.
        /// </summary>
        public virtual object Clone()
        {
            ISettings ret;
            ret = xNew();
            ret.CopyFrom(this);
            return ret;
        }

        public override bool Equals(object obj)
        {
            return xEquals(obj);
        }

        /// <summary>
        /// The hash is value-based by default, so it changes when the contents change. Enabling
        /// SettingsIsHashCodeObjectRef switches to the base class hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (SettingsIsHashCodeObjectRef)
                return base.GetHashCode();
            return xHashCode();
        }

        /// <summary>
        /// Walks descendants depth-first in pre-order, skipping null children, and does not include
        /// this object itself. Example: if this has children B and D, and B has child C, the order
        /// is B, C, D.
        /// </summary>
        public virtual IEnumerable<ISettings> GetAllSubSettings()
        {
            foreach (var r in xEnumerateSubSettings().Where(r => r != null))
            {
                yield return r;
                foreach (var sub in r.GetAllSubSettings())
                    yield return sub;
            }
        }

        /// <summary>
        /// BuildParentTree runs first, so each node's xPostLoadProcessing can already reach its
        /// ancestors, for instance through xFindParent. Then this node runs its hook, followed by
        /// every descendant in pre-order, each once.
        /// </summary>
        public virtual void PostLoadProcessing()
        {
            BuildParentTree();
            PostLoadProcessingSelfOnly();
            foreach (ISettings s in GetAllSubSettings())
                s.PostLoadProcessingSelfOnly();
        }
        /// <summary>
        /// Does not recurse. PostLoadProcessing drives the walk, so each node runs its hook only
        /// once.
        /// </summary>
        public virtual void PostLoadProcessingSelfOnly()
        {
            xPostLoadProcessing();
        }
        public virtual void SetObjectRefHashCode(bool enabled)
        {
            SettingsIsHashCodeObjectRef = enabled;
        }

        /// <summary>
        /// Links each non-null direct child to this object and recurses, so afterwards every node
        /// below can reach the root through SettingsParent.
        /// </summary>
        public virtual void BuildParentTree()
        {
            foreach (var child in xEnumerateSubSettings().Where(r => r != null))
            {
                (child as Settings).SettingsParent = this;
                child.BuildParentTree();
            }
        }

        public virtual void Save(string path)
        {
            sSave(path, this);
        }

        public virtual byte[] SerializeToBinary()
        {
            return sSerializeToBinary(this);
        }

        /// <summary>
        /// Prints a heading, then calls DEBUGPrintDelegateLeak on this object and on each
        /// descendant from GetAllSubSettings.
        /// </summary>
        public virtual void DEBUGPrintDelegateLeaks()
        {
            Console.WriteLine("Printing delegate leaks...");
            DEBUGPrintDelegateLeak();
            foreach (var s in GetAllSubSettings())
            {
                s.DEBUGPrintDelegateLeak();
            }
        }

        /// <summary>
        /// Must return a new, empty instance of the concrete type, because Clone relies on it.
        /// </summary>
        protected abstract ISettings xNew();
        protected virtual void xPostLoadProcessing()
        {
        }
        protected virtual void xCopyFrom(object obj)
        {
        }
        /// <summary>
        /// Root of the equality chain. It returns true so that each override can begin with
        /// base.xEquals and then add its own checks.
        /// </summary>
        protected virtual bool xEquals(object obj)
        {
            return true;
        }
        /// <summary>
        /// Fixed seed that overrides XOR their members' hashes into.
        /// </summary>
        protected virtual int xHashCode()
        {
            return 0x499602D2;
        }
        /// <summary>
        /// Yields no children by default. Overrides yield the base items and then their own
        /// settings members, and may yield null, which callers filter out.
        /// </summary>
        protected virtual IEnumerable<ISettings> xEnumerateSubSettings()
        {
            yield break;
        }
        /// <summary>
        /// Overrides return this on a mismatch and xRetEqual on a match, so a subclass can change
        /// what those outcomes report.
        /// </summary>
        protected virtual bool xRetNotEqual()
        {
            return false;
        }
        protected virtual bool xRetEqual()
        {
            return true;
        }

        /// <summary>
        /// Returns this object if it is a T, otherwise the nearest ancestor that is one, or null if
        /// none is. It depends on SettingsParent having been set by BuildParentTree.
        /// </summary>
        protected T xFindParent<T>()
            where T : class, ISettings
        {
            ISettings current = this;
            while (current != null)
            {
                T ret = current as T;
                if (ret != null)
                    return ret;
                current = current.SettingsParent;
            }
            return default(T);
        }
    }
}
