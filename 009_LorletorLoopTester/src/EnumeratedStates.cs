using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Edits which analogue values of an enumerating device stand for which state. A value not
	/// listed is a fault.
	/// </summary>
	public class EnumeratedStates : Form
	{
		private static readonly Device.DeviceState[] msStates = { Device.DeviceState.Normal, Device.DeviceState.Warn, Device.DeviceState.DeviceAlarm, Device.DeviceState.Fault };

		private readonly EnumeratingFireDevice mDevice;
		private readonly DataGridView grid = new DataGridView();

		public EnumeratedStates( EnumeratingFireDevice d )
		{
			mDevice = d;
			Text = d.DeviceTypeName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 300, 240 );

			grid.SetBounds( 12, 12, 276, 186 );
			grid.RowHeadersVisible = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add( "Value", "Value" );
			var state = new DataGridViewComboBoxColumn() { HeaderText = "State", DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox };
			state.Items.AddRange( msStates.Select( s => Device.sGetStatusText( s ) ).ToArray() );
			grid.Columns.Add( state );
			foreach( var kv in d.States.OrderBy( kv => kv.Key ) )
				grid.Rows.Add( kv.Key.ToString(), Device.sGetStatusText( kv.Value ) );

			var ok = new Button() { Text = "OK", Bounds = new Rectangle( 132, 208, 75, 23 ) };
			ok.Click += btnOK_Click;
			var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle( 213, 208, 75, 23 ) };
			Controls.AddRange( new Control[] { grid, ok, cancel } );
			CancelButton = cancel;
		}

		/// <summary>Takes the rows over into the device; a row with no valid value is left out.</summary>
		private void btnOK_Click( object sender, EventArgs e )
		{
			grid.EndEdit();
			mDevice.States.Clear();
			foreach( DataGridViewRow row in grid.Rows )
			{
				byte value;
				var text = row.Cells[ 1 ].Value as string;
				if( row.IsNewRow || !byte.TryParse( row.Cells[ 0 ].Value as string, out value ) || text == null )
					continue;
				mDevice.States[ value ] = msStates.First( s => Device.sGetStatusText( s ) == text );
			}
			mDevice.StatesChanged();
			DialogResult = DialogResult.OK;
		}
	}
}
