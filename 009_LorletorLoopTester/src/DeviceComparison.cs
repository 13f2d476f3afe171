namespace Lorletor.LoopTester {
    using Lorletor.SI.Config;
    using Lorletor.Devices.Common;
    using Lorletor.LoopTester.Properties;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class DeviceComparison : UserControl {
        // SI device
        private Device si;
        // Loop device
        private Device ld;

        public DeviceComparison(Type deviceBaseType, int addr, SISettings.Device si, Device ld)
            : base() {
            // The parameter si shadows the field, so si.TypeID reads the configured entry and
            // this.si is the device built from it. This device is created from deviceBaseType and
            // the configured TypeID; a type the program does not know shows as Unknown, as it does
            // when read from the loop.
            this.si = Device.sCreate(deviceBaseType, si.TypeID, Device.FAILACTION.thenReturnNull) ?? new Unknown(addr, si.TypeID);
            this.ld = ld;

            // This must run before the lines below, because it creates the picture boxes and
            // labels they set.
            InitializeComponent();

            this.picSI.Image = this.si.DeviceImage64;
            this.picLoop.Image = ld.DeviceImage64;
            this.lblAddr.Text = string.Format(Messages.AddressNumber, addr);
            // A match compares TypeID only. The display names are used only to build the mismatch
            // text.
            if (si.TypeID == ld.TypeID) {
                this.lblText.Text = Messages.LoopCompareMatch;
            }
            else {
                this.lblText.Text = string.Format(Messages.LoopCompareMismatch, this.si.DeviceTypeName, ld.DeviceTypeName);
                // This builds a bold copy of the label's current font, keeping the family and size
                // set by the designer resources.
                this.lblText.Font = new Font(this.lblText.Font, FontStyle.Bold);
                this.lblText.ForeColor = Color.Red;
            }
        }

        public bool Match {
            get {
                // This compares the TypeID of the device built in the constructor with that of the
                // loop device.
                return this.si.TypeID == this.ld.TypeID;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceComparison));
            this.picSI = new System.Windows.Forms.PictureBox();
            this.picLoop = new System.Windows.Forms.PictureBox();
            this.lblText = new System.Windows.Forms.Label();
            this.lblAddr = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picSI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoop)).BeginInit();
            this.SuspendLayout();
            // 
            // picSI
            // 
            resources.ApplyResources(this.picSI, "picSI");
            this.picSI.Name = "picSI";
            this.picSI.TabStop = false;
            // 
            // picLoop
            // 
            resources.ApplyResources(this.picLoop, "picLoop");
            this.picLoop.Name = "picLoop";
            this.picLoop.TabStop = false;
            // 
            // lblText
            // 
            resources.ApplyResources(this.lblText, "lblText");
            this.lblText.Name = "lblText";
            // 
            // lblAddr
            // 
            resources.ApplyResources(this.lblAddr, "lblAddr");
            this.lblAddr.Name = "lblAddr";
            // 
            // DeviceComparison
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblAddr);
            this.Controls.Add(this.picLoop);
            this.Controls.Add(this.picSI);
            this.Name = "DeviceComparison";
            ((System.ComponentModel.ISupportInitialize)(this.picSI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoop)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picSI;
        private System.Windows.Forms.PictureBox picLoop;
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.Label lblAddr;
        private System.ComponentModel.IContainer components;
    }
}
