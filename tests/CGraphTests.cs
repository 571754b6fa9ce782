/*
 * Tests the graph control by handing it curves through pinned arrays, checking the axis maxima
 * that SetData derives, and rendering through printTo into a bitmap whose pixels are then sampled
 * where each curve should lie. The plotted area is read from the private last_painted_rect field
 * by reflection, so the sampled positions follow the control's own layout rather than fixed
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using CGraph;
using Xunit;

namespace Tests
{
    [Collection("WinForms")]
    public unsafe class CGraphTests
    {
        /// <summary>
        /// Looks through a seven-pixel vertical window around (x, y) for a pixel within 60 of c on
        /// every channel, so line width and antialiasing do not make the check miss; y must stay at
        /// least 3 pixels inside the bitmap or GetPixel throws.
        /// </summary>
        static bool Near(Bitmap bmp, int x, int y, Color c)
        {
            for (int dy = -3; dy <= 3; ++dy)
            {
                Color p = bmp.GetPixel(x, y + dy);
                if (Math.Abs(p.R - c.R) < 60 && Math.Abs(p.G - c.G) < 60 && Math.Abs(p.B - c.B) < 60)
                    return true;
            }
            return false;
        }

        [Fact]
        public void CurvesOnBothAxesAreDrawnInTheirColourWhereTheirValuesSay()
        {
            // Flat data: each curve is a horizontal line, so its expected height on its own axis
            // is known exactly.
            double[] f = { 20, 100, 1000, 10000, 20000 };
            double[] left = { 75, 75, 75, 75, 75 };
            double[] right = { 0, 0, 0, 0, 0 };
            using (var g = new CGraphControl())
            using (var bmp = new Bitmap(800, 500))
            using (var gr = Graphics.FromImage(bmp))
            fixed (double* pf = f, pl = left, pr = right)
            {
                gr.Clear(Color.White);
                var l = new List<CurveData> { new CurveData(5, pf, pl, Color.Red, 3) };
                var r = new List<CurveData> { new CurveData(5, pf, pr, Color.Blue, 3) };
                g.SetData(l, r);
                // The pixel mapping below assumes a 50 dB span under each maximum, 80 on the left
                // and 30 on the right.
                Assert.Equal(80, g.GetGraphMax());
                Assert.Equal(30, g.GetGraphMaxRhs());
                var area = new Rectangle(0, 0, 800, 500);
                g.printTo(new PrintPageEventArgs(gr, area, area, new PageSettings()), area);
                var plot = (Rectangle)typeof(CGraphControl).GetField("last_painted_rect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
                Assert.True(area.Contains(plot) && plot.Width > 400 && plot.Height > 250);

                // Log axis from 15 Hz to 20 kHz: 1000 Hz lies log10(1000/15) / log10(20000/15) ≈
                // 1.824 / 3.125 ≈ 0.584 of the width across.
                int x = plot.X + (int)(plot.Width * (Math.Log10(1000) - Math.Log10(15)) / (Math.Log10(20000) - Math.Log10(15)));
                // 75 dB is 5 below the left maximum, 10% down the plot; 0 on the right is 30 below
                // its maximum, 60% down.
                int yLeft = plot.Y + (int)(plot.Height * (80 - 75) / 50.0);
                int yRight = plot.Y + (int)(plot.Height * (30 - 0) / 50.0);
                Assert.True(Near(bmp, x, yLeft, Color.Red));
                Assert.True(Near(bmp, x, yRight, Color.Blue));
                // Red must not reach the blue line's height or the midpoint between them, so a
                // line drawn at the wrong height or across the plot fails.
                Assert.False(Near(bmp, x, yRight, Color.Red));
                Assert.False(Near(bmp, x, (yLeft + yRight) / 2, Color.Red));
            }
        }

        [Fact]
        public void SetDataRoundsTheMaximumUpToAStepFromPointsInsideTheGrid()
        {
            // Only the 1000 Hz points may count: 71 must give 80 and -12 must give 20, while the
            // ends at 10 Hz and 25 kHz (120, 130, -100) must not move either maximum.
            double[] f = { 10, 1000, 25000 };
            double[] db = { 120, 71, 130 };
            double[] neg = { -100, -12, -100 };
            using (var g = new CGraphControl())
            fixed (double* pf = f, pd = db, pn = neg)
            {
                g.SetData(new List<CurveData> { new CurveData(3, pf, pd, Color.Red, 1) },
                          new List<CurveData> { new CurveData(3, pf, pn, Color.Blue, 1) });
                Assert.Equal(80, g.GetGraphMax());
                Assert.Equal(30 - 10, g.GetGraphMaxRhs());
                // Null data leaves the previous maximum in place rather than resetting it.
                g.SetData(null, null);
                Assert.Equal(80, g.GetGraphMax());
            }
        }
    }
}
