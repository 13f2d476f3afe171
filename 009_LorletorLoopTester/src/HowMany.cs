/*
 * A fixed-size modal dialog that asks for a count of addresses. The caller shows it and, when
 * ShowDialog returns DialogResult.OK, reads the chosen value from Well.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Asks how many addresses a ranged pre-address covers.
	/// </summary>
	public class HowMany : Form
	{
		private readonly NumericUpDown numCount = new NumericUpDown();

		public HowMany()
		{
			Text = Properties.Messages.LoopTester;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 260, 84 );

			var lbl = new Label() { Text = "How many addresses?", Location = new Point( 12, 16 ), AutoSize = true };
			numCount.SetBounds( 160, 12, 88, 20 );
			numCount.Minimum = 1;
			// The upper bound is byte.MaxValue, so the byte cast in Well cannot overflow, and
			// Minimum 1 keeps zero out.
			numCount.Maximum = byte.MaxValue;
			var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle( 92, 50, 75, 23 ) };
			var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle( 173, 50, 75, 23 ) };
			Controls.AddRange( new Control[] { lbl, numCount, ok, cancel } );
			// Each button carries a DialogResult, so clicking it closes the dialog with that
			// result. Enter and Esc are mapped to the two buttons here.
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The number of addresses chosen, 1 to 255.</summary>
		public byte Well
		{
			get { return ( byte ) numCount.Value; }
		}
	}
}
