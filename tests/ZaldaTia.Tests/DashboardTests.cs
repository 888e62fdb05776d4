// Menu and dashboard, clock in and out, the dashboard's tiles, the demo accounts.
using System.Globalization;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.View;

namespace ZaldaTia.Tests
{
    /// <summary>
    /// Each test opens the app through the base class's helpers, reads labels and taps controls,
    /// and waits for alerts and page changes. Most tests log in as a seeded employee; the demo
    /// tests build a MainPage for a demo number instead.
    /// </summary>
    public class DashboardTests : AppTest
    {
        // The text of the label that follows the caption (the dashboard's, calendar's and reports' figures sit under theirs).
        static string Under(Element root, string caption)
        {
            // Labels are taken in the order All yields them, so "follows" means the next label in
            // that order, and the result depends on the layout placing each figure's label right
            // after its caption.
            var labels = All(root).OfType<Label>().ToList();
            // If no label has the caption, FindIndex gives -1 and the index becomes 0, so the
            // first label's text is returned. If the caption is the last label, the index runs
            // past the list and throws.
            return labels[labels.FindIndex(l => l.Text == caption) + 1].Text;
        }

        // Shown to the user: the element and every parent visible.
        static bool Visible(Element e) => e == null || (!(e is VisualElement v) || v.IsVisible) && Visible(e.Parent);

        /// <summary>
        /// The labels of each templated cell are joined with spaces, and the cells are joined with
        /// " / ", so Contains can look for one row's text.
        /// </summary>
        static string Rows(Page page, string list) =>
            string.Join(" / ", Find<ListView>(page, list).TemplatedItems.Select(c => string.Join(" ", All(c).OfType<Label>().Select(l => l.Text))));

        /// <summary>
        /// Reopens the dashboard from the menu and returns it only once the figure under Present
        /// Days has text, so callers can read the month's figures at once.
        /// </summary>
        async Task<LandingPage> Dashboard(MainPage main)
        {
            Menu(main, "Dashboard");
            var dashboard = await UntilShown<LandingPage>();
            await Until(() => Under(dashboard, "Present Days") != null, "the month's figures");
            return dashboard;
        }

        [Fact]
        public async Task The_menu_shows_the_employee_and_opens_each_page_the_profile_and_the_vendors_site()
        {
            // Meera (1002) is used because she has approvals to open; the next test shows that
            // Arun (1001) is refused.
            var main = await LogIn("1002", "meera123");
            var menu = main.Master;
            Assert.Equal("Meera Nair", Find<Label>(menu, "lblEmployeeName").Text);
            Assert.Equal("Team Lead", Find<Label>(menu, "lblEmployeedesignation").Text);
            Assert.Matches(@"^App Version : \d", Find<Label>(menu, "lblappversion").Text);

            var first = Shown;
            Assert.IsType<LandingPage>(first);
            // Choosing Dashboard from the menu shows a new LandingPage instead of reusing the one
            // shown after login.
            Assert.NotSame(first, await Dashboard(main));
            Menu(main, "Leave & Onduty");
            // Leave & Onduty puts the tab page into Detail, and the leave list is then shown
            // within it.
            Assert.IsType<Leave_OnDutyTab>(main.Detail);
            await UntilShown<LeaveApplicationListPage>();
            Menu(main, "My Approvals");
            await UntilShown<Myapproval>();
            Menu(main, "My Calendar");
            await UntilShown<MyCaledar>();
            Menu(main, "Reports");
            await UntilShown<Reports>();
            // The profile is opened by tapping the menu's profileSL layout, not through a menu
            // entry.
            Tap(Find<StackLayout>(menu, "profileSL"));
            await UntilShown<MyProfile>();

            // Tapping the logo is expected to write the vendor's address to standard output.
            // Console.Out is swapped for a StringWriter to capture that output, and it is restored
            // in finally even if the tap throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { Tap(Find<Image>(menu, "prdlogo")); }
            finally { Console.SetOut(console); }
            Assert.Contains("http://www.vendor.example/", output.ToString());
            Assert.Empty(Page.Alerts);
        }

