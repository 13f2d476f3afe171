/*
 * Steps through the devices on a loop and lights one test LED at a time, either by hand with the
 * next and previous buttons or automatically on a thread-pool timer. Addresses run from 1 to the
 * device count and wrap at both ends. currentAddress records which address is lit, with 0 meaning
 * none. Illuminate switches off the previous LED, lights the new one and shows that device's
 * image, address and type. The Run button, the timer callback and the close handler share the
 * timer field under a lock on the form, and closing stops the timer and offers to switch off the
 * last LED.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using static Lorletor.Devices.Common.LoopConnector;
using System.Threading;

namespace Lorletor.LoopTester
{
    /// <summary>
    /// Denotes a simple form that allows devices to be cycled on a loop by enabling their
    /// test LEDs on a timer.
    /// </summary>
    public class LedCycle : System.Windows.Forms.Form
    {
        /// <summary>
        /// Simple form constructor.
        /// </summary>
        public LedCycle(ISupportTestLED l)
            : base()
        {
            ld = l;
            InitializeComponent();
            return;
        }

        /// <summary>
        /// Sets the LED of the first device whose address matches. Address 0 stands for "nothing
        /// lit" and is skipped, so calling this with the initial currentAddress does nothing, and
        /// an address with no device changes nothing.
        /// </summary>
        private void xSetLED(byte addr, bool on)
        {
            if (addr > 0)
            {
                foreach (Device d in ld.Devices)
                {
                    if (d.Address == addr)
                    {
                        d.TestLED = on;
                        break;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Always switches off the LED at currentAddress first, so at most one LED lit by this form
        /// is on at a time. currentAddress is updated even when no device has addr; in that case
        /// every LED ends up off and the labels keep showing the previous device.
        /// </summary>
        private void Illuminate(byte addr)
        {
            xSetLED(currentAddress, false);
            foreach (Device d in ld.Devices)
            {
                if (d.Address == addr)
                {
                    d.TestLED = true;
                    // Illuminate runs on the thread pool when called from the timer, and on the UI
                    // thread when called from a button click. The image and label updates are posted
                    // with BeginInvoke only in the first case.
                    if (this.InvokeRequired)
                    {
                        MethodInvoker invoker = delegate
                        {
                            pnlDevImage.BackgroundImage = d.DeviceImageBoxed50;
                            lblAddress.Text = string.Format(
                                Lorletor.LoopTester.Properties.Messages.AddressNumber,
                                d.Address);
                            lblType.Text = d.DeviceTypeName;
                        };
                        this.BeginInvoke(invoker);
                    }
                    else
                    {
                        pnlDevImage.BackgroundImage = d.DeviceImageBoxed50;
                        lblAddress.Text = string.Format(
                            Lorletor.LoopTester.Properties.Messages.AddressNumber,
                            d.Address);
                        lblType.Text = d.DeviceTypeName;
                    }
                    break;
                }
            }
            currentAddress = addr;
            return;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            next();
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            // Wraps backwards: from address 1, or from the initial 0, it goes to the last address.
            // With 5 devices, 1 goes to 5 and 3 goes to 2.
            byte prevAddr = 1;
            if (currentAddress <= 1)
            {
                prevAddr = Convert.ToByte(ld.DeviceCount);
            }
            else
            {
                prevAddr = Convert.ToByte(currentAddress - 1);
            }
            Illuminate(prevAddr);
            return;
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // The lock serialises changes to cycle with the timer callback and the close handler,
            // which test and re-arm the same field.
            lock (this)
            {
                if (cycle == null)
                {
                    // The delay box is in seconds, so 10 becomes 10000 ms. Change(0, period) fires
                    // at once. Next and previous are disabled while the timer runs so that manual
                    // steps don't interleave with timed ones.
                    cycle = new System.Threading.Timer(new TimerCallback(nextTimer));
                    cycle.Change(0, Convert.ToInt32(numericUpDown1.Value * 1000));
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                }
                else
                {
                    // A second press stops the cycle and gives manual control back.
                    cycle.Dispose();
                    cycle = null;
                    btnNext.Enabled = true;
                    btnPrev.Enabled = true;
                }
            }
            return;
        }

        private void nextTimer(Object sender)
        {
            // Proceed to the next device address
            next();

            // Re-arms as a one-shot, so the next delay counts from the end of this step. The null
            // check is needed because Run or closing may have disposed the timer during the step,
            // and Change on a disposed timer throws ObjectDisposedException.
            lock (this)
            {
                if (cycle != null)
                {
                    cycle.Change(Convert.ToInt32(numericUpDown1.Value * 1000), 0);
                }
            }
            return;
        }

        private void next()
        {
            // Wraps forwards: with 5 devices, 5 becomes 6, which is past the count, so it goes to
            // 1. From the initial 0 it goes to 1.
            byte nextAddr = Convert.ToByte(currentAddress + 1);
            if (nextAddr > ld.DeviceCount)
            {
                nextAddr = 1;
            }
            Illuminate(nextAddr);
            return;
        }

        private void LedCycle_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The timer is stopped before the question is asked, so no timed step lights another
            // LED while the dialog is open.
            lock (this)
            {
                if (cycle != null)
                {
                    cycle.Dispose();
                    cycle = null;
                }
            }
            // The user is only asked if an address was lit. Answering No leaves that LED on.
            if ((currentAddress > 0)
                && (MessageBox.Show(Lorletor.LoopTester.Properties.Messages.TurnLedOffQuestion,
                    Lorletor.LoopTester.Properties.Messages.TestLed,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes))
            {
                xSetLED(currentAddress, false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check keeps it from being
            // used.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LedCycle));
            this.grpCurrentDevice = new System.Windows.Forms.GroupBox();
            this.lblType = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.pnlDevImage = new System.Windows.Forms.Panel();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.lblDelay = new System.Windows.Forms.Label();
            this.grpCurrentDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // grpCurrentDevice
            // 
            resources.ApplyResources(this.grpCurrentDevice, "grpCurrentDevice");
            this.grpCurrentDevice.Controls.Add(this.lblType);
            this.grpCurrentDevice.Controls.Add(this.lblAddress);
            this.grpCurrentDevice.Controls.Add(this.pnlDevImage);
            this.grpCurrentDevice.Name = "grpCurrentDevice";
            this.grpCurrentDevice.TabStop = false;
            // 
            // lblType
            // 
            resources.ApplyResources(this.lblType, "lblType");
            this.lblType.Name = "lblType";
            // 
            // lblAddress
            // 
            resources.ApplyResources(this.lblAddress, "lblAddress");
            this.lblAddress.Name = "lblAddress";
            // 
            // pnlDevImage
            // 
            resources.ApplyResources(this.pnlDevImage, "pnlDevImage");
            this.pnlDevImage.Name = "pnlDevImage";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numericUpDown1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.Image = global::Lorletor.LoopTester.Properties.Resources.Next;
            this.btnNext.Name = "btnNext";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrev
            // 
            resources.ApplyResources(this.btnPrev, "btnPrev");
            this.btnPrev.Image = global::Lorletor.LoopTester.Properties.Resources.Previous;
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnRun
            // 
            resources.ApplyResources(this.btnRun, "btnRun");
            this.btnRun.Image = global::Lorletor.LoopTester.Properties.Resources.PlayPause;
            this.btnRun.Name = "btnRun";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // lblDelay
            // 
            resources.ApplyResources(this.lblDelay, "lblDelay");
            this.lblDelay.Name = "lblDelay";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDelay);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.grpCurrentDevice);
            this.Controls.Add(this.btnRun);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LedCycle";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LedCycle_FormClosed);
            this.grpCurrentDevice.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 0 until the first Illuminate call; after that, the last address passed to it.
        /// </summary>
        private byte currentAddress = 0;
        private ISupportTestLED ld;
        /// <summary>
        /// Null whenever the cycle isn't running. Read and written only under lock(this).
        /// </summary>
        private System.Threading.Timer cycle = null;
        private System.ComponentModel.IContainer components;
        private Button btnRun;
        private GroupBox grpCurrentDevice;
        private NumericUpDown numericUpDown1;
        private Button btnPrev;
        private Button btnNext;
        private Panel pnlDevImage;
        private Label lblType;
        private Label lblAddress;
        private Label lblDelay;

    }
}
