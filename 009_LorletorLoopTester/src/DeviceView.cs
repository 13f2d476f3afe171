/*
 * A small tile showing one device: its icon, address, type name, two analogue values and status
 * text, with a background colour chosen from the device's state. The tile listens to the device's
 * LED change event and redraws through UpdateFromDevice, which the constructor also calls once.
 * Callers can add items to its context menu.
 */
using System;
using System.Windows.Forms;
using Lorletor.Devices.Common;

namespace Lorletor.LoopTester
{
	public partial class DeviceView : System.Windows.Forms.UserControl
	{
		#region Constructor

		public DeviceView (Device d)
		{
			dev = d;
			InitializeComponent();
			// Subscribed before the first UpdateFromDevice call, so LED changes after construction
			// also redraw the tile.
			dev.OnLEDChanged += LEDChanged;
			picDevIcon.Image = d.DeviceImageBoxed50;
			lblAddress.Text = d.Address.ToString();
			lblDevType.Text = d.DeviceTypeName;

			lblAddress.BackColor = System.Drawing.Color.White;
			UpdateFromDevice();
		}

		#endregion

		#region Properties and instance variables

		public readonly Device dev;

		#endregion

		private delegate void SetText (Control c, string text);
		private delegate void SetToolTip (Control c, string text);

		private void setToolTip (Control c, string text)
		{
			tp.SetToolTip(c, text);
		}

		private void setText (Control c, string text)
		{
			c.Text = text;
		}

		/// <summary>
		/// May run off the UI thread when the LED event fires. It then queues itself on the UI
		/// thread through BeginInvoke and returns at once.
		/// </summary>
		public void UpdateFromDevice ()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateFromDevice));
				return;
			}
			try
			{
				if (lblAnalogValues.InvokeRequired)
					lblAnalogValues.BeginInvoke(new SetText(setText), lblAnalogValues, string.Format("{0}, {1}", dev.AnalogueValue0Display, dev.AnalogueValue1Display));
				else
					lblAnalogValues.Text = string.Format("{0}, {1}", dev.AnalogueValue0Display, dev.AnalogueValue1Display);

				if (lblStatusMessage.InvokeRequired)
					lblStatusMessage.BeginInvoke(new SetText(setText), lblStatusMessage, dev.StatusText);
				else
					lblStatusMessage.Text = dev.StatusText;

				if (InvokeRequired)
					BeginInvoke(new SetToolTip(setToolTip), lblStatusMessage, dev.StatusText);
				else
					tp.SetToolTip(lblStatusMessage, dev.StatusText);

				// Colour order: a duplicated address gives orange ahead of everything, then a
				// first analogue value of 0 gives yellow, then the device state decides; a state
				// not listed in the switch leaves the previous colour.
				if (dev.LoopConnection.DualAddress(dev.Address))
					BackColor = System.Drawing.Color.Orange;
				else if (dev.AnalogueValue0 == 0)
					BackColor = System.Drawing.Color.Yellow;                  // analog board in pipeline, with no boards connected.
				else
					switch (dev.State)
					{
						case Device.DeviceState.RefreshFailure:
							BackColor = System.Drawing.Color.Red;
							break;

						case Device.DeviceState.Warning:
							BackColor = System.Drawing.Color.Pink;
							break;

						case Device.DeviceState.OK:
							BackColor = System.Drawing.Color.White;
							break;

						case Device.DeviceState.Away:
							BackColor = System.Drawing.Color.Yellow;
							break;
					}

				// The address box goes red while the device's test LED is on, independent of the
				// tile colour.
				lblAddress.BackColor = dev.TestLED ? System.Drawing.Color.Red : System.Drawing.Color.White;
			}
			catch (NotImplementedException)
			{
				// A NotImplementedException from any device property read above greys the whole
				// tile; texts already set stay.
				BackColor = System.Drawing.Color.DarkGray;
			}
		}

		public void AddContentMenuItem (string text, System.Drawing.Image image, EventHandler eh)
		{
			var item = new ToolStripMenuItem(text, image, eh);
			// Registered with components so the Dispose override disposes it with the control; the
			// ToolStripItem overload does not register its item.
			components.Add(item);
			cm.Items.Add(item);
		}

		public void AddContentMenuItem (ToolStripItem item)
		{
			cm.Items.Add(item);
		}

		public void RemoveContentMenuItem (ToolStripMenuItem item)
		{
			cm.Items.Remove(item);
		}

		private void LEDChanged (Device d)
		{
			UpdateFromDevice();
		}
	}
}
