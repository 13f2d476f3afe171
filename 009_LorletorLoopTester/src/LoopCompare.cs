using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using Lorletor.Devices.EasiCheck;
using Lorletor.Devices.Fire;
using Lorletor.SI.Config;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Sets each device of a loop from a site file beside the device read at its address, one
	/// DeviceComparison a row. An address where nothing was read shows a Missing device; a device
	/// read at an address the loop does not hold makes the loops mismatch.
	/// </summary>
	public class LoopCompare : Form
	{
		public LoopCompare( SISettings.Panel panel, SISettings.Loop loop, List<Device> devices )
		{
			Text = ( panel.Text ?? string.Empty ) + " - " + string.Format( Properties.Messages.LoopNumber, loop.Number );
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size( 540, 420 );

			var list = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			var baseType = panel is SISettings.ECPanel ? typeof( EasiCheck2Device ) : typeof( FireDevice );
			bool match = true;
			foreach( var si in loop.EnumerateDevices( true ) )
			{
				var read = devices.FirstOrDefault( d => d.Address == si.Address ) ?? new Missing() { Address = ( byte ) si.Address };
				var row = new DeviceComparison( baseType, si.Address, si, read );
				match &= row.Match;
				list.Controls.Add( row );
			}
			match &= devices.All( d => loop.FindDevice( d.Address ) != null );
			var result = new Label() { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Text = match ? Properties.Messages.LoopCompareMatch : string.Format( Properties.Messages.LoopCompareMismatch, list.Controls.Count, devices.Count ) };
			var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Controls.AddRange( new Control[] { list, result, ok } );
			AcceptButton = CancelButton = ok;
		}
	}
}
