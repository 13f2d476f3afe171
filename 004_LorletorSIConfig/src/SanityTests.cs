//-----------------------------------------------------------------------
//
// File    : SanityTests.cs
// Purpose : To perform sanity tests on SI structures. 
//           Added as a result of Cat3 enhancement 4421.
//
//-----------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

using Lorletor.SI;
using Lorletor.SI.Config;
using Lorletor.SI.Config.Properties;

using Lorletor.Panels.Common;
using FirePanel = Lorletor.Panels.FireAll.FirePanel;

namespace Lorletor.SI.Config
{
	#region SanityTests
	/// <summary>
	/// Abstract container for the sanity-check types: it holds the shared FoundError record and the
	/// Fire checker, which derives from it.
	/// </summary>
	public abstract class SanityTests
	{
		/// <summary>
		/// Because the constructor is protected, only derived types such as Fire can be created,
		/// and SanityTests itself cannot.
		/// </summary>
		protected SanityTests()
		{
			// empty on purpose; never use public constructor
		}

		/// <summary>
		///  Stores any errors found.
		/// </summary>
		public class FoundError
		{
			/// <summary>
			/// True marks an advisory finding. False, the default from the four-argument
			/// constructor, marks an error.
			/// </summary>
			public bool IsWarning { get; private set; }
			/// <summary>
			/// The panel the finding belongs to. Every finding built in this class sets it.
			/// </summary>
			public SISettings.FirePanel Panel { get; private set; }
			/// <summary>
			/// The device at fault. Null for panel-, output-, zone-, zone-group- and loop-level
			/// findings.
			/// </summary>
			public SISettings.FireDevice Device { get; private set; }
			/// <summary>
			/// Human-readable position such as a loop/address/input label, a zone or zone group
			/// label, or an output type name. It may be empty for panel-wide findings.
			/// </summary>
			public string Location { get; private set; }
			public string Error { get; private set; }

			/// <summary>
			/// Builds a non-warning finding. IsWarning is left false.
			/// </summary>
			public FoundError(SISettings.FirePanel panel, SISettings.FireDevice device, string location, string error)
			{
				this.Panel = panel;
				this.Location = location;
				this.Device = device;
				this.Error = error;
				this.IsWarning = false;
			}

			/// <summary>
			/// Same as the other constructor, but the caller chooses whether the finding is only a
			/// warning. The checks below pass true for advisory cases such as long delays or
			/// double-knock with one source.
			/// </summary>
			public FoundError(SISettings.FirePanel panel, SISettings.FireDevice device, string location, string error, bool isWarning)
			{
				this.Panel = panel;
				this.Location = location;
				this.Device = device;
				this.Error = error;
				this.IsWarning = isWarning;
			}
		}

		/// <summary>
		/// Performs sanity tests on the site and all the panel configs contained within the site.
		/// </summary>
		public class Fire : SanityTests
		{
			/// <summary>
			/// The site supplies the grid map state and is passed to IsAutomaticZoneGroupMode
			/// during panel and stage checks.
			/// </summary>
			public SISettings.FireSite Site { get; private set; }
			/// <summary>
			/// Maximum number of sounder-type devices allowed on one loop. A count equal to the
			/// limit passes.
			/// </summary>
			public Int32 SounderLimit { get; private set; }
			/// <summary>
			/// Maximum number of devices of type MCX allowed on one loop.
			/// </summary>
			public Int32 IOLimit { get; private set; }
			/// <summary>
			/// Upper bound on entries in a zone group. It does not apply to CxPlus panels.
			/// </summary>
			public Int32 ZoneGroupLimit { get; private set; }

			/// <summary>
			/// Stores the site and the three limits. None of them are checked here, so the limits
			/// are used as given by the caller.
			/// </summary>
			public Fire(SISettings.FireSite site, Int32 sounderLimit, Int32 ioLimit, Int32 zoneGroupLimit)
			{
				this.Site = site;
				this.SounderLimit = sounderLimit;
				this.IOLimit = ioLimit;
				this.ZoneGroupLimit = zoneGroupLimit;
			}

