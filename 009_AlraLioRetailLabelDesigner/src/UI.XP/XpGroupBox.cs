/*
 * Replaces GroupBox painting. It draws a frame that starts halfway down the caption, then the
 * caption over a strip filled with the back colour 6 pixels from the left, then an optional
 * triangle at the right edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AlraLio.Retail.UI.XP
{
    /// <summary>
    /// A group box drawn with a frame of BorderWidth pixels and, when IndicatorArrowVisible, a
    /// triangle of IndicatorArrowSize pixels pointing at its content, IndicatorOffset pixels from the top.
    /// </summary>
    public class XpGroupBox : GroupBox
    {
        public int BorderWidth { get; set; } = 1;
        public int IndicatorArrowSize { get; set; }
        public bool IndicatorArrowVisible { get; set; }
        public int IndicatorOffset { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var textSize = g.MeasureString(Text, Font);
            // Half the measured text height puts the top frame line through the middle of the
            // caption; a text height of 15.6 gives a top of 7.
            int top = (int)(textSize.Height / 2);
            using (var pen = new Pen(SystemColors.ControlDark, BorderWidth))
            {
                // The pen is centred on the line, so the BorderWidth/2 offset and the reduced size
                // keep a thick frame inside the control; with BorderWidth 3 the rectangle starts
                // at x 1 and is Width-3 wide.
                g.DrawRectangle(pen, BorderWidth / 2, top, Width - BorderWidth, Height - top - BorderWidth);
            }
            using (var back = new SolidBrush(BackColor))
            {
                // This fill erases the frame line beneath the caption before the text is drawn.
                g.FillRectangle(back, 6, 0, textSize.Width, textSize.Height);
            }
            using (var fore = new SolidBrush(ForeColor))
            {
                g.DrawString(Text, Font, fore, 6, 0);
                if (IndicatorArrowVisible && IndicatorArrowSize > 0)
                {
                    int y = top + IndicatorOffset;
                    // The base is vertical at Width-size and the tip touches the right edge; with
                    // size 10, offset 20 and top 7 the points are (W-10,27), (W,32) and (W-10,37).
                    g.FillPolygon(fore, new[] { new Point(Width - IndicatorArrowSize, y),
                        new Point(Width, y + IndicatorArrowSize / 2), new Point(Width - IndicatorArrowSize, y + IndicatorArrowSize) });
                }
            }
        }
    }
}
