using System.Drawing;
using System.Windows.Forms;

namespace Lorletor.LoopTester
{
	/// <summary>
	/// Shows the product, its version and its maker, as the branding in force gives them.
	/// </summary>
	public class DlgAbout : Form
	{
		public DlgAbout()
		{
			var product = Program.sBranding.Product;
			Text = product.ProductTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 360, 160 );

			var logo = new PictureBox() { Image = product.ProductLogo128, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle( 12, 12, 96, 96 ) };
			var lbl = new Label()
			{
				Text = product.ProductTitle + " v" + Application.ProductVersion + "\n\n" + Properties.Messages.CopyRight2009Msg + "\n\n" + Program.sBranding.CompanyTitle,
				Bounds = new Rectangle( 120, 12, 228, 96 )
			};
			var ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle( 273, 126, 75, 23 ) };
			Controls.AddRange( new Control[] { logo, lbl, ok } );
			// The one button answers both Enter and Escape, so either key closes the box with
			// DialogResult.OK.
			AcceptButton = CancelButton = ok;
		}
	}
}
