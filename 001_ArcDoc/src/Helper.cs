/// <summary>
/// Holds no state; the constructor does nothing.
/// </summary>
internal sealed class Helper
{
    public Helper()
    {
    }
}
