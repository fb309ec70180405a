using Xunit;

namespace Sydevan.Tests
{
    /// <summary>Tests that swap the process-wide console run alone.</summary>
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection
    {
    }
}
