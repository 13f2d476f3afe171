namespace Lorletor.LoopTester
{
	partial class MainWindow
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainWindow ) );
			this.pnlCommHistoryButtons = new System.Windows.Forms.Panel();
			this.btnExportLog = new System.Windows.Forms.Button();
			this.btnClearLog = new System.Windows.Forms.Button();
			this.gridDevices = new System.Windows.Forms.FlowLayoutPanel();
			this.pnlDeviceButtons = new System.Windows.Forms.Panel();
			this.grpFilter = new System.Windows.Forms.GroupBox();
			this.lstFilterDevState = new System.Windows.Forms.ComboBox();
			this.lstFilterDevType = new System.Windows.Forms.ComboBox();
			this.chkAutoIll = new System.Windows.Forms.CheckBox();
			this.grpReports = new System.Windows.Forms.GroupBox();
			this.btnLoopSummary = new System.Windows.Forms.Button();
			this.grpRefreshOpts = new System.Windows.Forms.GroupBox();
			this.lblDelaySeconds = new System.Windows.Forms.Label();
			this.numRefreshDelay = new System.Windows.Forms.NumericUpDown();
			this.chkAutoRefresh = new System.Windows.Forms.CheckBox();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.pnlHistory = new System.Windows.Forms.Panel();
			this.gridHistory = new System.Windows.Forms.DataGridView();
			this.TimeStamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Event = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Detail = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pnlDevices = new System.Windows.Forms.Panel();
			this.cmsPreaddress = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.retrieveexistingDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsPreAddressStandard = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsPreAddressRange = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsPreAddressRangeLoop = new System.Windows.Forms.ToolStripMenuItem();
			this.tabMain = new System.Windows.Forms.TabControl();
			this.tabConnect = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblToBegin = new System.Windows.Forms.Label();
			this.btDisconnect = new System.Windows.Forms.Button();
			this.btConnect = new System.Windows.Forms.Button();
			this.btConnectTo = new System.Windows.Forms.Button();
			this.tabDevices = new System.Windows.Forms.TabPage();
			this.tabHistoryLog = new System.Windows.Forms.TabPage();
			this.ilTabs = new System.Windows.Forms.ImageList( this.components );
			this.tlpTop = new System.Windows.Forms.TableLayoutPanel();
			this.pbTopRightLogo = new System.Windows.Forms.PictureBox();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonConnect = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonConnectTo = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDisconnect = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonUsePreAddress = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSoftAddress = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonRemoveAddresses = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCompare = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCheck = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonLEDCycle = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonLEDOff = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonLEDOn = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonRefreshAV = new System.Windows.Forms.ToolStripButton();
			this.mnuMain = new System.Windows.Forms.MenuStrip();
			this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quickConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.connectToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addressingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.usePreAddressedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.existingSoftAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.standardSoftAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rangeSoftAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loopSoftAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.softAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeAddressesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lEDsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.allLEDsOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.allLEDsOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cycleLEDsInTurnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.sanityCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.compareLoopsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.databaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.downloadFromPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.saveDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.selectLoopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearAllLoadedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStripCtrl = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblConnection = new System.Windows.Forms.ToolStripStatusLabel();
			this.picThinking = new System.Windows.Forms.PictureBox();
			this.pnlCommHistoryButtons.SuspendLayout();
			this.pnlDeviceButtons.SuspendLayout();
			this.grpFilter.SuspendLayout();
			this.grpReports.SuspendLayout();
			this.grpRefreshOpts.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.numRefreshDelay ) ).BeginInit();
			this.pnlHistory.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.gridHistory ) ).BeginInit();
			this.pnlDevices.SuspendLayout();
			this.cmsPreaddress.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.tabConnect.SuspendLayout();
			this.panel1.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.pictureBox1 ) ).BeginInit();
			this.tabDevices.SuspendLayout();
			this.tabHistoryLog.SuspendLayout();
			this.tlpTop.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.pbTopRightLogo ) ).BeginInit();
			this.tsMain.SuspendLayout();
			this.mnuMain.SuspendLayout();
			this.statusStripCtrl.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.picThinking ) ).BeginInit();
			this.SuspendLayout();
			// 
			// pnlCommHistoryButtons
			// 
			this.pnlCommHistoryButtons.BackColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 230 ) ) ) ), ( ( int ) ( ( ( byte ) ( 230 ) ) ) ), ( ( int ) ( ( ( byte ) ( 230 ) ) ) ) );
			this.pnlCommHistoryButtons.Controls.Add( this.btnExportLog );
			this.pnlCommHistoryButtons.Controls.Add( this.btnClearLog );
			resources.ApplyResources( this.pnlCommHistoryButtons, "pnlCommHistoryButtons" );
			this.pnlCommHistoryButtons.Name = "pnlCommHistoryButtons";
			// 
			// btnExportLog
			// 
			resources.ApplyResources( this.btnExportLog, "btnExportLog" );
			this.btnExportLog.BackColor = System.Drawing.Color.Gainsboro;
			this.btnExportLog.Image = global::Lorletor.LoopTester.Properties.Resources.Clipboard_Arrow;
			this.btnExportLog.Name = "btnExportLog";
			this.btnExportLog.UseVisualStyleBackColor = true;
			this.btnExportLog.Click += new System.EventHandler( this.btnExportLog_Click );
			// 
			// btnClearLog
			// 
			resources.ApplyResources( this.btnClearLog, "btnClearLog" );
			this.btnClearLog.BackColor = System.Drawing.Color.Gainsboro;
			this.btnClearLog.Image = global::Lorletor.LoopTester.Properties.Resources.Clipboard_Cross;
			this.btnClearLog.Name = "btnClearLog";
			this.btnClearLog.UseVisualStyleBackColor = true;
			this.btnClearLog.Click += new System.EventHandler( this.btnClearLog_Click );
			// 
			// gridDevices
			// 
			resources.ApplyResources( this.gridDevices, "gridDevices" );
			this.gridDevices.BackColor = System.Drawing.Color.White;
			this.gridDevices.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridDevices.Name = "gridDevices";
			// 
			// pnlDeviceButtons
			// 
			this.pnlDeviceButtons.BackColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 230 ) ) ) ), ( ( int ) ( ( ( byte ) ( 230 ) ) ) ), ( ( int ) ( ( ( byte ) ( 230 ) ) ) ) );
			this.pnlDeviceButtons.Controls.Add( this.grpFilter );
			this.pnlDeviceButtons.Controls.Add( this.grpReports );
			this.pnlDeviceButtons.Controls.Add( this.grpRefreshOpts );
			resources.ApplyResources( this.pnlDeviceButtons, "pnlDeviceButtons" );
			this.pnlDeviceButtons.Name = "pnlDeviceButtons";
			// 
			// grpFilter
			// 
			resources.ApplyResources( this.grpFilter, "grpFilter" );
			this.grpFilter.Controls.Add( this.lstFilterDevState );
			this.grpFilter.Controls.Add( this.lstFilterDevType );
			this.grpFilter.Controls.Add( this.chkAutoIll );
			this.grpFilter.Name = "grpFilter";
			this.grpFilter.TabStop = false;
			// 
			// lstFilterDevState
			// 
			resources.ApplyResources( this.lstFilterDevState, "lstFilterDevState" );
			this.lstFilterDevState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstFilterDevState.FormattingEnabled = true;
			this.lstFilterDevState.Name = "lstFilterDevState";
			this.lstFilterDevState.SelectedIndexChanged += new System.EventHandler( this.lstFilterDevState_SelectedIndexChanged );
			// 
			// lstFilterDevType
			// 
			resources.ApplyResources( this.lstFilterDevType, "lstFilterDevType" );
			this.lstFilterDevType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstFilterDevType.FormattingEnabled = true;
			this.lstFilterDevType.Name = "lstFilterDevType";
			this.lstFilterDevType.SelectedIndexChanged += new System.EventHandler( this.lstFilterDevType_SelectedIndexChanged );
			// 
			// chkAutoIll
			// 
			resources.ApplyResources( this.chkAutoIll, "chkAutoIll" );
			this.chkAutoIll.Name = "chkAutoIll";
			this.chkAutoIll.UseVisualStyleBackColor = true;
			this.chkAutoIll.CheckedChanged += new System.EventHandler( this.chkAutoIll_CheckedChanged );
			// 
			// grpReports
			// 
			resources.ApplyResources( this.grpReports, "grpReports" );
			this.grpReports.Controls.Add( this.btnLoopSummary );
			this.grpReports.Name = "grpReports";
			this.grpReports.TabStop = false;
			// 
			// btnLoopSummary
			// 
			resources.ApplyResources( this.btnLoopSummary, "btnLoopSummary" );
			this.btnLoopSummary.Image = global::Lorletor.LoopTester.Properties.Resources.PieChart;
			this.btnLoopSummary.Name = "btnLoopSummary";
			this.btnLoopSummary.UseVisualStyleBackColor = true;
			this.btnLoopSummary.Click += new System.EventHandler( this.btnLoopSummary_Click );
			// 
			// grpRefreshOpts
			// 
			resources.ApplyResources( this.grpRefreshOpts, "grpRefreshOpts" );
			this.grpRefreshOpts.Controls.Add( this.lblDelaySeconds );
			this.grpRefreshOpts.Controls.Add( this.numRefreshDelay );
			this.grpRefreshOpts.Controls.Add( this.chkAutoRefresh );
			this.grpRefreshOpts.Controls.Add( this.btnRefresh );
			this.grpRefreshOpts.Name = "grpRefreshOpts";
			this.grpRefreshOpts.TabStop = false;
			// 
			// lblDelaySeconds
			// 
			resources.ApplyResources( this.lblDelaySeconds, "lblDelaySeconds" );
			this.lblDelaySeconds.Name = "lblDelaySeconds";
			// 
			// numRefreshDelay
			// 
			this.numRefreshDelay.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources( this.numRefreshDelay, "numRefreshDelay" );
			this.numRefreshDelay.Maximum = new decimal( new int[] { 300, 0, 0, 0 } );
			this.numRefreshDelay.Minimum = new decimal( new int[] { 5, 0, 0, 0 } );
			this.numRefreshDelay.Name = "numRefreshDelay";
			this.numRefreshDelay.Value = global::Lorletor.LoopTester.Properties.Settings.Default.AutoRefreshDelay;
			// 
			// chkAutoRefresh
			// 
			resources.ApplyResources( this.chkAutoRefresh, "chkAutoRefresh" );
			this.chkAutoRefresh.Name = "chkAutoRefresh";
			this.chkAutoRefresh.UseVisualStyleBackColor = true;
			this.chkAutoRefresh.CheckedChanged += new System.EventHandler( this.chkAutoRefresh_CheckedChanged );
			// 
			// btnRefresh
			// 
			resources.ApplyResources( this.btnRefresh, "btnRefresh" );
			this.btnRefresh.Image = global::Lorletor.LoopTester.Properties.Resources.Refresh;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler( this.btnRefresh_Click );
			// 
			// pnlHistory
			// 
			this.pnlHistory.Controls.Add( this.gridHistory );
			this.pnlHistory.Controls.Add( this.pnlCommHistoryButtons );
			resources.ApplyResources( this.pnlHistory, "pnlHistory" );
			this.pnlHistory.Name = "pnlHistory";
			// 
			// gridHistory
			// 
			this.gridHistory.AllowUserToAddRows = false;
			this.gridHistory.AllowUserToDeleteRows = false;
			this.gridHistory.AllowUserToOrderColumns = true;
			this.gridHistory.AllowUserToResizeRows = false;
			this.gridHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gridHistory.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
				this.TimeStamp,
				this.Event,
				this.Detail} );
			resources.ApplyResources( this.gridHistory, "gridHistory" );
			this.gridHistory.Name = "gridHistory";
			this.gridHistory.ReadOnly = true;
			this.gridHistory.RowHeadersVisible = false;
			this.gridHistory.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// TimeStamp
			// 
			this.TimeStamp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			resources.ApplyResources( this.TimeStamp, "TimeStamp" );
			this.TimeStamp.Name = "TimeStamp";
			this.TimeStamp.ReadOnly = true;
			// 
			// Event
			// 
			this.Event.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			resources.ApplyResources( this.Event, "Event" );
			this.Event.Name = "Event";
			this.Event.ReadOnly = true;
			// 
			// Detail
			// 
			this.Detail.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources( this.Detail, "Detail" );
			this.Detail.Name = "Detail";
			this.Detail.ReadOnly = true;
			// 
			// pnlDevices
			// 
			this.pnlDevices.Controls.Add( this.gridDevices );
			this.pnlDevices.Controls.Add( this.pnlDeviceButtons );
			resources.ApplyResources( this.pnlDevices, "pnlDevices" );
			this.pnlDevices.Name = "pnlDevices";
			// 
			// cmsPreaddress
			// 
			this.cmsPreaddress.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.retrieveexistingDevicesToolStripMenuItem,
				this.cmsPreAddressStandard,
				this.cmsPreAddressRange,
				this.cmsPreAddressRangeLoop} );
			this.cmsPreaddress.Name = "cmsPreaddress";
			resources.ApplyResources( this.cmsPreaddress, "cmsPreaddress" );
			// 
			// retrieveexistingDevicesToolStripMenuItem
			// 
			this.retrieveexistingDevicesToolStripMenuItem.Name = "retrieveexistingDevicesToolStripMenuItem";
			resources.ApplyResources( this.retrieveexistingDevicesToolStripMenuItem, "retrieveexistingDevicesToolStripMenuItem" );
			this.retrieveexistingDevicesToolStripMenuItem.Click += new System.EventHandler( this.cmsPreAddressExisting_Click );
			// 
			// cmsPreAddressStandard
			// 
			this.cmsPreAddressStandard.Name = "cmsPreAddressStandard";
			resources.ApplyResources( this.cmsPreAddressStandard, "cmsPreAddressStandard" );
			this.cmsPreAddressStandard.Click += new System.EventHandler( this.cmsPreAddressStandard_Click );
			// 
			// cmsPreAddressRange
			// 
			this.cmsPreAddressRange.Name = "cmsPreAddressRange";
			resources.ApplyResources( this.cmsPreAddressRange, "cmsPreAddressRange" );
			this.cmsPreAddressRange.Click += new System.EventHandler( this.cmsPreAddressRange_Click );
			// 
			// cmsPreAddressRangeLoop
			// 
			this.cmsPreAddressRangeLoop.Name = "cmsPreAddressRangeLoop";
			resources.ApplyResources( this.cmsPreAddressRangeLoop, "cmsPreAddressRangeLoop" );
			this.cmsPreAddressRangeLoop.Click += new System.EventHandler( this.cmsPreAddressRangeLoop_Click );
			// 
			// tabMain
			// 
			resources.ApplyResources( this.tabMain, "tabMain" );
			this.tabMain.Controls.Add( this.tabConnect );
			this.tabMain.Controls.Add( this.tabDevices );
			this.tabMain.Controls.Add( this.tabHistoryLog );
			this.tabMain.ImageList = this.ilTabs;
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			// 
			// tabConnect
			// 
			this.tabConnect.Controls.Add( this.panel1 );
			this.tabConnect.Controls.Add( this.btDisconnect );
			this.tabConnect.Controls.Add( this.btConnect );
			this.tabConnect.Controls.Add( this.btConnectTo );
			resources.ApplyResources( this.tabConnect, "tabConnect" );
			this.tabConnect.Name = "tabConnect";
			this.tabConnect.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.BackColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 0 ) ) ) ), ( ( int ) ( ( ( byte ) ( 78 ) ) ) ), ( ( int ) ( ( ( byte ) ( 157 ) ) ) ) );
			this.panel1.Controls.Add( this.lblTitle );
			this.panel1.Controls.Add( this.pictureBox1 );
			this.panel1.Controls.Add( this.lblToBegin );
			this.panel1.Name = "panel1";
			// 
			// lblTitle
			// 
			resources.ApplyResources( this.lblTitle, "lblTitle" );
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			// 
			// pictureBox1
			// 
			resources.ApplyResources( this.pictureBox1, "pictureBox1" );
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// lblToBegin
			// 
			resources.ApplyResources( this.lblToBegin, "lblToBegin" );
			this.lblToBegin.BackColor = System.Drawing.Color.Transparent;
			this.lblToBegin.ForeColor = System.Drawing.Color.White;
			this.lblToBegin.Name = "lblToBegin";
			// 
			// btDisconnect
			// 
			this.btDisconnect.Image = global::Lorletor.LoopTester.Properties.Resources.disconnect;
			resources.ApplyResources( this.btDisconnect, "btDisconnect" );
			this.btDisconnect.Name = "btDisconnect";
			this.btDisconnect.UseVisualStyleBackColor = true;
			this.btDisconnect.Click += new System.EventHandler( this.btnDisconnect_Click );
			// 
			// btConnect
			// 
			this.btConnect.Image = global::Lorletor.LoopTester.Properties.Resources.serial;
			resources.ApplyResources( this.btConnect, "btConnect" );
			this.btConnect.Name = "btConnect";
			this.btConnect.UseVisualStyleBackColor = true;
			this.btConnect.Click += new System.EventHandler( this.btnConnect_Clicked );
			// 
			// btConnectTo
			// 
			this.btConnectTo.Image = global::Lorletor.LoopTester.Properties.Resources.editserialport;
			resources.ApplyResources( this.btConnectTo, "btConnectTo" );
			this.btConnectTo.Name = "btConnectTo";
			this.btConnectTo.UseVisualStyleBackColor = true;
			this.btConnectTo.Click += new System.EventHandler( this.btConnectTo_Click );
			// 
			// tabDevices
			// 
			this.tabDevices.Controls.Add( this.pnlDevices );
			resources.ApplyResources( this.tabDevices, "tabDevices" );
			this.tabDevices.Name = "tabDevices";
			this.tabDevices.UseVisualStyleBackColor = true;
			// 
			// tabHistoryLog
			// 
			this.tabHistoryLog.Controls.Add( this.pnlHistory );
			resources.ApplyResources( this.tabHistoryLog, "tabHistoryLog" );
			this.tabHistoryLog.Name = "tabHistoryLog";
			this.tabHistoryLog.UseVisualStyleBackColor = true;
			// 
			// ilTabs
			// 
			this.ilTabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources( this.ilTabs, "ilTabs" );
			this.ilTabs.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tlpTop
			// 
			this.tlpTop.BackColor = System.Drawing.Color.Black;
			resources.ApplyResources( this.tlpTop, "tlpTop" );
			this.tlpTop.Controls.Add( this.pbTopRightLogo, 1, 0 );
			this.tlpTop.Controls.Add( this.tsMain, 0, 1 );
			this.tlpTop.Controls.Add( this.mnuMain, 0, 0 );
			this.tlpTop.Name = "tlpTop";
			// 
			// pbTopRightLogo
			// 
			resources.ApplyResources( this.pbTopRightLogo, "pbTopRightLogo" );
			this.pbTopRightLogo.Name = "pbTopRightLogo";
			this.tlpTop.SetRowSpan( this.pbTopRightLogo, 2 );
			this.pbTopRightLogo.TabStop = false;
			// 
			// tsMain
			// 
			resources.ApplyResources( this.tsMain, "tsMain" );
			this.tsMain.BackColor = System.Drawing.Color.Transparent;
			this.tsMain.CanOverflow = false;
			this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsMain.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.toolStripButtonConnect,
				this.toolStripButtonConnectTo,
				this.toolStripButtonDisconnect,
				this.toolStripSeparator6,
				this.toolStripButtonUsePreAddress,
				this.toolStripButtonSoftAddress,
				this.toolStripButtonRemoveAddresses,
				this.toolStripButtonCompare,
				this.toolStripButtonCheck,
				this.toolStripSeparator5,
				this.toolStripButtonLEDCycle,
				this.toolStripButtonLEDOff,
				this.toolStripButtonLEDOn,
				this.toolStripSeparator7,
				this.toolStripButtonRefreshAV} );
			this.tsMain.Name = "tsMain";
			this.tsMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// toolStripButtonConnect
			// 
			this.toolStripButtonConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonConnect.Image = global::Lorletor.LoopTester.Properties.Resources.serial;
			resources.ApplyResources( this.toolStripButtonConnect, "toolStripButtonConnect" );
			this.toolStripButtonConnect.Name = "toolStripButtonConnect";
			this.toolStripButtonConnect.Click += new System.EventHandler( this.btnConnect_Clicked );
			// 
			// toolStripButtonConnectTo
			// 
			this.toolStripButtonConnectTo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonConnectTo.Image = global::Lorletor.LoopTester.Properties.Resources.editserialport;
			resources.ApplyResources( this.toolStripButtonConnectTo, "toolStripButtonConnectTo" );
			this.toolStripButtonConnectTo.Name = "toolStripButtonConnectTo";
			this.toolStripButtonConnectTo.Click += new System.EventHandler( this.btConnectTo_Click );
			// 
			// toolStripButtonDisconnect
			// 
			this.toolStripButtonDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDisconnect.Image = global::Lorletor.LoopTester.Properties.Resources.disconnect;
			resources.ApplyResources( this.toolStripButtonDisconnect, "toolStripButtonDisconnect" );
			this.toolStripButtonDisconnect.Name = "toolStripButtonDisconnect";
			this.toolStripButtonDisconnect.Click += new System.EventHandler( this.btnDisconnect_Click );
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources( this.toolStripSeparator6, "toolStripSeparator6" );
			// 
			// toolStripButtonUsePreAddress
			// 
			this.toolStripButtonUsePreAddress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonUsePreAddress.Image = global::Lorletor.LoopTester.Properties.Resources.refreshdevices;
			resources.ApplyResources( this.toolStripButtonUsePreAddress, "toolStripButtonUsePreAddress" );
			this.toolStripButtonUsePreAddress.Name = "toolStripButtonUsePreAddress";
			this.toolStripButtonUsePreAddress.Click += new System.EventHandler( this.toolStripButtonUsePreAddress_Click );
			// 
			// toolStripButtonSoftAddress
			// 
			this.toolStripButtonSoftAddress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSoftAddress.Image = global::Lorletor.LoopTester.Properties.Resources.editdevices;
			resources.ApplyResources( this.toolStripButtonSoftAddress, "toolStripButtonSoftAddress" );
			this.toolStripButtonSoftAddress.Name = "toolStripButtonSoftAddress";
			this.toolStripButtonSoftAddress.Click += new System.EventHandler( this.btnSoftAddr_click );
			// 
			// toolStripButtonRemoveAddresses
			// 
			this.toolStripButtonRemoveAddresses.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRemoveAddresses.Image = global::Lorletor.LoopTester.Properties.Resources.trash;
			resources.ApplyResources( this.toolStripButtonRemoveAddresses, "toolStripButtonRemoveAddresses" );
			this.toolStripButtonRemoveAddresses.Name = "toolStripButtonRemoveAddresses";
			this.toolStripButtonRemoveAddresses.Click += new System.EventHandler( this.btnRemoveAddresses_Click );
			// 
			// toolStripButtonCompare
			// 
			this.toolStripButtonCompare.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonCompare.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCompare.Image = global::Lorletor.LoopTester.Properties.Resources.Scales;
			resources.ApplyResources( this.toolStripButtonCompare, "toolStripButtonCompare" );
			this.toolStripButtonCompare.Name = "toolStripButtonCompare";
			this.toolStripButtonCompare.Click += new System.EventHandler( this.compareLoopsToolStripMenuItem_Click );
			// 
			// toolStripButtonCheck
			// 
			this.toolStripButtonCheck.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonCheck.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.toolStripButtonCheck, "toolStripButtonCheck" );
			this.toolStripButtonCheck.Name = "toolStripButtonCheck";
			this.toolStripButtonCheck.Click += new System.EventHandler( this.btnCheck_Click );
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources( this.toolStripSeparator5, "toolStripSeparator5" );
			// 
			// toolStripButtonLEDCycle
			// 
			this.toolStripButtonLEDCycle.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonLEDCycle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonLEDCycle.Image = global::Lorletor.LoopTester.Properties.Resources.LED_Red_Cluster;
			resources.ApplyResources( this.toolStripButtonLEDCycle, "toolStripButtonLEDCycle" );
			this.toolStripButtonLEDCycle.Name = "toolStripButtonLEDCycle";
			this.toolStripButtonLEDCycle.Click += new System.EventHandler( this.btnLedsCycle_Click );
			// 
			// toolStripButtonLEDOff
			// 
			this.toolStripButtonLEDOff.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonLEDOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonLEDOff.Image = global::Lorletor.LoopTester.Properties.Resources.LED_Off;
			resources.ApplyResources( this.toolStripButtonLEDOff, "toolStripButtonLEDOff" );
			this.toolStripButtonLEDOff.Name = "toolStripButtonLEDOff";
			this.toolStripButtonLEDOff.Click += new System.EventHandler( this.btnLedsOff_Click );
			// 
			// toolStripButtonLEDOn
			// 
			this.toolStripButtonLEDOn.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonLEDOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonLEDOn.Image = global::Lorletor.LoopTester.Properties.Resources.LED_Red;
			resources.ApplyResources( this.toolStripButtonLEDOn, "toolStripButtonLEDOn" );
			this.toolStripButtonLEDOn.Name = "toolStripButtonLEDOn";
			this.toolStripButtonLEDOn.Click += new System.EventHandler( this.btnLedsOn_Click );
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources( this.toolStripSeparator7, "toolStripSeparator7" );
			// 
			// toolStripButtonRefreshAV
			// 
			this.toolStripButtonRefreshAV.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRefreshAV.Image = global::Lorletor.LoopTester.Properties.Resources.Refresh;
			resources.ApplyResources( this.toolStripButtonRefreshAV, "toolStripButtonRefreshAV" );
			this.toolStripButtonRefreshAV.Name = "toolStripButtonRefreshAV";
			this.toolStripButtonRefreshAV.Click += new System.EventHandler( this.btnRefresh_Click );
			// 
			// mnuMain
			// 
			this.mnuMain.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources( this.mnuMain, "mnuMain" );
			this.mnuMain.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.connectionToolStripMenuItem,
				this.addressingToolStripMenuItem,
				this.lEDsToolStripMenuItem,
				this.databaseToolStripMenuItem,
				this.helpToolStripMenuItem} );
			this.mnuMain.Name = "mnuMain";
			this.mnuMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			// 
			// connectionToolStripMenuItem
			// 
			this.connectionToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.quickConnectToolStripMenuItem,
				this.connectToToolStripMenuItem,
				this.disconnectToolStripMenuItem,
				this.toolStripSeparator1,
				this.exitToolStripMenuItem} );
			this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
			resources.ApplyResources( this.connectionToolStripMenuItem, "connectionToolStripMenuItem" );
			// 
			// quickConnectToolStripMenuItem
			// 
			this.quickConnectToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.serial_small;
			this.quickConnectToolStripMenuItem.Name = "quickConnectToolStripMenuItem";
			resources.ApplyResources( this.quickConnectToolStripMenuItem, "quickConnectToolStripMenuItem" );
			this.quickConnectToolStripMenuItem.Click += new System.EventHandler( this.btnConnect_Clicked );
			// 
			// connectToToolStripMenuItem
			// 
			this.connectToToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.editserialport_small;
			this.connectToToolStripMenuItem.Name = "connectToToolStripMenuItem";
			resources.ApplyResources( this.connectToToolStripMenuItem, "connectToToolStripMenuItem" );
			// 
			// disconnectToolStripMenuItem
			// 
			this.disconnectToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.disconnect_small;
			this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
			resources.ApplyResources( this.disconnectToolStripMenuItem, "disconnectToolStripMenuItem" );
			this.disconnectToolStripMenuItem.Click += new System.EventHandler( this.btnDisconnect_Click );
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources( this.toolStripSeparator1, "toolStripSeparator1" );
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.cross_small;
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources( this.exitToolStripMenuItem, "exitToolStripMenuItem" );
			this.exitToolStripMenuItem.Click += new System.EventHandler( this.exitToolStripMenuItem_Click );
			// 
			// addressingToolStripMenuItem
			// 
			this.addressingToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.usePreAddressedToolStripMenuItem,
				this.softAddressToolStripMenuItem,
				this.removeAddressesToolStripMenuItem} );
			this.addressingToolStripMenuItem.Name = "addressingToolStripMenuItem";
			resources.ApplyResources( this.addressingToolStripMenuItem, "addressingToolStripMenuItem" );
			// 
			// usePreAddressedToolStripMenuItem
			// 
			this.usePreAddressedToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.existingSoftAddressToolStripMenuItem,
				this.standardSoftAddressToolStripMenuItem,
				this.rangeSoftAddressToolStripMenuItem,
				this.loopSoftAddressToolStripMenuItem} );
			this.usePreAddressedToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.refreshdevices_small;
			this.usePreAddressedToolStripMenuItem.Name = "usePreAddressedToolStripMenuItem";
			resources.ApplyResources( this.usePreAddressedToolStripMenuItem, "usePreAddressedToolStripMenuItem" );
			// 
			// existingSoftAddressToolStripMenuItem
			// 
			this.existingSoftAddressToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.scandevice_small;
			this.existingSoftAddressToolStripMenuItem.Name = "existingSoftAddressToolStripMenuItem";
			resources.ApplyResources( this.existingSoftAddressToolStripMenuItem, "existingSoftAddressToolStripMenuItem" );
			this.existingSoftAddressToolStripMenuItem.Click += new System.EventHandler( this.cmsPreAddressExisting_Click );
			// 
			// standardSoftAddressToolStripMenuItem
			// 
			this.standardSoftAddressToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.magnifyglass_small;
			this.standardSoftAddressToolStripMenuItem.Name = "standardSoftAddressToolStripMenuItem";
			resources.ApplyResources( this.standardSoftAddressToolStripMenuItem, "standardSoftAddressToolStripMenuItem" );
			this.standardSoftAddressToolStripMenuItem.Click += new System.EventHandler( this.cmsPreAddressStandard_Click );
			// 
			// rangeSoftAddressToolStripMenuItem
			// 
			this.rangeSoftAddressToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.magnifyglass_small;
			this.rangeSoftAddressToolStripMenuItem.Name = "rangeSoftAddressToolStripMenuItem";
			resources.ApplyResources( this.rangeSoftAddressToolStripMenuItem, "rangeSoftAddressToolStripMenuItem" );
			this.rangeSoftAddressToolStripMenuItem.Click += new System.EventHandler( this.cmsPreAddressRange_Click );
			// 
			// loopSoftAddressToolStripMenuItem
			// 
			this.loopSoftAddressToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.scanloop_small;
			this.loopSoftAddressToolStripMenuItem.Name = "loopSoftAddressToolStripMenuItem";
			resources.ApplyResources( this.loopSoftAddressToolStripMenuItem, "loopSoftAddressToolStripMenuItem" );
			this.loopSoftAddressToolStripMenuItem.Click += new System.EventHandler( this.cmsPreAddressRangeLoop_Click );
			// 
			// softAddressToolStripMenuItem
			// 
			this.softAddressToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.editdevices_small;
			this.softAddressToolStripMenuItem.Name = "softAddressToolStripMenuItem";
			resources.ApplyResources( this.softAddressToolStripMenuItem, "softAddressToolStripMenuItem" );
			this.softAddressToolStripMenuItem.Click += new System.EventHandler( this.btnSoftAddr_click );
			// 
			// removeAddressesToolStripMenuItem
			// 
			this.removeAddressesToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.trash_small;
			this.removeAddressesToolStripMenuItem.Name = "removeAddressesToolStripMenuItem";
			resources.ApplyResources( this.removeAddressesToolStripMenuItem, "removeAddressesToolStripMenuItem" );
			this.removeAddressesToolStripMenuItem.Click += new System.EventHandler( this.btnRemoveAddresses_Click );
			// 
			// lEDsToolStripMenuItem
			// 
			this.lEDsToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.allLEDsOnToolStripMenuItem,
				this.allLEDsOffToolStripMenuItem,
				this.cycleLEDsInTurnToolStripMenuItem,
				this.toolStripSeparator4,
				this.sanityCheckToolStripMenuItem,
				this.compareLoopsToolStripMenuItem} );
			this.lEDsToolStripMenuItem.Name = "lEDsToolStripMenuItem";
			resources.ApplyResources( this.lEDsToolStripMenuItem, "lEDsToolStripMenuItem" );
			// 
			// allLEDsOnToolStripMenuItem
			// 
			this.allLEDsOnToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.led_red_small;
			this.allLEDsOnToolStripMenuItem.Name = "allLEDsOnToolStripMenuItem";
			resources.ApplyResources( this.allLEDsOnToolStripMenuItem, "allLEDsOnToolStripMenuItem" );
			this.allLEDsOnToolStripMenuItem.Click += new System.EventHandler( this.btnLedsOn_Click );
			// 
			// allLEDsOffToolStripMenuItem
			// 
			this.allLEDsOffToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.led_off_small;
			this.allLEDsOffToolStripMenuItem.Name = "allLEDsOffToolStripMenuItem";
			resources.ApplyResources( this.allLEDsOffToolStripMenuItem, "allLEDsOffToolStripMenuItem" );
			this.allLEDsOffToolStripMenuItem.Click += new System.EventHandler( this.btnLedsOff_Click );
			// 
			// cycleLEDsInTurnToolStripMenuItem
			// 
			this.cycleLEDsInTurnToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.led_red_cluster_small;
			this.cycleLEDsInTurnToolStripMenuItem.Name = "cycleLEDsInTurnToolStripMenuItem";
			resources.ApplyResources( this.cycleLEDsInTurnToolStripMenuItem, "cycleLEDsInTurnToolStripMenuItem" );
			this.cycleLEDsInTurnToolStripMenuItem.Click += new System.EventHandler( this.btnLedsCycle_Click );
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources( this.toolStripSeparator4, "toolStripSeparator4" );
			// 
			// sanityCheckToolStripMenuItem
			// 
			this.sanityCheckToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.check_small;
			this.sanityCheckToolStripMenuItem.Name = "sanityCheckToolStripMenuItem";
			resources.ApplyResources( this.sanityCheckToolStripMenuItem, "sanityCheckToolStripMenuItem" );
			this.sanityCheckToolStripMenuItem.Click += new System.EventHandler( this.btnCheck_Click );
			// 
			// compareLoopsToolStripMenuItem
			// 
			this.compareLoopsToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.scales_small;
			this.compareLoopsToolStripMenuItem.Name = "compareLoopsToolStripMenuItem";
			resources.ApplyResources( this.compareLoopsToolStripMenuItem, "compareLoopsToolStripMenuItem" );
			this.compareLoopsToolStripMenuItem.Click += new System.EventHandler( this.compareLoopsToolStripMenuItem_Click );
			// 
			// databaseToolStripMenuItem
			// 
			this.databaseToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.downloadFromPanelToolStripMenuItem,
				this.openSiteToolStripMenuItem,
				this.toolStripSeparator3,
				this.saveDatabaseToolStripMenuItem,
				this.toolStripSeparator2,
				this.selectLoopToolStripMenuItem,
				this.clearAllLoadedToolStripMenuItem} );
			this.databaseToolStripMenuItem.Name = "databaseToolStripMenuItem";
			resources.ApplyResources( this.databaseToolStripMenuItem, "databaseToolStripMenuItem" );
			// 
			// downloadFromPanelToolStripMenuItem
			// 
			this.downloadFromPanelToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.downarrow_small;
			this.downloadFromPanelToolStripMenuItem.Name = "downloadFromPanelToolStripMenuItem";
			resources.ApplyResources( this.downloadFromPanelToolStripMenuItem, "downloadFromPanelToolStripMenuItem" );
			// 
			// openSiteToolStripMenuItem
			// 
			this.openSiteToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.si3logo16;
			this.openSiteToolStripMenuItem.Name = "openSiteToolStripMenuItem";
			resources.ApplyResources( this.openSiteToolStripMenuItem, "openSiteToolStripMenuItem" );
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources( this.toolStripSeparator3, "toolStripSeparator3" );
			// 
			// saveDatabaseToolStripMenuItem
			// 
			this.saveDatabaseToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.si3logo16;
			this.saveDatabaseToolStripMenuItem.Name = "saveDatabaseToolStripMenuItem";
			resources.ApplyResources( this.saveDatabaseToolStripMenuItem, "saveDatabaseToolStripMenuItem" );
			this.saveDatabaseToolStripMenuItem.Click += new System.EventHandler( this.loopData_saveToSiteInstallerDatabaseFile );
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources( this.toolStripSeparator2, "toolStripSeparator2" );
			// 
			// selectLoopToolStripMenuItem
			// 
			this.selectLoopToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.loop_small;
			this.selectLoopToolStripMenuItem.Name = "selectLoopToolStripMenuItem";
			resources.ApplyResources( this.selectLoopToolStripMenuItem, "selectLoopToolStripMenuItem" );
			// 
			// clearAllLoadedToolStripMenuItem
			// 
			this.clearAllLoadedToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.trash_small;
			this.clearAllLoadedToolStripMenuItem.Name = "clearAllLoadedToolStripMenuItem";
			resources.ApplyResources( this.clearAllLoadedToolStripMenuItem, "clearAllLoadedToolStripMenuItem" );
			this.clearAllLoadedToolStripMenuItem.Click += new System.EventHandler( this.clearAllLoadedToolStripMenuItem_Click );
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.helpToolStripMenuItem1,
				this.aboutToolStripMenuItem} );
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources( this.helpToolStripMenuItem, "helpToolStripMenuItem" );
			// 
			// helpToolStripMenuItem1
			// 
			this.helpToolStripMenuItem1.Image = global::Lorletor.LoopTester.Properties.Resources.info_small;
			this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
			resources.ApplyResources( this.helpToolStripMenuItem1, "helpToolStripMenuItem1" );
			this.helpToolStripMenuItem1.Click += new System.EventHandler( this.helpToolStripMenuItem1_Click );
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Image = global::Lorletor.LoopTester.Properties.Resources.appicon_small;
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			resources.ApplyResources( this.aboutToolStripMenuItem, "aboutToolStripMenuItem" );
			this.aboutToolStripMenuItem.Click += new System.EventHandler( this.aboutToolStripMenuItem_Click );
			// 
			// statusStripCtrl
			// 
			resources.ApplyResources( this.statusStripCtrl, "statusStripCtrl" );
			this.statusStripCtrl.GripMargin = new System.Windows.Forms.Padding( 0 );
			this.statusStripCtrl.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.lblStatus,
				this.lblConnection} );
			this.statusStripCtrl.Name = "statusStripCtrl";
			this.statusStripCtrl.SizingGrip = false;
			// 
			// lblStatus
			// 
			this.lblStatus.BackColor = System.Drawing.Color.Transparent;
			this.lblStatus.ForeColor = System.Drawing.Color.GhostWhite;
			this.lblStatus.Name = "lblStatus";
			resources.ApplyResources( this.lblStatus, "lblStatus" );
			this.lblStatus.Spring = true;
			// 
			// lblConnection
			// 
			this.lblConnection.BackColor = System.Drawing.Color.Transparent;
			this.lblConnection.ForeColor = System.Drawing.Color.GhostWhite;
			this.lblConnection.Name = "lblConnection";
			resources.ApplyResources( this.lblConnection, "lblConnection" );
			// 
			// picThinking
			// 
			resources.ApplyResources( this.picThinking, "picThinking" );
			this.picThinking.BackColor = System.Drawing.Color.White;
			this.picThinking.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picThinking.Image = global::Lorletor.LoopTester.Properties.Resources.Thinking;
			this.picThinking.Name = "picThinking";
			this.picThinking.TabStop = false;
			// 
			// MainWindow
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.picThinking );
			this.Controls.Add( this.tlpTop );
			this.Controls.Add( this.statusStripCtrl );
			this.Controls.Add( this.tabMain );
			this.MainMenuStrip = this.mnuMain;
			this.Name = "MainWindow";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.MainWindow_FormClosing );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.MainWindow_FormClosed );
			this.Load += new System.EventHandler( this.MainWindow_Load );
			this.pnlCommHistoryButtons.ResumeLayout( false );
			this.pnlDeviceButtons.ResumeLayout( false );
			this.grpFilter.ResumeLayout( false );
			this.grpReports.ResumeLayout( false );
			this.grpRefreshOpts.ResumeLayout( false );
			this.grpRefreshOpts.PerformLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.numRefreshDelay ) ).EndInit();
			this.pnlHistory.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize ) ( this.gridHistory ) ).EndInit();
			this.pnlDevices.ResumeLayout( false );
			this.cmsPreaddress.ResumeLayout( false );
			this.tabMain.ResumeLayout( false );
			this.tabConnect.ResumeLayout( false );
			this.panel1.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize ) ( this.pictureBox1 ) ).EndInit();
			this.tabDevices.ResumeLayout( false );
			this.tabHistoryLog.ResumeLayout( false );
			this.tlpTop.ResumeLayout( false );
			this.tlpTop.PerformLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.pbTopRightLogo ) ).EndInit();
			this.tsMain.ResumeLayout( false );
			this.tsMain.PerformLayout();
			this.mnuMain.ResumeLayout( false );
			this.mnuMain.PerformLayout();
			this.statusStripCtrl.ResumeLayout( false );
			this.statusStripCtrl.PerformLayout();
			( ( System.ComponentModel.ISupportInitialize ) ( this.picThinking ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel pnlDeviceButtons;
		private System.Windows.Forms.CheckBox chkAutoRefresh;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Panel pnlCommHistoryButtons;
		private System.Windows.Forms.Button btnExportLog;
		private System.Windows.Forms.Button btnClearLog;
		private System.Windows.Forms.Button btnLoopSummary;
		private System.Windows.Forms.GroupBox grpRefreshOpts;
		private System.Windows.Forms.Label lblDelaySeconds;
		private System.Windows.Forms.NumericUpDown numRefreshDelay;
		private System.Windows.Forms.GroupBox grpReports;
		private System.Windows.Forms.FlowLayoutPanel gridDevices;
		private System.Windows.Forms.GroupBox grpFilter;
		private System.Windows.Forms.ComboBox lstFilterDevType;
		private System.Windows.Forms.ComboBox lstFilterDevState;
		private System.Windows.Forms.Panel pnlHistory;
		private System.Windows.Forms.Panel pnlDevices;
		private System.Windows.Forms.PictureBox picThinking;
		private System.Windows.Forms.ContextMenuStrip cmsPreaddress;
		private System.Windows.Forms.ToolStripMenuItem cmsPreAddressStandard;
		private System.Windows.Forms.ToolStripMenuItem cmsPreAddressRange;
		private System.Windows.Forms.CheckBox chkAutoIll;
		private System.Windows.Forms.ToolStripMenuItem cmsPreAddressRangeLoop;
		private System.Windows.Forms.ToolStripMenuItem retrieveexistingDevicesToolStripMenuItem;
		private System.Windows.Forms.DataGridView gridHistory;
		private System.Windows.Forms.DataGridViewTextBoxColumn TimeStamp;
		private System.Windows.Forms.DataGridViewTextBoxColumn Event;
		private System.Windows.Forms.DataGridViewTextBoxColumn Detail;
		private System.Windows.Forms.MenuStrip mnuMain;
		private System.Windows.Forms.StatusStrip statusStripCtrl;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.ToolStripStatusLabel lblConnection;
		private System.Windows.Forms.ToolStripMenuItem connectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem connectToToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addressingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem softAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeAddressesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem lEDsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem allLEDsOnToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem allLEDsOffToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cycleLEDsInTurnToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem databaseToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveDatabaseToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem quickConnectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectLoopToolStripMenuItem;
		private System.Windows.Forms.ToolStrip tsMain;
		private System.Windows.Forms.ToolStripMenuItem usePreAddressedToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem existingSoftAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem standardSoftAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rangeSoftAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loopSoftAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sanityCheckToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem downloadFromPanelToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openSiteToolStripMenuItem;
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.TabPage tabDevices;
		private System.Windows.Forms.TabPage tabHistoryLog;
		private System.Windows.Forms.ToolStripMenuItem clearAllLoadedToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.TabPage tabConnect;
		private System.Windows.Forms.ToolStripButton toolStripButtonConnect;
		private System.Windows.Forms.ImageList ilTabs;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btDisconnect;
		private System.Windows.Forms.Button btConnect;
		private System.Windows.Forms.Button btConnectTo;
		private System.Windows.Forms.Label lblToBegin;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.ToolStripButton toolStripButtonConnectTo;
		private System.Windows.Forms.ToolStripButton toolStripButtonDisconnect;
		private System.Windows.Forms.ToolStripButton toolStripButtonCheck;
		private System.Windows.Forms.ToolStripButton toolStripButtonLEDOn;
		private System.Windows.Forms.ToolStripButton toolStripButtonLEDOff;
		private System.Windows.Forms.ToolStripButton toolStripButtonLEDCycle;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripButton toolStripButtonUsePreAddress;
		private System.Windows.Forms.ToolStripButton toolStripButtonSoftAddress;
		private System.Windows.Forms.ToolStripButton toolStripButtonRemoveAddresses;
		private System.Windows.Forms.ToolStripButton toolStripButtonCompare;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripButton toolStripButtonRefreshAV;
		private System.Windows.Forms.ToolStripMenuItem compareLoopsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.TableLayoutPanel tlpTop;
		private System.Windows.Forms.PictureBox pbTopRightLogo;
	}
}
