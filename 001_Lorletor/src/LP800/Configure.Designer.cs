namespace Lorletor.LP800
{
    partial class Configure
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.ComboBox lstPorts;
        private System.Windows.Forms.CheckBox chkV_32;
        private System.Windows.Forms.Label lblLoopType;
        private System.Windows.Forms.RadioButton radFire;
        private System.Windows.Forms.RadioButton radLighting;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configure));
            this.lblPort = new System.Windows.Forms.Label();
            this.lstPorts = new System.Windows.Forms.ComboBox();
            this.chkV_32 = new System.Windows.Forms.CheckBox();
            this.lblLoopType = new System.Windows.Forms.Label();
            this.radFire = new System.Windows.Forms.RadioButton();
            this.radLighting = new System.Windows.Forms.RadioButton();
            this.btCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPort
            // 
            resources.ApplyResources(this.lblPort, "lblPort");
            this.lblPort.Name = "lblPort";
            // 
            // lstPorts
            // 
            resources.ApplyResources(this.lstPorts, "lstPorts");
            this.lstPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstPorts.FormattingEnabled = true;
            this.lstPorts.Name = "lstPorts";
            this.lstPorts.Sorted = true;
            // 
            // chkV_32
            // 
            resources.ApplyResources(this.chkV_32, "chkV_32");
            this.chkV_32.Name = "chkV_32";
            this.chkV_32.UseVisualStyleBackColor = true;
            this.chkV_32.CheckedChanged += new System.EventHandler(this.chkv32_CheckedChanged);
            // 
            // lblLoopType
            // 
            resources.ApplyResources(this.lblLoopType, "lblLoopType");
            this.lblLoopType.Name = "lblLoopType";
            // 
            // radFire
            // 
            this.radFire.Checked = true;
            resources.ApplyResources(this.radFire, "radFire");
            this.radFire.Name = "radFire";
            this.radFire.TabStop = true;
            this.radFire.UseVisualStyleBackColor = true;
            // 
            // radLighting
            // 
            resources.ApplyResources(this.radLighting, "radLighting");
            this.radLighting.Name = "radLighting";
            this.radLighting.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click_1);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Configure
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.radLighting);
            this.Controls.Add(this.radFire);
            this.Controls.Add(this.lblLoopType);
            this.Controls.Add(this.chkV_32);
            this.Controls.Add(this.lstPorts);
            this.Controls.Add(this.lblPort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configure";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
