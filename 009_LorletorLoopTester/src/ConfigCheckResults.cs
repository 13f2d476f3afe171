/*
 * Shows the results of a configuration check in a read-only grid, one row per found error, with a
 * warning or error icon, its location and its message.
 */
using System.Collections.Generic;
using Lorletor.SI.Config;

namespace Lorletor.LoopTester
{
	public partial class ConfigCheckResults : System.Windows.Forms.Form
	{
		public ConfigCheckResults (IEnumerable<SanityTests.FoundError> errors)
		{
			InitializeComponent();
			foreach (var e in errors)
				gridResults.Rows.Add(e.IsWarning ? Properties.Resources.Warning : Properties.Resources.Error, e.Location, e.Error);
			// Columns are sized to their cell contents only.
			gridResults.AutoResizeColumns(System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
		}

		public ConfigCheckResults ()
		{
			InitializeComponent();
		}

		private void btnOK_Click (object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
