using Xunit;

namespace Tests
{
    /// <summary>Mono's WinForms is not thread-safe: every test class that makes a control joins this.</summary>
    [CollectionDefinition("WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }
}
