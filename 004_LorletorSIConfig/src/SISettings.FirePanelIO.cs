/*
 * Holds the configuration nodes for a fire panel, its outputs and its inputs. FirePanel yields its
 * loops and zones, optionally sorted by Number, and gathers the devices of one zone across every
 * loop. After loading, the panel normalizes zones, makes sure its zone group container and list
 * exist, loads the panel definition for its TypeID to add missing outputs and build automatic zone
 * groups, then fills in missing output stages and fan controller channels on every device.
 * FirePanelOutput and FirePanelInput follow one Settings pattern: xNew makes a blank entry,
 * xCopyFrom copies each field, xEquals and xHashCode cover the same fields, and
 * xEnumerateSubSettings exposes the Allocated entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.Panels.Common;
using Lorletor.Panels.FireAll;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
   public partial class SISettings : SettingsIdentifiable
   {
      public partial class FirePanel : Panel 
      {

         #region Public functions

         /// <summary>
         /// Deferred iterator: nothing runs until the caller enumerates. With sort set, OrderBy is
         /// stable, so loops sharing a Number keep their list order.
         /// </summary>
         public IEnumerable<FireLoop> EnumerateFireLoops (bool sort = false)
         {
            if (sort)
            {
               foreach (var p in this.Loops.OrderBy (r => r.Number))
                  yield return p;
            }
            else
            {
               foreach (var p in this.Loops)
                  yield return p;
            }
         }

         /// <summary>
         /// Same pattern as EnumerateFireLoops, applied to Zones and ordered by zone Number when
         /// sort is set.
         /// </summary>
         public IEnumerable<FireZone> EnumerateFireZones (bool sort = false)
         {
            if (sort)
            {
               foreach (var p in this.Zones.OrderBy (r => r.Number))
                  yield return p;
            }
            else
            {
               foreach (var p in this.Zones)
                  yield return p;
            }
         }

         /// <summary>
         /// Walks loops in ascending Number order and, within each loop, the devices in the order
         /// EnumerateFireDevices(true) gives them. Each match is wrapped in a new SetFireDevice
         /// that also carries its loop and this panel. Example: zone 3 has one device on loop 2 and
         /// one on loop 1, so the loop 1 device comes first. A zone with no devices yields nothing.
         /// </summary>
         public IEnumerable<SetFireDevice> EnumerateSetFireDevices (int zone)
         {
            foreach (var loop in this.EnumerateFireLoops (true))
            {
               foreach (var dev in loop.EnumerateFireDevices (true))
               {
                  // Only an exact ZoneNumber match is kept; devices of every other zone are
                  // skipped.
                  if (dev.ZoneNumber != zone)
                     continue;

                  yield return new SetFireDevice
                  {
                     Device = dev,
                     Loop = loop,
                     Panel = this,
                  };
               }
            }
         }

         #endregion
         #region Public types/enumns

         public enum DATAMODE
         {
            Ask,
            AlwaysSend,
            AlwaysNever
         }

         public enum LCMODE
         {
            UseReal,
            UseEst,
         }

         #endregion

         #region Overrided functions

         /// <summary>
         /// Child order: base children, then ZoneGroups, loops, zones, outputs, inputs, data, logs
         /// and the three LC product lists. Any walk over the sub-settings tree meets them in this
         /// order.
         /// </summary>
         protected override IEnumerable<ISettings> xEnumerateSubSettings ()
         {
            foreach (var s in base.xEnumerateSubSettings ())
               yield return s;

            // The null check lets a panel that has no zone group container still be enumerated.
            if (this.ZoneGroups != null)
               yield return this.ZoneGroups;

            foreach (var p in Settings.sSafeEnumerate (this.Loops))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.Zones))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.Outputs))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.Inputs))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.Data))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.Logs))
               yield return p;
            
            foreach (var p in Settings.sSafeEnumerate (this.LCConvSounderProds))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.LCAuxBoardProds))
               yield return p;

            foreach (var p in Settings.sSafeEnumerate (this.LCAccessoryProds))
               yield return p;
         }

         /// <summary>
         /// This is where we can do things that will enforce consistency of data.
         /// </summary>
         protected override void xPostLoadProcessing ()
         {
            // The base step gives a panel loaded without an ID a new one, as for every other node.
            base.xPostLoadProcessing ();

            // Runs first, so every step below sees the zones as NormalizeZones leaves them.
            this.NormalizeZones ();

            // This runs before the try block, so the automatic build there finds every group and a
            // failed panel load still leaves a usable, non-null ZoneGroups.
            if (this.ZoneGroups == null)
            {
               this.ZoneGroups = new FireZoneGroups ();
               this.ZoneGroups.CreateAllNewIDs ();
            }

            // A container that loaded without its Groups list gets an empty one, so
            // CreateMissingGroups below has a list to fill.
            if (this.ZoneGroups.Groups == null)
            {
               this.ZoneGroups.Groups = new SettingsList<FireZoneGroup> ();
               this.ZoneGroups.CreateAllNewIDs ();
            }

            // Runs on every load, whether or not the container or list was created just above.
            this.ZoneGroups.CreateMissingGroups ();

            try
            {
               // Any exception in this block, including a null panel or a failed load, ends the
               // block quietly. Missing outputs and automatic zone groups may then be left
               // unbuilt, but the zone group repair above has already run.
               Lorletor.Panels.FireAll.FirePanel panel = Lorletor.Panels.Common.Panel.sLoadPanel (typeof (Lorletor.Panels.FireAll.FirePanel), this.TypeID, Lorletor.Devices.Common.Device.FAILACTION.Return) as Lorletor.Panels.FireAll.FirePanel;

               // The panel definition loaded for this TypeID decides which outputs are added.
               this.CreateMissingOutputs (panel);

               // The site is looked up through the parent chain. A panel with no FireSite ancestor
               // skips the automatic zone group build.
               var site = this.xFindParent<FireSite> ();

               if (site != null)
                  this.BuildAutomaticZoneGroupsIfReq (site, panel, false);

               // This can only turn the flag off, never on. Example: true stored with a panel type
               // that cannot support zone groups gives true && false = false.
               this.EnableAutomaticZoneGroups = this.EnableAutomaticZoneGroups && panel.MaySupportZoneGroups;
            }
            catch
            {
            }

            // Sits outside the try block, so stages and channels are repaired even when the panel
            // definition failed to load.
            foreach (var loop in this.Loops)
            {
               foreach (var dev in loop.Devices)
               {
                  foreach (var o in dev.Outputs)
                     o.CreateMissingStages ();

                  if (dev.FanController != null)
                  {
                     foreach (var s in dev.FanController.Slaves)
                     {
                        // Channels are created before they are walked, so channels added here also
                        // get their missing stages on the next line.
                        s.CreateMissingChannels ();

                        foreach (var fc in s.Channels)
                           fc.Output.CreateMissingStages ();
                     }
                  }
               }
            }
         }

         #endregion
      }
      /// <summary>
      /// One output of a panel. Outputs are matched by Type alone, or by Type and ULNumber for the
      /// two UL types. The four auto zone group flags are stored, copied, compared and hashed like
      /// every other field.
      /// </summary>
      public class FirePanelOutput : SettingsIdentifiable, IRequireAutoZGBuild
      {
         #region Public constants

         /// <summary>
         /// Exposed on each instance through MaxAllocation.
         /// </summary>
         public const int MAX_ALLOCATION = 8;

         #endregion

         #region Constructor

         /// <summary>
         /// The defaults describe a continuous, globally triggered sounder power supply with
         /// cadence On and no allocations. xNew calls this constructor, so these are also the
         /// starting values before xCopyFrom overwrites them.
         /// </summary>
         public FirePanelOutput ()
         {
            this.Type = (int)Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE.SoundersPowerSupply;
            this.ULNumber = 0;

            this.ULSilence = false;
            this.ULFire = false;
            this.ULAux = false;
            this.ULTrouble = false;
            this.ULSupervisory = false;
            this.ULCadence = (int)NACCADENCE.On;

            this.Continuous = true;
            this.DoubleKnock = false;
            this.Trigger = (int)Lorletor.Panels.FireAll.FirePanel.OutputInfo.TRIGGERTYPE.Global;
            this.Delay = 0;

            this.DependencyTypeC = false;
            this.Allocated = new SettingsList<AllocatedEntry> ();
            this.MCPOverride = false;

            this.HasUserChosenAutoZGMode = false;
            this.LastChosenZGWasAutoZGMode = false;
            this.IsUsingAutomaticZoneGroups = false;
            this.AreAutomaticZoneGroupsUnpacked = false;
         }

         #endregion

         #region Public types

         /// <summary>
         /// Stored as an int in ULCadence. sToString maps each member to a resource string.
         /// </summary>
         public enum NACCADENCE
         {
            On = 91,
            MarchCode = 92,
            ANSI_S_3_41 = 93,
            SingleStrokeBi = 94,
            CaliforniaCode = 95,
            Wheelock = 96,
         }

         public enum TRIGGERTYPE
         {
            AnyZoneGroup2Devices = 1,
            Global = 8,
         }

         #endregion
         #region Public properties

         /// <summary>
         /// Holds a FirePanel.OUTPUTTYPE value as an int. IsUL, ToString and IsSameOutput all
         /// branch on it.
         /// </summary>
         public int Type
         {
            get;
            set;
         }

         /// <summary>
         /// Only IsSameOutput, for the two UL types, and ToString, for types at or above ULPremier,
         /// take this number into account.
         /// </summary>
         public int ULNumber
         {
            get;
            set;
         }

         public bool ULSilence
         {
            get;
            set;
         }

         public bool ULFire
         {
            get;
            set;
         }

         public bool ULAux
         {
            get;
            set;
         }

         public bool ULSupervisory
         {
            get;
            set;
         }

         public bool ULTrouble
         {
            get;
            set;
         }

         public int ULCadence
         {
            get;
            set;
         }

         /// <summary>
         /// Computed from Type and kept out of XML. It is true for exactly ULPremier and UL300M.
         /// </summary>
         [XmlIgnoreAttribute ()]
         public bool IsUL
         {
            get { return this.Type == (int)Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE.ULPremier || this.Type == (int)Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE.UL300M; }
         }

         public bool Continuous
         {
            get;
            set;
         }

         public bool DoubleKnock
         {
            get;
            set;
         }

         /// <summary>
         /// Holds a FirePanel.OutputInfo.TRIGGERTYPE value as an int. It defaults to Global, and
         /// CopyConfigFrom may force it to AnyZoneGroup2Devices.
         /// </summary>
         public int Trigger
         {
            get;
            set;
         }

         public int Delay
         {
            get;
            set;
         }

         public bool DependencyTypeC
         {
            get;
            set;
         }

         /// <summary>
         /// Copied with Settings.sSafeCopy, compared with Collections.AllEquals and hashed with
         /// Collections.GetHashCode. Its entries are also yielded as sub-settings.
         /// </summary>
         public SettingsList<AllocatedEntry> Allocated
         {
            get;
            set;
         }

         public bool MCPOverride
         {
            get;
            set;
         }

         /// <summary>
         /// Kept out of XML and always returns MAX_ALLOCATION, whatever the Type.
         /// </summary>
         [XmlIgnoreAttribute ()]
         public int MaxAllocation
         {
            get { return MAX_ALLOCATION; }
         }

         #endregion
         #region Implemented properties

         public bool HasUserChosenAutoZGMode
         {
            get;
            set;
         }

         public bool LastChosenZGWasAutoZGMode
         {
            get;
            set;
         }

         public bool IsUsingAutomaticZoneGroups
         {
            get;
            set;
         }

         public bool AreAutomaticZoneGroupsUnpacked
         {
            get;
            set;
         }

         #endregion
         #region Public static functions

         /// <summary>
         /// Any value that is not a declared member gives an empty string. Example: (NACCADENCE)0
         /// returns string.Empty.
         /// </summary>
         public static string sToString (NACCADENCE value)
         {
            switch (value)
            {
               case NACCADENCE.ANSI_S_3_41:
                  return Properties.Resources.ANSI_S_3_41;

               case NACCADENCE.CaliforniaCode:
                  return Properties.Resources.CaliforniaCode;

               case NACCADENCE.MarchCode:
                  return Properties.Resources.MarchCode;

               case NACCADENCE.On:
                  return Properties.Resources.On;

               case NACCADENCE.SingleStrokeBi:
                  return Properties.Resources.SingleStrokeBi;

               case NACCADENCE.Wheelock:
                  return Properties.Resources.Wheelock;

               default:
                  return string.Empty;
            }
         }

         #endregion
         #region Overrided functions

         /// <summary>
         /// Here the test is numeric, unlike IsUL: any Type value at or above ULPremier is
         /// formatted with ULNumber, and lower values are formatted from Type alone.
         /// </summary>
         public override string ToString ()
         {
            return this.Type >= (int)Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE.ULPremier ?
               Lorletor.Panels.FireAll.FirePanel.sToString ((Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE)this.Type, this.ULNumber) :
               Lorletor.Panels.FireAll.FirePanel.sToString ((Lorletor.Panels.FireAll.FirePanel.OUTPUTTYPE)this.Type);
         }

         /// <summary>
         /// Only narrows this output's settings to what the hardware output supports and never
         /// switches a feature on. The output must be non-null because CreateInfo is called on it
         /// directly.
         /// </summary>
         public virtual void CopyConfigFrom (Lorletor.Panels.FireAll.FirePanel.PanelOutput output)
         {
            Lorletor.Panels.FireAll.FirePanel.PanelOutputInfo info = output.CreateInfo ();

            // Without double knock global support, the trigger is forced to AnyZoneGroup2Devices
            // whatever it was before.
            if (!info.SupportsDKGlobal)
               this.Trigger = (int)Lorletor.Panels.FireAll.FirePanel.OutputInfo.TRIGGERTYPE.AnyZoneGroup2Devices;

            // An output that cannot pulse is forced back to continuous.
            if (!info.SupportsPulsing)
               this.Continuous = true;

            if (!info.SupportsDependencyTypeC)
               this.DependencyTypeC = false;
         }

         /// <summary>
         /// UL outputs need Type and ULNumber to match. Other outputs match on Type alone, so two
         /// non-UL outputs with different ULNumber count as the same. Example: two ULPremier
         /// outputs numbered 1 and 2 do not match. IsUL is read from this, but it can only differ
         /// from rhs's when the Types differ, in which case the result is false either way. rhs
         /// must be non-null.
         /// </summary>
         public bool IsSameOutput (FirePanelOutput rhs)
         {
            return this.IsUL ? this.Type == rhs.Type && this.ULNumber == rhs.ULNumber : this.Type == rhs.Type;
         }

         #endregion
         #region Overrided Settings functions

         protected override ISettings xNew ()
         {
            return new FirePanelOutput ();
         }

         /// <summary>
         /// The base copy runs first, so when obj is not a FirePanelOutput the base fields have
         /// already been copied before InvalidCastException is thrown.
         /// </summary>
         protected override void xCopyFrom (object obj)
         {
            base.xCopyFrom (obj);

            FirePanelOutput rhs = obj as FirePanelOutput;
            if (rhs == null)
               throw new InvalidCastException ();

            this.Type = rhs.Type;
            this.ULNumber = rhs.ULNumber;
            this.ULSilence = rhs.ULSilence;
            this.ULFire = rhs.ULFire;
            this.ULAux = rhs.ULAux;
            this.ULSupervisory = rhs.ULSupervisory;
            this.ULTrouble = rhs.ULTrouble;
            this.ULCadence = rhs.ULCadence;

            this.Continuous = rhs.Continuous;
            this.DoubleKnock = rhs.DoubleKnock;
            this.Trigger = rhs.Trigger;
            this.Delay = rhs.Delay;

            this.DependencyTypeC = rhs.DependencyTypeC;
            this.MCPOverride = rhs.MCPOverride;
            // Allocated goes through Settings.sSafeCopy instead of being assigned directly like
            // the value fields above.
            this.Allocated = Settings.sSafeCopy<AllocatedEntry> (rhs.Allocated);

            this.HasUserChosenAutoZGMode = rhs.HasUserChosenAutoZGMode;
            this.LastChosenZGWasAutoZGMode = rhs.LastChosenZGWasAutoZGMode;
            this.IsUsingAutomaticZoneGroups = rhs.IsUsingAutomaticZoneGroups;
            this.AreAutomaticZoneGroupsUnpacked = rhs.AreAutomaticZoneGroupsUnpacked;
         }

         /// <summary>
         /// The base comparison must pass first. After that, every field copied in xCopyFrom must
         /// match, and each failure returns through xRetNotEqual.
         /// </summary>
         protected override bool xEquals (object obj)
         {
            if (!base.xEquals (obj))
               return this.xRetNotEqual ();

            FirePanelOutput rhs = obj as FirePanelOutput;
            if (rhs == null)
               return this.xRetNotEqual ();

            if (this.Type.Equals (rhs.Type) &&
               this.ULNumber.Equals (rhs.ULNumber) &&
               this.ULSilence.Equals (rhs.ULSilence) &&
               this.ULFire.Equals (rhs.ULFire) &&
               this.ULAux.Equals (rhs.ULAux) &&
               this.ULSupervisory.Equals (rhs.ULSupervisory) &&
               this.ULTrouble.Equals (rhs.ULTrouble) &&
               this.ULCadence.Equals (rhs.ULCadence) &&
               this.Continuous.Equals (rhs.Continuous) &&
               this.DoubleKnock.Equals (rhs.DoubleKnock) &&
               this.Trigger.Equals (rhs.Trigger) &&
               this.Delay.Equals (rhs.Delay) &&
               this.DependencyTypeC.Equals (rhs.DependencyTypeC) &&
               this.MCPOverride.Equals (rhs.MCPOverride) &&
               this.HasUserChosenAutoZGMode.Equals (rhs.HasUserChosenAutoZGMode) &&
               this.LastChosenZGWasAutoZGMode.Equals (rhs.LastChosenZGWasAutoZGMode) &&
               this.IsUsingAutomaticZoneGroups.Equals (rhs.IsUsingAutomaticZoneGroups) &&
               this.AreAutomaticZoneGroupsUnpacked.Equals (rhs.AreAutomaticZoneGroupsUnpacked) &&
               Collections.AllEquals (this.Allocated, rhs.Allocated))
            {
               return true;
            }

            return this.xRetNotEqual ();
         }

         /// <summary>
         /// XORs the same fields that xEquals compares, so objects that compare equal hash equal.
         /// Flags of equal value cancel: ULSilence and ULFire both true give 1 ^ 1 = 0, the same as
         /// both false.
         /// </summary>
         protected override int xHashCode ()
         {
            int val = base.xHashCode ();

            val ^= this.Type.GetHashCode ();
            val ^= this.ULNumber.GetHashCode ();
            val ^= this.ULSilence.GetHashCode ();
            val ^= this.ULFire.GetHashCode ();
            val ^= this.ULAux.GetHashCode ();
            val ^= this.ULSupervisory.GetHashCode ();
            val ^= this.ULTrouble.GetHashCode ();
            val ^= this.ULCadence.GetHashCode ();

            val ^= this.Continuous.GetHashCode ();
            val ^= this.DoubleKnock.GetHashCode ();
            val ^= this.Trigger.GetHashCode ();
            val ^= this.Delay.GetHashCode ();

            val ^= this.DependencyTypeC.GetHashCode ();
            val ^= Collections.GetHashCode (this.Allocated);
            val ^= this.MCPOverride.GetHashCode ();

            val ^= this.HasUserChosenAutoZGMode.GetHashCode ();
            val ^= this.LastChosenZGWasAutoZGMode.GetHashCode ();
            val ^= this.IsUsingAutomaticZoneGroups.GetHashCode ();
            val ^= this.AreAutomaticZoneGroupsUnpacked.GetHashCode ();
            return val;
         }

         /// <summary>
         /// Yields the base children first, then each Allocated entry.
         /// </summary>
         protected override IEnumerable<ISettings> xEnumerateSubSettings ()
         {
            foreach (var s in base.xEnumerateSubSettings ())
               yield return s;

            foreach (var p in Settings.sSafeEnumerate (this.Allocated))
               yield return p;
         }

         #endregion
      }
      /// <summary>
      /// One input of a panel, matched on Type alone, with its trigger, day/night flag and
      /// allocations.
      /// </summary>
      public class FirePanelInput : SettingsIdentifiable
      {
         #region Constructor

         /// <summary>
         /// Defaults to a programmable input with trigger 0, day/night off and no allocations. xNew
         /// relies on these values.
         /// </summary>
         public FirePanelInput ()
         {
            this.Type = (int)Lorletor.Panels.FireAll.FirePanel.INPUTTYPE.Programmable;
            this.Trigger = 0;
            this.DayNight = false;
            this.Allocated = new SettingsList<AllocatedEntry> ();
         }

         #endregion

         #region Public properties

         public int Type
         {
            get;
            set;
         }

         public int Trigger
         {
            get;
            set;
         }

         public bool DayNight
         {
            get;
            set;
         }

         public SettingsList<AllocatedEntry> Allocated
         {
            get;
            set;
         }

         #endregion
         
         #region Public functions

         /// <summary>
         /// Only Type is compared, so inputs that differ in Trigger, DayNight or Allocated still
         /// count as the same input. rhs must be non-null.
         /// </summary>
         public bool IsSameInput (FirePanelInput rhs)
         {
            return this.Type == rhs.Type;
         }

         #endregion

         #region Overrided functions

         #region Settings

         protected override ISettings xNew ()
         {
            return new FirePanelInput ();
         }

         /// <summary>
         /// Same order as in FirePanelOutput: the base copy happens before the type check that may
         /// throw.
         /// </summary>
         protected override void xCopyFrom (object obj)
         {
            base.xCopyFrom (obj);

            FirePanelInput rhs = obj as FirePanelInput;
            if (rhs == null)
               throw new InvalidCastException ();

            this.Trigger = rhs.Trigger;
            this.DayNight = rhs.DayNight;
            this.Type = rhs.Type;

            this.Allocated = Settings.sSafeCopy<AllocatedEntry> (rhs.Allocated);
         }

         /// <summary>
         /// The base comparison, then Trigger, DayNight, Type and Allocated must all match.
         /// </summary>
         protected override bool xEquals (object obj)
         {
            if (!base.xEquals (obj))
               return this.xRetNotEqual ();

            FirePanelInput rhs = obj as FirePanelInput;
            if (rhs == null)
               return this.xRetNotEqual ();

            if (this.Trigger.Equals (rhs.Trigger) &&
               this.DayNight.Equals (rhs.DayNight) &&
               this.Type.Equals (rhs.Type) &&
               Collections.AllEquals (this.Allocated, rhs.Allocated))
            {
               return true;
            }

            return this.xRetNotEqual ();
         }

         /// <summary>
         /// Covers the same four fields as xEquals, so equal inputs hash equal.
         /// </summary>
         protected override int xHashCode ()
         {
            int val = base.xHashCode ();

            val ^= this.Trigger.GetHashCode ();
            val ^= this.DayNight.GetHashCode ();
            val ^= Collections.GetHashCode (this.Allocated);
            val ^= this.Type.GetHashCode ();
            return val;
         }

         /// <summary>
         /// Yields the base children, then each Allocated entry.
         /// </summary>
         protected override IEnumerable<ISettings> xEnumerateSubSettings ()
         {
            foreach (var s in base.xEnumerateSubSettings ())
               yield return s;

            foreach (var p in Settings.sSafeEnumerate (this.Allocated))
               yield return p;
         }

         #endregion

         #endregion
      }
      public partial class FireLoop : Loop
      {

      }
   }
}
