/*
 * Writes the devices held by a loop connector into one loop of a settings zip file, chosen through
 * a cascade of site, panel and loop selections. Editing the filename discards any open zip, and
 * opening either loads the file or creates a new one with a single generated site. Choosing a site
 * fills the panel lists and choosing a panel fills the loop list; each handler first clears the
 * levels below it and then calls xDoDisables to recompute which controls are enabled. Saving
 * resolves or creates the panel and loop, replaces the loop's devices and writes the zip, rolling
 * the in-memory configuration back from a clone if anything throws.
 */
using Lorletor.Devices.Common;
using Lorletor.LoopTester.Properties;
using Lorletor.Panels.Common;
using Lorletor.Panels.EasiCheckAll;
using Lorletor.Panels.FireAll;
using Lorletor.SI.Config;
using Lorletor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Panel = Lorletor.Panels.Common.Panel;

namespace Lorletor.LoopTester
{
    public class LoopSave : Form
    {
        /// <summary>
        /// Source of the devices written on save, and of the mode flag that decides whether
        /// lighting (EC) or fire sites and panel types are used.
        /// </summary>
        private LoopConnector ld;

        /// <summary>
        /// Panel type list loaded lazily by populateExistingPanels; xResetUIAll sets it back to
        /// null, so it is reloaded after every reset.
        /// </summary>
        private List<Panel> mPanelCache;
        /// <summary>
        /// Stays null until btnOpen_Click creates it; save and site population return early while
        /// it is null, and xCloseZip disposes it.
        /// </summary>
        private SISettingsZip mZip;
        /// <summary>
        /// Passed to every SISettingsZip constructed by btnOpen_Click.
        /// </summary>
        private string mTempDir;

        public LoopSave(string tempDir, LoopConnector l)
        {
            mTempDir = tempDir;
            ld = l;
            // The controls must exist before xReset can clear them and set their enabled state.
            InitializeComponent();
            xReset();
        }

        /// <summary>
        /// The resets form a chain: site level calls panel level, which calls loop level, so
        /// clearing any level also clears everything beneath it.
        /// </summary>
        private void xResetUIAll()
        {
            cboSites.Items.Clear();

            mPanelCache = null;

            xResetUIBelowSite();
        }

        private void xResetUIBelowSite()
        {
            cboPanels.Items.Clear();

            txtNewPanelName.Text = string.Empty;
            cboNewPanelTypes.Items.Clear();

            xResetUIBelowPanel();
        }

        private void xResetUIBelowPanel()
        {
            cboLoops.Items.Clear();
        }

        private void xReset()
        {
            // The zip is disposed before the lists are cleared, so xDoDisables afterwards sees no
            // sites and disables the site group.
            xCloseZip();

            xResetUIAll();
            xDoDisables();
        }

        private void xCloseZip()
        {
            if (mZip != null)
            {
                mZip.Dispose();
                mZip = null;
            }
        }
        /// <summary>
        /// Derives enabled state purely from current selections. Example: a site is selected,
        /// existing panel with a panel selected, existing loop with no loop selected, so the panel
        /// and loop groups are enabled but Save stays disabled. With the new-panel radio, Save
        /// needs a non-empty name and a selected type.
        /// </summary>
        private void xDoDisables()
        {
            var bSave = false;
            var bLoopGroup = false;
            var bPanel = false;

            var site = cboSites.SelectedItem as SISettings.Site;
            if (site != null)
            {
                bLoopGroup = true;

                if (radioExistingPanel.Checked)
                {
                    var panel = cboPanels.SelectedItem as SISettings.Panel;
                    if (panel != null)
                    {
                        if (radioNewLoop.Checked)
                        {
                            bSave = true;
                            bPanel = true;
                        }
                        else
                        {
                            var loop = cboLoops.SelectedItem as SISettings.Loop;
                            if (loop != null)
                            {
                                bSave = true;
                                bPanel = true;
                            }
                        }
                    }
                }
                else
                {
                    bSave = !string.IsNullOrEmpty(txtNewPanelName.Text) && cboNewPanelTypes.SelectedItem != null;
                    bPanel = true;
                }
            }

            cboPanels.Enabled = radioExistingPanel.Checked && cboPanels.Items.Count > 0;
            pnlNewPanel.Enabled = !radioExistingPanel.Checked;

            // Choosing an existing loop only makes sense for an existing panel;
            // panel_CheckedChanged forces the new-loop radio when a new panel is chosen.
            radioExistingLoop.Enabled = radioExistingPanel.Checked;

            lblExistingLoopNumber.Enabled = radioExistingPanel.Checked && radioExistingLoop.Checked;
            cboLoops.Enabled = radioExistingPanel.Checked && radioExistingLoop.Checked && cboLoops.Items.Count > 0;

            lblNewLoopNumber.Enabled = !radioExistingLoop.Checked;
            numNewLoopNumber.Enabled = !radioExistingLoop.Checked;

            btnSave.Enabled = bSave;

            grpSite.Enabled = cboSites.Items.Count > 0;

            grpPanel.Enabled = bLoopGroup;
            grpLoop.Enabled = bPanel;
        }

