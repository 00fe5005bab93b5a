using Xunit;

namespace OilMagnate.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroRunsToTheTitleAndStartOpensThePlayerSetup()
        {
            Host.Run(() => { });
            Assert.True(Host.TitleReached);
            Assert.True(Host.PlayerSetupAfterStart);
        }
    }
}
