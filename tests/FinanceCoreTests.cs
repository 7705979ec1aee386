using Finance.Core;
using Xunit;

namespace NetWorthLedger.Tests
{
    public class FinanceCoreTests
    {
        [Fact]
        public void Smoke()
        {
            var fc = new FC();
            fc.AddEntity("Chk1", EntityType.Asset);
            Assert.Single(fc.Entities);
        }
    }
}
