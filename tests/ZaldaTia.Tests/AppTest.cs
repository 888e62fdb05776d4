// Test helpers: each test starts the TimeCheck server replacement on 127.0.0.1 with a free port and a fresh copy of the
// seed, points the app at it through the app's own IPlatformPreferences, creates App, and acts as the user on the real
// pages through the stand-ins.
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using TCWcfServices;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaTia.Tests
{
    public abstract class AppTest : IAsyncLifetime
    {
        readonly string folder = Directory.CreateTempSubdirectory("zaldatia-test").FullName;
        WebApplication server;
        protected string Address;
        protected string Outbox => Path.Combine(folder, "outbox");
        protected App App;

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder); // the phone's preferences, per test
            var seed = Path.Combine(folder, "seed.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "seed.json"), seed);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = TimeCheckServer.Create(new[] { "--urls", "http://" + Address, "--seed", seed, "--outbox", Outbox });
            await server.StartAsync();
            DependencyService.Get<IPlatformPreferences>().saveString(Address);
            ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = true;
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", null);
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", null);
            await PopupNavigation.Instance.PopAllAsync();
            Page.ClearAlerts();
            Page.AlertAnswer = null;
            App = new App();
        }

        // The server stays up until the run ends: a page may still be loading from it when its test ends, and the
        // dashboard's loader rethrows a failed request, which would end the run.
        public Task DisposeAsync() => Task.CompletedTask;

        // The page the user sees: the top popup, else the innermost page shown.
        protected Page Shown
        {
            get
            {
                var popups = PopupNavigation.Instance.PopupStack;
                if (popups.Count > 0)
                    return popups[popups.Count - 1];
                var page = App.MainPage;
                while (true)
                {
                    if (page is MasterDetailPage masterDetail) page = masterDetail.Detail;
                    else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                    else if (page is TabbedPage tabbed) page = tabbed.CurrentPage;
                    else return page;
                }
            }
        }

        protected static IEnumerable<Element> All(Element root) =>
            root.LogicalChildren.SelectMany(child => new[] { child }.Concat(All(child)));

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
                case Button button: button.SendClicked(); break;
                case MenuItem item: item.Activate(); break;
                case Xamarin.Forms.View view: ((TapGestureRecognizer)view.GestureRecognizers.Single()).SendTapped(view); break;
            }
        }

        protected static async Task Until(Func<bool> condition, string what, int seconds = 15)
        {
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
            var answer = await DataService.getDataFromService(Address, "UserAuthneticate/json?username=" + userId + "&pass=" + password);
            var e = JsonConvert.DeserializeObject<EmployeeBasicDetails>(answer.Substring(1, answer.Length - 2));
            Assert.Equal("License Failed", e.LicenseExpiryFlag);
            var main = new MainPage(e.LevelID, e.EmployeeCodeID, e.EmployeeName, string.IsNullOrEmpty(e.UserGroupName) ? "IndividualUsers" : e.UserGroupName,
                "0", e.EmpAutoID, e.GradeLevel, e.EmpDesignation, e.DateFormat, e.DateofJoining, e.yearSettingID, e.FY_StartDate, e.FY_EndDate,
                e.photo, e.HasSpecialRights, e.MenuDetails, e.ismobile_ClockInrequired);
            App.MainPage = main;
            return main;
        }

        // The user's choice in the master menu.
        protected static void Menu(MainPage main, string entry)
        {
            var menu = Find<ListView>(main.Master, "lvmenu");
            menu.SelectedItem = menu.ItemsSource.Cast<Category>().Single(c => c.Name == entry);
        }
    }
}
