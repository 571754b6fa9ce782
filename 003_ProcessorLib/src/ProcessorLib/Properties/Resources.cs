namespace ProcessorLib.Properties
{
    /// <summary>The library's resources (the art is not in the tree: see the README).</summary>
    internal static class Resources
    {
    }

    /// <summary>
    /// Stands in for a form's resource file that is not in the tree: every image is a blank
    /// placeholder and every text is empty.
    /// </summary>
    internal class MissingFormResources
    {
        public MissingFormResources(System.Type type)
        {
        }

        public object GetObject(string name)
        {
            return new System.Drawing.Bitmap(40, 40);
        }

        public string GetString(string name)
        {
            return string.Empty;
        }
    }
}
