/*
 * Drives the login flow through the scripted phone against a local survey server that each test
 * starts over its own data folder. The helpers run in a fixed order: StartServer seeds the user
 * and starts listening, SetServer resets the device and points the app at that server, and LogIn
 * types the credentials and waits for the expected text. The constructor gives each test a new
 * server and phone, and Dispose stops both. The helpers are internal so other test classes can
 * reuse them; SupportTests calls WaitUntil.
 */
using System.Security.Cryptography;
using CyveNex;
using Microsoft.AspNetCore.Builder;
using SymeMex.UI;
using Xunit;
using Res = SymeMex.Localisation.Resources;

namespace SymeMex.Tests
{
    /// <summary>Login against the survey server stand-in: Set URL, passwords, offline login, Remember me, logout, resume.</summary>
    public sealed class LoginTests : IDisposable
    {
        /// <summary>
        /// A sibling of the device's data folder, which keeps the server's files apart from the
        /// app's files.
        /// </summary>
        private readonly string serverData = TestDevice.DataFolder + "-server";
        private readonly WebApplication server;
        private readonly Phone.Device phone = new Phone.Device { IdleTimeout = TimeSpan.FromSeconds(2) };

        public LoginTests()
        {
            server = StartServer(serverData, "active");
        }

        public void Dispose()
        {
            phone.Stop();
            ((IDisposable)server).Dispose();
        }

        /// <summary>The server stand-in on a free port over a new data folder that holds bob (password "secret").</summary>
        internal static WebApplication StartServer(string data, string state)
        {
            // Deleting the old folder first means each run starts with only the user added below,
            // whatever earlier runs left behind.
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            SurveyServer.AddUser(data, "bob", "secret", state);
            // Port 0 lets the OS pick a free port, and tests read the chosen address back from
            // server.Urls.
            return Server.Program.Start(data, "http://127.0.0.1:0");
        }

        /// <summary>Starts the app on a fresh device, leaves demo mode and sets the server on the Set URL page.</summary>
        internal static string SetServer(Phone.Device phone, WebApplication server, bool autoSync = false)
        {
            // The device is started on the folder that Reset returns, so each call begins from
            // fresh app data.
            phone.Start(TestDevice.Reset());
            // On a fresh data folder the app opens in demo mode. Tapping Login leaves demo mode
            // and shows the login page.
            phone.Command("tap Login");
            Settings.Instance.AutoSendResponses = autoSync;
            phone.Command("tap " + Res.SetURLButtonText);
            phone.Command("toggle swUseOwnServer");
            phone.Command("type txtUrl " + server.Urls.First());
            phone.Command("tap " + Res.ButtonTextOk);
            // The first answer confirms the URL change and the second dismisses the message that
            // follows. The screen after that is returned to the caller.
            phone.Command("answer Yes");
            return phone.Command("answer " + Res.ButtonTextOk);
        }

        /// <summary>
        /// Waits up to ten seconds for the expected text and returns the screen. By default that
        /// text is the survey list's logout button labelled with the user.
        /// </summary>
        internal static string LogIn(Phone.Device phone, string password, string shows = "[button buttonLogin] bob")
        {
            phone.Command("type txtUsername bob");
            phone.Command("type txtPassword " + password);
            phone.Command("tap " + Res.LoginButtonText);
            return phone.WaitFor(shows, 10);
        }

