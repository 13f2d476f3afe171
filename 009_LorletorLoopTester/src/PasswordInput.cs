using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using Lorletor.Utils;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// The password gate of the device changing jobs. The password lies in the program's
	/// appSettings under the key the caller names, in PasswordString's raw form (for example
	/// "&lt;PLAIN&gt;secret" or "&lt;H-SHA1&gt;..."); with none set there is nothing to check.
	/// </summary>
	public class PasswordInput : Form
	{
		private readonly TextBox txtPassword = new TextBox();

		private PasswordInput()
		{
			Text = Properties.Messages.PleaseConfirm;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 260, 84 );

			var lbl = new Label() { Text = "Password", Location = new Point( 12, 16 ), AutoSize = true };
			txtPassword.SetBounds( 80, 12, 168, 20 );
			txtPassword.UseSystemPasswordChar = true;
			var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle( 92, 50, 75, 23 ) };
			var cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle( 173, 50, 75, 23 ) };
			Controls.AddRange( new Control[] { lbl, txtPassword, ok, cancel } );
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Asks for the password stored under settingKey. Returns false when the user cancels or
		/// gives a wrong one. With no password stored it returns true and passwordWasCorrect false,
		/// so the caller asks for a confirmation instead.
		/// </summary>
		public static bool CheckPassword( string settingKey, IWin32Window owner, out bool passwordWasCorrect )
		{
			passwordWasCorrect = false;
			var raw = ConfigurationManager.AppSettings[ settingKey ];
			if( string.IsNullOrEmpty( raw ) )
				return true;

			using( var dlg = new PasswordInput() )
			{
				if( dlg.ShowDialog( owner ) != DialogResult.OK )
					return false;
				passwordWasCorrect = PasswordString.sCreateFromRaw( raw, string.Empty ).VerifyPassword( dlg.txtPassword.Text );
			}
			if( !passwordWasCorrect )
				MessageBox.Show( owner, "The password is not correct.", Properties.Messages.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Warning );
			return passwordWasCorrect;
		}
	}
}
