/*
 * Builds configuration objects for a connected loop tester. CreatePanel picks a lighting (EC) or
 * fire panel from the connector's mode, and CreateLoop fills a loop on that panel with the
 * connector's devices, all in one zone. SanityChecks runs fire checks against a temporary site.
 * DownloadPanel reads a panel over a serial port behind a modal progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Lorletor.Utils;
using Lorletor.Devices.Common;
using static Lorletor.SI.Config.SISettings;
using static Lorletor.SI.Config.SanityTests;
using Lorletor.SI.FireTrans;
using Lorletor.SI.FireFileImport;
using Lorletor.SI.EasiCheckTrans;
using Lorletor.Panels.FireAll;
using Panel = Lorletor.SI.Config.SISettings.Panel;
using FirePanel = Lorletor.SI.Config.SISettings.FirePanel;

namespace Lorletor.LoopTester
	{
	class SiteInstallerInterface
		{
		public static Panel CreatePanel(LoopConnector ld)
			{
			Panel panel;

			// if LightMode panel create basic EC panel otherwise create basic fire panel
			if (ld.IsLightingMode)
				{
				panel = new ECPanel();
				panel.TypeID = 4;
				}
			else
				{
				panel = new FirePanel();
				panel.TypeID = 1;
				}
			panel.CreateAllNewIDs();
			return panel;
			}

		public static Loop CreateLoop(int loopNo, LoopConnector ld)
			{
			return CreateLoop(loopNo, ld, null);
			}

		public static Loop CreateLoop(int loopNo, LoopConnector ld, Panel pc)
			{

			// Without a supplied panel, a new one is made from the connector's mode, so the loop
			// type follows it.
			if (pc == null)
				pc = CreatePanel(ld);

			// create loop
			Loop newLoop = pc.CreateNewLoop(loopNo);

			// Every device goes into the first zone found; zone 1 is created only when the panel
			// has none.
			Zone newZone = pc.EnumerateZones(true).FirstOrDefault();
			if (newZone == null)
				{
				newZone = pc.CreateNewZone(1);
				newZone.Text = "1";
				pc.AddZone(newZone);
				}

			foreach (var device in ld.Devices)
				{
				// Missing entries are skipped, so their addresses stay empty on the new loop.
				if (device is Lorletor.Devices.Common.Missing)
					continue;

				// create device and add it to the loop
				newLoop.AddDevice(device.Address, newZone.Number, string.Format(Lorletor.LoopTester.Properties.Messages.AddressNumber, device.Address), device, device.TypeID);
				}

			// set unique IDs
			newLoop.CreateAllMissingIDs();

			return newLoop;
			}

		public static IEnumerable<FoundError> SanityChecks(Loop loop)
			{
			// Only fire loops are checked; any other loop yields an empty sequence. As an
			// iterator, none of this setup runs until the result is enumerated.
			FireLoop fireLoop = loop as FireLoop;

			if (fireLoop != null)
				{
				// create an aritificial site for the sanity checker
				FireSite site = new FireSite();
				site.CreateAllNewIDs();

				FirePanel panel = new FirePanel();
				Lorletor.Panels.FireAll.DF6000 pdef = new DF6000();
				panel.TypeID = pdef.TypeID;
				panel.CreateAllNewIDs();

				site.Panels.Add(panel);

				// Sounder and I/O limits per loop come from the DF6000 definition.
				Fire sanity = new Fire(site, pdef.MaxSoundersPerLoop, pdef.MaxIOPerLoop, 250);

				foreach (var error in sanity.PerformSanityCheck(pdef, panel, fireLoop, false))
					yield return error;
				}
			}

		public static Panel DownloadPanel(Form parent, string comPort, LoopConnector ld)
			{
			// A null connector is treated as fire mode.
			bool lightingLoop = ld != null ? ld.IsLightingMode : false;

			SerialTransfer task;
			if (lightingLoop)
				{
				ECConfigTransfer.Retrieve ecTask = new ECConfigTransfer.Retrieve(Lorletor.LoopTester.Properties.Messages.DownloadFromECPanel);
				ecTask.SetPort(comPort);
				task = ecTask;
				}
			else
				{
				FireConfigTransfer.Retrieve fireTask = new FireConfigTransfer.Retrieve(new Version(3, 0, 0, 0), Lorletor.LoopTester.Properties.Messages.DownloadFromFirePanel);
				fireTask.SetPort(comPort);
				task = fireTask;
				}

			// A dialog that does not end with OK returns null rather than throwing.
			if (!RunDownload(parent, task))
				return null;

			// After a completed dialog, a result that is not a Panel is turned into an exception,
			// carrying the reason the transfer recorded when it has one.
			if (task.Result.SuccessResult is Panel)
				return task.Result.SuccessResult as Panel;
			else if (task.Result.FailureResult is string)
				throw new Exception(task.Result.FailureResult as string);
			else
				throw new Exception(Lorletor.LoopTester.Properties.Messages.DownloadFailed);
			}

		public static bool RunDownload(Form parent, SerialTransfer task)
			{
			using (DlgThreadTask dialog = new DlgThreadTask(task.Title, Lorletor.LoopTester.Properties.Resources.serial64, task, false))
				{
				// Only an OK result counts as success; the dialog is disposed either way.
				return dialog.ShowDialog(parent) == DialogResult.OK;
				}
			}
		}
	}
