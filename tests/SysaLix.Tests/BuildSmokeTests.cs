using Xunit;

namespace SysaLix.Tests
{
    public class BuildSmokeTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
