/*
 * Draws a group box with a solid one-pixel border in a chosen color, then paints the caption over
 * the top edge of that border. OnPaint does not call the base method, so the stock group box frame
 * is never drawn.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SolvoRix
{
    public class MyGroupBox : GroupBox
    {
        /// <summary>
        /// Black until a caller sets BorderColor; the setter does not invalidate, so a new color
        /// shows only at the next repaint.
        /// </summary>
        private Color _borderColor = Color.Black;

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Size tSize = TextRenderer.MeasureText(this.Text, this.Font); //Gets the size of text rendered using the font of the control
            Rectangle borderRect = this.ClientRectangle; //This retrieves the dimensions of the client area of a control, to put a rectangle around the control.
            borderRect.Y = (borderRect.Y + 6); //Y-Axis location of Top border of Rectangle around the control, you put the space you want above the labelled groupbox here
            borderRect.Height = (borderRect.Height - 7); //This is the height of the groupbox
            ControlPaint.DrawBorder(e.Graphics, borderRect, _borderColor, ButtonBorderStyle.Solid); // Creates a border around the control.
            Rectangle textRect = new Rectangle(6, 0, tSize.Width, tSize.Height); //The caption sits over the top border, on the control's own background.
            // This fill has to come after DrawBorder: it blanks the stretch of top border behind
            // the caption, which would otherwise show through the text.
            using (SolidBrush backBrush = new SolidBrush(this.BackColor)) e.Graphics.FillRectangle(backBrush, textRect);
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, textRect, this.ForeColor);
        }
    }
}
