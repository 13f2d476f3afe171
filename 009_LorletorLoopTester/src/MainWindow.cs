using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.Devices.EasiCheck;
using System.Threading;
using System.ComponentModel;
using Lorletor.SI.Config;
using Lorletor.Utils;
using static Lorletor.SI.Config.SanityTests;
using Lorletor.SI.FireFileImport;
using System.Collections.Specialized;
using Lorletor.SI.EasiCheckTrans;
using System.Linq;
using Lorletor.Utils;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Main app window.
	/// </summary>
	public partial class MainWindow : Form
	{
		private const int MAX_ONOFF_DEVICES = 10; // rule of thumb - use LEDs to identify devices if testing less than 10 devices, otherwise use messages onscreen

		private System.Threading.Timer tRefresh;                 // timer to request readings from devices
		private LoopConnector ld;
		private int validLoops;
		private SISettings.Panel mSelectedPanel;
		private SISettings.Loop mSelectedLoop;
		private ToolStripMenuItem mSelectLoopMenu;
		private ToolStripMenuItem resetDualAddressListMenuItem;
		private ConnectorListItem mSelectedConnector;
		private readonly string mTempDir;
		private Log ActiveLog = new Log();
		private List<SISettings.Panel> panels = new List<SISettings.Panel>();
		private IContainer gridComponents = new Container();
		private List<ConnectorListItem> mConnectors = new List<ConnectorListItem>();

		/// <summary>
		/// Main window constructor
		/// </summary>
		public MainWindow()
		{
			// prepare the temp directory to decompress databases etc to
			mTempDir = Path.Combine( Path.GetTempPath(), "looptester" );
			// CreateDirectory does nothing if the folder already exists.
			Directory.CreateDirectory( mTempDir );

			InitializeComponent();
			// The timer is created with no due time, so nothing fires until auto refresh is
			// ticked.
			tRefresh = new System.Threading.Timer( new TimerCallback( background_refreshAnalogueValues ) );

			ilTabs.Images.Add( "serial", Properties.Resources.serial_24 );
			ilTabs.Images.Add( "devices", Properties.Resources.devices_24 );
			ilTabs.Images.Add( "clipboard", Properties.Resources.clipboard_24 );

			ld = xTryLoadLD( Properties.Settings.Default.LoopType );
			xFillMenuLoopConnectors();
			xFillDownloadablePorts();
			xFillMenuLoadedPanels();
			xFillMRU();
			xSetEnabled();
			tabMain.SelectedTab = tabConnect;
			resetDualAddressListMenuItem = new ToolStripMenuItem(Properties.Messages.DualAddressListReset);
			resetDualAddressListMenuItem.Click += new System.EventHandler(resetLoopDualAddressList);

			//apply toolstrip colours
			tlpTop.RightToLeft = RightToLeft.No; //override toolstripcontainer fix here - cannot be above CreateRenderer otherwise looks odd.
			mnuMain.RightToLeft = RightToLeft;
			tsMain.RightToLeft = RightToLeft;
			mnuMain.Renderer = new Lorletor.Utils.MenuStrip( mnuMain.Items );
			tsMain.Renderer = new BordlessToolStrip();

		 	xUpdateBranding();
		}

		/// <summary>
		/// Updates the images onscreen with those documented by the Program.Branding record for the selected site.
		/// </summary>
		private void xUpdateBranding()
		{
 			//combine back image with logo
  			var bkgroundImg = Program.sBranding.TopRightBackImg as Bitmap;
  			var siLogo = Program.sBranding.CompanyLogoSmall;
  			using( var gfx = Graphics.FromImage( bkgroundImg ) )
  			{
  				// The logo is drawn onto the shared branding bitmap, 16 px from its right edge and
  				// 3 px from the top. For example, a 300 px wide background and a 100 px logo give
  				// x = 184.
  				Lorletor.Utils.Drawing.sDrawImage( gfx, Program.sBranding.CompanyLogoSmall, bkgroundImg.Width - siLogo.Width - 16, 3 );
 			}
			pbTopRightLogo.Image = bkgroundImg;
			statusStripCtrl.BackgroundImage = Program.sBranding.StatusBackImg;
			tsMain.BackgroundImage = Program.sBranding.ButtonMenuBackImg;
			mnuMain.BackgroundImage = Program.sBranding.DropMenuBackImg;
			lblTitle.Text = Program.sBranding.Product.ProductTitle + " v" + System.Windows.Forms.Application.ProductVersion;
			pictureBox1.Image = Program.sBranding.Product.ProductLogo128;
		}

		#region code to populate menus of loaded panels and serial ports
		private void xFillMenuLoopConnectors()
		{
			mConnectors.Clear();
			foreach(Type T in Reflection.ImplementorsOf( new[] { typeof( LoopConnector ) } ))
			{
				var conn = new ConnectorListItem( T );
				mConnectors.Add( conn );
				var mnu = new ToolStripMenuItem( conn.DisplayName );
				mnu.Image = conn.Logo16;
				mnu.Tag = conn;
				mnu.Click += new System.EventHandler( processSelectedConnector );
				connectToToolStripMenuItem.DropDownItems.Add( mnu );
				if( Properties.Settings.Default.LoopType.Equals( conn.type.Name ) )
					mSelectedConnector = conn;
			}
		}

		/// <summary>
		/// Ensures that enabling of menus and buttons is consistent. Call after anything that could change that.
		/// </summary>
		private void xSetEnabled()
		{
			bool bConfigured = ld != null && ld.Configured;
			bool bConnected = ld != null && ld.Connected;
			bool bAddress = bConnected && ld is LoopConnector.ISupportAddressing;
			bool bTestLED = bConnected && ld is LoopConnector.ISupportTestLED;
			int iDev = bConnected ? ld.DeviceCount : 0;
			bool bLoop = bConnected && mSelectedLoop != null;
			int iDl = downloadFromPanelToolStripMenuItem.DropDownItems.Count;

			// Connect is offered only while disconnected and with a configured driver.
			toolStripButtonConnect.Enabled = btConnect.Enabled = quickConnectToolStripMenuItem.Enabled = bConnected ? false : bConfigured;
			toolStripButtonConnectTo.Enabled = btConnectTo.Enabled = connectToToolStripMenuItem.Enabled = !bConnected;
			toolStripButtonDisconnect.Enabled = btDisconnect.Enabled = disconnectToolStripMenuItem.Enabled = bConnected;
			toolStripButtonUsePreAddress.Enabled = usePreAddressedToolStripMenuItem.Enabled = bConnected;
			toolStripButtonSoftAddress.Enabled = softAddressToolStripMenuItem.Enabled = bAddress;
			toolStripButtonRemoveAddresses.Enabled = removeAddressesToolStripMenuItem.Enabled = bAddress;
			existingSoftAddressToolStripMenuItem.Enabled = bConnected && ld.PreAddressExistingEnabled;
			standardSoftAddressToolStripMenuItem.Enabled = bAddress;
			rangeSoftAddressToolStripMenuItem.Enabled = bAddress;
			loopSoftAddressToolStripMenuItem.Enabled = bAddress && bLoop;

			// Lighting every LED is only offered for 1 to 9 devices. With 10 or more, for example,
			// the button is disabled and its text changes, so devices are identified on screen
			// instead.
			toolStripButtonLEDOn.Enabled = allLEDsOnToolStripMenuItem.Enabled = ( ( iDev <= 0 || iDev >= MAX_ONOFF_DEVICES ) ? false : bTestLED );
			// While disconnected the normal text is shown even though the button is disabled.
			toolStripButtonLEDOn.Text = allLEDsOnToolStripMenuItem.Text = ( !bConnected || ( iDev < MAX_ONOFF_DEVICES ) ? Properties.Messages.TurnAllLedsOn : Properties.Messages.TurnAllLedsOnDisabled );

			toolStripButtonLEDOff.Enabled = allLEDsOffToolStripMenuItem.Enabled = ( iDev <= 0 ? false : bTestLED );
			toolStripButtonLEDCycle.Enabled = cycleLEDsInTurnToolStripMenuItem.Enabled = ( iDev <= 0 ? false : bTestLED );

			toolStripButtonCheck.Enabled = sanityCheckToolStripMenuItem.Enabled = bConnected;

			downloadFromPanelToolStripMenuItem.Enabled = ( iDl > 0 );
			saveDatabaseToolStripMenuItem.Enabled = ( iDev > 0 );
			selectLoopToolStripMenuItem.Enabled = ( validLoops > 0 );
			clearAllLoadedToolStripMenuItem.Enabled = ( validLoops > 0 );
			toolStripButtonCompare.Enabled = compareLoopsToolStripMenuItem.Enabled = bLoop;
			toolStripButtonRefreshAV.Enabled = btnRefresh.Enabled = ( iDev > 0 );

			lblConnection.Text = bConnected ? String.Format( Properties.Messages.Connected, ld.ConnectTarget ) : Properties.Messages.NotConnected;
		}


		#endregion code to populate menus

		#region methods for logging events

		/// <summary>Delegate method for updating log outside of thread control</summary>
		private delegate void updateLogTextCallback( LogEvent le );

		/// <summary>
		/// Adds text to the history log
		/// </summary>
		/// <param name="le">LogEvent item to add</param>
		private void updateLogText(LogEvent le)
		{
			// Rows are inserted at the top, so the newest entry is shown first.
			gridHistory.Rows.Insert( 0, le.Stamp, le.Event, le.Detail );
		}

		/// <summary>
		/// Assembles text to show a Comms transmission and adds to log
		/// </summary>
		/// <param name="dir">Direction of communication</param>
		/// <param name="data">Octect to log showing</param>
		public void AppendTextToCommHistory( LoopConnector.CommDirection dir, byte data )
		{
			var le = new LogEvent.CommIo( dir, data );
			ActiveLog.WriteEntry( le );
			updateLogTextWith( le );
		}

		/// <summary>
		/// Adds text to the event history log
		/// </summary>
		/// <param name="text">Text to log</param>
		public void AppendTextToEventHistory( string text )
		{
			var le = new LogEvent.General( text );
			ActiveLog.WriteEntry( le );

			//only applies to status bar
			if( InvokeRequired )
			{
				// The status label may only be touched on the UI thread, so calls from workers are
				// marshalled.
				this.BeginInvoke( (MethodInvoker)( () =>
				{
					lblStatus.Text = text;
				} ) );
			}
			else
				lblStatus.Text = text;

			updateLogTextWith( le );
		}

		/// <summary>
		/// Adds a log entry for a pending device status change
		/// </summary>
		/// <param name="dev">Device this log applies to</param>
		public void AppendTextToDeviceHistory( Device dev )
		{
			var le = new LogEvent.DeviceStateChange( dev );
			ActiveLog.WriteEntry( le );
			updateLogTextWith( le );
		}

		/// <summary>
		/// Ensures log updates occur in the window UI thread
		/// </summary>
		/// <param name="le">Log event to add</param>
		private void updateLogTextWith( LogEvent le )
		{
			if( this.InvokeRequired )
			{
				// BeginInvoke queues the update without blocking the worker or driver thread that
				// raised the event.
				this.BeginInvoke( new updateLogTextCallback( updateLogText ), new object[] { le } );
				return;
			}
			updateLogText( le );
		}

		#endregion methods for logging

		#region code to respond to button events

		/// <summary>
		/// Pre-addresses devices with accumulating addresses, and then looks for dual-addressing etc.
		/// </summary>
		private void cmsPreAddressStandard_Click(object sender, EventArgs e)
		{
			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_preAddressDevices );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_retrieveDevicesCompleted );
			gridDevices_Controls_Clear();
			worker.RunWorkerAsync();

			tabMain.SelectedTab = tabHistoryLog;
		}

		/// <summary>
		/// Pre-addresses devices with set range of addresses, and then looks for dual-addressing etc.
		/// </summary>
		private void cmsPreAddressRange_Click(object sender, EventArgs e)
		{
			var how = new HowMany();
			if( how.ShowDialog( this ) == DialogResult.OK )
			{
				var worker = new BackgroundWorker();
				worker.DoWork += new DoWorkEventHandler( background_preAddressDevices );
				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_retrieveDevicesCompleted );
				gridDevices_Controls_Clear();
				worker.RunWorkerAsync( how.Well );
				tabMain.SelectedTab = tabHistoryLog;
			}
		}

		/// <summary>
		/// Pre-addresses devices with one loop's range of addresses, and then looks for dual-addressing etc.
		/// </summary>
		private void cmsPreAddressRangeLoop_Click(object sender, EventArgs e)
		{
			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_preAddressDevices );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_retrieveDevicesCompleted );
			gridDevices_Controls_Clear();
			// The device count of the selected loop is used as the address range. It must fit in a
			// byte (0 to 255), or Convert.ToByte throws on the UI thread before the worker starts.
			worker.RunWorkerAsync( Convert.ToByte( mSelectedLoop.EnumerateDevices( false ).Count() ) );

			tabMain.SelectedTab = tabHistoryLog;
		}

		/// <summary>
		/// Displays a dialog to confirm user wishes to commit data change if anything is significantly wrong.
		/// </summary>
		/// <returns>true if confirmation dialog returns OK/True</returns>
		private bool xConfirm( string message )
		{
			return MessageBox.Show( this, message, Properties.Messages.PleaseConfirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.OK;
		}

		/// <summary>
		/// Applies addresses to analoguex devices, and then looks for dual-addressing etc.
		/// </summary>
		private void btnSoftAddr_click( object sender, EventArgs e )
		{
			bool bPwdWasCorrect;
			if( !PasswordInput.CheckPassword( "DeviceChangePassword", this, out bPwdWasCorrect ) )
				return;

			//if unconfigured, confirm user wishes to configure all devices.  Don't bother if password was entered
			if( !bPwdWasCorrect && !xConfirm( Properties.Messages.SoftAddressMsg ) )
				return;

			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_softAddressDevices );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_retrieveDevicesCompleted );
			worker.RunWorkerAsync();

			gridDevices_Controls_Clear();
			tabMain.SelectedTab = tabHistoryLog;
		}

		/// <summary>
		/// Assigns device objects to pre-addressed devices, and then looks for dual-addressing etc.
		/// </summary>
		private void cmsPreAddressExisting_Click( object sender, EventArgs e )
		{
			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_preAddressExisting );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_retrieveDevicesCompleted );
			gridDevices_Controls_Clear();
			worker.RunWorkerAsync();

			tabMain.SelectedTab = tabHistoryLog;
		}

		/// <summary>
		/// Creates and launches background thread to refresh analogue values (values are checked in the method first)
		/// </summary>
		private void btnRefresh_Click( object sender, EventArgs e )
		{
			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_refreshAnalogueValues );
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Clears all log history entries
		/// </summary>
		private void btnClearLog_Click( object sender, EventArgs e )
		{
			gridHistory.Rows.Clear();
			// A new Log is started rather than cleared, so an export dialog already holding the
			// old log keeps its entries.
			this.ActiveLog = new Log();
		}

		/// <summary>
		/// Displays log settings to export log to a file
		/// </summary>
		private void btnExportLog_Click( object sender, EventArgs e )
		{
			new ExportLogOptions( this.ActiveLog ).ShowDialog( this );
		}

		/// <summary>
		/// Produces an HTML file reporting statuses of all units by loop + analogue values where appropriate
		/// </summary>
		private void btnLoopSummary_Click( object sender, EventArgs e )
		{
			using( var dlg = new SaveFileDialog() )
			{
				dlg.Filter = Properties.Messages.HtmlSaveFileFilter;
				dlg.DefaultExt = "html";
				if( dlg.ShowDialog( this ) == DialogResult.OK )
				{
					var stream = new StreamWriter( dlg.FileName, false );
					var writer = new StatusWriter( stream, ActiveLog, ld.Devices );
					writer.Write();
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Turns all devices on
		/// </summary>
		private void btnLedsOn_Click( object sender, EventArgs e )
		{
			var worker = new BackgroundWorker();
			worker.DoWork += ( object bws, DoWorkEventArgs bwe ) =>
			{
				foreach( var d in ld.Devices.ToArray() )
					d.TestLED = true;
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Turns all devices off
		/// </summary>
		private void btnLedsOff_Click( object sender, EventArgs e )
		{
			var worker = new BackgroundWorker();
			worker.DoWork += ( object bws, DoWorkEventArgs bwe ) =>
			{
				foreach( var d in ld.Devices.ToArray() )
					d.TestLED = false;
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Disconnects from hardware device
		/// </summary>
		private void btnDisconnect_Click( object sender, EventArgs e )
		{
			//disconnect last device
			if( ld != null )
			{
				if( ld.Connected )
					AppendTextToEventHistory( String.Format( Properties.Messages.Disconnecting, new ConnectorListItem( ld.GetType() ).DisplayName, ld.ConnectTarget ) );
				ld.Disconnect();
				gridDevices_Controls_Clear();
			}

			xSetEnabled();

			//move back to the config tab
			tabMain.SelectedTab = tabConnect;

		}

		/// <summary>
		/// Removes soft addresses from Analoguex units
		/// </summary>
		private void btnRemoveAddresses_Click( object sender, EventArgs e )
		{
			if( !( ld is LoopConnector.ISupportAddressing ) )
				return;

			bool bPwdWasCorrect;
			if( !PasswordInput.CheckPassword( "DeviceChangePassword", this, out bPwdWasCorrect ) )
				return;

			//if configured, confirm user wishes to configure all devices.  Don't bother if password was entered
			if( !bPwdWasCorrect && !xConfirm( Properties.Messages.RemoveAddressMsg ) )
				return;

			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler( background_removeAddresses );
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_removeAddressesCompleted );
			worker.RunWorkerAsync();

			tabMain.SelectedTab = tabHistoryLog;
		}

		/// <summary>
		/// Cycles LEDs on the devices
		/// </summary>
		private void btnLedsCycle_Click( object sender, EventArgs e )
		{
			if( ld is LoopConnector.ISupportTestLED )
			{
				var cycle = new LedCycle( ld as LoopConnector.ISupportTestLED );
				cycle.ShowDialog( this );
			}
		}

		/// <summary>
		/// Downloads, loads, or saves loop data
		/// </summary>
		private void btnLoopData_Click( object sender, EventArgs e )
		{
			// add options to menu
			var mnu = new ContextMenuStrip( components );

			var menu = new ToolStripMenuItem( Properties.Messages.LoopDataDownload );
			mnu.Items.Add( menu );

			menu.DropDown = new ContextMenuStrip();
			foreach( string i in SerialPort.GetPortNames() )
				menu.DropDown.Items.Add( i, null, new EventHandler( loopData_downloadFromPanel ) );

			{
				var menu2 = new ToolStripMenuItem( Properties.Messages.LoopDataLoadSI );
				mnu.Items.Add( menu2 );
				menu2.DropDown = new ContextMenuStrip();
				menu2.DropDown.Items.Add( Properties.Messages.LoopDataOpen, null, new EventHandler( loopData_loadFromSiteInstallerDatabaseDialog ) );
				if( Properties.Settings.Default.SiteInstallerMRU != null )
					foreach( string i in Properties.Settings.Default.SiteInstallerMRU )
						menu2.DropDown.Items.Add( i, null, new EventHandler( loopData_loadFromSiteInstallerDatabaseFile ) );

				if( panels.Count > 0 )
				{
					var menu3 = new ToolStripMenuItem( Properties.Messages.LoopDataSelect );
					mnu.Items.Add( menu3 );
					menu3.DropDown = new ContextMenuStrip();

					foreach( var p in panels )
					{
						var smi = new ToolStripMenuItem( p.Text ?? string.Empty );
						menu3.DropDown.Items.Add( smi );
						smi.DropDown = new ContextMenuStrip();

						foreach( var l in p.EnumerateLoops( true ) )
						{
							var smi2 = new ToolStripMenuItem( l.Number.ToString(), null, new EventHandler( loopData_select ) );
							smi2.Tag = l;
							smi.DropDown.Items.Add( smi2 );
							// Loops without devices are shown but disabled.
							smi2.Enabled = l.EnumerateDevices( false ).Any();
						}
					}
				}

				if( ld !=  null && ld.DeviceCount > 0)
					mnu.Items.Add( Properties.Messages.LoopDataSave, null, new EventHandler( loopData_saveToSiteInstallerDatabaseFile ) );
			}
			mnu.Show( Cursor.Position );
		}


		/// <summary>Runs sanity checks</summary>
		private void btnCheck_Click( object sender, EventArgs e )
		{
			//build a loop of all the downloaded devices
			var loop = SiteInstallerInterface.CreateLoop( 1, ld );
			var ret = SiteInstallerInterface.SanityChecks( loop ).ToList();

			//show results if any
			if( ret.Count > 0 )
				using( var f = new ConfigCheckResults( ret ) )
					f.ShowDialog( this );
			else
				MessageBox.Show( Properties.Messages.NoErrorsNoWarnings, Properties.Messages.SanityCheckComplete );
			return;
		}

		/// <summary>
		/// Configures the connection to a loop device
		/// </summary>
		private void btnConfigure_Click( object sender, EventArgs e )
		{
			if( ld == null )
				return;

			//ask the config driver to configure itself
			if( ld.Configure( this ) )
			{
				xSetEnabled();
				lblStatus.Text = ld.Configured ? Properties.Messages.ConnectorSelectedConfigured : Properties.Messages.ConnectorSelectedUnconfigured;
			}
		}

		/// <summary>Removes all addresses from devices on the loop (Analoguex only)</summary>
		private void background_removeAddresses( object sender, DoWorkEventArgs e )
		{
			if( ld is LoopConnector.ISupportAddressing )
			{
				try
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = true;
						picThinking.BringToFront();
					} ) );

					AppendTextToEventHistory( Properties.Messages.RemoveAddressesBegin );
					( ( LoopConnector.ISupportAddressing ) ld ).RemoveAddresses();
					AppendTextToEventHistory( Properties.Messages.RemoveAddressesComplete );
				}
				catch( Exception x )
				{
					MessageBox.Show( x.Message, Properties.Messages.RemoveAddressesFail, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				finally
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = false;
					} ) );
				}
			}
		}

		/// <summary>Latches onto the response after removing addresses</summary>
		private void background_removeAddressesCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			// After removing addresses, the device list is stale, so the grid is refreshed and a
			// standard pre-address is run again to rebuild it.
			updateDeviceDetails();
			// setup devices again
			cmsPreAddressStandard_Click( sender, e );
		}


		/// <summary>Pre-addresses devices with existing addresses, and then looks for dual-addressing etc.</summary>
		private void background_preAddressExisting( object sender, DoWorkEventArgs e )
		{
			try
			{
				this.BeginInvoke((MethodInvoker)( () =>
				{
					picThinking.Visible = true;
					picThinking.BringToFront();
				} ) );

				AppendTextToEventHistory( Properties.Messages.PreAddressBegin );
				ld.PreAddressExisting();
				AppendTextToEventHistory( String.Format( Properties.Messages.PreAddressComplete, ld.DeviceCount ) );
			}
			catch( Exception x )
			{
				MessageBox.Show( x.Message, Properties.Messages.PreAddressedFailed, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			finally
			{
				this.BeginInvoke((MethodInvoker)( () =>
				{
					picThinking.Visible = false;
				} ) );
			}
		}


		/// <summary>Pre-addresses devices with accumulating addresses, and then looks for dual-addressing etc.</summary>
		private void background_preAddressDevices( object sender, DoWorkEventArgs e )
		{
			if( ld is LoopConnector.ISupportAddressing )
				try
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = true;
						picThinking.BringToFront();
					} ) );

					AppendTextToEventHistory( Properties.Messages.PreAddressBegin );
					// A byte argument means a ranged pre-address, as passed by the range and loop
					// menus. No argument means the standard accumulating pre-address.
					if( e.Argument is byte )
						( ( LoopConnector.ISupportAddressing ) ld ).PreAddress( Convert.ToByte( e.Argument ) );
					else
						( ( LoopConnector.ISupportAddressing ) ld ).PreAddress();
					AppendTextToEventHistory( String.Format( Properties.Messages.PreAddressComplete, ld.DeviceCount ) );
				}
				catch( Exception x )
				{
					MessageBox.Show( x.Message, Properties.Messages.PreAddressedFailed, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				finally
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = false;
					} ) );
				}
		}


		/// <summary>Applies soft addresses to devices</summary>
		private void background_softAddressDevices( object sender, DoWorkEventArgs e )
		{
			if( ld is LoopConnector.ISupportAddressing )
			{
				try
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = true;
						picThinking.BringToFront();
					} ) );
					AppendTextToEventHistory( Properties.Messages.SoftAddressBegin );
					( ( LoopConnector.ISupportAddressing ) ld ).SoftAddress();
					AppendTextToEventHistory( String.Format( Properties.Messages.SoftAddressComplete, ld.DeviceCount ) );
				}
				catch( Exception x )
				{
					MessageBox.Show( x.Message, Properties.Messages.SoftAddressingFailed, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				finally
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = false;
					} ) );
				}
			}
		}

		/// <summary>Toggles device test LED, seperate thread to the UI</summary>
		private void mnuClick_toggleTestLED( DeviceView dv )
		{
			var worker = new BackgroundWorker();
			worker.DoWork += ( object wo, DoWorkEventArgs we ) =>
			{
				try
				{
					dv.dev.TestLED = !dv.dev.TestLED;
				}
				catch( Exception ex )
				{
					MessageBox.Show( ex.Message, Properties.Messages.TestLedToggleFail, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			};

			worker.RunWorkerAsync();
		}

		#endregion

		#region Redraw UI thread code, setup worker threads

		/// <summary>Sets up and displays devices</summary>
		private void background_retrieveDevicesCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			gridDevices_Controls_Clear();

			// This works on a snapshot array, so the driver changing its Devices list during the
			// loop does not break the enumeration.
			foreach( var dev in ld.Devices.ToArray() )
			{
				var devv = new DeviceView( dev );
				devv.Visible = false;
				if( ld is LoopConnector.ISupportTestLED )
					devv.AddContentMenuItem( Properties.Messages.ToggleTestLed, null, ( object param0, EventArgs param1 ) => mnuClick_toggleTestLED( devv ) );

				// Only analogue devices get the range dialog, and the view is refreshed after it
				// closes.
				var aDevView = dev as AnalogueFireDevice;
				if( aDevView != null )
					devv.AddContentMenuItem( Properties.Messages.AdjustRanges, null, ( object param0, EventArgs param1 ) =>
					{
						var dlg = new AnalogueRanges( aDevView );
						dlg.ShowDialog( this );
						devv.UpdateFromDevice();
					} );

				var eDevView = dev as EnumeratingFireDevice;
				if( eDevView != null )
					devv.AddContentMenuItem( Properties.Messages.AdjustEnumeratedValues, null, ( object param0, EventArgs param1 ) =>
					{
						var dlg = new EnumeratedStates( eDevView );
						dlg.ShowDialog( this );
						devv.UpdateFromDevice();
					} );

				devv.AddContentMenuItem( String.Format( Properties.Messages.AdjustCopyToOther, devv.dev.DeviceTypeName ), null, ( object param0, EventArgs param1 ) => copySettings( devv.dev ) );
				devv.AddContentMenuItem( String.Format( Properties.Messages.AdjustCopyToSimilar, devv.dev.DeviceTypeName.ToLower() ), null, ( object param0, EventArgs param1 ) => copySettingsSimilar( devv.dev ) );

				// Each view is tracked in gridComponents so the next clear disposes it.
				gridComponents.Add( devv );
				gridDevices.Controls.Add( devv );

			}

			updateDeviceDetails();
			// This only starts a worker. The read itself checks the connection, and if
			// disconnected it unticks auto refresh instead.
			btnRefresh_Click( sender, e );		// will only update AV's if connected

			tabMain.SelectedTab = tabDevices;

			xSetEnabled();
		}

		/// <summary>Background thread to get analogue values from devices on the loop, periodically</summary>
		private void background_refreshAnalogueValues( object sender, DoWorkEventArgs e )
		{
			background_refreshAnalogueValues( sender );
		}


		/// <summary>Background thread to get analogue values from devices on the loop, periodically</summary>
		private void background_refreshAnalogueValues( object sender )
		{
			if( ld != null )
			{
				try
				{
					if( ld.Connected )
					{
						this.BeginInvoke((MethodInvoker)( () =>
						{
							picThinking.Visible = true;
							picThinking.BringToFront();
						} ) );

						AppendTextToEventHistory( Properties.Messages.ReadAnalogueValuesBegin );
						ld.ReadAnalogueValues();
						// A short pause after reading before logging completion.
						Thread.Sleep( 2 );
						AppendTextToEventHistory( Properties.Messages.ReadAnalogueValuesComplete );
						updateDeviceDetails();
					}
					else
					{
						this.BeginInvoke((MethodInvoker)( () =>
						{
							chkAutoRefresh.Checked = false;
						} ) );
					}
				}
				catch( Exception x )
				{
					AppendTextToEventHistory( x.Message );
				}
				finally
				{
					this.BeginInvoke((MethodInvoker)( () =>
					{
						picThinking.Visible = false;

					} ) );
				}

				// add delay - don't use worker thread and sleep as plugins may be crap
				// and not respond in time, stopping the app from terminating
				if( chkAutoRefresh.Checked )
					tRefresh.Change( Convert.ToInt32( numRefreshDelay.Value ) * 1000, -1 );
			}
		}


		/// <summary>
		/// Attempts to connect to loop device, in does work
		/// </summary>
		private void background_connectLoopDevice( object sender, DoWorkEventArgs dwea )
		{
			try
			{
				AppendTextToEventHistory( String.Format( Properties.Messages.AttemptingToConnect, new ConnectorListItem( ld.GetType() ).DisplayName, ld.ConnectTarget ) );
				ld.Connect( this );
				AppendTextToEventHistory( String.Format( Properties.Messages.ConnectedTo, new ConnectorListItem( ld.GetType() ).DisplayName, ld.ConnectTarget ) );
			}
			catch( Exception x )
			{
				AppendTextToEventHistory( String.Format( Properties.Messages.ConnectFailed, ld.ConnectTarget, x.Message ) );
			}

		}

		/// <summary>
		/// Events to do after connected has completed
		/// </summary>
		private void background_connectLoopDeviceComplete( object sender, RunWorkerCompletedEventArgs e )
		{
			tabMain.SelectedTab = tabDevices;
			xSetEnabled();

			if( ld.Connected )
			{
				lstFilterDevType.Items.Clear();
				// The first entry, the base Device type, is the "show all" choice and is selected
				// by default below.
				lstFilterDevType.Items.Add( new DevFilterItem( typeof( Device ) ) );
				// Add all types provided by the installed loop driver
				foreach( var type in Reflection.ImplementorsOf( new[] { ld.DeviceClass } ) )
					lstFilterDevType.Items.Add( new DevFilterItem( type ) );
				lstFilterDevType.SelectedIndex = 0;

				lstFilterDevState.Items.Clear();
				// "Any" is added as a string on purpose; updateDeviceDetails tells it apart from
				// the real states by its type.
				lstFilterDevState.Items.Add( "Any" );
				lstFilterDevState.Items.Add( new DevFilterState( Device.DeviceState.Normal ) );
				lstFilterDevState.Items.Add( new DevFilterState( Device.DeviceState.Warn ) );
				lstFilterDevState.Items.Add( new DevFilterState( Device.DeviceState.Fault ) );
				lstFilterDevState.Items.Add( new DevFilterState( Device.DeviceState.Other ) );
				lstFilterDevState.SelectedIndex = 0;
			}

		}

		/// <summary>
		/// Clears out the Devices grid
		/// </summary>
		private void gridDevices_Controls_Clear()
		{
			// Disposing the container frees the old DeviceView controls and their menus. A new
			// container is needed because a disposed one cannot be reused.
			gridComponents.Dispose();
			gridComponents = new Container();
			gridDevices.Controls.Clear();
		}

		/// <summary>Loops through and updates devices on UI thread if necessary. Also sets LEDs to show next device. Also applies filter.</summary>
		private void updateDeviceDetails()
		{
			if( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)( () =>
				{
					updateDeviceDetails();
				} ) );
				return;
			}

			if( gridDevices.Controls.Count > 0 )
			{
				gridDevices.SuspendLayout();
				var dftInItem = lstFilterDevType.SelectedItem as DevFilterItem;

				// Both filter lists must already be filled here; they are filled on connect.
				foreach( DeviceView d in gridDevices.Controls )
				{
					d.UpdateFromDevice();
					//only make visible if matches the filter expression
					d.Visible = dftInItem.type.IsInstanceOfType( d.dev ) &&
						( lstFilterDevState.SelectedItem.GetType() != typeof( DevFilterState ) || d.dev.State == ( ( DevFilterState ) lstFilterDevState.SelectedItem ).state );
				}
				gridDevices.ResumeLayout();
			}

			if( chkAutoIll.Checked )
				setAutoLEDs();
		}

		/// <summary>Auto Illuminates devices (if set)</summary>
		private void setAutoLEDs()
		{
			// With auto illumination on, an LED is lit exactly for the devices that pass the
			// filter.
			foreach( DeviceView d in gridDevices.Controls )
				if( d.dev.TestLED != d.Visible )              // only change led if we need to, keeps performance up
					d.dev.TestLED = d.Visible;
		}

		/// <summary>Copies settings from one device to all others (if configured)</summary>
		/// <param name="source">Device with settings to copy to others in the loop</param>
		private void copySettings( Device source )
		{
			Type sourceType = source.GetType();
			foreach( var target in ld.Devices.ToArray() )
				if( !Object.ReferenceEquals( target, source ) && target.GetType() == sourceType )
					source.CopySettingsTo( target );

			updateDeviceDetails();
		}

		/// <summary>Copies settings from one device to all others (if configured)</summary>
		/// <param name="source">Device with settings to copy to others in the loop</param>
		private void copySettingsSimilar( Device source )
		{
			foreach( var target in ld.Devices.ToArray() )
				if( !Object.ReferenceEquals( target, source ) && target.GetType().BaseType == source.GetType().BaseType )
					source.CopySettingsTo( target );

			updateDeviceDetails();
		}

		/// <summary>
		/// Sets up or cancels a background thread to refresh analogue values.
		/// </summary>
		private void chkAutoRefresh_CheckedChanged( object sender, EventArgs e )
		{
			// A due time of 0 with period -1 starts one read at once, and the re-arm at the end of
			// that read keeps the cycle going. Timeout.Infinite stops the next firing, but a read
			// already running still completes.
			if( chkAutoRefresh.Checked )
				tRefresh.Change( 0, -1 );
			else
				tRefresh.Change( Timeout.Infinite, 0 );
		}

		#endregion

		#region misc code
		/// <summary>
		/// Button to connect to a loop
		/// </summary>
		private void btnConnect_Clicked( object sender, EventArgs e )
		{
			if( ld != null && ld.Configured )
			{
				var worker = new BackgroundWorker();
				worker.DoWork += new DoWorkEventHandler( background_connectLoopDevice );
				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( background_connectLoopDeviceComplete );
				worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Saves the last state of settings on form close
		/// </summary>
		private void MainWindow_FormClosed( object sender, FormClosedEventArgs e )
		{
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Re-evaluates UI for filtering devices
		/// </summary>
		private void lstFilterDevType_SelectedIndexChanged( object sender, EventArgs e )
		{
			updateDeviceDetails();
		}

		/// <summary>
		/// Re-evaluates UI for filtering devices
		/// </summary>
		private void lstFilterDevState_SelectedIndexChanged( object sender, EventArgs e )
		{
			updateDeviceDetails();
		}

		/// <summary>Changes State</summary>
		private void chkAutoIll_CheckedChanged( object sender, EventArgs e )
		{
			if( chkAutoIll.Checked )
				setAutoLEDs();
			else if( ld != null )
			{
				// turn all LED's off
				foreach( var dev in ld.Devices.ToArray() )
					if( dev.TestLED )
						dev.TestLED = false;
			}
		}
		#endregion misc code

		#region Menu Options

		#region loop device code
		private LoopConnector xTryLoadLD( string name )
		{
			LoopConnector ld = null;
			try
			{
				// Any failure to create the driver is swallowed and gives null, leaving no driver
				// loaded.
				ld = Reflection.CreateObject<LoopConnector>( name );
			}
			catch
			{
			}
			if( ld == null )
				return null;

			// The loggers are attached before ReadSettings so anything the driver reports while
			// reading its settings is logged.
			ld.CommLogger += new LoopConnector.CommEvent( AppendTextToCommHistory );
			ld.EventLogger += new LoopConnector.TextEvent( AppendTextToEventHistory );
			ld.OnDeviceStateChanged += new Device.DeviceEvent( AppendTextToDeviceHistory );
			ld.OnDualAddressFound += new Device.DeviceEvent( dualAddressFound );
			// Settings are read last, once all events are attached.
			ld.ReadSettings();

			return ld;
		}

		/// <summary>Loads a named loop device driver to use in the app</summary>
		/// <param name="sender">the device driver type selected from the menu</param>
		/// <param name="e">Unused</param>
		private void processSelectedConnector( object sender, EventArgs e )
		{
			var mnu = sender as ToolStripMenuItem;
			if( mnu == null )
				return;

			var con = mnu.Tag as ConnectorListItem;
			if( con == null )
				return;

			var ld = xTryLoadLD( con.type.Name );
			if( ld == null )
				return;
			// The new driver is configured before the old one is touched. If the user cancels, the
			// current driver stays loaded and connected.
			if( !ld.Configure( this ) )
				return;

			// The old driver is disconnected only once the replacement is accepted.
			if( this.ld != null )
				btnDisconnect_Click( sender, e );
			this.ld = ld;
			// The setting stores the type name, which xTryLoadLD uses to recreate the driver at
			// startup.
			Properties.Settings.Default.LoopType = con.type.Name;

			try
			{
				// A failure to save settings is ignored; the new driver is still used for this
				// session.
				Properties.Settings.Default.Save();
			}
			catch
			{ }

			if( ld == null || !ld.Configured )
				lblStatus.Text = Properties.Messages.ConnectorSelectedUnconfigured;
			else
				btnConnect_Clicked( sender, e );
		}

		/// <summary>
		/// Gets the DeviceView control matching the device object
		/// </summary>
		/// <param name="d">Device to look up</param>
		/// <returns>Devices, or Null if not found.</returns>
		private DeviceView xGetDeviceView( Device d )
		{
			foreach( DeviceView dv in gridDevices.Controls )
				if( dv.dev == d )
					return dv;
			return null;
		}

		private void dualAddressFound( Device d )
		{
			// Raised by the driver's read on a worker thread; the questions are asked on the UI
			// thread once the read has let go of the port.
			if( InvokeRequired )
			{
				BeginInvoke( (MethodInvoker)( () => dualAddressFound( d ) ) );
				return;
			}
			var dv = xGetDeviceView( d );
			if( dv == null )
				return;

			// The reset entry is one shared menu item, added to each view that reports a dual
			// address and removed from all views on reset.
			dv.AddContentMenuItem( resetDualAddressListMenuItem );

			//turn on device and ask user to count
			if( MessageBox.Show( String.Format( Properties.Messages.DualAddressLedsQuestion, d.Address ), Properties.Messages.DualAddress, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes )
			{
				// The LED stays on unless the user answers Yes to the second question.
				d.TestLED = true;
				if( MessageBox.Show( Properties.Messages.DualAddressLedsOffQuestion, Properties.Messages.DualAddress, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
					d.TestLED = false;
			}
		}

		/// <summary>
		/// Clears the list of known dual-addressed devices
		/// </summary>
		private void resetLoopDualAddressList( object sender, EventArgs e )
		{
			if( ld != null )
			{
				AppendTextToEventHistory( Properties.Messages.ResetDualAddressBegin );
				ld.ResetDualAddressFlag();
				AppendTextToEventHistory( Properties.Messages.ResetDualAddressComplete );

				//remove menu option from all views
				foreach( DeviceView v in gridDevices.Controls )
					v.RemoveContentMenuItem( resetDualAddressListMenuItem );
			}
		}
		#endregion loop device code

		#region File/site installer Menu Code

		#region loop data menu code
		private String xCreateTempCopyOfFile( String path )
		{
			// The returned path may no longer exist if the copy failed, since the temp file is
			// deleted then. Callers must check for the file.
			string stempFile = Path.GetTempFileName();
			try
			{
				File.Copy( path, stempFile, true );
			}
			catch
			{
				try
				{
					File.Delete( stempFile );
				}
				catch
				{ }
			}
			return stempFile;
		}

		/// <summary>
		/// Builds the list of panel names + loopnumbers in the Menu. Replace the submenu items with resulting string.
		/// </summary>
		private void xFillMenuLoadedPanels()
		{
			selectLoopToolStripMenuItem.DropDownItems.Clear();
			// validLoops counts every listed loop, including disabled empty ones, and xSetEnabled
			// uses it to enable the select and clear menus.
			validLoops = 0;
			foreach( var panel in panels )
				if( panel.EnumerateLoops( false ).Any() )
				{
					var popup = new ToolStripMenuItem( panel.Text ?? string.Empty, Properties.Resources.panel_small );
					popup.Tag = panel;
					selectLoopToolStripMenuItem.DropDownItems.Add( popup );

					foreach( var l in panel.EnumerateLoops( true ) )
					{
						var loop = new ToolStripMenuItem( String.Format( Properties.Messages.LoopNumber, l.Number ), Properties.Resources.loop_small, new EventHandler( loopData_select ) );
						loop.Tag = l;
						// Loops with no devices are listed but cannot be selected.
						loop.Enabled = l.EnumerateDevices( false ).Count() > 0;
						// The menu is rebuilt each time, so the reference to the checked item is
						// refreshed here; otherwise loopData_select would uncheck a discarded
						// item.
						if( l == mSelectedLoop )
						{
							loop.Checked = true;
							mSelectLoopMenu = loop;
						}
						popup.DropDownItems.Add( loop );
						validLoops++;
					}
				}
		}

		/// <summary>
		/// Generates a list of possible serial ports
		/// </summary>
		private void xFillDownloadablePorts()
		{
			downloadFromPanelToolStripMenuItem.DropDownItems.Clear();
			foreach( string port in SerialPort.GetPortNames() )
				downloadFromPanelToolStripMenuItem.DropDownItems.Add( port, Properties.Resources.serial_small, new EventHandler( loopData_downloadFromPanel ) );
		}

		/// <summary>
		/// Builds the MRU list of recently opened files
		/// </summary>
		private void xFillMRU()
		{
			try
			{
				openSiteToolStripMenuItem.DropDownItems.Clear();
				var openItem = new ToolStripMenuItem( Properties.Messages.LoopDataOpen, null, new EventHandler( loopData_loadFromSiteInstallerDatabaseDialog ) );
				openSiteToolStripMenuItem.DropDownItems.Add( openItem );

				if( Properties.Settings.Default.SiteInstallerMRU != null )
					foreach( string i in Properties.Settings.Default.SiteInstallerMRU )
						if( File.Exists( i ) )
							openSiteToolStripMenuItem.DropDownItems.Add( i, null, new EventHandler( loopData_loadFromSiteInstallerDatabaseFile ) );
			}
			catch
			{
			}
		}

		/// <summary>Downloads the panel configuration from a panel</summary>
		/// <param name="sender">The serial device which is the source of the panel config</param>
		private void loopData_downloadFromPanel( object sender, EventArgs args )
		{
			lblStatus.Text = String.Format( Properties.Messages.ConfigDownload, sender.ToString() );
			this.Refresh();

			// disconnect loop device
			btnDisconnect_Click( sender, args );

			try
			{
				var panel = SiteInstallerInterface.DownloadPanel( this, sender.ToString(), ld );
				// A null panel means nothing was downloaded; the menus are then left unchanged.
				if( panel == null )
					return;

				// As for opened files: loopData_select finds the panel through the loop's parent,
				// which an EasiCheck download does not link.
				panel.BuildParentTree();
				panels.Add( panel );
				lblStatus.Text = Properties.Messages.ConfigDownloaded;
			}
			catch( Exception e )
			{
				MessageBox.Show( e.Message );
			}

			xFillMenuLoadedPanels( );
			xFillMRU();
			xSetEnabled();
		}

		/// <summary>
		/// Shows a dialog to pick a site installer file to open.
		/// </summary>
		private void loopData_loadFromSiteInstallerDatabaseDialog( object sender, EventArgs args )
		{
			// Show file select dialog
			var dlg = new OpenFileDialog();
			dlg.Filter = Properties.Messages.LoopDataFileFilterSI2AndSI3;

			if( dlg.ShowDialog( this ) == DialogResult.OK )
				loopData_loadFromSiteInstallerDatabase( dlg.FileName );
		}

		/// <summary>
		/// Opens an MRU item.
		/// </summary>
		private void loopData_loadFromSiteInstallerDatabaseFile(object sender, EventArgs e)
		{
			loopData_loadFromSiteInstallerDatabase(sender.ToString());
		}




		/// <summary>
		/// Loads a new SI File
		/// </summary>
		/// <param name="origPath">Filename of installer database to service</param>
		private void loopData_loadFromSiteInstallerDatabase( string origPath )
		{
			// Database methods

			try
			{
				SISettings db = null;
				var ext = Path.GetExtension( origPath ).ToLower();
				// These extensions go through the fire database importer. Any other extension is
				// opened as a zipped settings file, unpacked to the temp folder.
				if( ext == ".sdf" || ext == ".dbs" || ext == ".mdb" )
				{
					var si = new FireImport( Properties.Messages.Dallatia, Properties.Messages.LoopTester );
					var fs = ( SISettings.FireSite ) si.Import( origPath );
					db = new SISettings();
					db.FireSites.Add( fs );
					// Imported sites may lack IDs, so they are created before the tree is built.
					db.CreateAllMissingIDs();
				}
				else
				{
					using( var settings = new SISettingsZip( mTempDir ) )
					{
						settings.Load( origPath, true, true, null );
						db = settings.Configuration;
					}
				}

				lblStatus.Text = String.Format( Properties.Messages.ConfigLoad, origPath );
				this.Refresh();

				if( db != null )
				{
					// The parent tree must be built first, because loopData_select finds the panel
					// through the loop's SettingsParent.
					db.BuildParentTree();

				//collect all panels in all sites. files stay loaded
				if( ld != null && ld.IsLightingMode )
						foreach( var eci in db.ECSites )
							panels.AddRange( eci.EnumeratePanels( true ) );
					else
						foreach( var fire in db.FireSites )
							panels.AddRange( fire.EnumeratePanels( true ) );
				}

				lblStatus.Text = Properties.Messages.ConfigLoaded;
			}
			catch( Exception e )
			{
				MessageBox.Show( e.Message );
				// On a load failure the MRU and menus are left as they were.
				return;
			}

			// update MRU
			if( Properties.Settings.Default.SiteInstallerMRU == null )
				Properties.Settings.Default.SiteInstallerMRU = new StringCollection();
			var mru = Properties.Settings.Default.SiteInstallerMRU;

			try
			{
				// Removing the path before inserting it moves a reopened file to the top without a
				// duplicate. The list is capped at 5; for example, a sixth file pushes out the
				// oldest.
				mru.Remove(origPath);
				mru.Insert(0, origPath);
				while (mru.Count > 5)
					mru.RemoveAt(5);

				Properties.Settings.Default.Save();
			}
			catch
			{
			}

			// update loop menu
			xFillMenuLoadedPanels();
			xFillMRU();
			xSetEnabled();
		}

		/// <summary>
		/// A loop has been selected from the loaded panels
		/// </summary>
		/// <param name="sender">The sending loop</param>
		private void loopData_select( object sender, EventArgs args )
		{
			var menu = sender as ToolStripMenuItem;
			if( menu == null )
				return;

			menu.Checked = true;
			mSelectedLoop = menu.Tag as SISettings.Loop;
			// The panel is taken from the loop's parent; compare needs both to be set.
			if( mSelectedLoop != null )
				mSelectedPanel = mSelectedLoop.SettingsParent as SISettings.Panel;

			// Only one loop item is checked at a time, so the previous one is unchecked.
			if (mSelectLoopMenu != null)
				mSelectLoopMenu.Checked = false;
			mSelectLoopMenu = menu;

			xSetEnabled();
			return;
		}

		/// <summary>
		/// Saves the currently connected loop devices to a file
		/// </summary>
		private void loopData_saveToSiteInstallerDatabaseFile( object sender, EventArgs args )
		{
			var dlg = new LoopSave( mTempDir, ld );
			dlg.ShowDialog( this );
		}
		#endregion loop data code

		/// <summary>Restores the app window to be the same as last time</summary>
		private  void MainWindow_Load(object sender, EventArgs e)
		{
			try
			{
				// Zero means no saved value, so a window saved exactly at left or top 0 is not
				// moved back there.
				if( Properties.Settings.Default.WindowHeight > 0 )
					this.Height = Properties.Settings.Default.WindowHeight;

				if( Properties.Settings.Default.WindowLeft > 0 )
					this.Left = Properties.Settings.Default.WindowLeft;

				if (Properties.Settings.Default.WindowTop > 0)
					this.Top = Properties.Settings.Default.WindowTop;

				if( Properties.Settings.Default.WindowWidth > 0 )
					this.Width = Properties.Settings.Default.WindowWidth;
			}
			catch
			{
				//Don't worry about failed setting attempts
				this.Size = new Size( 630, 480 );
			}
		}

		/// <summary>Hangs onto final window size on close</summary>
		private void MainWindow_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Bounds are stored only in the normal state, so maximised or minimised sizes are
			// never saved.
			if( this.WindowState == FormWindowState.Normal )
			{
				Properties.Settings.Default.WindowLeft = this.Left;
				Properties.Settings.Default.WindowTop = this.Top;
				Properties.Settings.Default.WindowWidth = this.Width;
				Properties.Settings.Default.WindowHeight = this.Height;
			}
		}


		/// <summary>
		/// Closes app.
		/// </summary>
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Clears all loaded panel data from app and Menu
		/// </summary>
		private void clearAllLoadedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			mSelectLoopMenu = null;
			mSelectedPanel = null;
			mSelectedLoop = null;
			panels.Clear();
			xFillMenuLoadedPanels();
			xSetEnabled();
		}

		/// <summary>
		/// Compares current downloaded loop of devices against the ones loaded from the interface
		/// </summary>
		private void compareLoopsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//make sure we have a loop to compare against
			if( mSelectedPanel == null || mSelectedLoop == null )
				return;
			var dlg = new LoopCompare(mSelectedPanel, mSelectedLoop, ld.Devices);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Shows the help manual
		/// </summary>
		private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			// The manual is looked up relative to the current working directory.
			if(!File.Exists("User Manual.pdf"))
			{
				xPrintError(Properties.Messages.NoManualInstalled); //kept separate to others as application directory did not change for Looptester
				return;
			}

			try
			{
				Process.Start("User Manual.pdf");
			}
			catch(Exception x)
			{
				xPrintError(x.Message);
			}
		}

		/// <summary>
		/// Displays details about this app
		/// </summary>
		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var about = new DlgAbout();
			about.ShowDialog(this);
		}

		/// <summary>Prints an error message on screen</summary>
		private void xPrintError(string msg)
		{
			MessageBox.Show( this, msg, Properties.Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}


		/// <summary>Prints an error message on screen</summary>
		private static void xsPrintError(string msg)
		{
			MessageBox.Show( msg, Properties.Messages.GeneralError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning );
		}


		/// <summary>Prints an error message on screen</summary>
		public static void sPrintError( System.Windows.Forms.Form dlg, string msg )
		{
			MessageBox.Show( dlg, msg, Properties.Messages.GeneralError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning );
		}


		/// <summary>Provides a way to list all connection types</summary>
		private void btConnectTo_Click(object sender, EventArgs e)
		{
			var cm = new ContextMenuStrip();
			foreach( ToolStripItem mi in connectToToolStripMenuItem.DropDownItems )
			{
				var ts = new ToolStripMenuItem( mi.Text, mi.Image, new EventHandler( processSelectedConnector ) );
				// The Tag carries the ConnectorListItem that processSelectedConnector needs.
				ts.Tag = mi.Tag;
				cm.Items.Add( ts );
			}
			cm.Show( Cursor.Position );
		}

		/// <summary>Pre-configure devices with addresses</summary>
		private void toolStripButtonUsePreAddress_Click(object sender, EventArgs e)
		{
			var cm = new ContextMenuStrip();
			var items = new ToolStripMenuItem[] { new ToolStripMenuItem( existingSoftAddressToolStripMenuItem.Text, existingSoftAddressToolStripMenuItem.Image, new EventHandler( cmsPreAddressExisting_Click ) ),
			                                      new ToolStripMenuItem( standardSoftAddressToolStripMenuItem.Text, standardSoftAddressToolStripMenuItem.Image, new EventHandler( cmsPreAddressStandard_Click ) ),
			                                      new ToolStripMenuItem( rangeSoftAddressToolStripMenuItem.Text, rangeSoftAddressToolStripMenuItem.Image, new EventHandler( cmsPreAddressRange_Click ) ),
			                                      new ToolStripMenuItem( loopSoftAddressToolStripMenuItem.Text, loopSoftAddressToolStripMenuItem.Image, new EventHandler( cmsPreAddressRangeLoop_Click ) ) };
			// The popup copies are new items, so their enabled state is copied from the menu items
			// that xSetEnabled maintains.
			items[0].Enabled = existingSoftAddressToolStripMenuItem.Enabled;
			items[1].Enabled = standardSoftAddressToolStripMenuItem.Enabled;
			items[2].Enabled = rangeSoftAddressToolStripMenuItem.Enabled;
			items[3].Enabled = loopSoftAddressToolStripMenuItem.Enabled;
			cm.Items.AddRange( items );

			cm.Show( Cursor.Position );
		}
		#endregion
		#endregion Menu Options

		#region list items for filters and connectors

		/// <summary>Device type entry in the device filter list</summary>
		private class DevFilterItem
		{
			public Type type;

			public DevFilterItem( Type t )
			{
				type = t;
			}

			public override string ToString()
			{
				// A base device of the type is created just to read its display name.
				return Device.sCreateFromDeviceType( type, Device.FAILACTION.CreateBase ).DeviceTypeName;
			}
		}

		/// <summary>Loop connector driver entry in the connection menus</summary>
		private class ConnectorListItem
		{
			public Type type;

			public ConnectorListItem( Type t )
			{
				type = t;
			}

			public string DisplayName
			{
				// Each connector type must have a static ConnectorName property, since it is read
				// with a null target.
				get { return type.GetProperty( "ConnectorName" ).GetValue( null, null ).ToString(); }
			}

			public Type Value
			{
				get { return type; }
			}

			public override bool Equals( object obj )
			{
				// This compares the stored Type with the argument, so an item equals its Type, not
				// another ConnectorListItem.
				return type.Equals( obj );
			}

			public override int GetHashCode()
			{
				return type.GetHashCode();
			}

			public Image Logo16
			{
				get
				{
					// Each read creates a new connector instance just to get its logo.
					var conn = Reflection.Create( type ) as LoopConnector;
					if( conn == null )
						return null;
					return conn.Logo16;
				}
			}
		}

		/// <summary>Device state entry in the device filter list</summary>
		private class DevFilterState
		{
			public Device.DeviceState state;

			public DevFilterState( Device.DeviceState s )
			{
				state = s;
			}

			public override string ToString()
			{
				return Device.sGetStatusText( state );
			}
		}

		#endregion list items

	}
}
