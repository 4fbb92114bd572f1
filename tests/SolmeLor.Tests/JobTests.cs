using SolmeLor;
using Xunit;
using static SolmeLor.Tests.Tablet;

namespace SolmeLor.Tests
{
    /// <summary>One test a job of the app, through its pages as the stand-in host joins them.</summary>
    public class JobTests
    {
        [Fact]
        public void J1_StartShowsTheSignInPage()
        {
            Xamarin.Essentials.Preferences.Set(Strings.KEY_USE_AUTO_LOGIN, false);
            Start();
            Assert.IsType<LoginPage>(WaitForPage<LoginPage>());
        }
    }
}
