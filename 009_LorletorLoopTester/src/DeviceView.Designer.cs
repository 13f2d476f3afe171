namespace Lorletor.LoopTester
{
	partial class DeviceView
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

		#region Component Designer generated code

		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container();
			this.picDevIcon = new System.Windows.Forms.PictureBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.lblDevType = new System.Windows.Forms.Label();
			this.lblAnalogValues = new System.Windows.Forms.Label();
			this.lblStatusMessage = new System.Windows.Forms.Label();
			this.tp = new System.Windows.Forms.ToolTip(this.components);
			this.cm = new System.Windows.Forms.ContextMenuStrip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.picDevIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// picDevIcon
			// 
			this.picDevIcon.Dock = System.Windows.Forms.DockStyle.Left;
			this.picDevIcon.Location = new System.Drawing.Point(0, 0);
			this.picDevIcon.Name = "picDevIcon";
			this.picDevIcon.Size = new System.Drawing.Size(50, 50);
			this.picDevIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picDevIcon.TabIndex = 0;
			this.picDevIcon.TabStop = false;
			// 
			// lblAddress
			// 
			this.lblAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblAddress.Location = new System.Drawing.Point(0, 0);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(29, 18);
			this.lblAddress.TabIndex = 1;
			this.lblAddress.Text = "addr";
			this.lblAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblDevType
			// 
			this.lblDevType.AutoEllipsis = true;
			this.lblDevType.AutoSize = true;
			this.lblDevType.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblDevType.Location = new System.Drawing.Point(50, 0);
			this.lblDevType.Name = "lblDevType";
			this.lblDevType.Size = new System.Drawing.Size(49, 13);
			this.lblDevType.TabIndex = 2;
			this.lblDevType.Text = "devType";
			// 
			// lblAnalogValues
			// 
			this.lblAnalogValues.AutoSize = true;
			this.lblAnalogValues.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblAnalogValues.Location = new System.Drawing.Point(50, 13);
			this.lblAnalogValues.Name = "lblAnalogValues";
			this.lblAnalogValues.Size = new System.Drawing.Size(76, 13);
			this.lblAnalogValues.TabIndex = 3;
			this.lblAnalogValues.Text = "analog, values";
			// 
			// lblStatusMessage
			// 
			this.lblStatusMessage.AutoEllipsis = true;
			this.lblStatusMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblStatusMessage.Location = new System.Drawing.Point(50, 26);
			this.lblStatusMessage.Name = "lblStatusMessage";
			this.lblStatusMessage.Size = new System.Drawing.Size(90, 24);
			this.lblStatusMessage.TabIndex = 4;
			this.lblStatusMessage.Text = "Status message";
			// 
			// cm
			// 
			this.cm.Name = "cm";
			this.cm.Size = new System.Drawing.Size(61, 4);
			// 
			// DeviceView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ContextMenuStrip = this.cm;
			this.Controls.Add(this.lblStatusMessage);
			this.Controls.Add(this.lblAnalogValues);
			this.Controls.Add(this.lblDevType);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.picDevIcon);
			this.Name = "DeviceView";
			this.Size = new System.Drawing.Size(140, 50);
			((System.ComponentModel.ISupportInitialize)(this.picDevIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.PictureBox picDevIcon;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.Label lblDevType;
		private System.Windows.Forms.Label lblAnalogValues;
		private System.Windows.Forms.Label lblStatusMessage;
		private System.Windows.Forms.ToolTip tp;
		private System.Windows.Forms.ContextMenuStrip cm;
	}
}
