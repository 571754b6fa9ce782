/// <summary>
/// Holds no state; the constructor does nothing.
/// </summary>
internal sealed partial class Helper
{
    public Helper()
    {
    }
}
