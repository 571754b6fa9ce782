using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

namespace CGraph
{
    public partial class CGraphControl : System.Windows.Forms.UserControl
    {
	    private Container components = null;
        static float[] xLinePosHz;
        static string[] xLineText;
        static int numStepsY;
        static int numStepsYRhs;
        static int firstStepYRhs;
        static int numStepsX;
        static float logMax;
        static float logMin;
        private bool printing;
        private Rectangle last_painted_rect;
        private PointF[][] data;
        private List<CurveData> xydata;
        private PointF[][] dataRhs;
        private List<CurveData> xydataRhs;
        private double maxDbSpl;
        private double minDbSpl;
        private double maxDbSplRhs;
        private double minDbSplRhs;
        private DisplayItemWithText caption;

        public DisplayItemWithText Caption
        {
            get
            {
                return caption;
            }
            set
            {
                if (caption.SetTo(value))
                    Invalidate();
            }
        }
        private DisplayItemWithText xAxisCaption;

        public DisplayItemWithText XAxisCaption
        {
            get
            {
                return xAxisCaption;
            }
            set
            {
                if (xAxisCaption.SetTo(value))
                    Invalidate();
            }
        }
        private DisplayItemWithText yAxisCaption;

        public DisplayItemWithText YAxisCaption
        {
            get
            {
                return yAxisCaption;
            }
            set
            {
                if (yAxisCaption.SetTo(value))
                    Invalidate();
            }
        }
        private DisplayItem axisLabel;

        public DisplayItem AxisLabel
        {
            get
            {
                return axisLabel;
            }
            set
            {
                if (axisLabel.SetTo(value))
                    Invalidate();
            }
        }
        private string fontName;
        private Color lineColor;

