namespace ProcessorLib.Properties
{
    /// <summary>The library's resources (the art is not in the tree: see the README).</summary>
    internal static class Resources
    {
    }
}
