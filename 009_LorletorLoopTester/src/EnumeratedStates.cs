using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Edits which analogue values of an enumerating device stand for which state, one line a
	/// value, with an empty line to add one. A line with no state is dropped; a value not listed
	/// is a fault.
	/// </summary>
	public class EnumeratedStates : Form
	{
		private static readonly Device.DeviceState[] msStates = { Device.DeviceState.Normal, Device.DeviceState.Warn, Device.DeviceState.DeviceAlarm, Device.DeviceState.Fault };

		private readonly EnumeratingFireDevice mDevice;
		private readonly List<KeyValuePair<NumericUpDown, ComboBox>> mLines = new List<KeyValuePair<NumericUpDown, ComboBox>>();

		public EnumeratedStates( EnumeratingFireDevice d )
		{
			mDevice = d;
			Text = d.DeviceTypeName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add( new Label() { Text = "Value", Bounds = new Rectangle( 12, 8, 70, 16 ) } );
			Controls.Add( new Label() { Text = "State", Bounds = new Rectangle( 90, 8, 150, 16 ) } );
			foreach( var kv in d.States.OrderBy( kv => kv.Key ) )
				xAddLine( kv.Key, Array.IndexOf( msStates, kv.Value ) + 1 );
			xAddLine( 0, 0 );

			int y = 36 + mLines.Count * 28;
			var ok = new Button() { Text = "OK", Bounds = new Rectangle( 84, y, 75, 23 ) };
			ok.Click += btnOK_Click;
			var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle( 165, y, 75, 23 ) };
			Controls.AddRange( new Control[] { ok, cancel } );
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new Size( 252, y + 35 );
		}

		private void xAddLine( byte value, int state )
		{
			int y = 28 + mLines.Count * 28;
			var num = new NumericUpDown() { Maximum = byte.MaxValue, Value = value, Bounds = new Rectangle( 12, y, 70, 20 ) };
			var cbo = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle( 90, y, 150, 21 ) };
			cbo.Items.Add( string.Empty );
			cbo.Items.AddRange( msStates.Select( s => Device.sGetStatusText( s ) ).ToArray() );
			cbo.SelectedIndex = state;
			Controls.AddRange( new Control[] { num, cbo } );
			mLines.Add( new KeyValuePair<NumericUpDown, ComboBox>( num, cbo ) );
		}

		/// <summary>Takes the lines over into the device, which works out its state again.</summary>
		private void btnOK_Click( object sender, EventArgs e )
		{
			mDevice.States.Clear();
			foreach( var line in mLines )
				if( line.Value.SelectedIndex > 0 )
					mDevice.States[ ( byte ) line.Key.Value ] = msStates[ line.Value.SelectedIndex - 1 ];
			mDevice.StatesChanged();
			DialogResult = DialogResult.OK;
		}
	}
}