        private void cboSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears panels, new panel types and loops before refilling, so no loop from the
            // previously selected site stays listed.
            xResetUIBelowSite();

            populateExistingPanels(cboSites.SelectedItem as SISettings.Site);

            xDoDisables();
        }

        private void lstPanels_SelectedIndexChanged(object sender, EventArgs e)
        {
            xResetUIBelowPanel();

            populateExistingLoops(cboPanels.SelectedItem as SISettings.Panel);

            xDoDisables();
        }

        private void lstLoops_SelectedIndexChanged(object sender, EventArgs e)
        {
            xDoDisables();
        }

        private void lstNewType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Caps the loop number at the selected type's MaxLoops, or at 1 when no type is
            // selected; the designer minimum of 1 still applies.
            var panel = cboNewPanelTypes.SelectedItem as Panel;
            if (panel == null)
            {
                numNewLoopNumber.Maximum = 1;
            }
            else
            {
                numNewLoopNumber.Maximum = panel.MaxLoops;
            }

            xDoDisables();
        }

        /// <summary>
        /// Returns silently when no zip is open, no site is selected, or no panel could be
        /// resolved.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (mZip == null)
            {
                return;
            }

            // Clone taken before any change, so the catch can restore the configuration if adding
            // the panel, loop or devices or saving fails.
            var cc = mZip.Configuration.Clone();
            try
            {
                SISettings.Loop loop = null;
                var site = cboSites.SelectedItem as SISettings.Site;
                if (site == null)
                {
                    return;
                }

                SISettings.Panel panel = null;

                if (radioExistingPanel.Checked)
                {
                    panel = cboPanels.SelectedItem as SISettings.Panel;
                }
                else
                {
                    var typePanel = cboNewPanelTypes.SelectedItem as Panel;
                    if (typePanel != null)
                    {
                        // The new panel is added to the site before the loop is resolved; a later
                        // failure is undone only through the catch.
                        panel = site.AddPanel((int)numNewPanelAddress.Value, txtNewPanelName.Text, typePanel, typePanel.TypeID);
                    }
                }

                if (panel == null)
                {
                    return;
                }

                if (radioNewLoop.Checked)
                {
                    // An existing loop with the typed number is reused rather than added twice;
                    // its devices are then replaced like any selected loop.
                    loop = panel.FindLoop((int)numNewLoopNumber.Value);
                    if (loop == null)
                    {
                        loop = panel.CreateNewLoop((int)numNewLoopNumber.Value);
                        loop.CreateAllMissingIDs();
                        panel.AddLoop(loop);
                    }
                }
                else
                {
                    loop = cboLoops.SelectedItem as SISettings.Loop;
                }

                if (loop != null)
                {
                    // The loop's devices are replaced, not merged, with the connector's devices;
                    // each device's address also fills the name text.
                    loop.DeleteAllDevices();

                    foreach (var d in ld.Devices)
                    {
                        loop.AddDevice(
                            d.Address,
                            1,
                            string.Format(Messages.AddressNumber, d.Address),
                            d,
                            d.TypeID
                        );
                    }

                    mZip.Save(txtFilename.Text);

                    // Setting DialogResult closes the form when it was shown with ShowDialog.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                mZip.Configuration.CopyFrom(cc);

                MessageBox.Show(this, ex.Message, Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = Messages.LoopDataFileFilterSI3;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                txtFilename.Text = dlg.FileName;
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Resetting first disposes any previously open zip and empties all lists.
            xReset();

            try
            {
                if (File.Exists(txtFilename.Text))
                {
                    // A load failure is reported here and the flow continues to site listing,
                    // where no listed sites raise NoValidSites.
                    try
                    {
                        mZip = new SISettingsZip(mTempDir);
                        mZip.Load(txtFilename.Text, true, true, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    // For a missing file a new configuration is built with one generated site in
                    // the collection that matches the mode, IDs are assigned, and it is saved at
                    // once so the file exists.
                    mZip = new SISettingsZip(mTempDir);
                    mZip.New();

                    if (ld.IsLightingMode)
                    {
                        mZip.Configuration.ECSites.Add(
                            new SISettings.ECSite()
                            {
                                Name = string.Format(Messages.LoopTesterGeneratedText, Messages.Site)
                            }
                        );
                    }
                    else
                    {
                        mZip.Configuration.FireSites.Add(
                            new SISettings.FireSite()
                            {
                                Name = string.Format(Messages.LoopTesterGeneratedText, Messages.Site)
                            }
                        );
                    }

                    mZip.Configuration.CreateAllMissingIDs();

                    mZip.Save(txtFilename.Text);
                }

                populateExistingSites();

                // The throw sends control to the catch below, which reports the error and resets,
                // leaving no zip open.
                if (cboSites.Items.Count == 0)
                {
                    throw new Exception(Messages.NoValidSites);
                }

                xDoDisables();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                xReset();
            }
        }

        private void txtFilename_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the path discards the open zip and all selections.
            xReset();

            // Extension without its dot, compared with EqualsI against SISETTINGS_EXTS; an
            // existing file is offered for opening, while a new path with a matching extension is
            // offered for creation.
            var ext = Path.GetExtension(txtFilename.Text).Replace(".", string.Empty);

            var exists = File.Exists(txtFilename.Text);
            var validExt = SISettingsZip.SISETTINGS_EXTS.Any(r => r.EqualsI(ext));

            if (exists || validExt)
            {
                btnOpen.Enabled = true;
                btnOpen.Text = exists ? Messages.OpenExisting : Messages.CreateNew;
            }
            else
            {
                btnOpen.Enabled = false;
                btnOpen.Text = Messages.CreateNew;
            }

            xDoDisables();
        }

        /// <summary>
        /// Both panel radios are wired here, so a switch raises it once for each radio. A new panel
        /// has no loops, so its loop list is cleared and the new-loop radio forced.
        /// </summary>
        private void panel_CheckedChanged(object sender, EventArgs e)
        {
            if (!radioExistingPanel.Checked)
            {
                cboLoops.Items.Clear();
                radioNewLoop.Checked = true;
            }
            else
            {
                populateExistingLoops(cboPanels.SelectedItem as SISettings.Panel);
            }

            xDoDisables();
        }

        private void txtNewName_TextChanged(object sender, EventArgs e)
        {
            xDoDisables();
        }

        private void loop_CheckedChanged(object sender, EventArgs e)
        {
            xDoDisables();
        }

        private void LoopSave_FormClosed(object sender, FormClosedEventArgs e)
        {
            xCloseZip();
        }

        /// <summary>
        /// Lists ECSites in lighting mode and FireSites otherwise; selecting index 0 raises
        /// cboSites_SelectedIndexChanged, which fills the panel lists.
        /// </summary>
        private void populateExistingSites()
        {
            cboSites.Items.Clear();

            if (mZip == null)
            {
                return;
            }

            if (ld.IsLightingMode)
            {
                foreach (var ls in mZip.Configuration.ECSites)
                {
                    cboSites.Items.Add(ls);
                }
            }
            else
            {
                foreach (var ls in mZip.Configuration.FireSites)
                {
                    cboSites.Items.Add(ls);
                }
            }

            if (cboSites.Items.Count > 0)
            {
                cboSites.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears the lists before the null check, so a null site leaves both empty.
        /// </summary>
        private void populateExistingPanels(SISettings.Site site)
        {
            cboPanels.Items.Clear();
            cboNewPanelTypes.Items.Clear();

            if (site == null)
            {
                return;
            }

            if (mPanelCache == null)
            {
                if (ld.IsLightingMode)
                {
                    mPanelCache = Panel.sLoadPanels(typeof(EasiCheckPanel), false, false).ToList();
                }
                else
                {
                    mPanelCache = Panel.sLoadPanels(typeof(FirePanel), false, false).ToList();
                }
            }

            // An existing panel is listed when its type ID is not 0xff and either its type is
            // missing from the cache or that type is not net-presence-only and is editable by the
            // site installer.
            foreach (var p in site.EnumeratePanels(true))
            {
                var panel = mPanelCache.FirstOrDefault(r => r.TypeID == p.TypeID);
                if (p.TypeID == 0xff)
                {
                    continue;
                }

                if (panel == null || (!panel.IsNetPresenceOnly && panel.IsEditableBySiteInstaller))
                {
                    cboPanels.Items.Add(p);
                }
            }

            if (cboPanels.Items.Count > 0)
            {
                cboPanels.SelectedIndex = 0;
            }

            // New panel types include every cached type, with no filtering by the flags used for
            // existing panels.
            foreach (var p in mPanelCache)
            {
                cboNewPanelTypes.Items.Add(p);
            }
            if (cboNewPanelTypes.Items.Count > 0)
            {
                cboNewPanelTypes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Selecting index 0 raises lstLoops_SelectedIndexChanged, so the Save button state is
        /// recalculated.
        /// </summary>
        private void populateExistingLoops(SISettings.Panel panel)
        {
            cboLoops.Items.Clear();

            if (panel == null)
            {
                return;
            }

            foreach (var p in panel.EnumerateLoops(true))
            {
                cboLoops.Items.Add(p);
            }

            if (cboLoops.Items.Count > 0)
            {
                cboLoops.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only designer components are disposed here; the zip is closed separately by
        /// LoopSave_FormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the dialog layout: the panel address is limited to 1 through 63 and the loop
        /// number starts at 1 through 4, with the loop maximum later replaced by
        /// lstNewType_SelectedIndexChanged. The existing-panel and existing-loop radios start
        /// checked.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LoopSave));
            this.grpSiFile = new GroupBox();
            this.btnBrowse = new Button();
            this.btnOpen = new Button();
            this.txtFilename = new TextBox();
            this.grpPanel = new GroupBox();
            this.pnlNewPanel = new System.Windows.Forms.Panel();
            this.txtNewPanelName = new TextBox();
            this.numNewPanelAddress = new NumericUpDown();
            this.lblNewName = new Label();
            this.cboNewPanelTypes = new ComboBox();
            this.lblNewType = new Label();
            this.lblNewAddress = new Label();
            this.cboPanels = new ComboBox();
            this.radioNewPanel = new RadioButton();
            this.radioExistingPanel = new RadioButton();
            this.grpLoop = new GroupBox();
            this.lblNewLoopNumber = new Label();
            this.numNewLoopNumber = new NumericUpDown();
            this.cboLoops = new ComboBox();
            this.lblExistingLoopNumber = new Label();
            this.radioNewLoop = new RadioButton();
            this.radioExistingLoop = new RadioButton();
            this.btnSave = new Button();
            this.grpSite = new GroupBox();
            this.cboSites = new ComboBox();
            this.grpSiFile.SuspendLayout();
            this.grpPanel.SuspendLayout();
            this.pnlNewPanel.SuspendLayout();
            ((ISupportInitialize)(this.numNewPanelAddress)).BeginInit();
            this.grpLoop.SuspendLayout();
            ((ISupportInitialize)(this.numNewLoopNumber)).BeginInit();
            this.grpSite.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpSiFile
            // 
            resources.ApplyResources(this.grpSiFile, "grpSiFile");
            this.grpSiFile.Controls.Add(this.btnBrowse);
            this.grpSiFile.Controls.Add(this.btnOpen);
            this.grpSiFile.Controls.Add(this.txtFilename);
            this.grpSiFile.Name = "grpSiFile";
            this.grpSiFile.TabStop = false;
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // btnOpen
            // 
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
            // 
            // txtFilename
            // 
            resources.ApplyResources(this.txtFilename, "txtFilename");
            this.txtFilename.BorderStyle = BorderStyle.FixedSingle;
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.TextChanged += new EventHandler(this.txtFilename_TextChanged);
            // 
            // grpPanel
            // 
            resources.ApplyResources(this.grpPanel, "grpPanel");
            this.grpPanel.Controls.Add(this.pnlNewPanel);
            this.grpPanel.Controls.Add(this.cboPanels);
            this.grpPanel.Controls.Add(this.radioNewPanel);
            this.grpPanel.Controls.Add(this.radioExistingPanel);
            this.grpPanel.Name = "grpPanel";
            this.grpPanel.TabStop = false;
            // 
            // pnlNewPanel
            // 
            resources.ApplyResources(this.pnlNewPanel, "pnlNewPanel");
            this.pnlNewPanel.Controls.Add(this.txtNewPanelName);
            this.pnlNewPanel.Controls.Add(this.numNewPanelAddress);
            this.pnlNewPanel.Controls.Add(this.lblNewName);
            this.pnlNewPanel.Controls.Add(this.cboNewPanelTypes);
            this.pnlNewPanel.Controls.Add(this.lblNewType);
            this.pnlNewPanel.Controls.Add(this.lblNewAddress);
            this.pnlNewPanel.Name = "pnlNewPanel";
            // 
            // txtNewPanelName
            // 
            resources.ApplyResources(this.txtNewPanelName, "txtNewPanelName");
            this.txtNewPanelName.Name = "txtNewPanelName";
            this.txtNewPanelName.TextChanged += new EventHandler(this.txtNewName_TextChanged);
            // 
            // numNewPanelAddress
            // 
            resources.ApplyResources(this.numNewPanelAddress, "numNewPanelAddress");
            this.numNewPanelAddress.Maximum = new decimal(new int[] {
            63,
            0,
            0,
            0});
            this.numNewPanelAddress.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numNewPanelAddress.Name = "numNewPanelAddress";
            this.numNewPanelAddress.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblNewName
            // 
            resources.ApplyResources(this.lblNewName, "lblNewName");
            this.lblNewName.Name = "lblNewName";
            // 
            // cboNewPanelTypes
            // 
            resources.ApplyResources(this.cboNewPanelTypes, "cboNewPanelTypes");
            this.cboNewPanelTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboNewPanelTypes.FormattingEnabled = true;
            this.cboNewPanelTypes.Name = "cboNewPanelTypes";
            this.cboNewPanelTypes.SelectedIndexChanged += new EventHandler(this.lstNewType_SelectedIndexChanged);
            // 
            // lblNewType
            // 
            resources.ApplyResources(this.lblNewType, "lblNewType");
            this.lblNewType.Name = "lblNewType";
            // 
            // lblNewAddress
            // 
            resources.ApplyResources(this.lblNewAddress, "lblNewAddress");
            this.lblNewAddress.Name = "lblNewAddress";
            // 
            // cboPanels
            // 
            resources.ApplyResources(this.cboPanels, "cboPanels");
            this.cboPanels.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPanels.FormattingEnabled = true;
            this.cboPanels.Name = "cboPanels";
            this.cboPanels.SelectedIndexChanged += new EventHandler(this.lstPanels_SelectedIndexChanged);
            // 
            // radioNewPanel
            // 
            resources.ApplyResources(this.radioNewPanel, "radioNewPanel");
            this.radioNewPanel.Name = "radioNewPanel";
            this.radioNewPanel.UseVisualStyleBackColor = true;
            this.radioNewPanel.CheckedChanged += new EventHandler(this.panel_CheckedChanged);
            // 
            // radioExistingPanel
            // 
            resources.ApplyResources(this.radioExistingPanel, "radioExistingPanel");
            this.radioExistingPanel.Checked = true;
            this.radioExistingPanel.Name = "radioExistingPanel";
            this.radioExistingPanel.TabStop = true;
            this.radioExistingPanel.UseVisualStyleBackColor = true;
            this.radioExistingPanel.CheckedChanged += new EventHandler(this.panel_CheckedChanged);
            // 
            // grpLoop
            // 
            resources.ApplyResources(this.grpLoop, "grpLoop");
            this.grpLoop.Controls.Add(this.lblNewLoopNumber);
            this.grpLoop.Controls.Add(this.numNewLoopNumber);
            this.grpLoop.Controls.Add(this.cboLoops);
            this.grpLoop.Controls.Add(this.lblExistingLoopNumber);
            this.grpLoop.Controls.Add(this.radioNewLoop);
            this.grpLoop.Controls.Add(this.radioExistingLoop);
            this.grpLoop.Name = "grpLoop";
            this.grpLoop.TabStop = false;
            // 
            // lblNewLoopNumber
            // 
            resources.ApplyResources(this.lblNewLoopNumber, "lblNewLoopNumber");
            this.lblNewLoopNumber.Name = "lblNewLoopNumber";
            // 
            // numNewLoopNumber
            // 
            resources.ApplyResources(this.numNewLoopNumber, "numNewLoopNumber");
            this.numNewLoopNumber.Maximum = new decimal(new int[]
                                                            {
                                                                4,
                                                                0,
                                                                0,
                                                                0
                                                            });
            this.numNewLoopNumber.Minimum = new decimal(new int[]
                                                            {
                                                                1,
                                                                0,
                                                                0,
                                                                0
                                                            });
            this.numNewLoopNumber.Name = "numNewLoopNumber";
            this.numNewLoopNumber.Value = new decimal(new int[]
                                                            {
                                                                1,
                                                                0,
                                                                0,
                                                                0
                                                            });
            // 
            // cboLoops
            // 
            resources.ApplyResources(this.cboLoops, "cboLoops");
            this.cboLoops.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboLoops.FormattingEnabled = true;
            this.cboLoops.Name = "cboLoops";
            this.cboLoops.SelectedIndexChanged += new EventHandler(this.lstLoops_SelectedIndexChanged);
            // 
            // lblExistingLoopNumber
            // 
            resources.ApplyResources(this.lblExistingLoopNumber, "lblExistingLoopNumber");
            this.lblExistingLoopNumber.Name = "lblExistingLoopNumber";
            // 
            // radioNewLoop
            // 
            resources.ApplyResources(this.radioNewLoop, "radioNewLoop");
            this.radioNewLoop.Name = "radioNewLoop";
            this.radioNewLoop.UseVisualStyleBackColor = true;
            this.radioNewLoop.CheckedChanged += new EventHandler(this.loop_CheckedChanged);
            // 
            // radioExistingLoop
            // 
            resources.ApplyResources(this.radioExistingLoop, "radioExistingLoop");
            this.radioExistingLoop.Checked = true;
            this.radioExistingLoop.Name = "radioExistingLoop";
            this.radioExistingLoop.TabStop = true;
            this.radioExistingLoop.UseVisualStyleBackColor = true;
            this.radioExistingLoop.CheckedChanged += new EventHandler(this.loop_CheckedChanged);
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // grpSite
            // 
            resources.ApplyResources(this.grpSite, "grpSite");
            this.grpSite.Controls.Add(this.cboSites);
            this.grpSite.Name = "grpSite";
            this.grpSite.TabStop = false;
            // 
            // cboSites
            // 
            resources.ApplyResources(this.cboSites, "cboSites");
            this.cboSites.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSites.FormattingEnabled = true;
            this.cboSites.Name = "cboSites";
            this.cboSites.SelectedIndexChanged += new EventHandler(this.cboSites_SelectedIndexChanged);
            // 
            // LoopSave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grpSite);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.grpLoop);
            this.Controls.Add(this.grpPanel);
            this.Controls.Add(this.grpSiFile);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoopSave";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new FormClosedEventHandler(this.LoopSave_FormClosed);
            this.grpSiFile.ResumeLayout(false);
            this.grpSiFile.PerformLayout();
            this.grpPanel.ResumeLayout(false);
            this.grpPanel.PerformLayout();
            this.pnlNewPanel.ResumeLayout(false);
            this.pnlNewPanel.PerformLayout();
            ((ISupportInitialize)(this.numNewPanelAddress)).EndInit();
            this.grpLoop.ResumeLayout(false);
            this.grpLoop.PerformLayout();
            ((ISupportInitialize)(this.numNewLoopNumber)).EndInit();
            this.grpSite.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private IContainer components = null;

        private GroupBox grpSiFile;
        private GroupBox grpPanel;
        private GroupBox grpLoop;
        private Button btnBrowse;
        private TextBox txtFilename;
        /// <summary>
        /// Exactly one of radioExistingPanel and radioNewPanel is checked at a time; xDoDisables
        /// and btnSave_Click read only radioExistingPanel.
        /// </summary>
        private RadioButton radioExistingPanel;
        private Label lblNewName;
        private ComboBox cboNewPanelTypes;
        private Label lblNewType;
        private TextBox txtNewPanelName;
        private Label lblNewAddress;
        private NumericUpDown numNewPanelAddress;
        private RadioButton radioNewPanel;
        private ComboBox cboPanels;
        private Button btnOpen;
        private Button btnSave;
        /// <summary>
        /// Same pairing for loops: btnSave_Click reads radioNewLoop, while xDoDisables reads both
        /// radios to decide which loop controls are enabled.
        /// </summary>
        private RadioButton radioExistingLoop;
        private RadioButton radioNewLoop;
        private NumericUpDown numNewLoopNumber;
        private Label lblNewLoopNumber;
        private ComboBox cboLoops;
        private Label lblExistingLoopNumber;
        private System.Windows.Forms.Panel pnlNewPanel;
        private GroupBox grpSite;
        private ComboBox cboSites;
    }
}
