using System.Drawing;

namespace CGraph
{
    /// <summary>
    /// One curve of the graph: cnt points, frequencies (Hz) in xdata and levels (dB) in ydata,
    /// both over memory that the curve's owner keeps alive while the graph shows it.
    /// A negative lineSize is not drawn.
    /// </summary>
    public unsafe struct CurveData
    {
        public int cnt;
        public double* xdata;
        public double* ydata;
        public Color color;
        public float lineSize;

        public CurveData(int cnt, double* xdata, double* ydata, Color color, float lineSize)
        {
            this.cnt = cnt;
            this.xdata = xdata;
            this.ydata = ydata;
            this.color = color;
            this.lineSize = lineSize;
        }
    }
}
