using System;
using msclr.interop;

/// <summary>
/// Holds a native (UTF-16, null-terminated) copy of the log file name for SetNativeLogFile; the
/// copy lives until the logger is disposed.
/// </summary>
internal sealed unsafe class TraceLogger : IDisposable
{
    private marshal_context context;
    private char* logFile;

    public TraceLogger(string path)
    {
        this.context = new marshal_context();
        char* p = null;
        this.context._clean_up_list.AddLast(new UnicodeStringHandle(&p, path));
        this.logFile = p;
    }

    public char* op_FunctionCall()
    {
        return this.logFile;
    }

    public void Dispose()
    {
        this.logFile = null;
        this.context.Dispose();
    }
}
