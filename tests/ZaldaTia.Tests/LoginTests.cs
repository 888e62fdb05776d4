// Server settings, login, forgot password, logout, connectivity.
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace ZaldaTia.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// Reads the page on top of the main navigation stack as the login page. The cast throws
        /// when any other page is on top, so use this only while login is showing.
        /// </summary>
        Index Login => (Index)((NavigationPage)App.MainPage).CurrentPage;

        /// <summary>
        /// Fills both login fields and taps the login button. Each call overwrites what the last
        /// call typed, so a test can chain several attempts on the same page.
        /// </summary>
        void TypeLogin(string userId, string password)
        {
            Find<Entry>(Login, "txtUserID").Text = userId;
            Find<Entry>(Login, "txtpassword").Text = password;
            Tap(Find<Button>(Login, "btnLogin"));
        }

        [Fact]
        public async Task Settings_saves_the_server_address_the_server_answers_for()
        {
            // Empties the saved address first, so the equality check after Save proves this page
            // wrote it and it was not left over from setup.
            DependencyService.Get<IPlatformPreferences>().saveString("");
            Tap(Find<Button>(Login, "btnSettings"));
            var settings = await UntilShown<IPaddressettings>();
            Find<Entry>(settings, "txtipAddress").Text = "127.0.0.1";
            Find<Entry>(settings, "txtportNo").Text = Address.Split(':')[1];
            Tap(Find<Button>(settings, "btnsave"));

            await Alert("Server ip address has been configured successfully");
            await UntilShown<Index>();
            Assert.Equal(Address, DependencyService.Get<IPlatformPreferences>().getString());
            Tap(Find<Button>((Index)Shown, "btnSettings"));
            // Comparing with the earlier instance waits for a freshly created settings page. Its
            // fields then show what was read back from storage, not what was typed before.
            await Until(() => Shown is IPaddressettings && Shown != settings, "settings again");
            Assert.Equal("127.0.0.1", Find<Entry>(Shown, "txtipAddress").Text);
            Assert.Equal(Address.Split(':')[1], Find<Entry>(Shown, "txtportNo").Text);
        }

        [Fact]
        public async Task Settings_refuses_an_empty_address_and_one_where_nothing_answers()
        {
            Tap(Find<Button>(Login, "btnSettings"));
            var settings = await UntilShown<IPaddressettings>();
            Find<Entry>(settings, "txtipAddress").Text = "";
            Tap(Find<Button>(settings, "btnsave"));
            // An empty address is refused before any server is contacted.
            await Alert("Enter server ip address and port number");

            Find<Entry>(settings, "txtipAddress").Text = "127.0.0.1";
            // The test expects nothing to answer on port 1, so Save fails the reachability check.
            // The address saved before stays as it was and the page stays open.
            Find<Entry>(settings, "txtportNo").Text = "1";
            Tap(Find<Button>(settings, "btnsave"));
            await Alert("Invalid server ip address and port number");
            Assert.Equal(Address, DependencyService.Get<IPlatformPreferences>().getString());
            Assert.Same(settings, Shown);
        }

        [Fact]
        public async Task Login_with_the_right_password_meets_the_licence_check()
        {
            TypeLogin("1001", "arun123");
            // The right credentials get past the password check. The server's answer then stops
            // the user at the licence check, leaving the login page shown.
            await Alert("Your Software License is expired!");
            Assert.IsType<Index>(Shown);
        }

        [Fact]
        public async Task Login_refuses_missing_and_wrong_credentials()
        {
            TypeLogin("", "x");
            await Alert("Enter user id");
            TypeLogin("1001", "");
            await Alert("Enter password");
            TypeLogin("1001", "wrong");
            await Alert("Invalid credentials. Enter valid user id and password");
            // A refused password is cleared from its field, while the user id stays.
            Assert.Equal("", Find<Entry>(Login, "txtpassword").Text);
            // Clearing the recorded alerts makes the next wait match only the message from the
            // next attempt, not the identical one already raised.
            Page.ClearAlerts();
            TypeLogin("1001", "arun123#1"); // the whole password reaches the server, not what comes before the '#'
            await Alert("Invalid credentials. Enter valid user id and password");
            // No licence message proves the '#'-suffixed password was refused outright, unlike the
            // right one, which reaches the licence check.
            Assert.DoesNotContain(Page.Alerts, a => a.Contains("License"));
            Assert.IsType<Index>(Shown);
        }

        [Fact]
        public async Task Login_with_no_address_saved_opens_the_settings_page()
        {
            DependencyService.Get<IPlatformPreferences>().saveString("");
            // With no address saved, login sends the user to the settings page instead of calling
            // a server.
            TypeLogin("1001", "arun123");
            await Alert("Configure server ip address & port number in settings page");
            await UntilShown<IPaddressettings>();
        }

        [Fact]
        public async Task The_demo_account_reaches_the_main_page_after_the_wait()
        {
            TypeLogin("5550100001", "");
            // The third argument lengthens the wait, since this account reaches the main page only
            // after a delay. App.MainPage is swapped for MainPage rather than pushed.
            await Until(() => App.MainPage is MainPage, "MainPage", 20);
            Assert.IsType<View.LandingPage>(Shown);
        }

        [Fact]
        public async Task Forgot_password_mails_a_known_user_and_returns_to_login()
        {
            Tap(Find<Button>(Login, "btnForgotPassword"));
            var forgot = await UntilShown<ForgotPassword>();
            Find<Entry>(forgot, "txtUserID").Text = "1001";
            Tap(Find<Button>(forgot, "btnSend"));

            await Alert("Password has been send to your email id");
            await UntilShown<Index>();
            // Single() asserts that exactly one mail file was written. The mail must carry the
            // user's password.
            var mail = File.ReadAllText(Directory.GetFiles(Outbox).Single());
            Assert.Contains("arun123", mail);
        }

        [Fact]
        public async Task Forgot_password_refuses_unknown_users_users_with_no_mail_and_long_ids()
        {
            Tap(Find<Button>(Login, "btnForgotPassword"));
            var forgot = await UntilShown<ForgotPassword>();
            // The same Entry is reused for each attempt, so each case only changes its text.
            var userId = Find<Entry>(forgot, "txtUserID");
            userId.Text = "9999";
            Tap(Find<Button>(forgot, "btnSend"));
            await Alert("Entered user id is not found. Re-enter the valid user id");

            userId.Text = "1005";
            Tap(Find<Button>(forgot, "btnSend"));
            await Alert("Email id is not configured. Contact your administrator");
            // No mail is written for a user without an email id. The check also passes when Outbox
            // was never created.
            Assert.False(Directory.Exists(Outbox) && Directory.GetFiles(Outbox).Any());

            userId.Text = "1234567890123456";
            // Only the text changes here, with no tap on Send. So the 15-character limit is
            // checked as the text is typed, and 16 digits trigger it.
            await Alert("Maximum length of user id is 15");

            DependencyService.Get<IPlatformPreferences>().saveString(Address + "/none"); // a server that answers with an error
            Page.ClearAlerts();
            userId.Text = "1001";
            Tap(Find<Button>(forgot, "btnSend"));
            await Alert("Server Error. Connect some other time.");
            // After a server error, Send is enabled again so the user can retry.
            Assert.True(Find<Button>(forgot, "btnSend").IsEnabled);
        }

        [Fact]
        public async Task Logout_asks_and_yes_shows_the_login_page()
        {
            var main = await LogIn("1001", "arun123");
            // Answering the confirmation with false must leave the main page in place.
            Page.AlertAnswer = (title, message) => false;
            Menu(main, "Logout");
            await Alert("Are you sure, do you want to logout?");
            Assert.Same(main, App.MainPage);

            // With the answer hook cleared, the confirmation goes ahead and the login page comes
            // back.
            Page.AlertAnswer = null;
            Menu(main, "Logout");
            await Until(() => Shown is Index, "the login page");
        }

        [Fact]
        public async Task With_the_network_off_login_and_settings_say_so_and_a_change_shows_the_login_page()
        {
            // Starts the app, so its start-up handling is in place before the connectivity change
            // below.
            App.SendStart();
            // The cast gives access to the settable IsConnected on the connectivity
            // implementation.
            var connectivity = (ConnectivityImplementation)CrossConnectivity.Current;
            Tap(Find<Button>(Login, "btnSettings"));
            await UntilShown<IPaddressettings>();
            // Dropping the network while settings is open replaces it with a login page, as the
            // next line checks.
            connectivity.IsConnected = false;
            Assert.IsType<Index>(Shown);

            TypeLogin("1001", "arun123");
            // Login reports the missing network instead of calling the server.
            await Alert("No internet connectivity. Turn on mobile data/WIFI");
            Page.ClearAlerts();
            Tap(Find<Button>(Login, "btnSettings")); // the login page shown on the change opens pages as the first one did
            var settings = await UntilShown<IPaddressettings>();
            Find<Entry>(settings, "txtipAddress").Text = "127.0.0.1";
            Tap(Find<Button>(settings, "btnsave"));
            // Saving settings without a network is refused with the same message.
            await Alert("No internet connectivity. Turn on mobile data/WIFI");
        }
    }
}
