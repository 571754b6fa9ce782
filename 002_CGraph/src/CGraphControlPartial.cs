/*
 * Lays out and draws the graph's frame, grid, axis labels, captions and legend, and returns the
 * plot rectangle. The rectangle is found by measuring the caption and label text and subtracting
 * those margins from the area. DoPaint then clips the curves to it and keeps it in
 * last_painted_rect. Curve points are re-projected into the rectangle through ProcessPoints only
 * when the cached points were cleared or the rectangle has moved. Module1.DbPerStep sets the dB
 * spacing shared by the grid labels and the axis limits.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CGraph
{
    /// <summary>
    /// Raised by display items with the changed property's name; the control's handler only
    /// invalidates.
    /// </summary>
    public delegate void DisplayItemChangedEventHandler(string propertyname);

    /// <summary>
    /// With six Y steps, the left axis spans five steps, so a maximum of 90 gives a minimum of 40.
    /// </summary>
    internal static class Module1
    {
        /// <summary>dB span of one Y-axis step of the graph.</summary>
        public const double DbPerStep = 10.0;
    }

    public partial class CGraphControl
    {
        /// <summary>
        /// Draws the frame, grid, labels, captions and legend into area and returns the plot rectangle.
        /// </summary>
        private Rectangle PaintGraph(Graphics g, Rectangle area, Rectangle fullArea)
        {
            // Pen widths are scaled only while printTo has set printing; on screen the grid and
            // frame are one unit wide.
            float scale = printing ? lineScaleFactor : 1f;
            using (Font captionFont = new Font(fontName, caption.Size, FontStyle.Bold, GraphicsUnit.Point))
            using (Font axisCaptionFont = new Font(fontName, xAxisCaption.Size, GraphicsUnit.Point))
            using (Font yCaptionFont = new Font(fontName, yAxisCaption.Size, GraphicsUnit.Point))
            using (Font labelFont = new Font(fontName, axisLabel.Size, GraphicsUnit.Point))
            using (Pen gridPen = new Pen(lineColor, scale))
            using (Pen framePen = new Pen(axisLabel.Color, scale))
            using (Brush labelBrush = new SolidBrush(axisLabel.Color))
            {
                SizeF captionSize = g.MeasureString(caption.Name, captionFont);
                SizeF xCaptionSize = g.MeasureString(xAxisCaption.Name, axisCaptionFont);
                SizeF yCaptionSize = g.MeasureString(yAxisCaption.Name, yCaptionFont);
                // The width of "-000" is used as the label margin on both sides of the plot.
                SizeF labelSize = g.MeasureString("-000", labelFont);
                // The left margin holds the rotated Y caption (its height becomes a width), the
                // labels and a tick with a gap.
                int left = area.X + (int)(yCaptionSize.Height + labelSize.Width + axisDotSizeInPixels * 2);
                int right = area.Right - (int)(labelSize.Width + axisDotSizeInPixels * 2);
                int top = area.Y + (int)(captionSize.Height + labelSize.Height / 2);
                int bottom = area.Bottom - (int)(xCaptionSize.Height + labelSize.Height + axisDotSizeInPixels * 2);
                // One extra label height is reserved for the legend row.
                if (showLegend && xydata != null && xydata.Count > 0)
                    bottom -= (int)labelSize.Height;
                // Clamping to 1 keeps the rectangle valid when the margins exceed the area.
                Rectangle plot = new Rectangle(left, top, Math.Max(1, right - left), Math.Max(1, bottom - top));
                // Points are recomputed after SetData, a resize or printing clears data, or when
                // the plot differs from the previous paint.
                if (data == null || !plot.Equals(last_painted_rect))
                    ProcessPoints(plot);

                using (Brush captionBrush = new SolidBrush(caption.Color))
                    g.DrawString(caption.Name, captionFont, captionBrush, area.X + (area.Width - captionSize.Width) / 2, area.Y);

                // vertical lines at the grid frequencies, labelled below the frame
                for (int i = 0; i < numStepsX; ++i)
                {
                    // Log scale: 1000 Hz gives (3 − log10 15) / (log10 20000 − log10 15) ≈ 0.58 of
                    // the width.
                    float x = plot.X + (float)(plot.Width * ((Math.Log10(xLinePosHz[i]) - logMin) / (logMax - logMin)));
                    g.DrawLine(gridPen, x, plot.Top, x, plot.Bottom);
                    g.DrawLine(framePen, x, plot.Bottom, x, plot.Bottom + axisDotSizeInPixels);
                    // Empty label entries still get a grid line and a tick.
                    if (xLineText[i].Length > 0)
                    {
                        SizeF s = g.MeasureString(xLineText[i], labelFont);
                        g.DrawString(xLineText[i], labelFont, labelBrush, x - s.Width / 2, plot.Bottom + axisDotSizeInPixels);
                    }
                }

                // horizontal level lines, labelled on the left (left curves) and right (right curves)
                for (int i = 0; i < numStepsY; ++i)
                {
                    // Row 0 is maxDbSpl at the top and the last row is minDbSpl at the bottom, the
                    // same mapping ProcessPoints uses.
                    float y = plot.Y + plot.Height * i / (float)(numStepsY - 1);
                    g.DrawLine(gridPen, plot.Left, y, plot.Right, y);
                    g.DrawLine(framePen, plot.Left - axisDotSizeInPixels, y, plot.Left, y);
                    string l = FormatYLabel(maxDbSpl - i * Module1.DbPerStep);
                    SizeF s = g.MeasureString(l, labelFont);
                    g.DrawString(l, labelFont, labelBrush, plot.Left - axisDotSizeInPixels - s.Width, y - s.Height / 2);
                }
                // The right axis draws only ticks and labels, not grid lines; SetGraphMaxRhs
                // already added firstStepYRhs steps, so a right maximum of 0 is labelled 30 down
                // to -20.
                for (int i = 0; i < numStepsYRhs; ++i)
                {
                    float y = plot.Y + plot.Height * i / (float)(numStepsYRhs - 1);
                    g.DrawLine(framePen, plot.Right, y, plot.Right + axisDotSizeInPixels, y);
                    string l = FormatYLabel(maxDbSplRhs - i * Module1.DbPerStep);
                    SizeF s = g.MeasureString(l, labelFont);
                    g.DrawString(l, labelFont, labelBrush, plot.Right + axisDotSizeInPixels, y - s.Height / 2);
                }
                g.DrawRectangle(framePen, plot);

                using (Brush xBrush = new SolidBrush(xAxisCaption.Color))
                    g.DrawString(xAxisCaption.Name, axisCaptionFont, xBrush,
                        plot.X + (plot.Width - xCaptionSize.Width) / 2, plot.Bottom + axisDotSizeInPixels + labelSize.Height);
                using (Brush yBrush = new SolidBrush(yAxisCaption.Color))
                {
                    GraphicsState state = g.Save();
                    // After the −90° rotation, text runs upward from the origin, so the origin
                    // sits below the centre by half the caption's length.
                    g.TranslateTransform(area.X, plot.Y + (plot.Height + yCaptionSize.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(yAxisCaption.Name, yCaptionFont, yBrush, 0, 0);
                    g.Restore(state);
                }

                // legend: one sample line per curve, in its colour and width, under the axis caption
                if (showLegend && xydata != null && xydata.Count > 0)
                {
                    float ly = plot.Bottom + axisDotSizeInPixels + labelSize.Height + xCaptionSize.Height;
                    // Each curve gets an equal slot, and its sample line fills the middle half;
                    // negative line sizes are skipped but still keep their slot.
                    float step = plot.Width / (float)xydata.Count;
                    for (int i = 0; i < xydata.Count; ++i)
                    {
                        if (xydata[i].lineSize < 0)
                            continue;
                        using (Pen p = new Pen(xydata[i].color, Math.Max(1f, xydata[i].lineSize)))
                            g.DrawLine(p, plot.X + i * step + step / 4, ly + labelSize.Height / 2, plot.X + i * step + step * 3 / 4, ly + labelSize.Height / 2);
                    }
                }
                // DoPaint clips the curves to this rectangle and stores it for
                // InvalidateCurvesOnly.
                return plot;
            }
        }
    }
}