			/// <summary>
			/// Performs sanity tests on a single panel.
			/// </summary>
			/// <param name="panelType">Panel type reference</param>
			/// <param name="panel">Panel to run sanity test on</param>
			/// <param name="forUpload">Indicates that test is for upload (halts at first error)</param>
			/// <returns>Nothing; only returns sanity test errors</returns>
			public IEnumerable<FoundError> PerformSanityCheck(Panel panelType, SISettings.FirePanel panel, Boolean forUpload)
			{
				// If the grid map has a fatal build error it will prevent the Unique Text files working so we need to halt
				if (this.Site.GridMap.Enabled == true && this.Site.GridMap.HasBuildError == true)
				{
					// Because this method is an iterator, checking continues after this finding is
					// yielded. The grid map error is reported against the panel with no device,
					// and the method runs only as the caller enumerates the result.
					yield return new FoundError(panel, null, Resources.GridMap, this.Site.GridMap.BuildErrorMsg);
				}

				// A non-null message left from the last automatic zone-group build is reported
				// verbatim under the zone-groups location.
				if (panel.LastBuildAutoAGError != null)
				{
					yield return new FoundError(panel, null, Resources.ZoneGroups, panel.LastBuildAutoAGError);
				}

				// max panel text is 25 chars
				if (panel.Text.Length > 25)
				{
					// An empty location is used because the finding concerns the panel itself.
					yield return new FoundError(panel, null, string.Empty, Resources.TextTooLong);
				}

				// Check FirePanelOutput properties
				foreach (SISettings.FirePanelOutput panelOutput in panel.Outputs)
				{
					// Looks up per-type output information. The code checks for a null result
					// before reading SupportsDependencyTypeC, so unknown types are treated as not
					// supporting Type C dependency.
					FirePanel.PanelOutputInfo pfo = FirePanel.sGetInfo(panelOutput.Type);
					// Only outputs that are delayed, double-knocked on a group trigger, or Type C
					// dependent (not double-knocked, on a supporting type) go through the checks
					// below. A plain undelayed output is skipped entirely.
					if (panelOutput.Delay > 0
						|| (panelOutput.DoubleKnock && panelOutput.Trigger == (Int32)FirePanel.PANELOUTPUTTRIGGER.ONGROUP)
						|| (!panelOutput.DoubleKnock && panelOutput.DependencyTypeC && pfo != null && pfo.SupportsDependencyTypeC))
					{
						// A Type C dependent output with no allocated sources yields a warning
						// rather than an error.
						if (panelOutput.DependencyTypeC && panelOutput.Allocated.Count == 0)
						{
							// task 13151; TypeC equipment must have at least one source
							yield return new FoundError(panel, null, FirePanel.sToString((FirePanel.OUTPUTTYPE)panelOutput.Type), Resources.TypeCEmpty, true);
						}

						// The 8-entry limit is applied only while automatic zone groups are still
						// packed. Unpacked lists skip the size check here and are caught by the
						// upload check below.
						if (panelOutput.AreAutomaticZoneGroupsUnpacked == false && panelOutput.Allocated.Count > 8)
						{
							//task 13151; increased from 3 to 8
							yield return new FoundError(panel, null, FirePanel.sToString((FirePanel.OUTPUTTYPE)panelOutput.Type), Resources.SourceListSize);
						}

						// When checking for upload, any output whose automatic zone groups are
						// unpacked is an error.
						if (forUpload == true && panelOutput.AreAutomaticZoneGroupsUnpacked)
						{
							yield return new FoundError(panel, null, FirePanel.sToString((FirePanel.OUTPUTTYPE)panelOutput.Type), Resources.AutoZGsItemUnpacked);
						}

						// Warns when the panel is in automatic zone-group mode and this output
						// does not use automatic zone groups, yet its allocation list points at
						// zone groups inside the automatic range.
						if (panel.IsAutomaticZoneGroupMode(this.Site, panelType)
							&& !panelOutput.IsUsingAutomaticZoneGroups
							&& panel.AreAnyZGsInAutoZGRange(panelOutput.Allocated))
						{
							//  Feature 13471; Allocations list is referring to Automatic Zone Groups
							yield return new FoundError(panel, null, FirePanel.sToString((FirePanel.OUTPUTTYPE)panelOutput.Type), Resources.AllocationListIsRefAutoZG, true);
						}

						// A delay above 10 yields only a warning. A delay of exactly 10 passes.
						if (panelOutput.Delay > 10)
						{
							yield return new FoundError(panel, null, FirePanel.sToString((FirePanel.OUTPUTTYPE)panelOutput.Type), Resources.DelayMeansNonCompliantEN54_2, true);
						}
					}
				}

				// Together with lastLoop, this counts loops that hold devices so that gaps in loop
				// numbering can be detected after the loop scan.
				Int32 loopsWithDevices = 0;
				// Highest loop number that has at least one device. It stays 0 if no loop has
				// devices.
				Int32 lastLoop = 0;

				// Check each device on the panel:
				//  The device text must be less than 26 chars.
				//  For input devices,
				//      an isolate list must hold 1 to 8 sources
				//      and the input type cannot isolate itself
				//      and a cascade list must hold 1 to 7 sources
				//  For output devices,
				//      the output can only use 16 sources
				//      and if double knock is true, a single source for the output is warned about
				//      and every stage that is not disabled or SAV must have at least 1 source
				//      and an output cannot have global and non global outputs
				foreach (var loop in panel.EnumerateFireLoops(true))
				{
					// Only loops with devices are counted, but every enumerated loop is still
					// passed to the per-loop check below.
					if (loop.Devices.Count > 0)
					{
						++loopsWithDevices;
						// Math.Max keeps the result correct whatever order the loops are
						// enumerated in.
						lastLoop = Math.Max(lastLoop, loop.Number);
					}

					// Delegates to the per-loop overload and forwards its findings in order, so
					// loop findings appear between output and zone findings.
					foreach (FoundError error in this.PerformSanityCheck(panelType, panel, loop, forUpload))
					{
						yield return error;
					}
				}

				// If devices sit on loops 1 and 3, lastLoop is 3 but loopsWithDevices is 2, so an
				// empty-loop error is raised. Loops 1 and 2 both populated give 2 and 2, with no
				// error.
				if (lastLoop > loopsWithDevices)
				{
					yield return new FoundError(panel, null, string.Empty, Resources.EmptyLoops);
				}


				// Zone labels use the number from CalculateZone rather than the raw zone number.
				// The same 25-character text limit applies as for the panel.
				foreach (var zone in panel.EnumerateFireZones(true))
				{
					if (zone.Text.Length > 25)
					{
						yield return new FoundError(panel, null, String.Format(Resources.ZoneNumber, panel.CalculateZone(zone.Number)), Resources.TextTooLong);
					}
				}

				// A panel without a zone-group collection skips the group checks.
				if (panel.ZoneGroups != null)
				{
					foreach (var zoneGroup in panel.ZoneGroups.Groups)
					{
						// For panels other than CxPlus, each zone group must hold between 1 and
						// ZoneGroupLimit entries. With a limit of 16, both 0 and 17 entries fail,
						// while 16 passes.
						if (panel.TypeID != (Int32)FirePanel.PANELTYPE.CxPlus && (zoneGroup.Allocated.Count == 0 || zoneGroup.Allocated.Count > this.ZoneGroupLimit))
						{
							// The same error text covers both the empty case and the too-large
							// case, and it quotes the group number and the limit.
							yield return new FoundError(panel, null, String.Format(Resources.ZoneGroupNumber, zoneGroup.Number), String.Format(Resources.ZoneGroupsLimitNumber, zoneGroup.Number, this.ZoneGroupLimit));
						}
					}
				}
			}

