using Xunit;

namespace Sydevan.Tests.SydevanData
{
    /// <summary>
    /// Tests that flip the process-wide text switches, or whose code under test writes to the
    /// console (which other tests capture), run alone.
    /// </summary>
    [CollectionDefinition("Sydevan.Data serial", DisableParallelization = true)]
    public class SerialCollection
    {
    }
}
