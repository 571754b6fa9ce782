using System;

/// <summary>
/// The microphone's correction file: reset() forgets the one read, so the next measurement reads it again.
/// </summary>
public interface ICorrectionFileManager : IDisposable
{
    void reset();
}

/// <summary>
/// The microphone (stand-in) comes with no correction file: there is nothing to read or forget.
/// </summary>
internal sealed class CorrectionFileManager : ICorrectionFileManager
{
    public void reset()
    {
    }

    public void Dispose()
    {
    }
}
