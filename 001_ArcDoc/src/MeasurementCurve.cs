using System;
using ProcessorLib;

public sealed unsafe partial class MeasurementCurve : ICloneable, IDisposable
{
    /// <summary>
    /// Native curve; null until a curve is attached.
    /// </summary>
    private CCurve* ptr;

    public MeasurementCurve()
    {
        ptr = null;
    }

    public MeasurementCurve(CCurve* nptr)
    {
        ptr = nptr;
    }

    /// <summary>
    /// Converts the native buffer into a curve through Helper.ToCurve.
    /// </summary>
    public MeasurementCurve(std.NativeBuffer* nptr)
    {
        ptr = Helper.ToCurve(nptr);
    }

    public CCurve* op_MemberSelection()
    {
        return ptr;
    }

    public CCurve* GetCurve()
    {
        return ptr;
    }

    /// <summary>
    /// A copy that owns its own curve; a curve with nothing attached copies as one with nothing
    /// attached.
    /// </summary>
    public MeasurementCurve Clone()
    {
        if (ptr == null)
            return new MeasurementCurve();
        return new MeasurementCurve(CCurve.Copy(ptr));
    }

    /// <summary>
    /// Attaches nptr, which the curve owns from now on, and frees the curve attached before.
    /// </summary>
    public void reset(CCurve* nptr)
    {
        if (ptr != nptr)
        {
            CCurve.Destroy(ptr);
            ptr = nptr;
        }
    }

    public object CloneObject()
    {
        return Clone();
    }

    /// <summary>
    /// Explicit ICloneable routes through CloneObject so both entry points share one clone path.
    /// </summary>
    object ICloneable.Clone()
    {
        return CloneObject();
    }

    /// <summary>
    /// Releases the native curve whether or not disposing is true, by resetting the pointer to
    /// null.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        reset(null);
    }

    ~MeasurementCurve()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
