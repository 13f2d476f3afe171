/*
 * Dialog for picking the serial port and the LP800 mode. The constructor fills the port list and
 * sets the controls from the current mode, and the owner reads Port and Mode back after an OK
 * result. The v32 checkbox picks between the two LP800D modes and LP800_Orig. The radio buttons
 * matter only while it is checked.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

namespace Lorletor.LP800
{
    public partial class Configure : Form
    {
        public Configure(string p, LP800Base.LP800Mode Mode)
        {
            InitializeComponent();
            lstPorts.Items.Clear();
            // The list is Sorted, so ports appear alphabetically whatever order the system
            // returns.
            lstPorts.Items.AddRange(SerialPort.GetPortNames());
            if (p != null)
            {
                // If p is not in the list, setting SelectedItem has no effect and no port is
                // selected.
                lstPorts.SelectedItem = p;
            }
            chkV_32.Checked = (Mode is LP800D);
            radFire.Enabled = (Mode is LP800D);
            // Fire stays checked for LP800_Orig as well, so ticking the checkbox later offers Fire
            // by default.
            radFire.Checked = !(Mode is LightingLP800);
            radLighting.Enabled = (Mode is LP800D);
            radLighting.Checked = (Mode is LightingLP800);

        }

        public string Port
        {
            get
            {
                if (lstPorts.SelectedItem != null)
                {
                    return lstPorts.SelectedItem.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Each read builds a new mode instance from the current control state. The caller gets a
        /// fresh object, not the one passed to the constructor.
        /// </summary>
        public LP800Base.LP800Mode Mode
        {
            get
            {
                if (chkV_32.Checked)
                {
                    if (radFire.Checked)
                    {
                        return new FireLP800();
                    }
                    else
                    {
                        return new LightingLP800();
                    }
                }
                else
                {
                    return new LP800_Orig();
                }
            }
        }

        /// <summary>
        /// Keeps the loop-type choice usable only while v32 hardware is selected, matching the
        /// constructor's initial state.
        /// </summary>
        private void chkv32_CheckedChanged(object sender, EventArgs e)
        {
            radFire.Enabled = chkV_32.Checked;
            radLighting.Enabled = chkV_32.Checked;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click_1(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
