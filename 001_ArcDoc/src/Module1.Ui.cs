using System;
using System.Diagnostics;

internal partial class Module1
{
    /// <summary>
    /// The log file named at start; null until SetNativeLogFile is called.
    /// </summary>
    internal static string nativeLogFile;

    /// <summary>
    /// Copies the name (the caller frees its copy) and sends everything traced from then on to
    /// that file.
    /// </summary>
    internal static unsafe void SetNativeLogFile(char* fileName)
    {
        nativeLogFile = new string(fileName);
        Trace.Listeners.Add(new TextWriterTraceListener(nativeLogFile));
        Trace.AutoFlush = true;
        Trace.WriteLine(string.Format("{0} v{1} started {2}", ProductName(), ProductVersion(), DateTime.Now));
    }

    /// <summary>
    /// a * b / c rounded to the nearest integer, halves away from zero, with a 64-bit
    /// intermediate; -1 when c is 0.
    /// </summary>
    internal static int MulDiv(int a, int b, int c)
    {
        if (c == 0)
            return -1;
        return (int)Math.Round((long)a * b / (double)c, MidpointRounding.AwayFromZero);
    }
}
