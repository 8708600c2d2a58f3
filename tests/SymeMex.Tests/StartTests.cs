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
            Assert.Contains("[row] Demo Survey 1", screen);
            Assert.Contains("[row] Demo Survey 2", screen);
        }

        [Fact]
        public void DemoModeOffWithoutRememberMeOpensTheLoginPage()
        {
            string data = TestDevice.Reset();
            File.WriteAllText(Path.Combine(data, "Settings.xml"), "<Settings><DemoMode>false</DemoMode><RememberMe>false</RememberMe></Settings>");
            var phone = new Phone.Device();

            string screen = phone.Start(data);

            Assert.Contains("== Log In ==", screen);
            Assert.Contains("[switch RememberMeSwitch] off", screen);
            // The Set URL page's own back action (Base.CustomBackButtonAction) runs on the phone's back button.
            Assert.Contains("== Server URL ==", phone.Command("tap Set URL"));
            Assert.Contains("== Log In ==", phone.Command("back"));
        }
    }
}
