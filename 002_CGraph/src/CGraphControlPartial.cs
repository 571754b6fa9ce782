namespace CGraph
{
    /// <summary>
    /// Display items raise this; the control then repaints the whole graph.
    /// </summary>
    public delegate void DisplayItemChangedEventHandler(string propertyname);
    
}
