/*
 * A DataGridView button cell that can be drawn greyed out or blank. Enabled and VisableButton are
 * plain flags that only Paint reads. When both are true the base class draws a normal button.
 * Otherwise the cell gets its background and border, plus a disabled-looking button with grey text
 * when VisableButton is true, or nothing more when it is false.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Lorletor.Utils
{
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        private bool enabledValue;
        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
            }
        }

        /// <summary>
        /// The constructor leaves this false, so a new cell paints no button until it is set to
        /// true.
        /// </summary>
        private bool visableButtonValue;
        public bool VisableButton
        {
            get
            {
                return visableButtonValue;
            }
            set
            {
                visableButtonValue = value;
            }
        }


        // Override the Clone method so that the Enabled and VisableButton properties are copied.
        public override object Clone()
        {
            DataGridViewDisableButtonCell cell =
                (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = this.Enabled;
            cell.VisableButton = this.VisableButton;
            return cell;
        }

        // By default, enable the button cell.
        public DataGridViewDisableButtonCell()
        {
            this.enabledValue = true;
        }


        protected override void Paint(System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value,
            object formattedValue, string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The button cell is disabled, so paint the border, 
            // background, and disabled button for the cell.
            if (!this.enabledValue || !this.visableButtonValue)
            {
                SolidBrush cellBackground;
                // Background and border are each drawn only when paintParts asks for them; the
                // brush is made per paint and disposed straight after the fill.
                if( (paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background )
                {
                    cellBackground = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }

                if( (paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border )
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // Calculate the area in which to draw the button.
                System.Drawing.Rectangle buttonArea = cellBounds;
                // BorderWidths returns the left, top, right and bottom widths in X, Y, Width and
                // Height. The origin moves by left and top and the size shrinks by right and
                // bottom: a 100 by 20 cell with 1-pixel borders gives a button area moved by (1,
                // 1) and sized 99 by 19.
                System.Drawing.Rectangle buttonAdjustment = this.BorderWidths(advancedBorderStyle);

                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;

                // Draw the disabled button.
                if( visableButtonValue )
                {
                    // Reaching here with VisableButton true means Enabled is false, so the button
                    // is always drawn in its disabled state.
                    ButtonRenderer.DrawButton(graphics, buttonArea, PushButtonState.Disabled);

                    // Draw the disabled button text. 
                    if (this.FormattedValue is string)
                    {
                        // Text is drawn only when the cell's formatted value is a string, in the
                        // grid's font and the system grey text colour.
                        TextRenderer.DrawText(graphics, (string)this.FormattedValue,
                            this.DataGridView.Font, buttonArea, System.Drawing.SystemColors.GrayText);
                    }
                }
            }
            else
            {
                // The button cell is enabled, so let the base class 
                // handle the painting.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState,
                    value, formattedValue, errorText, cellStyle,
                    advancedBorderStyle, paintParts);
            }
        }
    }

}
