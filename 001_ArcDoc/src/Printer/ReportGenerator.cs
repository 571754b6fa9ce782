/*
 * Renders a multi-page audio report as a print-page event handler, drawing one page per call and
 * using a shared print state to decide which kind of page comes next. Each call lays out the
 * margin area from the top down: an optional header logo, then on every page except the title page
 * a footer with product version and last-modified date, then the body chosen by the state. The
 * title page shows a heading, an optional second logo and the report's file, model, dates and
 * customer details. Graph pages draw the curves of one or two speakers, and the level page hands a
 * region to the controller. The state, the speaker cursor and the graph objects live in the print
 * info and are advanced here, so each call continues where the previous page left off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CGraph;
using Controller;
using ProcessorLib;

/// <summary>
/// Class to generate graphs for printing or print preview.
/// </summary>
namespace Printer
{
    /// <summary>
    /// Holds no page progress of its own; everything that must survive between PrintPage calls is
    /// kept in printInfo.
    /// </summary>
    public class ReportGenerator
    {
        /// <summary>
        /// Mutated on every page through its state field and speaker cursor, so it carries progress
        /// from one call to the next.
        /// </summary>
        private PrintInfo printInfo;
        /// <summary>
        /// Supplies display curves, reference levels, profile names through its indexer, and the
        /// level and crossover table.
        /// </summary>
        private global::Controller.ArcController controller;

        public ReportGenerator(PrintInfo printInfo, global::Controller.ArcController controller)
        {
            this.printInfo = printInfo;
            this.controller = controller;
        }

        /// <summary>
        /// Called once per page; the value left in e.HasMorePages at the end tells the print engine
        /// whether to call again.
        /// </summary>
        public void PrintPage(object sender, global::System.Drawing.Printing.PrintPageEventArgs e)
        {
            // The five formats cover centred text, left or right text centred vertically, and left
            // or right text aligned to the bottom; nesting the using blocks disposes all of them
            // after the page.
            using (StringFormat positionFormat = new StringFormat())
            {
                positionFormat.Alignment = StringAlignment.Center;
                positionFormat.LineAlignment = StringAlignment.Center;

                using (StringFormat leftFormat = new StringFormat())
                {
                    leftFormat.Alignment = StringAlignment.Near;
                    leftFormat.LineAlignment = StringAlignment.Center;

                    using (StringFormat topLeftFormat = new StringFormat())
                    {
                        topLeftFormat.Alignment = StringAlignment.Near;
                        topLeftFormat.LineAlignment = StringAlignment.Far;

                        using (StringFormat rightFormat = new StringFormat())
                        {
                            rightFormat.Alignment = StringAlignment.Far;
                            rightFormat.LineAlignment = StringAlignment.Center;

                            using (StringFormat topRightFormat = new StringFormat())
                            {
                                topRightFormat.Alignment = StringAlignment.Far;
                                topRightFormat.LineAlignment = StringAlignment.Far;

                                // rect is the area still free; each section below takes its slice
                                // and shrinks rect, so later sections lay out only within what is
                                // left.
                                Rectangle rect = e.MarginBounds;
                                // Landscape pages put the two graphs side by side and get a taller
                                // logo band; portrait pages stack them.
                                bool wide = rect.Width > rect.Height;

                                // Logo.
                                if (printInfo.arc1mLogo != null)
                                {
                                    // The band is 15% of the height on wide pages and 10%
                                    // otherwise, spanning the middle 65% of the width with 17.5%
                                    // on each side; FitRectangleKeepAspect then fits it to the
                                    // image's proportions, e.g. a 1000-high portrait area gives a
                                    // 100-high band.
                                    RectangleF logoRect = rect;
                                    int percent = wide ? 15 : 10;
                                    logoRect.Height = Module1.MulDiv(rect.Height, percent, 100);
                                    logoRect.Offset(logoRect.Width * 0.175f, 0);
                                    logoRect.Width = logoRect.Width * 0.65f;
                                    logoRect = Module1.FitRectangleKeepAspect(logoRect, printInfo.arc1mLogo.Size, false, false, true, false);

                                    // Only the fitted height is removed from the top, so a logo
                                    // shorter than its band leaves more room below.
                                    int offset = (int)logoRect.Height;
                                    rect.Offset(0, offset);
                                    rect.Height = rect.Height - offset;
                                    e.Graphics.DrawImage(printInfo.arc1mLogo, logoRect);
                                }

                                // Becomes one text-line height once the footer is measured; graph
                                // pages use it as the gap between their two graphs.
                                int padding = 0;

                                if (printInfo.state != PrintState.TitlePage)
                                {
                                    // Version.
                                    using (var black = new SolidBrush(Color.Black))
                                    {
                                        Font f = printInfo.smallFont;
                                        string version = Module1.ProductName() + " v" + Module1.ProductVersion();
                                        string date = printInfo.lastModifiedDate;
                                        var size = e.Graphics.MeasureString(version + date, f);
                                        // The footer is three line heights tall and padding is
                                        // one, e.g. a 14-unit line gives a 42-unit footer and 14
                                        // of padding; the footer is cut from the bottom of rect.
                                        int height = (int)(size.Height * 3);
                                        padding = height / 3;
                                        var textRect = rect;
                                        textRect.Offset(0, rect.Height - height);
                                        textRect.Height = height;
                                        rect.Height = rect.Height - height;
                                        // Both strings are bottom-aligned in the same box, the
                                        // version at the left and the date at the right.
                                        e.Graphics.DrawString(version, f, black, textRect, topLeftFormat);
                                        e.Graphics.DrawString(date, f, black, textRect, topRightFormat);
                                    }
                                }

                                // Print pages.
                                PrintInfo pi = printInfo;
                                switch (pi.state)
                                {
                                    case PrintState.TitlePage:
                                        {
                                            // Draw title page.
                                            var titleRect = rect;
                                            var namesDateRect = rect;
                                            // Integer arithmetic splits the area 5/12 for the
                                            // title and 7/12 for the details, e.g. a height of
                                            // 1200 gives 500 and 700.
                                            titleRect.Height = titleRect.Height * 5 / 12;
                                            namesDateRect.Offset(0, namesDateRect.Height * 5 / 12);
                                            namesDateRect.Height = namesDateRect.Height * 7 / 12;

                                            // Logo.
                                            if (printInfo.renlanoLogo != null)
                                            {
                                                // With the second logo present, the top half of the
                                                // title band holds "By" and the logo, and the title
                                                // moves to the lower half.
                                                RectangleF by_rect = titleRect;
                                                by_rect.Height = by_rect.Height / 2f;
                                                titleRect.Offset(0, titleRect.Height / 2);
                                                titleRect.Height = titleRect.Height / 2;

                                                // The top quarter of that half holds the word "By";
                                                // the remaining three quarters, narrowed like the
                                                // header logo, hold the image fitted to its aspect
                                                // ratio.
                                                RectangleF logoRect2 = by_rect;
                                                logoRect2.Height = logoRect2.Height * 0.25f;
                                                by_rect.Offset(0, by_rect.Height * 0.25f);
                                                by_rect.Height = by_rect.Height * 3 * 0.25f;

                                                using (var black = new SolidBrush(Color.Black))
                                                {
                                                    e.Graphics.DrawString("By", printInfo.mediumFont, black, logoRect2, positionFormat);

                                                    by_rect.Offset(by_rect.Width * 0.175f, 0);
                                                    by_rect.Width = by_rect.Width * 0.65f;
                                                    by_rect = Module1.FitRectangleKeepAspect(by_rect, printInfo.renlanoLogo.Size, false, false, true, false);
                                                    logoRect2 = by_rect;
                                                    e.Graphics.DrawImage(printInfo.renlanoLogo, by_rect);
                                                }
                                            }

                                            // Title.
                                            using (var black = new SolidBrush(Color.Black))
                                            {
                                                Font f = printInfo.bigFont;
                                                e.Graphics.DrawString("In-Room Audio Performance Report", f, black, titleRect, positionFormat);
                                            }

                                            // Comments.
                                            using (var black = new SolidBrush(Color.Black))
                                            {
                                                pi = printInfo;
                                                Font smallFont = pi.smallFont;
                                                // The four fixed fields always appear; owner,
                                                // calibrator and notes are appended only when
                                                // non-empty, each after a blank line.
                                                string full_comments = string.Format("File: {0}\n\nModel: {1}\n\nMeasured: {2}\n\nLast Modified: {3}",
                                                    pi.filename, printInfo.modelName, printInfo.measurementsDate, printInfo.lastModifiedDate);
                                                if (!string.IsNullOrEmpty(printInfo.customerInfo.SystemOwner))
                                                    full_comments += "\n\nSystem Owner: " + printInfo.customerInfo.SystemOwner;
                                                if (!string.IsNullOrEmpty(printInfo.customerInfo.SystemCalibrator))
                                                    full_comments += "\n\nSystem Calibrator: " + printInfo.customerInfo.SystemCalibrator;
                                                if (!string.IsNullOrEmpty(printInfo.customerInfo.Notes))
                                                    full_comments += "\n\nNotes: " + printInfo.customerInfo.Notes;

                                                RectangleF comment_rect = namesDateRect;
                                                // Left-aligned and centred vertically in the lower
                                                // 7/12, so a longer block grows both up and down
                                                // from the middle.
                                                e.Graphics.DrawString(full_comments, smallFont, black, comment_rect, leftFormat);
                                            }

                                            // Clearing HasMorePages makes the end of the method
                                            // move the state on to the next phase.
                                            e.HasMorePages = false;
                                        }
                                        break;

                                    case PrintState.GraphPage:
                                        {
                                            // Draw a page of graphs.
                                            var g1 = printInfo.graph1;
                                            var g2 = printInfo.graph2;
                                            Profile profile = null;
                                            Speaker speaker = null;
                                            // Advances the cursor held in printInfo and returns
                                            // the next profile and speaker through the ref
                                            // parameters.
                                            printInfo.NextSpeaker(ref profile, ref speaker, controller);
                                            List<CGraph.CurveData> c1 = controller.GetDisplayCurves(profile, speaker, true, true, true, true);

                                            // Halves the area for two graphs, leaving padding on
                                            // the inner edge of each half.
                                            if (wide)
                                                rect.Width = rect.Width / 2 - padding;
                                            else
                                                rect.Height = rect.Height / 2 - padding;

                                            // The reference level plus 15 is passed with the
                                            // curves as the graph's maximum, so each graph is set
                                            // relative to its profile's reference level; the
                                            // right-hand axis has no curves.
                                            g1.SetData(c1, controller.GetRefLevel(profile) + 15, null, 0);
                                            g1.Caption.Name = controller[profile] + " " + speaker.Name;
                                            g1.printTo(e, rect);

                                            // A second graph is drawn only when speakers remain
                                            // and the next one belongs to the same profile, so
                                            // every page holds speakers from a single profile;
                                            // otherwise the next call starts a fresh page.
                                            if (!printInfo.IsDone() && !printInfo.NextSpeakerIsNewProfile())
                                            {
                                                printInfo.NextSpeaker(ref profile, ref speaker, controller);
                                                List<CGraph.CurveData> c2 = controller.GetDisplayCurves(profile, speaker, true, true, true, true);

                                                // Skips twice the padding past the first graph, e.g.
                                                // a width of 1000 and padding of 20 give halves of
                                                // 480, and the second graph runs from 520 to 1000.
                                                if (wide)
                                                    rect.Offset(padding * 2 + rect.Width, 0);
                                                else
                                                    rect.Offset(0, padding * 2 + rect.Height);

                                                g2.SetData(c2, controller.GetRefLevel(profile) + 15, null, 0);
                                                g2.Caption.Name = controller[profile] + " " + speaker.Name;
                                                g2.printTo(e, rect);
                                            }

                                            // Stays on GraphPage while speakers remain; once all
                                            // are printed the state advances below.
                                            e.HasMorePages = !printInfo.IsDone();
                                        }
                                        break;

                                    case PrintState.LevelPage:
                                        {
                                            // Skips the top fifth of the remaining area and gives
                                            // the lower 80% to the controller's levels and
                                            // crossovers output.
                                            rect.Offset(0, (int)(rect.Height * 0.2f));
                                            rect.Height = (int)(rect.Height * 0.8f);
                                            controller.PrintLevelsAndCrossovers(e, rect, printInfo.smallFont);
                                            e.HasMorePages = false;
                                        }
                                        break;

                                    // Any other state ends the page and advances the state.
                                    default:
                                        e.HasMorePages = false;
                                        break;
                                }

                                // Single-page phases and a finished graph phase step to the next
                                // enum value, which relies on the PrintState values being declared
                                // in page order with Done after them.
                                if (!e.HasMorePages)
                                    printInfo.state++;
                                // Recomputed here so printing continues into the next phase even
                                // when the page just drawn was the last of its own phase, and
                                // stops only once the state reaches Done.
                                e.HasMorePages = printInfo.state < PrintState.Done;
                            }
                        }
                    }
                }
            }
        }

    }
}
