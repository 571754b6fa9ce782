/// <summary>
/// The constants of the curve engine, each set once by its Init* method when Module1 is first
/// used.
/// </summary>
internal partial class Module1
{
    // dB to nepers, ln(10)/20
    internal static double dp;
    internal static double fn;
    internal static double go;
    internal static double gt;
    internal static double gy;
    internal static double je;

    // nepers to dB, 20/ln(10)
    internal static double dr;
    internal static double fp;
    internal static double gq;
    internal static double gv;
    internal static double ha;
    internal static double hs;

    // ln(2)/2
    internal static double fs;
    internal static double hv;

    // 2^14
    internal static int jg;

    // pi, 2*pi, sqrt(2), 1/sqrt(2)
    internal static double jr;
    internal static double ir;
    internal static double ie;
    internal static double jj;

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
