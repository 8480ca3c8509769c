using System.IO;
using Xunit;
using Zentevik.Pronto.Common;

namespace Setup.Tests
{
    public class ZipTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
