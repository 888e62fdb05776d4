// Test helpers: each test starts the TimeCheck server replacement on 127.0.0.1 with a free port and a fresh copy of the
// seed, points the app at it through the app's own IPlatformPreferences, creates App, and acts as the user on the real
// pages through the stand-ins.
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using TCWcfServices;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaTia.Tests
{
    /// <summary>
    /// Base for the UI tests. Popups, alerts, the alert answer, connectivity and the environment
    /// are process-wide, so tests run one at a time and each one resets them in InitializeAsync.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder for the seed
        /// copy, the outbox and the preferences.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("zaldatia-test").FullName;
        WebApplication server;
        protected string Address;
        protected string Outbox => Path.Combine(folder, "outbox");
        protected App App;

        // The seed (seed.json beside the test assembly, read once) and its calendar: weekly offs, holidays (a month and a
        // day, in every year), and working days, which are neither.
        protected static readonly JObject Seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        static readonly HashSet<string> WeeklyOffs = Seed["weeklyOffs"].Select(w => (string)w).ToHashSet();
        /// <summary>
        /// A holiday is a month and day only, so it matches in every year.
        /// </summary>
        static readonly HashSet<(int, int)> Holidays = Seed["holidays"].Select(h => ((int)h["month"], (int)h["day"])).ToHashSet();
        protected static bool WeeklyOff(DateTime day) => WeeklyOffs.Contains(day.DayOfWeek.ToString());
        protected static bool Holiday(DateTime day) => Holidays.Contains((day.Month, day.Day));
        protected static bool Working(DateTime day) => !WeeklyOff(day) && !Holiday(day);

        // Working days of the current year other than today, nearest first.
        protected static DateTime[] WorkingDays()
        {
            var today = DateTime.Today;
            // The 366 candidates cover a leap year. In other years the last one falls in the next
            // year and the Year filter drops it. OrderBy is stable, so of two days equally far
            // from today the earlier one comes first.
            return Enumerable.Range(0, 366).Select(i => new DateTime(today.Year, 1, 1).AddDays(i))
                .Where(d => d.Year == today.Year && d != today && Working(d))
                .OrderBy(d => Math.Abs((d - today).TotalDays)).ToArray();
        }

        // A date as the app and the server write it.
        protected static string Mdy(DateTime day) => day.ToString("MM'/'dd'/'yyyy");

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder); // the phone's preferences, per test
            var seed = Path.Combine(folder, "seed.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "seed.json"), seed);
            // Port 0 lets the OS pick a free port. The listener is stopped only to free that port
            // for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The server writes to the per-test copy, so records made by one test never reach the
            // next. The static Seed still reads the untouched original.
            server = TimeCheckServer.Create(new[] { "--urls", "http://" + Address, "--seed", seed, "--outbox", Outbox });
            await server.StartAsync();
            // Everything the app may read while starting is set before App is created.
            DependencyService.Get<IPlatformPreferences>().saveString(Address);
            ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = true;
            // The device location and photo come from the environment, and a test that sets them
            // would otherwise leave them for the next one.
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", null);
            await PopupNavigation.Instance.PopAllAsync();
            Page.ClearAlerts();
            // Null answers a confirmation with Yes, as Delete relies on.
            Page.AlertAnswer = null;
            App = new App();
        }

        // The server stays up until the run ends: a page may still be loading from it when its test ends, and a failed
        // request would then put its alert among the next test's.
        public Task DisposeAsync() => Task.CompletedTask;

        // The page the user sees: the top popup, else the innermost page shown.
        protected Page Shown
        {
            get
            {
                var popups = PopupNavigation.Instance.PopupStack;
                // The top popup is the last one on the stack.
                if (popups.Count > 0)
                    return popups[popups.Count - 1];
                var page = App.MainPage;
                while (true)
                {
                    // Container pages are followed down until a page that is none of them.
                    if (page is MasterDetailPage masterDetail) page = masterDetail.Detail;
                    else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                    else if (page is TabbedPage tabbed) page = tabbed.CurrentPage;
                    else return page;
                }
            }
        }

        /// <summary>
        /// Depth-first, each child before its own descendants. Find and WithText return the first
        /// match in this order.
        /// </summary>
        protected static IEnumerable<Element> All(Element root) =>
            root.LogicalChildren.SelectMany(child => new[] { child }.Concat(All(child)));

        /// <summary>
        /// A missing control fails here with its name rather than later as a null reference.
        /// </summary>
        protected static T Find<T>(Element root, string name) where T : Element =>
            All(root).OfType<T>().FirstOrDefault(e => e.StyleId == name) ?? throw new InvalidOperationException("No " + name + " on " + root.GetType().Name);

        // The button, toolbar item or label that shows the text.
        protected static Element WithText(Element root, string text) =>
            All(root).FirstOrDefault(e => e.GetType().GetProperty("Text")?.GetValue(e) as string == text) ?? throw new InvalidOperationException("No \"" + text + "\" on " + root.GetType().Name);

        // The user's tap on a button, a toolbar item, or a view with a tap gesture.
        protected static void Tap(Element element)
        {
            switch (element)
            {
                // Button is a View, so this case must stay above the View case or buttons would be
                // treated as gesture views.
                case Button button: button.SendClicked(); break;
                case MenuItem item: item.Activate(); break;
                // Single throws unless the view has exactly one gesture recognizer, and the cast
                // requires it to be a tap.
                case Xamarin.Forms.View view: ((TapGestureRecognizer)view.GestureRecognizers.Single()).SendTapped(view); break;
            }
        }

        protected static async Task Until(Func<bool> condition, string what, int seconds = 15)
        {
            // Polls every 50 ms. The timeout message lists the alerts so far, which usually name
            // the failed request.
            for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(50))
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited for " + what + "; alerts: " + string.Join(" | ", Page.Alerts));
        }

        // Waits for an alert that contains the text.
        protected static Task Alert(string text) => Until(() => Page.Alerts.Any(a => a.Contains(text)), "the alert \"" + text + "\"");

        protected async Task<T> UntilShown<T>() where T : Page
        {
            await Until(() => Shown is T, typeof(T).Name + " shown");
            return (T)Shown;
        }

        // Behind the licence check: the server's login answer, and MainPage built from it as LoginViewModel does.
        protected async Task<MainPage> LogIn(string userId, string password)
        {
            var answer = await Call("UserAuthneticate/json?username=" + userId + "&pass=" + password);
            // The object arrives with one extra character at each end, which the Substring drops.
            var e = JsonConvert.DeserializeObject<EmployeeBasicDetails>(answer.Substring(1, answer.Length - 2));
            // The seed's login answer must still fail the licence check that this helper steps
            // around.
            Assert.Equal("License Failed", e.LicenseExpiryFlag);
            var main = new MainPage(e.LevelID, e.EmployeeCodeID, e.EmployeeName, string.IsNullOrEmpty(e.UserGroupName) ? "IndividualUsers" : e.UserGroupName,
                "0", e.EmpAutoID, e.GradeLevel, e.EmpDesignation, e.DateFormat, e.DateofJoining, e.yearSettingID, e.FY_StartDate, e.FY_EndDate,
                e.photo, e.HasSpecialRights, e.MenuDetails, e.ismobile_ClockInrequired);
            App.MainPage = main;
            return main;
        }

        // A request to the server, as the app sends it.
        protected Task<string> Call(string query) => DataService.getDataFromService(Address, query);

        // Set-up, as the applicant's other session would: a CL (reason Wedding unless given), its id; an on-duty from 09:00 AM, its id.
        protected async Task<string> ApplyLeave(int autoId, DateTime from, DateTime to, string reason = "Wedding")
        {
            // The reason is sent as it stands, unlike ApplyOnDuty's, which is escaped.
            Assert.Contains("Alert_LeaveApplicationSaved", await Call($"LeaveApplicationAdd/json?EmployeeID={autoId}&LeaveStartDate={Mdy(from)}&LeaveEndDate={Mdy(to)}&LeaveType=Leave&LeaveTypeId=1&Reason={reason}"));
            // The id is taken from the first row, so the new leave must be listed first.
            return (string)JArray.Parse(await Call($"LeaveDetails/json?Empautoid={autoId}"))[0]["LeaveAppID"];
        }
        protected async Task<string> ApplyOnDuty(int autoId, DateTime day, string reason, string outTime = "06:00 PM")
        {
            // On-duty dates go year first, unlike Mdy.
            Assert.Contains("Success", await Call($"InsertODEntry/json?EmpAutoId={autoId}&inTime=09:00 AM&outTime={outTime}&reason={Uri.EscapeDataString(reason)}&FrmDate={day:yyyy'/'MM'/'dd}&ToDate={day:yyyy'/'MM'/'dd}"));
            return (string)JArray.Parse(await Call($"GetIndividualEmployeeOnDutyDetails/json?Empautoid={autoId}"))[0]["OndutyID"];
        }

        // Set-up: an approver's Save, as the approvals pages send it.
        protected async Task ApproveLeave(int approver, string id, string remarks) =>
            Assert.Contains("Alert_LeaveSanctionApplicationSaved", await Call($"GetbulkLeaveApprovalDetails/json?empApprovalAutoID={approver}&LeaveApplication_Id={id}&calledBy=Save&Remarks={remarks}"));
        protected async Task ApproveOnDuty(int approver, string id, string remarks) =>
            Assert.Contains("Alert_OndutyApplicationsavedSanction", await Call($"savebulkOndutyApproval/json?empAutoID={approver}&odID={id}&calledBy=Save&strRemarks={remarks}"));

        // The user's Delete on a record's view: No keeps the view shown; Yes deletes, and the app says so.
        protected async Task Delete(Page view, string deleted)
        {
            // False answers the confirmation with No.
            Page.AlertAnswer = (title, message) => false;
            Tap(WithText(view, "Delete"));
            await Alert("Are you sure to Delete ?");
            Assert.Same(view, Shown);
            Page.AlertAnswer = null;
            Tap(WithText(view, "Delete"));
            await Alert(deleted);
        }

        // The user's choice in the master menu.
        protected static void Menu(MainPage main, string entry)
        {
            var menu = Find<ListView>(main.Master, "lvmenu");
            // Single throws if the entry is missing or listed twice.
            menu.SelectedItem = menu.ItemsSource.Cast<Category>().Single(c => c.Name == entry);
        }
    }
}
