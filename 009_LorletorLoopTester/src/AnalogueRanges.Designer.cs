namespace Lorletor.LoopTester
{
	partial class AnalogueRanges
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalogueRanges));
			this.chkOK = new System.Windows.Forms.CheckBox();
			this.chkPreAlarm = new System.Windows.Forms.CheckBox();
			this.chkAlarm = new System.Windows.Forms.CheckBox();
			this.grpOkRange = new System.Windows.Forms.GroupBox();
			this.numOkMax = new System.Windows.Forms.NumericUpDown();
			this.lblOMax = new System.Windows.Forms.Label();
			this.numOkMin = new System.Windows.Forms.NumericUpDown();
			this.lblOMin = new System.Windows.Forms.Label();
			this.grpPreAlarmRange = new System.Windows.Forms.GroupBox();
			this.lblPMin = new System.Windows.Forms.Label();
			this.numPreAlarmMax = new System.Windows.Forms.NumericUpDown();
			this.lblPMax = new System.Windows.Forms.Label();
			this.numPreAlarmMin = new System.Windows.Forms.NumericUpDown();
			this.grpAlarmRange = new System.Windows.Forms.GroupBox();
			this.numAlarmMax = new System.Windows.Forms.NumericUpDown();
			this.lblAMax = new System.Windows.Forms.Label();
			this.numAlarmMin = new System.Windows.Forms.NumericUpDown();
			this.lblAMin = new System.Windows.Forms.Label();
			this.btnDone = new System.Windows.Forms.Button();
			this.grpOkRange.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOkMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOkMin)).BeginInit();
			this.grpPreAlarmRange.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numPreAlarmMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numPreAlarmMin)).BeginInit();
			this.grpAlarmRange.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numAlarmMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numAlarmMin)).BeginInit();
			this.SuspendLayout();
			// 
			// chkOK
			// 
			resources.ApplyResources(this.chkOK, "chkOK");
			this.chkOK.Name = "chkOK";
			this.chkOK.UseVisualStyleBackColor = true;
			this.chkOK.CheckedChanged += new System.EventHandler(this.chkOK_CheckedChanged);
			// 
			// chkPreAlarm
			// 
			resources.ApplyResources(this.chkPreAlarm, "chkPreAlarm");
			this.chkPreAlarm.Name = "chkPreAlarm";
			this.chkPreAlarm.UseVisualStyleBackColor = true;
			this.chkPreAlarm.CheckedChanged += new System.EventHandler(this.chkPreAlarm_CheckedChanged);
			// 
			// chkAlarm
			// 
			resources.ApplyResources(this.chkAlarm, "chkAlarm");
			this.chkAlarm.Name = "chkAlarm";
			this.chkAlarm.UseVisualStyleBackColor = true;
			this.chkAlarm.CheckedChanged += new System.EventHandler(this.chkAlarm_CheckedChanged);
			// 
			// grpOkRange
			// 
			resources.ApplyResources(this.grpOkRange, "grpOkRange");
			this.grpOkRange.Controls.Add(this.numOkMax);
			this.grpOkRange.Controls.Add(this.lblOMax);
			this.grpOkRange.Controls.Add(this.numOkMin);
			this.grpOkRange.Controls.Add(this.lblOMin);
			this.grpOkRange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grpOkRange.Name = "grpOkRange";
			this.grpOkRange.TabStop = false;
			// 
			// numOkMax
			// 
			resources.ApplyResources(this.numOkMax, "numOkMax");
			this.numOkMax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numOkMax.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numOkMax.Name = "numOkMax";
			// 
			// lblOMax
			// 
			resources.ApplyResources(this.lblOMax, "lblOMax");
			this.lblOMax.Name = "lblOMax";
			// 
			// numOkMin
			// 
			resources.ApplyResources(this.numOkMin, "numOkMin");
			this.numOkMin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numOkMin.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numOkMin.Name = "numOkMin";
			// 
			// lblOMin
			// 
			resources.ApplyResources(this.lblOMin, "lblOMin");
			this.lblOMin.Name = "lblOMin";
			// 
			// grpPreAlarmRange
			// 
			resources.ApplyResources(this.grpPreAlarmRange, "grpPreAlarmRange");
			this.grpPreAlarmRange.Controls.Add(this.lblPMin);
			this.grpPreAlarmRange.Controls.Add(this.numPreAlarmMax);
			this.grpPreAlarmRange.Controls.Add(this.lblPMax);
			this.grpPreAlarmRange.Controls.Add(this.numPreAlarmMin);
			this.grpPreAlarmRange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grpPreAlarmRange.Name = "grpPreAlarmRange";
			this.grpPreAlarmRange.TabStop = false;
			// 
			// lblPMin
			// 
			resources.ApplyResources(this.lblPMin, "lblPMin");
			this.lblPMin.Name = "lblPMin";
			// 
			// numPreAlarmMax
			// 
			resources.ApplyResources(this.numPreAlarmMax, "numPreAlarmMax");
			this.numPreAlarmMax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numPreAlarmMax.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numPreAlarmMax.Name = "numPreAlarmMax";
			// 
			// lblPMax
			// 
			resources.ApplyResources(this.lblPMax, "lblPMax");
			this.lblPMax.Name = "lblPMax";
			// 
			// numPreAlarmMin
			// 
			resources.ApplyResources(this.numPreAlarmMin, "numPreAlarmMin");
			this.numPreAlarmMin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numPreAlarmMin.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numPreAlarmMin.Name = "numPreAlarmMin";
			// 
			// grpAlarmRange
			// 
			resources.ApplyResources(this.grpAlarmRange, "grpAlarmRange");
			this.grpAlarmRange.Controls.Add(this.numAlarmMax);
			this.grpAlarmRange.Controls.Add(this.lblAMax);
			this.grpAlarmRange.Controls.Add(this.numAlarmMin);
			this.grpAlarmRange.Controls.Add(this.lblAMin);
			this.grpAlarmRange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.grpAlarmRange.Name = "grpAlarmRange";
			this.grpAlarmRange.TabStop = false;
			// 
			// numAlarmMax
			// 
			resources.ApplyResources(this.numAlarmMax, "numAlarmMax");
			this.numAlarmMax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numAlarmMax.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numAlarmMax.Name = "numAlarmMax";
			// 
			// lblAMax
			// 
			resources.ApplyResources(this.lblAMax, "lblAMax");
			this.lblAMax.Name = "lblAMax";
			// 
			// numAlarmMin
			// 
			resources.ApplyResources(this.numAlarmMin, "numAlarmMin");
			this.numAlarmMin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numAlarmMin.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.numAlarmMin.Name = "numAlarmMin";
			// 
			// lblAMin
			// 
			resources.ApplyResources(this.lblAMin, "lblAMin");
			this.lblAMin.Name = "lblAMin";
			// 
			// btnDone
			// 
			resources.ApplyResources(this.btnDone, "btnDone");
			this.btnDone.Name = "btnDone";
			this.btnDone.UseVisualStyleBackColor = false;
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// AnalogueRanges
			// 
			this.AcceptButton = this.btnDone;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// The tick boxes lie on the form, over their groups, so a disabled group leaves its box usable.
			this.Controls.Add(this.chkOK);
			this.Controls.Add(this.chkPreAlarm);
			this.Controls.Add(this.chkAlarm);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.grpAlarmRange);
			this.Controls.Add(this.grpPreAlarmRange);
			this.Controls.Add(this.grpOkRange);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AnalogueRanges";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AnalogueRanges_FormClosing);
			this.grpOkRange.ResumeLayout(false);
			this.grpOkRange.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOkMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOkMin)).EndInit();
			this.grpPreAlarmRange.ResumeLayout(false);
			this.grpPreAlarmRange.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numPreAlarmMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numPreAlarmMin)).EndInit();
			this.grpAlarmRange.ResumeLayout(false);
			this.grpAlarmRange.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numAlarmMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numAlarmMin)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.CheckBox chkOK;
		private System.Windows.Forms.CheckBox chkPreAlarm;
		private System.Windows.Forms.CheckBox chkAlarm;
		private System.Windows.Forms.GroupBox grpOkRange;
		private System.Windows.Forms.GroupBox grpPreAlarmRange;
		private System.Windows.Forms.GroupBox grpAlarmRange;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.NumericUpDown numOkMax;
		private System.Windows.Forms.Label lblOMax;
		private System.Windows.Forms.NumericUpDown numOkMin;
		private System.Windows.Forms.Label lblOMin;
		private System.Windows.Forms.NumericUpDown numPreAlarmMax;
		private System.Windows.Forms.Label lblPMax;
		private System.Windows.Forms.NumericUpDown numPreAlarmMin;
		private System.Windows.Forms.Label lblPMin;
		private System.Windows.Forms.NumericUpDown numAlarmMax;
		private System.Windows.Forms.Label lblAMax;
		private System.Windows.Forms.NumericUpDown numAlarmMin;
		private System.Windows.Forms.Label lblAMin;
	}
}
