using lansara.Pages;
using Xunit;

namespace lansara.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AMemberSignsInByEmailAndReachesTheHomeMenu()
        {
            AppDriver.SignIn();
            Assert.Contains(AppDriver.Output(), l => l.StartsWith("Page MenuAccueil"));
        }
    }
}
