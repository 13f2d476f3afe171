/*
 * Collects WinForms helpers. They clamp a NumericUpDown value, grey a form's Close command through
 * user32, find the innermost focused control, paste tab-separated clipboard text into a
 * DataGridView from its top-left selected cell, and restyle a window frame. The other classes
 * customise rendering: a border-less tool-strip renderer with two-tone vertical separators, a menu
 * renderer that recolours text for one item collection, and a button column with a custom cell
 * template.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Lorletor.Utils
{
    public class Windows
    {
        /// <summary>
        /// These are the Win32 system-menu command and menu-flag values passed to EnableMenuItem.
        /// </summary>
        const int SC_CLOSE = 0xF060;
        const int MF_GRAYED = 0x00000001;
        const int MF_ENABLED = 0x00000000;
        const int MF_DISABLED = 0x00000002;

        const int GWL_EXSTYLE = -20;
        const int WS_EX_DLGMODALFRAME = 0x01;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_FRAMECHANGED = 0x0020;
        const UInt32 WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        static extern int EnableMenuItem(IntPtr hMenu, int wIDEnableItem, int wEnable);
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Setting an out-of-range Value throws, and the catch then clamps it. With a range of
        /// 0–10, 15 becomes 10 and -3 becomes 0. Returns the value actually set.
        /// </summary>
        public static Decimal SetValue(NumericUpDown ctrl, Decimal value)
        {
            try
            {
                ctrl.Value = value;
            }
            catch
            {
                if (value > ctrl.Maximum)
                    ctrl.Value = ctrl.Maximum;
                else
                    ctrl.Value = ctrl.Minimum;
            }
            return ctrl.Value;
        }

        /// <summary>
        /// Greys or re-enables the Close item of the form's system menu. Reading Handle creates the
        /// window handle if it doesn't exist yet.
        /// </summary>
        public static void EnableCross(Form form, bool enable)
        {
            if (enable)
                EnableMenuItem(GetSystemMenu(form.Handle, false), SC_CLOSE, MF_ENABLED);
            else
                EnableMenuItem(GetSystemMenu(form.Handle, false), SC_CLOSE, MF_GRAYED);
        }

        /// <summary>
        /// Follows ActiveControl down through nested ContainerControls and returns the innermost
        /// control. A non-container input comes back unchanged, and a container with no active
        /// control gives null.
        /// </summary>
        public static Control FindFocuedControl(Control control)
        {
            var container = control as ContainerControl;
            while (container != null)
            {
                control = container.ActiveControl;
                container = control as ContainerControl;
            }
            return control;
        }

        public static void PasteClipBoardTo(DataGridView dgv)
        {
            if (!Clipboard.ContainsText() || dgv.SelectedCells.Count == 0)
                return;

            var first = GetFirstSelected(dgv);
            List<DataGridViewCell> newSelected = new List<DataGridViewCell>();
            // Selection is cleared so that, afterwards, only the cells collected in newSelected
            // are selected.
            foreach (DataGridViewCell cell in dgv.SelectedCells)
                cell.Selected = false;

            var i = 0;
            string txtClip = Clipboard.GetText();
            // Rows are split on CRLF with empty lines dropped. Cells are split on tab with empty
            // fields kept, so a blank field still moves one column.
            foreach (var row in txtClip.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (first.RowIndex + i >= dgv.Rows.Count)
                    break;

                int j = 0;
                foreach (var data in row.Split(new string[] { "\t" }, StringSplitOptions.None))
                {
                    if (first.ColumnIndex + j >= dgv.Columns.Count)
                        break;

                    var cell = dgv[first.ColumnIndex + j, first.RowIndex + i];
                    // Hidden columns are skipped without using up the value. Anchored at column 1
                    // with column 2 hidden, the text "a", tab, "b" writes a to column 1 and b to
                    // column 3.
                    while (!cell.Visible)
                    {
                        j++;
                        if (first.ColumnIndex + j >= dgv.Columns.Count)
                        {
                            cell = null;
                            break;
                        }
                        cell = dgv[first.ColumnIndex + j, first.RowIndex + i];
                    }

                    if (cell == null)
                        break;

                    // Read-only cells, and cells whose conversion fails, are still selected
                    // afterwards but left unchanged.
                    newSelected.Add(cell);
                    if (!cell.ReadOnly)
                    {
                        try
                        {
                            // The value is written through an edit session on the current cell.
                            // Convert.ChangeType turns the text into the column's ValueType, and
                            // any failure is swallowed.
                            dgv.CurrentCell = cell;
                            if (dgv.BeginEdit(false))
                            {
                                cell.Value = Convert.ChangeType(data, cell.ValueType);
                                dgv.EndEdit();
                            }
                        }
                        catch { }
                    }
                    j++;
                }
                i++;
            }

            foreach (var cell in newSelected)
                cell.Selected = true;

            dgv.Refresh();
        }
        /// <summary>
        /// Picks the lowest row, then the lowest column within it. Among (row 2, col 0), (1, 4) and
        /// (1, 3) it returns (1, 3). Returns null when nothing is selected.
        /// </summary>
        public static DataGridViewCell GetFirstSelected(DataGridView dgv)
        {
            DataGridViewCell ret = null;
            foreach (DataGridViewCell cell in dgv.SelectedCells)
            {
                if (ret == null ||
                    cell.RowIndex < ret.RowIndex ||
                    (cell.RowIndex == ret.RowIndex && cell.ColumnIndex < ret.ColumnIndex))
                    ret = cell;
            }
            return ret;
        }

        /// <summary>
        /// Adds the dialog-modal-frame extended style. SetWindowPos with SWP_FRAMECHANGED then
        /// makes the window recompute its frame without moving, resizing or changing Z order.
        /// </summary>
        public static void RemoveIcon(IntPtr hwnd)
        {
            int Style = Lorletor.Utils.Windows.GetWindowLong(hwnd, GWL_EXSTYLE);
            Lorletor.Utils.Windows.SetWindowLong(hwnd, GWL_EXSTYLE, Style | WS_EX_DLGMODALFRAME);
            Lorletor.Utils.Windows.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, (SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED));
        }
    }

    /// <summary>
    /// Draws no tool-strip border and paints vertical separators itself. All other separators use
    /// the system renderer.
    /// </summary>
    public class BordlessToolStrip : ToolStripSystemRenderer
    {
        public Color SeperatorLight = Color.LightGray;
        public Color SeperatorDark = Color.DimGray;

        public BordlessToolStrip() { }
        public BordlessToolStrip(Color light, Color dark)
        {
            SeperatorDark = dark;
            SeperatorLight = light;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            if (!(e.Vertical && e.Item is ToolStripSeparator))
            {
                base.OnRenderSeparator(e);
                return;
            }

            // Trims 3 px from the top and bottom of the item, then 2 px more from each end when at
            // least 4 px remain. For a height of 25, the dark line runs from y 5 to 19, and the
            // light line, one pixel to the right, runs from 6 to 20.
            var r = new Rectangle(Point.Empty, e.Item.Size);
            r.Y += 3;
            r.Height = Math.Max(0, r.Height - 6);
            if (r.Height >= 4) r.Inflate(0, -2);

            Pen p = new Pen(SeperatorDark);
            int left = r.Width / 2;
            e.Graphics.DrawLine(p, left, r.Top, left, r.Bottom - 1);
            p.Dispose();

            p = new Pen(SeperatorLight);
            e.Graphics.DrawLine(p, left + 1, r.Top + 1, left + 1, r.Bottom);
            p.Dispose();
        }
    }

    /// <summary>
    /// Forces a text colour only for items in the given collection: black while selected or
    /// pressed, GhostWhite otherwise.
    /// </summary>
    public class MenuStrip : ToolStripProfessionalRenderer
    {
        ToolStripItemCollection mApplyTo;

        public MenuStrip(ToolStripItemCollection applyTo)
        {
            mApplyTo = applyTo;
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (mApplyTo.Contains(e.Item))
                e.TextColor =  e.Item.Selected || e.Item.Pressed ? Color.Black : Color.GhostWhite;

            base.OnRenderItemText(e);
        }
    }

    /// <summary>
    /// New cells of this column are created from a DataGridViewDisableButtonCell template.
    /// </summary>
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            this.CellTemplate = new DataGridViewDisableButtonCell();
        }
    }
}