            /// <summary>
            /// Performs sanity tests on a single loop of a panel
            /// </summary>
            /// <param name="panel">Panel to run sanity test on</param>
            /// <param name="loop">Loop to run sanity test on</param>
            /// <returns>Nothing; only returns sanity test errors</returns>
            public IEnumerable<FoundError> PerformSanityCheck(Lorletor.Panels.Common.Panel panelType, SISettings.FirePanel panel, SISettings.FireLoop loop, bool forUpload)
            {
                // Both counters start at zero on every call, so SounderLimit and IOLimit apply to
                // each loop separately, not to the whole panel.
                Int32 numSounders = 0;
                Int32 numIOUnits = 0;

                // Each device is checked for its type counts, its text length, then its inputs,
                // then its outputs.
                foreach (SISettings.FireDevice device in loop.EnumerateFireDevices(true))
                {
                    // Any of these ten type IDs counts as a sounder toward SounderLimit.
                    if (device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.CD
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.LS
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.LST
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.LSV
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.LSM
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.MLS
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.MLST
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.MLSV
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.MLSM
                        || device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.VAD)
                    {
                        numSounders++;
                    }

                    // Only MCX devices count toward IOLimit.
                    if (device.TypeID == (Int32)Lorletor.Devices.Fire.TYPE.MCX)
                    {
                        numIOUnits++;
                    }

                    // Device text longer than 25 characters is an error, and the location names
                    // the loop and the device address.
                    if (device.Text.Length > 25)
                    {
                        yield return new FoundError(panel, device, String.Format(Resources.LoopNumberAddressNumber,
                            loop.Number, device.Address), Resources.TextTooLong);
                    }

                    // Devices without inputs skip the input checks. The same null guard is used
                    // for outputs below.
                    if (device.Inputs != null)
                    {
                        // Each input trigger is checked separately. A ClipIn input can produce
                        // both the isolates-itself error and a list-size error.
                        foreach (SISettings.FireInput input in device.Inputs)
                        {
                            // no isolate itself
                            if (input.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.LOOPINPUTEVENT.ClipIn)
                            {
                                // Only the allocated entry's Address is compared with the device
                                // address, so an entry with the same address is treated as the
                                // device itself.
                                if (input.Allocated.Exists(delegate(SISettings.AllocatedEntry lhs) { return lhs.Address == device.Address; }))
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.InputNumber, input.Number)),
                                            Resources.DeviceIsolatesItself);
                                }
                            }

