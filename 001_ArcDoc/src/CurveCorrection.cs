namespace CurveCorrection
{
    /// <summary>
    /// The correction manager that CorrectionManagerPtr holds by pointer; it carries no data of its
    /// own here.
    /// </summary>
    public struct IManager
    {
    }
}