        public Color LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                lineColor = value;
                Invalidate();
            }
        }

        public string FontName
        {
            get
            {
                return fontName;
            }
            set
            {
                fontName = value;
                Invalidate();
            }
        }
        private float axisDotSizeInPixels;

        public float AxisDotSizeInPixels
        {
            get
            {
                return axisDotSizeInPixels;
            }
            set
            {
                axisDotSizeInPixels = value;
                Invalidate();
            }
        }

        private bool showLegend;

        public bool ShowLegend
        {
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                return showLegend;
            }
            [param: MarshalAs(UnmanagedType.U1)] set
            {
                showLegend = value;
                Invalidate();
            }
        }
        private float lineScaleFactor;

        public float LineScaleFactor
        {
            get
            {
                return lineScaleFactor;
            }
            set
            {
                lineScaleFactor = value;
                Invalidate();
            }
        }
        static CGraphControl()
        {
            xLinePosHz = new float[] { 
            15f, 
            20f,
            30f,
            40f,
            50f, 
            60f,
            70f,
            80f,
            90f,
            100f, 
            150f,
            200f, 
            300f,
            400f, 
            500f, 
            600f,
            700f,
            800f,
            900f,
            1000f, 
            1500f,
            2000f, 
            3000f,
            4000f, 
            5000f, 
            6000f,
            7000f, 
            8000f, 
            9000f, 
            10000f, 
            15000f, 
            20000f 
        };
            xLineText = new string[] { "15", "20", "", "", "50", "", "", "", "", "100", "", "200", "", "", "500", "", "", "", "", "1k", "", "2k", "", "", "5k", "", "", "", "", "10k", "", "20k" };
            numStepsY = 6;
            numStepsYRhs = 6;
            firstStepYRhs = 3;
            numStepsX = xLinePosHz.Length;
            logMax = (float)Math.Log10(xLinePosHz[numStepsX - 1]);
            logMin = (float)Math.Log10(xLinePosHz[0]);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CGraphControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.DoubleBuffered = true;
            this.Name = "CGraphControl";
            this.ClientSizeChanged += new System.EventHandler(this.CGraphControl_ClientSizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CGraphControl_Paint);
            this.ResumeLayout(false);

        }

        private unsafe void ProcessPoints(Rectangle r)
        {
            {
                if (xydata == null)
                {
                    data = null;
                    dataRhs = null;
                }
                else
                {
                    if (data == null || data.Length != xydata.Count)
                    {
                        data = new PointF[xydata.Count][];
                    }
                    int bIdx = 0;
                    for (; bIdx < xydata.Count; ++bIdx)
                    {
                        {
                            CurveData curve = xydata[bIdx];
                            int cnt = curve.cnt;
                            PointF[] points = new PointF[cnt];
                            data[bIdx] = points;
                            fixed (PointF* point = points)
                            {
                                double* level = curve.ydata;
                                double* freqHz = curve.xdata;
                                int i = 0;
                                for (; i < cnt; ++i)
                                {
                                    //y point is the level
                                    point[i].Y = (float)(r.Y + (r.Height * (maxDbSpl - *(level + i)) / (maxDbSpl - minDbSpl)));
                                    //x point is the frequency, on a log scale
                                    point[i].X = r.X + (float)((r.Width * ((Math.Log10(*(freqHz + i)) - logMin) / (logMax - logMin))));
                                    if (point[i].Y < 0)
                                        point[i].Y = 0;
                                    if (point[i].X < 0)
                                        point[i].X = 0;
                                }
                            }
                        }
                    }
                }
                {
                    if (xydataRhs == null)
                    {
                        dataRhs = null;
                    }
                    else
                    {
                        if (dataRhs == null || dataRhs.Length != xydataRhs.Count)
                        {
                            dataRhs = new PointF[xydataRhs.Count][];
                        }
                        int rIdx = 0;
                        for (; rIdx < xydataRhs.Count; ++rIdx)
                        {
                            {
                                CurveData curve = xydataRhs[rIdx];
                                int cnt = curve.cnt;
                                PointF[] points = new PointF[cnt];
                                dataRhs[rIdx] = points;
                                fixed (PointF* point = points)
                                {
                                    double* level = curve.ydata;
                                    double* freqHz = curve.xdata;
                                    int i = 0;
                                    for (; i < cnt; ++i)
                                    {
                                        //y point is the level
                                        point[i].Y = (float)(r.Y + (r.Height * (maxDbSplRhs - *(level + i)) / (maxDbSplRhs - minDbSplRhs)));
                                        //x point is the frequency, on a log scale
                                        point[i].X = r.X + (float)((r.Width * ((Math.Log10(*(freqHz + i)) - logMin) / (logMax - logMin))));
                                        if (point[i].Y < 0)
                                            point[i].Y = 0;
                                        if (point[i].X < 0)
                                            point[i].X = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private string FormatYLabel(double value)
        {
            return string.Format("{0}", (int)value);
        }

        private void DoPaint(Graphics g, Rectangle area, Rectangle fullArea)
        {
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.ResetClip();
            last_painted_rect = PaintGraph(g, area, fullArea);
            if (data != null)
            {
                g.SetClip(last_painted_rect);
                for (int j = 0; j < data.Length; ++j)
                {
                    if (data[j].Length > 0 && xydata[j].lineSize >= 0)
                    {
                        using (Pen p = new Pen(xydata[j].color, xydata[j].lineSize))
                        {
                            g.DrawCurve(p, data[j]);
                        }
                    }
                }
            }
            if (dataRhs != null)
            {
                g.SetClip(last_painted_rect);
                for (int j = 0; j < dataRhs.Length; ++j)
                {
                    if (dataRhs[j].Length > 0 && xydataRhs[j].lineSize >= 0)
                    {
                        using (Pen p = new Pen(xydataRhs[j].color, xydataRhs[j].lineSize))
                        {
                            g.DrawCurve(p, dataRhs[j]);
                        }
                    }
                }
            }

            g.ResetClip();
        }

        private void CGraphControl_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            DoPaint(e.Graphics, r, r);
        }

        private void CGraphControl_ClientSizeChanged(object sender, EventArgs e)
        {
            data = null;
            Invalidate();
        }

        private void PropertyChanged(string name)
        {
            // this is a little overaggressive and always causes the graph to
            // fully redraw even when only trivial properties have changed, but
            // it's simpler than trying to check what's changed each time.
            Invalidate();
        }

        public CGraphControl()
            : base()
        {
            try
            {
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();

                DisplayItemChangedEventHandler repaint = new DisplayItemChangedEventHandler(this.PropertyChanged);
                printing = false;
                caption = new DisplayItemWithText("Graph", Color.Black, 15);
                caption.PropertyChanged += repaint;
                fontName = "Tahoma";
                axisLabel = new DisplayItem(Color.Black, 8);
                axisLabel.PropertyChanged += repaint;
                xAxisCaption = new DisplayItemWithText("Frequency (Hz)", Color.Black, 12);
                xAxisCaption.PropertyChanged += repaint;
                yAxisCaption = new DisplayItemWithText("Level (dB SPL)", Color.Black, 12);
                yAxisCaption.PropertyChanged += repaint;
                lineColor = Color.LightGray;
                axisDotSizeInPixels = 5;
                showLegend = true;
                lineScaleFactor = 1;

                SetGraphMax(0);
                SetGraphMaxRhs(0);
            }

            // This call prevents a memory leak from happening if an error occurs while initializing the component
            catch
            {
                Dispose(true);
                throw;
            }

        }

        [return: MarshalAs(UnmanagedType.U1)] 
        public bool SetData(List<CurveData> newxydata, double _maxDbSpl, List<CurveData> newxydataRhs, double _maxDbSplRhs)
        {
            data = null;

            xydata = newxydata;
            xydataRhs = newxydataRhs;
            this.SetGraphMax(_maxDbSpl);
            this.SetGraphMaxRhs(_maxDbSplRhs);
            Invalidate();
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)] 
        public unsafe bool SetData(List<CurveData> newxydata, List<CurveData> newxydataRhs)
        {
            double maxDbSpl = 0;
            double maxDbSplRhs = 0;
            data = null;
            xydata = null;
            dataRhs = null;
            xydataRhs = null;
            if (newxydata != null)
            {
                xydata = newxydata;
                bool first = true;
                for (int i = 0; i < newxydata.Count; ++i)
                {
                    if (xydata[i].xdata != null && xydata[i].ydata != null)
                    {
                        CurveData dbsplinfo = xydata[i];
                        double* dbspl = dbsplinfo.ydata;
                        double* freqHz = dbsplinfo.xdata;
                        int cnt = dbsplinfo.cnt;
                        if (cnt > 0)
                        {
                            for (; (cnt > 0); freqHz++, dbspl++, cnt--)
                            {
                                if (*freqHz >= xLinePosHz[0] && *freqHz <= xLinePosHz[numStepsX - 1])
                                {
                                    if (first)
                                    {
                                        maxDbSpl = *dbspl;
                                        first = false;
                                    }
                                    else
                                    {
                                        maxDbSpl = Math.Max(maxDbSpl, *dbspl);
                                    }
                                }
                            }
                        }
                    }
                }
                maxDbSpl = Math.Ceiling(maxDbSpl / Module1.DbPerStep) * Module1.DbPerStep;
                SetGraphMax(maxDbSpl);
            }
            if (newxydataRhs != null)
            {
                xydataRhs = newxydataRhs;
                bool firstRhs = true;
                for (int i = 0; i < newxydataRhs.Count; ++i)
                {
                    if (xydataRhs[i].xdata != null && xydataRhs[i].ydata != null)
                    {
                        CurveData dbsplinfo = xydataRhs[i];
                        double* dbspl = dbsplinfo.ydata;
                        double* freqHz = dbsplinfo.xdata;
                        int cnt = dbsplinfo.cnt;
                        if (cnt > 0)
                        {
                            for (; (cnt > 0); freqHz++, dbspl++, cnt--)
                            {
                                if (*freqHz >= xLinePosHz[0] && *freqHz <= xLinePosHz[numStepsX - 1])
                                {
                                    if (firstRhs)
                                    {
                                        maxDbSplRhs = *dbspl;
                                        firstRhs = false;
                                    }
                                    else
                                    {
                                        maxDbSplRhs = Math.Max(maxDbSplRhs, *dbspl);
                                    }
                                }
                            }
                        }
                    }
                }
                maxDbSplRhs = Math.Ceiling(maxDbSplRhs / Module1.DbPerStep) * Module1.DbPerStep;
                SetGraphMaxRhs(maxDbSplRhs);
            }
            Invalidate();
            return true;
        }

        public double GetGraphMax()
        {
            return maxDbSpl;
        }

        public void SetGraphMax(double dbSpl)
        {
            maxDbSpl = dbSpl;
            minDbSpl = maxDbSpl - (numStepsY - 1) * Module1.DbPerStep;
        }

        public void InvalidateCurvesOnly()
        {
            Invalidate(last_painted_rect);
        }
        public double GetGraphMaxRhs()
        {
            return maxDbSplRhs;
        }
        public void SetGraphMaxRhs(double dbSplRhs)
        {
            maxDbSplRhs = firstStepYRhs * Module1.DbPerStep + dbSplRhs;
            minDbSplRhs = maxDbSplRhs - (numStepsYRhs - 1) * Module1.DbPerStep;
        }
        public void printTo(PrintPageEventArgs e, Rectangle rect)
        {
            printing = true;
            data = null;
            DoPaint(e.Graphics, rect, rect);
            data = null;
            printing = false;
        }
    }

}
