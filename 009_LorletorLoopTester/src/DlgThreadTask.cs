using System;
using System.Drawing;
using System.Windows.Forms;
using Lorletor.Utils;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Runs a threaded task while showing its status. It closes with OK once the task has ended,
	/// whatever its result, and with Cancel when the user stops it.
	/// </summary>
	public class DlgThreadTask : Form
	{
		private readonly ThreadedTask mTask;
		private readonly Label lblStatus = new Label();
		private readonly System.Windows.Forms.Timer tPoll = new System.Windows.Forms.Timer() { Interval = 200 };
		private readonly bool mKeepOpen;

		/// <param name="keepOpen">true to wait for OK once the task has ended, false to close at once.</param>
		public DlgThreadTask( string title, Image icon, ThreadedTask task, bool keepOpen )
		{
			mTask = task;
			mKeepOpen = keepOpen;
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 380, 110 );

			var pic = new PictureBox() { Image = icon, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle( 12, 12, 48, 48 ) };
			lblStatus.SetBounds( 72, 12, 296, 56 );
			var cancel = new Button() { Text = "Cancel", Bounds = new Rectangle( 293, 76, 75, 23 ) };
			cancel.Click += ( s, e ) =>
			{
				if( mTask.IsBusy )
					mTask.StopAsync( TaskControl.STOPREASON.Cancel );
				else
					DialogResult = DialogResult.OK;
			};
			Controls.AddRange( new Control[] { pic, lblStatus, cancel } );
			tPoll.Tick += xPoll;
			// Closed while the task still runs (the window's close box): the task is stopped too,
			// so it lets go of its port.
			FormClosing += ( s, e ) =>
			{
				if( mTask.IsBusy )
					mTask.StopAsync( TaskControl.STOPREASON.Cancel );
			};
			Shown += ( s, e ) =>
			{
				mTask.Start();
				tPoll.Start();
			};
		}

		private void xPoll( object sender, EventArgs e )
		{
			lblStatus.Text = mTask.Status.StatusFull;
			if( mTask.IsBusy )
				return;
			tPoll.Stop();
			if( mTask.Control.ShouldEnd )
				DialogResult = DialogResult.Cancel;
			else if( !mKeepOpen )
				DialogResult = DialogResult.OK;
		}
	}
}
