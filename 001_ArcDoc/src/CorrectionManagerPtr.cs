/*
 * Holds a raw IManager pointer: reset stores one, get and op_MemberSelection return it, and both
 * Dispose paths just set it back to null through reset.
 */
using CurveCorrection;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public sealed partial class CorrectionManagerPtr : ICloneable, IDisposable
{
    private unsafe IManager* ptr;

    /// <summary>
    /// Starts empty, so get() returns null until reset is given a manager.
    /// </summary>
    public unsafe CorrectionManagerPtr()
    {
        this.ptr = null;
    }

    private unsafe void ReleaseManaged()
    {
        this.reset(null);
    }

    private unsafe void ReleaseNative()
    {
        this.reset(null);
    }

    public object CloneObject()
    {
        return null;
    }

    public CorrectionManagerPtr Clone()
    {
        return null;
    }

    [HandleProcessCorruptedStateExceptions]
    protected unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.reset(null);
        }
        else
        {
            this.reset(null);
        }
    }

    /// <summary>
    /// Holds p from now on. Nothing in the program creates a manager, so there is none to free.
    /// </summary>
    public unsafe void reset(IManager* p)
    {
        // Overwrites the field without touching the pointer it held before.
        this.ptr = p;
    }

    public unsafe IManager* get()
    {
        return this.ptr;
    }

    object ICloneable.Clone()
    {
        return this.CloneObject();
    }

    public void Dispose()
    {
        // Clears the pointer; a second call only stores null again.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    [SpecialName]
    public unsafe IManager* op_MemberSelection()
    {
        // Same pointer as get(), for use as the -> operator.
        return this.ptr;
    }
}
