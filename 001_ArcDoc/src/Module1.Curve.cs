/// <summary>
/// The constants of the curve engine, each set once by its Init* method when Module1 is first
/// used.
/// </summary>
internal partial class Module1
{
    // dB to nepers, ln(10)/20
    internal static double dbToNepersFactor;
    internal static double dbToNepersFactorAlt;
    internal static double dbToNepersFactorB;
    internal static double dbToNepersFactorC;
    internal static double dbToNepersFactorD;
    internal static double dbToNepersFactorE;

    // nepers to dB, 20/ln(10)
    internal static double rmsFromDbFactor;
    internal static double dbFromNepersFactor;
    internal static double dbFromNepersFactorB;
    internal static double dbFromNepersFactorC;
    internal static double dbFromNepersFactorD;
    internal static double dbFromNepersFactorE;

    // ln(2)/2
    internal static double halfLogFactor;
    internal static double halfLogFactorB;

    // 2^14
    internal static int peakLimit;

    // pi, 2*pi, sqrt(2), 1/sqrt(2)
    internal static double pi;
    internal static double tau;
    internal static double sqrtTwo;
    internal static double invSqrtTwo;

    static Module1()
    {
        InitDbToNepersFactor();
        InitRmsFromDbFactor();
        InitDbToNepersFactorAlt();
        InitDbFromNepersFactor();
        InitHalfLogFactor();
        InitDbToNepersFactorB();
        InitDbFromNepersFactorB();
        InitDbToNepersFactorC();
        InitDbFromNepersFactorC();
        InitDbToNepersFactorD();
        InitDbFromNepersFactorD();
        InitPeakLimit();
        InitPi();
        InitTau();
        InitDbFromNepersFactorE();
        InitDbToNepersFactorE();
        InitHalfLogFactorB();
        InitSqrtTwo();
        InitInvSqrtTwo();
    }
}
