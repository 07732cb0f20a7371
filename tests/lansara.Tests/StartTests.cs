using lansara.Pages;
using Xunit;

namespace lansara.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartedAsTheLauncherStartsItShowsTheSignInPage()
        {
            AppDriver.Start();
            AppDriver.WaitFor<LoginInscription>();
            Assert.Contains(AppDriver.Output(), l => l.StartsWith("Page SplashScreen"));
        }
    }
}
