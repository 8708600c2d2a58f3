using Xunit;

namespace SymeMex.Tests
{
    /// <summary>The app's start through its MainActivity on the phone stand-in.</summary>
    public class StartTests
    {
        [Fact]
        public void FreshDataFolderOpensTheDemoSurveyList()
        {
            string screen = new Phone.Device().Start(TestDevice.Reset());

            Assert.Contains("== SelectSurveyUI ==", screen);
            Assert.Contains("[row] Customer feedback", screen);
            Assert.Contains("[row] Site inspection", screen);
        }

        [Fact]
        public void DemoModeOffWithoutRememberMeOpensTheLoginPage()
        {
            string data = TestDevice.Reset();
            File.WriteAllText(Path.Combine(data, "Settings.xml"), "<Settings><DemoMode>false</DemoMode><RememberMe>false</RememberMe></Settings>");
            var phone = new Phone.Device();

            string screen = phone.Start(data);

            Assert.Contains("== Log In ==", screen);
            Assert.Contains("[switch RememberMeSwitch] off", phone.Command("type txtUsername bob"));
            Assert.Contains("[entry txtUsername] bob", phone.Command("toggle RememberMeSwitch"));
            Assert.Contains("[switch RememberMeSwitch] on", phone.Command("screen"));
        }
    }
}