        [Fact]
        public async Task Approvals_from_the_menu_or_the_tile_are_refused_to_staff_with_no_one_to_approve()
        {
            // Arun has no one to approve, so both ways into approvals must end at the same alert
            // and leave the same dashboard shown.
            var main = await LogIn("1001", "arun123");
            var dashboard = (LandingPage)Shown;
            Menu(main, "My Approvals");
            await Alert("You are not privileged for any approvals");
            Assert.Same(dashboard, Shown);

            // Clearing the alerts makes sure the second wait is satisfied by the tile's alert and
            // not by the one left from the menu.
            Page.ClearAlerts();
            Tap(WithText(dashboard, "Approvals"));
            await Alert("You are not privileged for any approvals");
            Assert.Same(dashboard, Shown);
        }

        [Fact]
        public async Task The_dashboard_shows_the_months_days_as_the_server_counts_them_and_no_punch_today()
        {
            // Arun (1001) per the seed: a punch on each working day of the month so far, but today and the offsets -5, -13, -21, ...
            var today = DateTime.Today;
            // The expected figures follow the seed's rule, so they hold on any day of the month.
            // For example, on the 10th, if all ten days are working days, offsets -9 to -1 give 8
            // present days, and offsets -5 and 0 give 2 absent days.
            decimal present = 0, absent = 0, leave = 0;
            DateTime? unpunched = null;
            for (var d = new DateTime(today.Year, today.Month, 1); d <= today; d = d.AddDays(1))
            {
                // Non-working days count toward none of the three figures.
                if (!Working(d)) continue;
                int offset = (d - today).Days;
                // C#'s % keeps the sign, so (offset + 5) % 8 is 0 exactly at -5, -13, -21 and so
                // on. Today (offset 0) is always counted absent because it has no punch.
                if (offset < 0 && (offset + 5) % 8 != 0) present++; else { absent++; unpunched = d; }
            }
            // unpunched ends as the latest unpunched working day, which is today whenever today is
            // a working day. That one absent day becomes a leave day.
            if (unpunched is DateTime day) // an approved day of leave on it (set up on the server, as the leave pages would)
            {
                await ApproveLeave(104, await ApplyLeave(101, day, day), "ok");
                (leave, absent) = (1, absent - 1);
            }

            var main = await LogIn("1001", "arun123");
            var dashboard = (LandingPage)Shown;
            await Until(() => Under(dashboard, "Present Days") != null, "the month's figures");
            Assert.Contains("Welcome - Arun Kumar", All(dashboard).OfType<Label>().Select(l => l.Text));
            // The figures are compared in one-decimal form, so 8 becomes "8.0".
            Assert.Equal(present.ToString("0.0"), Under(dashboard, "Present Days"));
            Assert.Equal(leave.ToString("0.0"), Under(dashboard, "Leave Days"));
            Assert.Equal(absent.ToString("0.0"), Under(dashboard, "Absent Days"));
            // With no punch today, all four clock fields show "-".
            foreach (var caption in new[] { "Clock In Time", "Clock In Location", "Clock Out Time", "Clock Out Location" })
                Assert.Equal("-", Under(dashboard, caption));

            // After the saved address is changed to one where nothing answers, reloading the
            // dashboard must end in an alert rather than in stale figures.
            DependencyService.Get<IPlatformPreferences>().saveString("127.0.0.1:1"); // nothing answers there
            Menu(main, "Dashboard");
            await Alert("Error in retrieving data");
        }

