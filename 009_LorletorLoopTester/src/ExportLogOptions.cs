/*
 * A small dialog, built in code, whose three check boxes decide which LogEvent types go into the
 * export. Save asks for a file, writes the log through LogWriter.Html with that type list, and
 * closes with OK only when the writing succeeds. A failed write shows the error and leaves the
 * dialog open for another try, and a cancelled file choice returns to it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Chooses which kinds of history log entries to export, and writes them to an HTML file.
	/// </summary>
	public class ExportLogOptions : Form
	{
		private readonly Log mLog;
		private readonly CheckBox chkEvents = new CheckBox() { Text = "Events", Checked = true };
		private readonly CheckBox chkStates = new CheckBox() { Text = "Device state changes", Checked = true };
		private readonly CheckBox chkComms = new CheckBox() { Text = "Bytes sent and received", Checked = true };

		public ExportLogOptions( Log log )
		{
			mLog = log;
			Text = Properties.ReportContent.LoopHistoryTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 260, 130 );

			chkEvents.SetBounds( 12, 12, 236, 20 );
			chkStates.SetBounds( 12, 36, 236, 20 );
			chkComms.SetBounds( 12, 60, 236, 20 );
			var save = new Button() { Text = "Save...", Bounds = new Rectangle( 92, 96, 75, 23 ) };
			save.Click += btnSave_Click;
			var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle( 173, 96, 75, 23 ) };
			Controls.AddRange( new Control[] { chkEvents, chkStates, chkComms, save, cancel } );
			AcceptButton = save;
			CancelButton = cancel;
		}

		/// <summary>The kinds of entries ticked, as LogWriter.Write takes them.</summary>
		private List<Type> Filter
		{
			get
			{
				// Built fresh on each read from the boxes' current state; with no box ticked the
				// list is empty and is passed on as it is.
				var filter = new List<Type>();
				if( chkEvents.Checked )
					filter.Add( typeof( LogEvent.General ) );
				if( chkStates.Checked )
					filter.Add( typeof( LogEvent.DeviceStateChange ) );
				if( chkComms.Checked )
					filter.Add( typeof( LogEvent.CommIo ) );
				return filter;
			}
		}

		private void btnSave_Click( object sender, EventArgs e )
		{
			using( var dlg = new SaveFileDialog() )
			{
				dlg.Filter = Properties.Messages.HtmlSaveFileFilter;
				dlg.DefaultExt = "html";
				if( dlg.ShowDialog( this ) != DialogResult.OK )
					return;
				try
				{
					// false overwrites an existing file instead of appending, and the using closes
					// the writer on success or failure before the dialog result is set.
					using( var stream = new StreamWriter( dlg.FileName, false ) )
						new LogWriter.Html( stream, mLog ).Write( Filter );
				}
				catch( Exception x )
				{
					MessageBox.Show( this, x.Message, Properties.Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning );
					return;
				}
			}
			// Reached only after the file was chosen and written without an exception.
			DialogResult = DialogResult.OK;
		}
	}
}