        /// <summary>
        /// Polls every 200 ms until done is true or the time runs out, then asserts one last time.
        /// A condition that turns true at the last moment still passes. With 10 seconds the loop
        /// runs about 50 times at most.
        /// </summary>
        internal static void WaitUntil(Func<bool> done, double seconds)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < until)
                Thread.Sleep(200);
            Assert.True(done());
        }

        [Fact]
        public void RightPasswordOpensTheSurveyListAndSyncStoresTheUsersKey()
        {
            SetServer(phone, server, autoSync: true);

            Assert.Contains("[button buttonLogin] bob", LogIn(phone, "secret"));

            User bob = UsersData.Instance.GetUserDetails("bob");
            // The app stores the server URL as the base address with the web service path
            // appended.
            Assert.Equal(server.Urls.First() + "/CyveNexServer/WebServiceSurveys.asmx", bob.Url);
            // The public key only arrives through sync after login, so the test waits for it
            // instead of reading it at once.
            WaitUntil(() => !string.IsNullOrEmpty(bob.CertificatePublicKey), 10);
            using RSA key = RSA.Create();
            // Loading the server's key file and exporting it without the private part gives the
            // exact XML the app must hold.
            key.FromXmlString(File.ReadAllText(Path.Combine(serverData, "Users", "bob", "Key.xml")));
            Assert.Equal(key.ToXmlString(false), bob.CertificatePublicKey);
        }

        [Fact]
        public void LoginCanBeCancelledWhileItRuns()
        {
            phone.Start(TestDevice.Reset());
            var login = SolvaTix.Utils.Locator.Login;
            bool cancellable = false;

            // Login and the CanExecute check run together on the UI thread, so the command is
            // checked while the login is still under way.
            Xamarin.Forms.Platform.Android.UiThread.Invoke(() => { login.Login(); cancellable = login.CancelCommand.CanExecute(null); });

            Assert.True(cancellable);
        }

        [Fact]
        public void SetUrlRefusesAnEmptyAddressAndSavesTheServicePath()
        {
            phone.Start(TestDevice.Reset());
            phone.Command("tap Login");
            phone.Command("tap " + Res.SetURLButtonText);
            phone.Command("toggle swUseOwnServer");
            phone.Command("tap " + Res.ButtonTextOk);
            // Confirming with an empty address must raise the enter-URL error instead of saving.
            Assert.Contains(Res.SetURLEnterURLError, phone.Command("answer Yes"));
            phone.Command("answer " + Res.ButtonTextOk);

            phone.Command("type txtUrl 127.0.0.1:5999/");
            phone.Command("tap " + Res.ButtonTextOk);
            Assert.Contains(Res.SetURLUpdateMessage, phone.Command("answer Yes"));

            Assert.Equal("https://127.0.0.1:5999/CyveNexServer/WebServiceSurveys.asmx", Settings.Instance.Url);
            Assert.False(Settings.Instance.UseSubsServer);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithItsMessage()
        {
            SetServer(phone, server);

            string screen = LogIn(phone, "wrong", Res.LoginInfoFailed);

            Assert.Contains("[label] " + Res.LoginInfoFailed, screen);
            // The password entry is still on screen, which shows the user stayed on the login
            // page.
            Assert.Contains("[entry txtPassword] (", screen);
            Assert.False(UsersData.Instance.IsLoggedIn());
        }

        [Fact]
        public void DisabledUserIsToldToCheckTheUsername()
        {
            // Adds the same user again, this time in the disabled state, before the app connects.
            SurveyServer.AddUser(serverData, "bob", "secret", "disabled");
            SetServer(phone, server);

            Assert.Contains("[label] " + Res.LoginInfoCheckUsername, LogIn(phone, "secret", Res.LoginInfoCheckUsername));
        }

        [Fact]
        public void MovedUserLogsInOnTheServerTheSignInServiceNames()
        {
            SurveyServer.AddUser(serverData, "bob", "secret", "moved");
            string newData = serverData + "-new";
            using WebApplication newServer = StartServer(newData, "active");
            string membership = Path.Combine(newData, "membership.txt");
            string newUrl = newServer.Urls.First() + "/CyveNexServer/WebServiceSurveys.asmx";
            // The variable names the membership file that tells the sign-in service which server
            // holds the user. The finally block clears it so later tests don't see it.
            Environment.SetEnvironmentVariable("SNAPMEMBERSHIP_FILE", membership);
            try
            {
                // The sign-in service names the server that said "moved": the login fails as a whole.
                File.WriteAllText(membership, "bob " + server.Urls.First() + "/CyveNexServer/WebServiceSurveys.asmx\n");
                SetServer(phone, server);
                string screen = LogIn(phone, "secret", "[entry txtPassword] (");
                Assert.Contains("[entry txtPassword] (", screen);
                Assert.Contains("[label] " + Res.LoginInfoFailed, screen);

                // Once the membership file points at the new server, the same login succeeds there
                // and the stored user URL follows it.
                File.WriteAllText(membership, "bob " + newUrl + "\n");
                Assert.Contains("[button buttonLogin] bob", LogIn(phone, "secret"));
                Assert.Equal(newUrl, UsersData.Instance.LoggedInUser.Url);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SNAPMEMBERSHIP_FILE", null);
            }
        }

        [Fact]
        public void AfterLogoutAStoredUserLogsInLocallyWhenThePhoneIsOffline()
        {
            SetServer(phone, server);
            LogIn(phone, "secret");
            phone.Command("tap buttonLogin");
            // Answering Yes to the logout prompt returns to the login page.
            Assert.Contains("== Log In ==", phone.Command("answer Yes"));

            // With the server stopped and the network flagged as down, login must be decided on
            // the phone. A wrong password then gets the invalid-login message, while the right one
            // opens the survey list.
            server.StopAsync().Wait();
            Android.Net.ConnectivityManager.Connected = false;
            try
            {
                Assert.Contains("[label] " + Res.LoginInfoInvalid, LogIn(phone, "wrong", Res.LoginInfoInvalid));
                Assert.Contains("[button buttonLogin] bob", LogIn(phone, "secret"));
            }
            finally
            {
                // Connected is set on the class itself, so it is restored in finally for the tests
                // that follow.
                Android.Net.ConnectivityManager.Connected = true;
            }
        }

        [Fact]
        public void RememberMeGoesStraightToTheSurveyListOnTheNextStart()
        {
            SetServer(phone, server);
            // Remember me is switched on for the first login. After logout it shows as off, so it
            // is switched on again before the login that must be remembered.
            phone.Command("toggle RememberMeSwitch");
            LogIn(phone, "secret");
            phone.Command("tap buttonLogin");
            Assert.Contains("[switch RememberMeSwitch] off", phone.Command("answer Yes"));
            phone.Command("toggle RememberMeSwitch");
            LogIn(phone, "secret");
            phone.Stop();

            // A second device started on the same data folder, not a reset one, must open straight
            // on the survey list.
            var next = new Phone.Device { IdleTimeout = TimeSpan.FromSeconds(2) };
            try
            {
                Assert.Contains("[button buttonLogin] bob", next.Start(TestDevice.DataFolder));
            }
            finally
            {
                next.Stop();
            }
        }

        [Fact]
        public void ResumingAfterAMinuteAsksForThePasswordAgain()
        {
            SetServer(phone, server);
            LogIn(phone, "secret");
            // After sleep, the stored TickCount is moved back by 61 through reflection. This makes
            // the resume look as if more than a minute has passed.
            phone.Command("sleep");
            var app = (XFormsApp)Xamarin.Forms.Application.Current;
            typeof(XFormsApp).GetProperty("TickCount").SetValue(app, app.TickCount - 61);

            string screen = phone.Command("resume");

            // The resumed app keeps the username and asks only for the password, without showing
            // the survey list.
            Assert.Contains("[entry txtUsername] bob", screen);
            Assert.DoesNotContain("[button buttonLogin]", screen);
            phone.Command("type txtPassword secret");
            phone.Command("tap " + Res.LoginButtonText);
            Assert.Contains("[button buttonLogin] bob", phone.WaitFor("[button buttonLogin] bob", 10));
        }
    }
}
