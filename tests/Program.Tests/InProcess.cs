using Xunit;

namespace Program.Tests
{
    /// <summary>Tests that share the game's static singletons and the stand-in engine run one at a time.</summary>
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public class InProcessCollection
    {
    }
}
