namespace Printer
{
    /// <summary>
    /// The report's sections in print order; ReportGenerator advances with state++.
    /// </summary>
    public enum PrintState
    {
        TitlePage,
        GraphPage,
        LevelPage,
        Done
    }
}
