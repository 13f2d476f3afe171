/*
 * Lets the user edit the three optional value ranges of an analogue fire device in place. The
 * constructor copies each range into a tick box and a min/max pair, and each tick box enables or
 * disables its group. Closing the form by any route writes the controls back onto the same device
 * object, so there is no cancel path.
 */
using System;			// for Exception and EventArgs
using System.Windows.Forms;
using Lorletor.Devices.Common;	// Device
using Lorletor.Devices.Fire;
using Lorletor.Devices.EasiCheck;
using Lorletor.Panels.FireAll;

namespace Lorletor.LoopTester
{
	public partial class AnalogueRanges : Form
	{
		#region Instance Variables
		/// <summary>
		/// The device passed in by the caller; its ranges are replaced when the form closes.
		/// </summary>
		private Lorletor.Devices.Fire.AnalogueFireDevice device;
		#endregion

		#region Constructor
		public AnalogueRanges (Lorletor.Devices.Fire.AnalogueFireDevice ad)
		{
			device = ad;
			InitializeComponent();

			// A null range shows as an unticked box with its group disabled and the spin boxes
			// left at their designer defaults.
			chkOK.Checked = device.OK != null;
			grpOkRange.Enabled = device.OK != null;
			if (device.OK != null)
			{
				numOkMin.Value = device.OK.Min;
				numOkMax.Value = device.OK.Max;
			}

			chkPreAlarm.Checked = device.PreAlarm != null;
			grpPreAlarmRange.Enabled = device.PreAlarm != null;
			if (device.PreAlarm != null)
			{
				numPreAlarmMin.Value = device.PreAlarm.Min;
				numPreAlarmMax.Value = device.PreAlarm.Max;
			}

			chkAlarm.Checked = device.Alarm != null;
			grpAlarmRange.Enabled = device.Alarm != null;
			if (device.Alarm != null)
			{
				numAlarmMin.Value = device.Alarm.Min;
				numAlarmMax.Value = device.Alarm.Max;
			}
		}

		#endregion

		#region Private methods

		private void chkAlarm_CheckedChanged (object sender, EventArgs e)
		{
			grpAlarmRange.Enabled = chkAlarm.Checked;
		}

		private void chkPreAlarm_CheckedChanged (object sender, EventArgs e)
		{
			grpPreAlarmRange.Enabled = chkPreAlarm.Checked;
		}

		private void chkOK_CheckedChanged (object sender, EventArgs e)
		{
			grpOkRange.Enabled = chkOK.Checked;
		}

		#endregion

		private void updateDevice ()
		{
			// Each ticked range becomes a new Range built from its spin boxes; the casts to Byte
			// hold because the designer caps every spin box at 255.
			if (chkOK.Checked)
				device.OK = new Device.Range((Byte)numOkMin.Value, (Byte)numOkMax.Value);
			else
				device.OK = null;

			if (chkPreAlarm.Checked)
				device.PreAlarm = new Device.Range((Byte)numPreAlarmMin.Value, (Byte)numPreAlarmMax.Value);
			else
				device.PreAlarm = null;

			if (chkAlarm.Checked)
				device.Alarm = new Device.Range((Byte)numAlarmMin.Value, (Byte)numAlarmMax.Value);
			else
				device.Alarm = null;
		}


		private void btnDone_Click (object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs for the Done button and the window's close box alike.
		/// </summary>
		private void AnalogueRanges_FormClosing (object sender, FormClosingEventArgs e)
		{
			updateDevice();
		}
	}
}