        [Fact]
        public async Task Clock_in_then_clock_out_show_the_time_and_place_on_the_dashboard()
        {
            // The location is set through this variable, and the labels are expected to show it as
            // "Near lat long".
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "12.9716,77.5946");
            var main = await LogIn("1001", "arun123");
            var dashboard = await Dashboard(main);
            var clockIn = (Button)WithText(dashboard, "Clock In");
            var clockOut = (Button)WithText(dashboard, "Clock Out");
            // Before any punch, only Clock In is offered.
            Assert.True(Visible(clockIn));
            Assert.False(Visible(clockOut));

            // The time is taken before the tap. The shown time has no fraction of a second, so it
            // can fall up to a second below this value, which is why the lower bound on 132
            // subtracts one second.
            var tapped = DateTime.Now.TimeOfDay;
            Tap(clockIn);
            // The confirmation is accepted here; in the next test, answering false stops the punch
            // at this alert.
            await Alert("Are you sure to, Clock In");
            await Alert("Clock In punch has been send successfully");
            await Until(() => Under(dashboard, "Clock In Time") != "-", "the clock-in time");
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Under(dashboard, "Clock In Time"));
            Assert.InRange(TimeSpan.Parse(Under(dashboard, "Clock In Time")), tapped - TimeSpan.FromSeconds(1), DateTime.Now.TimeOfDay); // 24-hour
            Assert.Equal("Near 12.9716 77.5946", Under(dashboard, "Clock In Location"));
            Assert.Equal("-", Under(dashboard, "Clock Out Time"));
            // After clocking in, Clock Out replaces Clock In.
            Assert.False(Visible(clockIn));
            Assert.True(Visible(clockOut));

            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "12.9352,77.6245");
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, doubles are written with a comma, so this checks that the clock-out
            // location is still shown with points. The culture is put back in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a phone that writes 12,9352
            try
            {
                Tap(clockOut);
                await Alert("Are you sure to, Clock Out");
                await Alert("Clock Out punch has been send successfully");
            }
            finally { CultureInfo.CurrentCulture = culture; }
            await Until(() => Under(dashboard, "Clock Out Time") != "-", "the clock-out time");
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Under(dashboard, "Clock Out Time"));
            Assert.Equal("Near 12.9352 77.6245", Under(dashboard, "Clock Out Location"));
            // Clocking out leaves the clock-in location as it was.
            Assert.Equal("Near 12.9716 77.5946", Under(dashboard, "Clock In Location"));
            // Once both punches are made, neither button is offered.
            Assert.False(Visible(clockIn) || Visible(clockOut));
        }

        [Fact]
        public async Task Clock_in_sends_nothing_on_no_or_without_a_location_and_is_not_offered_without_mobile_clock_in()
        {
            var main = await LogIn("1001", "arun123");
            var dashboard = await Dashboard(main);
            // Refusing the confirmation ends the first attempt at that alert.
            Page.AlertAnswer = (title, message) => false;
            Tap(WithText(dashboard, "Clock In"));
            await Alert("Are you sure to, Clock In");
            // With the answer reset to null, the second attempt gets past the confirmation and is
            // expected to fail on locating the device.
            Page.AlertAnswer = null;
            Tap(WithText(dashboard, "Clock In"));
            await Alert("Unable to detect locations");
            // Exactly three alerts are recorded (the refused confirmation, the second confirmation
            // and the location failure), so no success message was raised.
            Assert.Equal(3, Page.Alerts.Count);
            // Reloading the dashboard confirms that no punch was recorded.
            dashboard = await Dashboard(main);
            Assert.Equal("-", Under(dashboard, "Clock In Time"));

            // Meera has no mobile clock-in, so the dashboard offers neither button.
            main = await LogIn("1002", "meera123");
            dashboard = (LandingPage)Shown;
            Assert.False(Visible(WithText(dashboard, "Clock In")) || Visible(WithText(dashboard, "Clock Out")));
        }

        [Fact]
        public async Task The_dashboards_tiles_open_leave_calendar_approvals_and_reports()
        {
            var main = await LogIn("1002", "meera123");
            Tap(WithText(Shown, "Leave"));
            Assert.IsType<Leave_OnDutyTab>(main.Detail);
            await UntilShown<LeaveApplicationListPage>();
            // Each further tile is tapped on a freshly opened dashboard, because the previous tap
            // left a different page shown.
            Tap(WithText(await Dashboard(main), "Calendar"));
            await UntilShown<MyCaledar>();
            Tap(WithText(await Dashboard(main), "Approvals"));
            await UntilShown<Myapproval>();
            Tap(WithText(await Dashboard(main), "Reports"));
            await UntilShown<Reports>();
            Assert.Empty(Page.Alerts);
        }

        [Fact]
        public async Task A_demo_account_shows_sample_data_on_every_menu_page_without_a_server()
        {
            // An empty server address means any call to a server would have nowhere to go, so
            // every figure below must come from the demo account.
            DependencyService.Get<IPlatformPreferences>().saveString("");
            // The main page is built directly with a null first argument and a demo number instead
            // of logging in.
            var main = new MainPage(null, "5550100001");
            App.MainPage = main;
            var dashboard = (LandingPage)Shown;
            Assert.Contains("Welcome - Alex", All(dashboard).OfType<Label>().Select(l => l.Text));
            // The demo account shows fixed sample figures.
            Assert.Equal("12.5", Under(dashboard, "Present Days"));
            Assert.Equal("2.5", Under(dashboard, "Leave Days"));
            Assert.Equal("4.0", Under(dashboard, "Absent Days"));

            Menu(main, "Leave & Onduty");
            var leaves = Rows(await UntilShown<LeaveApplicationListPage>(), "lvLeaveApp");
            Assert.Contains("EL / Leave", leaves);
            Assert.Contains("CL / Leave", leaves);
            var tabs = (Leave_OnDutyTab)main.Detail;
            // The second tab is a navigation page whose current page lists on-duty entries in
            // lvOD.
            Assert.NotEmpty(Find<ListView>(((NavigationPage)tabs.Children[1]).CurrentPage, "lvOD").TemplatedItems);
            Menu(main, "My Approvals");
            Assert.Equal("02", Find<Label>(await UntilShown<Myapproval>(), "leavependingCount").Text);
            Menu(main, "My Calendar");
            // For the calendar, only the format of the figure, one decimal place, is checked.
            Assert.Matches(@"^\d+\.\d$", Under(await UntilShown<MyCaledar>(), "Present"));
            Menu(main, "Reports");
            Assert.NotEmpty(Find<ListView>(await UntilShown<Reports>(), "lvreports").TemplatedItems);
            Tap(Find<StackLayout>(main.Master, "profileSL"));
            Assert.Equal("Alex.K (787)", Find<Label>(await UntilShown<MyProfile>(), "lblUserNamevalue").Text);
            Assert.Empty(Page.Alerts);
        }

        [Fact]
        public async Task A_demo_accounts_dashboard_tiles_open_sample_pages_without_a_server()
        {
            DependencyService.Get<IPlatformPreferences>().saveString("");
            var main = new MainPage(null, "5550100002");
            App.MainPage = main;
            Tap(WithText(Shown, "Leave"));
            // The second demo number shows exactly six sample applications.
            Assert.Equal(6, Find<ListView>(await UntilShown<LeaveApplicationListPage>(), "lvLeaveApp").TemplatedItems.Count);
            Tap(WithText(await Dashboard(main), "Calendar"));
            Assert.Matches(@"^\d+\.\d$", Under(await UntilShown<MyCaledar>(), "Present"));
            Tap(WithText(await Dashboard(main), "Approvals"));
            Assert.Equal("02", Find<Label>(await UntilShown<Myapproval>(), "leavependingCount").Text);
            Tap(WithText(await Dashboard(main), "Reports"));
            Assert.NotEmpty(Find<ListView>(await UntilShown<Reports>(), "lvreports").TemplatedItems);
            Assert.Empty(Page.Alerts);
        }
    }
}
