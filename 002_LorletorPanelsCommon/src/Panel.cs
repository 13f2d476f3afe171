/*
 * Abstract description of a panel type: its capacity limits, images, text limits and support
 * flags, plus static factories that find concrete Panel subclasses by reflection. Each subclass is
 * constructed through its public parameterless constructor and identified by its TypeID, or by its
 * TYPEID constant field. sLoadEverything builds a cached map of panel instances keyed by TypeID,
 * and for each panel a map of its supported device instances keyed by device TypeID.
 * sLoadPanelType and sLoadPanel resolve a single type ID, and Device.FAILACTION chooses between
 * returning null, an Unknown panel or throwing Exception_UnknownPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Lorletor.Devices.Common;
using Lorletor.Panels.Common.Properties;
using System.Threading;
using Lorletor.Utils;

namespace Lorletor.Panels.Common
{
    /// <summary>
    /// Abstract base class describing a panel.
    /// </summary>
    public abstract class Panel
    {
        #region Panels        

        /// <summary>
        /// Thrown when a panel type ID cannot be resolved or constructed; the message comes from
        /// Resources.UnknownPanel and the inner exception may be null.
        /// </summary>
        public class Exception_UnknownPanel : Exception
        {
            public Exception_UnknownPanel(Exception inner)
                : base(Lorletor.Panels.Common.Properties.Resources.UnknownPanel, inner)
            {
            }
        }

        /// <summary>
        /// Shared caches filled by sLoadEverything; null means they have not been built yet.
        /// </summary>
        static Dictionary<int, Panel> msAllPanels = null;
        static Dictionary<int, Dictionary<int, Device>> msAllDevices = null;

        /// <summary>
        /// The first call builds both caches and every later call hands back the same dictionary
        /// instances. An exception from any panel constructor or device creation escapes before the
        /// caches are assigned, so they stay null and the next call rebuilds from scratch.
        /// </summary>
        public static void sLoadEverything(out Dictionary<int, Panel> allPanels, out Dictionary<int, Dictionary<int, Device>> allDevices)
        {
            // The dictionaries are filled as temporaries and only assigned once complete, so the
            // cached fields never point at a half-filled dictionary.
            if (msAllPanels == null)
            {
                Dictionary<int, Panel> AllPanels_temp = new Dictionary<int, Panel>();
                Dictionary<int, Dictionary<int, Device>> AllDevices_temp = new Dictionary<int, Dictionary<int, Device>>();

                // GetConstructor(Type.EmptyTypes) returns null for a type without a public
                // parameterless constructor, and the Invoke on it then throws.
                foreach (Type t in Reflection.ImplementorsOf(new Type[] { typeof(Panel) }))
                {
                    Panel panel = (Panel)t.GetConstructor(Type.EmptyTypes).Invoke(null);
                    // Assignment by indexer means a later panel with the same TypeID silently
                    // replaces an earlier one.
                    AllPanels_temp[panel.TypeID] = panel;

                    Dictionary<int, Device> supDevices = new Dictionary<int, Device>();
                    foreach (Type supportedDevice in panel.SupportedDevices)
                    {
                        // Devices are created with FAILACTION.EXCEPTION, and nothing here catches
                        // a failure from that call.
                        Device supported = Device.sCreateFromDeviceType(supportedDevice, Device.FAILACTION.EXCEPTION);
                        // Keyed by the device instance's own TypeID; duplicates overwrite in the
                        // same way as panels.
                        supDevices[supported.TypeID] = supported;
                    }

                    AllDevices_temp[panel.TypeID] = supDevices;

                }

                // Panels are published before devices.
                Interlocked.Exchange(ref msAllPanels, AllPanels_temp);
                Interlocked.Exchange(ref msAllDevices, AllDevices_temp);
            }

            allPanels = msAllPanels;
            allDevices = msAllDevices;
        }

        /// <summary>
        /// Load all panels implementing the given base type.
        /// </summary>
        public static IEnumerable<Panel> sLoadPanels(Type baseType, bool includeNetPresenses, bool includeNonEditable)
        {
            // The method is a lazy iterator, so nothing runs until the caller enumerates it.
            // Ec0232 is yielded first whenever includeNetPresenses is true, whatever baseType is.
            if (includeNetPresenses)
            {
                yield return new Ec0232();
            }

            foreach (Type t in Reflection.ImplementorsOf(new Type[] { baseType }))
            {
                Panel p = (Panel)t.GetConstructor(Type.EmptyTypes).Invoke(null);

                // Both filters must pass. Net-presence-only panels need includeNetPresenses, and
                // non-editable panels need includeNonEditable. For example, an Ec0232 found by the
                // scan is yielded only when both flags are true.
                if ((!p.IsNetPresenceOnly) || includeNetPresenses)
                {
                    if (p.IsEditableBySiteInstaller || includeNonEditable)
                    {
                        yield return p;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the implementing types without constructing any of them.
        /// </summary>
        public static IEnumerable<Type> sLoadPanelsType(Type baseType)
        {
            return Reflection.ImplementorsOf(new Type[] { baseType });
        }

        public static Type sLoadPanelType(Type baseType, int typeID, Device.FAILACTION failAction)
        {
            // 0xFF resolves to Ec0232 without scanning, so baseType plays no part for that ID.
            if (typeID == 0xFF)
            {
                return typeof(Ec0232);
            }

            foreach (Type panel in Reflection.ImplementorsOf(new Type[] { baseType }))
            {
                try
                {
                    // Reads the compile-time constant TYPEID. The empty catch skips any type where
                    // this fails: the field is missing (GetField returns null), the field is not a
                    // constant, or the value is not an int.
                    if ((int)panel.GetField("TYPEID").GetRawConstantValue() == typeID)
                    {
                        return panel;
                    }
                }
                catch
                {
                }
            }

            // Reached only when no implementor matched. FAILACTION.EXCEPTION, and any other value
            // not handled above, throws.
            switch (failAction)
            {
                case Device.FAILACTION.NULL:
                    return null;

                case Device.FAILACTION.UNKNOWN:
                    return typeof(Unknown);

                default:
                    throw new Exception_UnknownPanel(null);
            }
        }

        /// <summary>
        /// Returns a new Panel based on a supplied type ID.
        /// </summary>
        public static Panel sLoadPanel(Type baseType, int typeID, Device.FAILACTION failAction)
        {
            Type t;

            // Resolving with FAILACTION.NULL sends an unknown ID to the switch below. That way the
            // caller's failAction is applied exactly once, whichever step fails.
            if ((t = sLoadPanelType(baseType, typeID, Device.FAILACTION.NULL)) != null)
            {
                try
                {
                    // A missing constructor, or one that throws, lands in the catch below.
                    // ConstructorInfo.Invoke wraps constructor exceptions in
                    // TargetInvocationException, which then becomes the inner exception.
                    return (Panel)t.GetConstructor(Type.EmptyTypes).Invoke(null);
                }
                catch (Exception e)
                {
                    switch (failAction)
                    {
                        case Device.FAILACTION.NULL:
                            return null;

                        case Device.FAILACTION.UNKNOWN:
                            // The requested typeID is passed to Unknown so the placeholder keeps
                            // the ID that was asked for.
                            return new Unknown(typeID);

                        default:
                            throw new Exception_UnknownPanel(e);
                    }
                }
            }
            switch (failAction)
            {
                case Device.FAILACTION.NULL:
                    return null;

                case Device.FAILACTION.UNKNOWN:
                    return new Unknown(typeID);

                default:
                    throw new Exception_UnknownPanel(null);
            }
        }

        /// <summary>
        /// Protected, so only subclasses construct panels; the reflection factories still need each
        /// concrete subclass to expose a public parameterless constructor.
        /// </summary>
        protected Panel()
        { }

        #endregion

        /// <summary>
        /// Each panel can be supplied with a specific type.  As this is an abstract class
        /// there is no value relating to the constructor, but all derived values should have something
        /// distinct.
        /// </summary>
        public abstract Type DeviceType { get; }

        /// <summary>
        /// Use this value to identify the derived class from within the Lorletor library.
        /// </summary>
        public abstract int TypeID { get; }

        /// <summary>
        /// Default images shared by every panel, loaded once from resources; subclasses override
        /// Image16 to Image64 to supply their own, as Ec0232 does.
        /// </summary>
        public static readonly Image IMAGE16 = Resources.panel16;
        public static readonly Image IMAGE32 = Resources.panel32;
        public static readonly Image IMAGE50 = Resources.panel50;
        public static readonly Image IMAGE64 = Resources.panel64;
        /// <summary>
        /// Defines the detault addressing of the panel.
        /// </summary>
        int mAddress;

        /// <summary>
        /// Default limits that subclasses may override; the abstract members below must be supplied
        /// by each subclass.
        /// </summary>
        public virtual int MaxPanelTextLength { get { return 25; } }
        public virtual int MaxDeviceTextLength { get { return 25; } }
        public virtual int MaxExtraInfoSize { get { return 100; } }
        public virtual int MaxZoneTextLength { get { return 25; } }
        public abstract int MaxZones { get; }
        public abstract int MaxZoneLEDs { get; }
        public abstract int MaxLoops { get; }
        public abstract int MaxLoopDevices { get; }
        public abstract int MaxPreferedLoopDevices { get; }
        public abstract int MaxNetworkSize { get; }
        public virtual int MaxLoopLength { get { return 2000; } }
        public abstract decimal MaxLoopCurrent { get; }
        public abstract decimal MaxSounderCurrent { get; }
        public abstract decimal LoopVoltage { get; }
        public abstract int MaxSoundersPerLoop { get; }
        public abstract int MaxIOPerLoop { get; }
        public abstract int MaxZMUSpurDevices { get; }

        /// <summary>
        /// Works out to 0xFF * 0x100 = 65280 unless a subclass overrides it.
        /// </summary>
        public virtual int MaxZoneBaseAddress { get { return (0xFF * 0x100); } }

        public virtual System.Drawing.Image Image16 { get { return IMAGE16; } }
        public virtual System.Drawing.Image Image32 { get { return IMAGE32; } }
        public virtual System.Drawing.Image Image50 { get { return IMAGE50; } }
        public virtual System.Drawing.Image Image64 { get { return IMAGE64; } }

        public abstract int ConventionalSounderOutputs { get; }

        public virtual bool IsRF { get { return false; } }
        public virtual bool IsUL { get { return false; } }

        /// <summary>
        /// Follows IsRF, so an RF panel forbids GUI add and remove unless it overrides this
        /// property.
        /// </summary>
        public virtual bool AllowGUIToAddOrRemoveDevices { get { return !IsRF; } }

        public virtual Encoding PreferredEncoding() { return Encoding.ASCII; }

        public virtual bool SupportIFC { get { return false; } }
        public abstract bool SupportFirmware { get; }
        public abstract bool SupportLogo { get; }
        public abstract bool SupportEventLog { get; }
        public virtual bool DefaultMemberOfGlobalZones { get { return true; } }
        public virtual bool AllowAnyAllocatedDevice { get { return false; } }

        /// <summary>
        /// Plain accessor with no range check; any int is stored.
        /// </summary>
        public int Address { get { return this.mAddress; } set { this.mAddress = value; } }

        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public override string ToString() { return this.TypeName; }

        public virtual bool IsNetPresenceOnly { get { return false; } }
        public virtual bool IsEditableBySiteInstaller { get { return true; } }

        /// <summary>
        /// Keeps the entries of prods.Panels whose DeviceType equals this panel's TypeID. For
        /// example, an Ec0232 keeps only entries with DeviceType 255. The result is a new array,
        /// empty when nothing matches, and a null prods or a null Panels list throws.
        /// </summary>
        public virtual XMLPanelProductOld[] Products(XMLPanelProductsOld prods)
        {
            List<XMLPanelProductOld> l = new List<XMLPanelProductOld>();

            foreach (XMLPanelProductOld prod in prods.Panels)
            {
                if (prod.DeviceType == this.TypeID)
                {
                    l.Add(prod);
                }
            }

            return l.ToArray();
        }
        /// <summary>
        /// Which type of device can this panel support?
        /// </summary>
        /// <returns></returns>
        public abstract Type[] SupportedDevices { get; }
        /// <summary>
        /// The base class returns null for every type; subclasses may override this.
        /// </summary>
        public virtual Type GetProxyDeviceFor(Type t)
        {
            return null;
        }
    }
}