                            // max isolate
                            if ((input.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.LOOPINPUTEVENT.ClipIn || input.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.LOOPINPUTEVENT.Disable)
                                && (input.Allocated.Count == 0 || input.Allocated.Count > 8))
                            {
                                // The message is chosen by count. For example, 0 entries gives
                                // IsolateListEmpty and 9 entries gives IsolateListTooBig.
                                yield return new FoundError(panel,
                                    device,
                                    String.Format(Resources.TextSlashText,
                                        String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                        String.Format(Resources.InputNumber, input.Number)),
                                        input.Allocated.Count == 0 ? Resources.IsolateListEmpty : Resources.IsolateListTooBig);
                            }

                            // Transponder inputs form a cascade list that must hold 1 to 7
                            // entries.
                            if (input.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.LOOPINPUTEVENT.Transponder)
                            {
                                // The two cascade checks exclude each other, so at most one
                                // cascade error is reported per input.
                                if (input.Allocated.Count > 7)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.InputNumber, input.Number)),
                                            Resources.CascadeListTooBig);
                                }

                                // An empty cascade list is an error, not a warning.
                                if (input.Allocated.Count == 0)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.InputNumber, input.Number)),
                                            Resources.CascadeListIsEmpty);
                                }
                            }
                        }
                    }

                    // Each output is checked stage by stage, then its Disabled-trigger stages are
                    // compared against the other stages.
                    if (device.Outputs != null)
                    {
                        foreach (SISettings.FireOutput output in device.Outputs)
                        {
                            // Collects, for this output only, the stages whose trigger is
                            // Disabled. The comparison loop below uses them.
                            List<SISettings.FireOutputStage> globalStages = new List<SISettings.FireOutputStage>();
                            foreach (SISettings.FireOutputStage stage in output.Stages)
                            {
                                // Stages numbered above StageCount are inactive and ignored. With
                                // StageCount 2, stage 3 is skipped.
                                if (stage.Number > output.StageCount)
                                {
                                    continue;
                                }

                                // The effective source count decides both the double-knock warning
                                // and the no-sources warning.
                                Int32 allocatedSourcesCount;
                                // Packed Input or SAV stages are counted after zone groups are
                                // unpacked to zones. Everything else uses the raw entry count.
                                if (stage.AreAutomaticZoneGroupsUnpacked || (stage.Trigger != (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Input
                                    && stage.Trigger != (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.SAV))
                                {
                                    // Raw count: already-unpacked lists, or triggers whose entries
                                    // are not expanded.
                                    allocatedSourcesCount = stage.Allocated.Count;
                                }
                                else
                                {
                                    // For example, one zone group holding three zones counts as 3
                                    // here, so a double-knock stage on that group is not flagged
                                    // as single-source.
                                    allocatedSourcesCount = panel.UnpackZoneGroupsToZones(stage.Allocated).Count();
                                }

                                // A double-knock Input or Calculation stage with exactly one
                                // effective source produces a warning.
                                if (stage.DoubleKnock && allocatedSourcesCount == 1
                                    && (stage.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Input
                                    || stage.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Calculation))
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                            Resources.DoubleKnockSources, true);
                                }
                                else if (stage.Trigger != (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Disabled
                                    && stage.Trigger != (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.SAV
                                    && allocatedSourcesCount < 1)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                            Resources.OutputTriggerSources, true);
                                }

                                // The 16-entry limit uses the raw allocated count, not the
                                // unpacked zone count, and is skipped once automatic zone groups
                                // are unpacked.
                                if (!stage.AreAutomaticZoneGroupsUnpacked && stage.Allocated.Count > 16)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                        Resources.SourceListSize);
                                }

                                // As with panel outputs, an unpacked automatic zone-group stage is
                                // an error only when checking for upload.
                                if (forUpload == true && stage.AreAutomaticZoneGroupsUnpacked)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                        Resources.AutoZGsItemUnpacked);
                                }

                                // This warning applies only to Input and SAV stages that reference
                                // the automatic zone-group range while not using automatic zone
                                // groups.
                                if (panel.IsAutomaticZoneGroupMode(this.Site, panelType)
                                    && !stage.IsUsingAutomaticZoneGroups
                                    && (stage.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Input
                                    || stage.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.SAV)
                                    && panel.AreAnyZGsInAutoZGRange(stage.Allocated))
                                {
                                    //  Feature 13471; Allocations list is referring to Automatic Zone Groups
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                            Resources.AllocationListIsRefAutoZG, true);
                                }

                                // The same rule as for panel outputs: a stage delay above 10
                                // yields a warning.
                                if (stage.Delay > 10)
                                {
                                    yield return new FoundError(panel,
                                        device,
                                        String.Format(Resources.TextSlashText,
                                            String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address),
                                            String.Format(Resources.OutputNumber, output.Number)),
                                        Resources.DelayMeansNonCompliantEN54_2, true);
                                }

                                // If the stage is global then add it to the global list to check against.
                                // Task 13155 (chenck for circuit has been removed as it no-longer applies).
                                if (stage.Trigger == (Int32)Lorletor.Panels.FireAll.FirePanel.OUTPUTTRIGGER.Disabled)
                                {
                                    // The collected stages are compared against every active stage
                                    // of the same output in the loop below.
                                    globalStages.Add(stage);
                                }
                            }

                            // If global is on, it cannot be mixed with non-global, this check goes through 
                            // every global stage and any nn global stages with a delay last that the global 
                            // stage causing a check error.
                            foreach (SISettings.FireOutputStage stage in output.Stages)
                            {
                                // Inactive stages are skipped here too, but a collected Disabled
                                // stage could still be numbered above StageCount, because the
                                // first loop records it only after the skip.
                                if (stage.Number > output.StageCount)
                                {
                                    continue;
                                }

                                // Set when a conflict is found, so that the outer loop can stop
                                // after the first report for this output.
                                bool hasGlobalWithBox = false;
                                foreach (SISettings.FireOutputStage gStage in globalStages)
                                {
                                    // A conflict needs a different stage whose delay is at least
                                    // the collected stage's delay. The collected stage must also
                                    // be non-double-knock or the other double-knock, and
                                    // continuous or the other non-continuous. For example, a
                                    // collected stage with delay 0, no double-knock and continuous
                                    // clashes with a stage that has delay 5.
                                    if (stage != gStage
                                        && gStage.Delay <= stage.Delay
                                        && (gStage.DoubleKnock == false || stage.DoubleKnock == true)
                                        && (gStage.Continuous == true || stage.Continuous == false))
                                    {
                                        // Reported as a warning against the output, not the stage.
                                        yield return new FoundError(panel, 
                                            device, 
                                            String.Format(Resources.TextSlashText,
                                                String.Format(Resources.LoopNumberAddressNumber, loop.Number, device.Address), 
                                                String.Format(Resources.OutputNumber, output.Number)),
                                            Resources.OutputHasGlobalAndNonGlobal, true);
                                        // The inner break ends the search for this stage. The flag
                                        // then ends the outer stage loop as well.
                                        hasGlobalWithBox = true;
                                        break;
                                    }
                                }

                                // Without this break, each further clashing stage would repeat the
                                // same warning for the output.
                                if (hasGlobalWithBox)
                                {
                                    // stop here so that only one error message
                                    // is reported for this output.
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // The check is strict, so a loop with exactly SounderLimit sounders passes. It
                // runs after all devices, so the loop-level finding comes after any device
                // findings for the loop.
                if (numSounders > this.SounderLimit)
                {
                    // The loop number is the location, and the message quotes the limit.
                    yield return new FoundError(panel, null, String.Format(Resources.LoopNumber, loop.Number), String.Format(Resources.TooManySoundersNumber, this.SounderLimit));
                }

                // Mirrors the sounder check, using the MCX count and IOLimit.
                if (numIOUnits > this.IOLimit)
                {
                    // No device is attached, because the finding concerns the loop's total.
                    yield return new FoundError(panel, null, String.Format(Resources.LoopNumber, loop.Number), String.Format(Resources.TooManyIoUnits, this.IOLimit));
                }
            }
		}
		#endregion
	}
}
