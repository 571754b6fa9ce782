using System;
using System.Runtime.InteropServices;

/// <summary>
/// A vector of doubles over unmanaged memory that its owner (a CCurve) allocates and frees.
/// </summary>
public unsafe struct DbleVect
{
    public double* data;
    public int count;
}

/// <summary>
/// The curve engine's frequency response: count points of frequency (Hz, rising) and magnitude
/// (dB), both vectors in one block of unmanaged memory that Create allocates and Destroy frees.
/// The memory never moves, so CGraph.CurveData can point into it while the curve lives.
/// </summary>
public unsafe struct CCurve
{
    public DbleVect freqs;
    public DbleVect mags;

    public static CCurve* Create(int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException("count");
        CCurve* c = (CCurve*)Marshal.AllocHGlobal(sizeof(CCurve) + 2 * count * sizeof(double));
        double* d = (double*)(c + 1);
        c->freqs.data = d;
        c->freqs.count = count;
        c->mags.data = d + count;
        c->mags.count = count;
        for (int i = 0; i < 2 * count; i++)
            d[i] = 0;
        return c;
    }

    public static CCurve* Create(double[] f, double[] m)
    {
        if (f.Length != m.Length)
            throw new ArgumentException("Frequencies and magnitudes differ in count");
        CCurve* c = Create(f.Length);
        for (int i = 0; i < f.Length; i++)
        {
            c->freqs.data[i] = f[i];
            c->mags.data[i] = m[i];
        }
        return c;
    }

    /// <summary>
    /// A curve on the frequencies of grid with every magnitude 0 dB.
    /// </summary>
    public static CCurve* CreateOnGrid(CCurve* grid)
    {
        CCurve* c = Create(grid->freqs.count);
        for (int i = 0; i < grid->freqs.count; i++)
            c->freqs.data[i] = grid->freqs.data[i];
        return c;
    }

    /// <summary>
    /// Frequencies from fLow up to fHigh, pointsPerOctave to the octave, magnitudes 0 dB.
    /// </summary>
    public static CCurve* CreateLogGrid(double fLow, double fHigh, int pointsPerOctave)
    {
        int count = (int)Math.Floor(Math.Log(fHigh / fLow, 2.0) * pointsPerOctave) + 1;
        CCurve* c = Create(count);
        for (int i = 0; i < count; i++)
            c->freqs.data[i] = fLow * Math.Pow(2.0, (double)i / pointsPerOctave);
        return c;
    }

    public static CCurve* Copy(CCurve* src)
    {
        CCurve* c = CreateOnGrid(src);
        for (int i = 0; i < src->mags.count; i++)
            c->mags.data[i] = src->mags.data[i];
        return c;
    }

    public static void Destroy(CCurve* c)
    {
        if (c != null)
            Marshal.FreeHGlobal((IntPtr)c);
    }

    /// <summary>
    /// The magnitude at f, linear in log frequency between the points around it, and the end
    /// point's magnitude outside the curve. An empty curve gives 0 dB.
    /// </summary>
    public static double MagnitudeAt(CCurve* c, double f)
    {
        int n = c->freqs.count;
        double* x = c->freqs.data;
        double* y = c->mags.data;
        if (n == 0)
            return 0;
        if (f <= x[0])
            return y[0];
        if (f >= x[n - 1])
            return y[n - 1];
        int lo = 0;
        int hi = n - 1;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (x[mid] <= f)
                lo = mid;
            else
                hi = mid;
        }
        if (x[hi] <= x[lo] || x[lo] <= 0)
            return y[lo];
        double t = Math.Log(f / x[lo]) / Math.Log(x[hi] / x[lo]);
        return y[lo] + t * (y[hi] - y[lo]);
    }
}
