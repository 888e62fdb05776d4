// Leave: list and search, apply, view and delete, quota, on the Leave tab of Leave & Onduty.
using System.Collections.Specialized;
using System.Globalization;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.CustomControls;
using ZaldaTia.Model;
using ZaldaTia.View;

namespace ZaldaTia.Tests
{
    /// <summary>
    /// Leave tests act as Kavya (1005), whose list starts empty, or as Arun (1001). Other employees
    /// appear only through ApplyLeave and ApproveLeave set-up on the server.
    /// </summary>
    public class LeaveTests : AppTest
    {
        /// <summary>
        /// These are the session items that the two session pickers offer.
        /// </summary>
        const string First = "First half", Second = "Second half";

        // This year's working days; in its first weeks those after today (a date picker shows today: picking it changes nothing).
        static readonly DateTime[] Year = Enumerable.Range(0, 366).Select(i => new DateTime(DateTime.Today.Year, 1, 1).AddDays(i))
            .Where(d => d.Year == DateTime.Today.Year && Working(d)).ToArray();
        /// <summary>
        /// Once the 21st working day of the year is past, Days holds every working day of the year;
        /// before that, it holds only the days after today. This keeps the early-year picks from
        /// being today, which the date pickers already show.
        /// </summary>
        static readonly DateTime[] Days = Year.Where(d => Year[20] < DateTime.Today || d > DateTime.Today).ToArray();

        static string Text(Element page, string name) => Find<Label>(page, name).Text;
        /// <summary>
        /// Null and empty label texts are skipped, so a whole page reads as one sentence for
        /// comparisons.
        /// </summary>
        static string Said(Element page) => string.Join(" ", All(page).OfType<Label>().Select(l => l.Text).Where(t => t is { Length: > 0 }));
        static void Pick(Element page, string name, string item) => Find<Picker>(page, name).SelectedItem = item;
        /// <summary>
        /// Both date pickers are set in a single tuple assignment, From first.
        /// </summary>
        static void Dates(Element page, DateTime from, DateTime to) => (Find<DatePickerCtrl>(page, "dpFromDate").Date, Find<DatePickerCtrl>(page, "dpToDate").Date) = (from, to);
        static bool Shows(Element page, string name) => Find<Grid>(page, name).IsVisible;
        /// <summary>
        /// Each templated cell is read with Said, and the cells are joined with ", ", so a single
        /// row has no ", " between rows.
        /// </summary>
        static string Cells(ListView view) => string.Join(", ", view.TemplatedItems.Select(Said));
        static string Rows(Page list) => Cells(Find<ListView>(list, "lvLeaveApp"));

        async Task<LeaveApplicationListPage> OpenLeave(bool arun = false)
        {
            Menu(await (arun ? LogIn("1001", "arun123") : LogIn("1005", "kavya123")), "Leave & Onduty");
            // Waits for the list to load before returning it.
            return await Loaded();
        }

        async Task<LeaveApplicationListPage> Loaded()
        {
            var list = await UntilShown<LeaveApplicationListPage>();
            // A load has finished when either the items are bound or the alert label shows, which
            // is the case for an empty list.
            await Until(() => Find<ListView>(list, "lvLeaveApp").ItemsSource != null || Find<Label>(list, "lblAlert").IsVisible, "the list");
            return list;
        }

        Task<LeaveApplicationAdd> OpenAdd(Page list)
        {
            Tap(WithText(list, "Add"));
            return UntilShown<LeaveApplicationAdd>();
        }

        // After Reset, the user fills the form; the server counts (or refuses) the days.
        static async Task Fill(LeaveApplicationAdd add, DateTime from, DateTime to, string type = "CL", string fromSession = First, string toSession = Second, string category = "Leave")
        {
            // Reset comes first so that each Fill starts from an empty form. The type picker
            // emptying is the sign that Reset has taken effect.
            Tap(Find<Button>(add, "btnRest"));
            var types = Find<Picker>(add, "ddlLeaveType");
            await Until(() => types.Items.Count == 0, "Reset");
            // Dates are set before the category is picked.
            Dates(add, from, to);
            int rebound = 0; // the sessions are bound anew once the available days are in
            ((INotifyCollectionChanged)Find<Picker>(add, "ddlfrmsession").Items).CollectionChanged += (s, e) => rebound++;
            Pick(add, "ddlleavegroup", category);
            // Waits until the chosen category has loaded the wanted type.
            await Until(() => types.Items.Contains(type), "the types");
            types.SelectedItem = type;
            // For Comp Off, the test waits for the sessions to be rebound instead of for the
            // available label to have text.
            await Until(() => category == "Comp Off" ? rebound > 0 : Text(add, "lblAvailableLeavesvalue") is { Length: > 0 }, "available");
            // The sessions are picked only after that rebinding, so the rebinding cannot wipe the
            // picks.
            Pick(add, "ddlfrmsession", fromSession);
            Pick(add, "ddlTosession", toSession);
            // A reason is entered so that Save gets past the reason check.
            Find<Editor>(add, "txtReason").Text = "Trip";
        }

        static async Task<string> Counted(LeaveApplicationAdd add)
        {
            // The count comes from the server, so the test waits until the label has text.
            await Until(() => Text(add, "lblNoDaysvalue") is { Length: > 0 }, "the days");
            return Text(add, "lblNoDaysvalue");
        }

        static async Task Save(LeaveApplicationAdd add, string alert)
        {
            // Alerts are cleared first so that Alert is matched by the message from this save.
            Page.ClearAlerts();
            Tap(Find<Button>(add, "btnSave"));
            await Alert(alert);
        }

        [Fact]
        public async Task The_list_shows_my_applications_search_narrows_them_and_refresh_reloads()
        {
            var list = await OpenLeave();
            // Kavya has no applications when the list first opens.
            Assert.Equal("No records found", Text(list, "lblAlert"));
            await ApplyLeave(105, Days[0], Days[1]);
            await ApplyLeave(105, Days[5], Days[5]);
            await ApplyLeave(101, Days[2], Days[2]);
            // Applications made on the server after the list was opened appear only after a
            // refresh. Employee 101's application never appears in Kavya's list.
            Find<ListView>(list, "lvLeaveApp").BeginRefresh();
            string row5 = $"CL / Leave Pending {Mdy(Days[5])} - {Mdy(Days[5])} 1.0 day(s)";
            await Until(() => Rows(list) == $"{row5}, CL / Leave Pending {Mdy(Days[0])} - {Mdy(Days[1])} 2.0 day(s)", "refresh");

            var search = Find<Button>(list, "btnSearch");
            // Searching with no dates set is refused.
            Tap(search); // no dates
            await Alert("Select from & to date");
            Dates(list, Days[3], Days[2]);
            Tap(search);
            await Alert("From date should be less than to date");
            // The range Days[3] to Days[6] covers only the Days[5] application; the two-day one
            // lies before it.
            Dates(list, Days[3], Days[6]);
            Tap(search);
            await Until(() => Rows(list) == row5, "the search");
            // The range Days[2] to Days[4] covers none of Kavya's applications, so the alert label
            // shows.
            Dates(list, Days[2], Days[4]);
            Tap(search);
            await Until(() => Find<Label>(list, "lblAlert").IsVisible, "no records");
            // Clear followed by a refresh brings back both rows.
            Tap(WithText(list, "Clear"));
            Find<ListView>(list, "lvLeaveApp").BeginRefresh();
            await Until(() => Rows(list) == $"{row5}, CL / Leave Pending {Mdy(Days[0])} - {Mdy(Days[1])} 2.0 day(s)", "all rows after Clear");
        }

        [Fact]
        public async Task Apply_counts_the_days_saves_and_the_list_shows_it_pending()
        {
            var add = await OpenAdd(await OpenLeave());
            await Fill(add, Days[3], Days[4]);
            // The Leave category offers exactly these three types, in this order.
            Assert.Equal(new[] { "CL", "SL", "EL" }, Find<Picker>(add, "ddlLeaveType").Items);
            // Twelve CL days are available, and two consecutive working days with full sessions
            // count as 2.
            Assert.Equal(new[] { "12", "2" }, new[] { Text(add, "lblAvailableLeavesvalue"), await Counted(add) });
            // A reason containing & checks that the text comes back unchanged after saving and
            // reloading.
            Find<Editor>(add, "txtReason").Text = "R&D review";
            await Save(add, "Leave application saved successfully");
            var list = await Loaded();
            Assert.Equal($"CL / Leave Pending {Mdy(Days[3])} - {Mdy(Days[4])} 2.0 day(s)", Rows(list));
            // The reason is not among a row's labels, so it is read from the bound items.
            Assert.Equal("R&D review", Find<ListView>(list, "lvLeaveApp").ItemsSource.Cast<LeaveItems>().Single().Reason);
        }

        [Fact]
        public async Task View_shows_the_approvers_trail_and_delete_removes_a_pending_one()
        {
            // As set-up, Arun has one application approved by two approvers and one that is still
            // pending.
            var approved = await ApplyLeave(101, Days[0], Days[1]);
            await ApplyLeave(101, Days[7], Days[7]);
            await ApproveLeave(102, approved, "Ok from me");
            await ApproveLeave(103, approved, "Approved");
            var list = await OpenLeave(true);
            // Opens the only row with the given status and waits for its details to be filled.
            async Task<LeaveApplicationView> Open(string status)
            {
                // Closing the view returns to the list, so each open waits until the list is shown
                // again.
                await Until(() => Shown == list, "the list");
                var rows = Find<ListView>(list, "lvLeaveApp");
                rows.SelectedItem = rows.ItemsSource.Cast<LeaveItems>().Single(l => l.Status == status);
                var view = await UntilShown<LeaveApplicationView>();
                await Until(() => Text(view, "lblReasonValue") != null, "the details");
                return view;
            }
            var (view, today) = (await Open("Approved"), Mdy(DateTime.Today));
            // The page reads as type, duration with the day count, sessions, the reason "Wedding"
            // set by ApplyLeave, and then each approver's name, today's date and comment in order.
            Assert.Equal($"Leave Type : CL / Leave Duration : {Mdy(Days[0])} To {Mdy(Days[1])} (2.0 Days ) Session : {First} - {Second} Reason : Wedding Comments Meera Nair {today} Ok from me Rajesh Iyer {today} Approved", Said(view));
            // An approved application shows both comment sections and no delete control.
            Assert.True(Shows(view, "SLsaComments") && Shows(view, "SLfwComments") && !Shows(view, "grdDelete"));
            Tap(Find<Image>(view, "CloseImage"));

            view = await Open("Pending");
            Assert.True(Shows(view, "grdDelete"));
            await Delete(view, "Leave application deleted successfully");
            // After a delete, a new list page is shown, so the test waits for one that is not the
            // old list.
            await Until(() => Shown is LeaveApplicationListPage l && l != list, "the Leave tab");
            // A single row (no ", " in the text) and it is Approved, so only the pending
            // application was removed.
            Assert.Matches("^[^,]+Approved[^,]+$", Rows(await Loaded()));
            // Home, reached from the rebuilt tab, leads to a dashboard that still shows the Clock
            // In block.
            Tap(WithText(Shown, "Home")); // the rebuilt tab keeps Arun's mobile clock-in
            Assert.True(((StackLayout)WithText(await UntilShown<LandingPage>(), "Clock In").Parent.Parent).IsVisible);
        }

        [Fact]
        public async Task Quota_shows_what_remains_of_each_type_and_an_application_reduces_it()
        {
            // Opens the quota from the add form and reads its three lists as text once lvNormal is
            // bound.
            async Task<string[]> Quota(LeaveApplicationAdd add)
            {
                Tap(WithText(add, "Quota"));
                var quota = await UntilShown<LeaveQuota>();
                await Until(() => Find<ListView>(quota, "lvNormal").ItemsSource != null, "the quota");
                return new[] { "lvNormal", "lvLop", "lvOthers" }.Select(v => Cells(Find<ListView>(quota, v))).ToArray();
            }
            var add = await OpenAdd(await OpenLeave());
            // These are Kavya's starting quotas before any application.
            Assert.Equal(new[] { "CL 12, SL 6, EL 15", "LOP 30", "RH 2, Comp Off 0" }, await Quota(add));
            Tap(Find<Image>(Shown, "CloseImage"));
            await UntilShown<LeaveApplicationAdd>();

            // Three working days from a second half to a second half count as 3 minus the first
            // day's first half, which is 2.5.
            await Fill(add, Days[3], Days[5], "EL", Second, Second);
            Assert.Equal("2.5", await Counted(add));
            await Save(add, "Leave application saved successfully");
            add = await OpenAdd(await Loaded());
            await Fill(add, Days[8], Days[8], "EL");
            // EL available drops from 15 to 12.5 while the application is still pending.
            Assert.Equal("12.5", Text(add, "lblAvailableLeavesvalue"));
            Assert.Equal("CL 12, SL 6, EL 12.5", (await Quota(add))[0]);
        }

        [Fact]
        public async Task Days_are_counted_with_sessions_offs_and_holidays()
        {
            var add = await OpenAdd(await OpenLeave());
            // The first Friday whose following Monday is a working day.
            var friday = Days.First(d => d.DayOfWeek == DayOfWeek.Friday && Working(d.AddDays(3)));
            await Fill(add, friday, friday.AddDays(3), "CL", Second, Second);
            // Friday to Monday is four days. Taking away Friday's first half (0.5) and the two
            // deducted off days gives 1.5.
            Assert.Equal("1.5", await Counted(add));
            await Alert("You have selected intervening weekly off / global holiday 2 day(s) deducted");
            Pick(add, "ddlTosession", First);
            // Ending on Monday's first half gives Friday's second half plus Monday's first half,
            // which is 1.
            await Until(() => Text(add, "lblNoDaysvalue") == "1", "recount");

            // Starting on the second half and ending on the first half of the same day is refused.
            await Fill(add, Days[3], Days[3], "SL", Second, First);
            await Alert("Select valid from session and to session");
            // This starts on the Saturday after that Friday.
            await Fill(add, friday.AddDays(1), friday.AddDays(3));
            await Alert("You are selecting weekly off in from date");
            // The range begins on 2 January, and the chosen holiday is the first one preceded by a
            // working day, so the from date is valid and only the to date falls on the holiday.
            var holiday = Enumerable.Range(1, 360).Select(i => new DateTime(DateTime.Today.Year, 1, 1).AddDays(i))
                .First(d => Holiday(d) && Working(d.AddDays(-1)));
            await Fill(add, holiday.AddDays(-1), holiday);
            await Alert("You are selecting holiday");
            Assert.DoesNotContain(Page.Alerts, a => a.Contains("not defined")); // nor when the app clears its category
        }

        [Fact]
        public async Task The_app_refuses_missing_fields_bad_dates_no_days_no_quota_and_past_days()
        {
            var add = await OpenAdd(await OpenLeave());
            // The checks run one at a time, each save showing the first rule the form still
            // breaks.
            Dates(add, Days[4], Days[3]);
            await Save(add, "From date should be less than to date");
            Dates(add, Days[4], Days[4]);
            await Save(add, "Select leave category");
            Pick(add, "ddlleavegroup", "Leave");
            await Until(() => Find<Picker>(add, "ddlLeaveType").Items.Count > 0, "the types");
            await Save(add, "Select leave type");
            Pick(add, "ddlLeaveType", "CL");
            // Picking CL loads its available days, 12, before the count is made.
            await Until(() => Text(add, "lblAvailableLeavesvalue") == "12", "available");
            Pick(add, "ddlfrmsession", First);
            Pick(add, "ddlTosession", Second);
            await Counted(add);
            await Save(add, "Fill reason");
            Find<Editor>(add, "txtReason").Text = "Trip";

            Tap(Find<Button>(add, "btnRest"));
            // Reset empties the available days, the day count and the reason.
            Assert.Equal("", Text(add, "lblAvailableLeavesvalue") + Text(add, "lblNoDaysvalue") + Find<Editor>(add, "txtReason").Text);
            // Reset also clears the dates, so the dates are the first check to fail.
            await Save(add, "Select from & to date");

            // Before the date of joining the server counts no days; Comp Off has none available.
            await Fill(add, new DateTime(2024, 2, 1), new DateTime(2024, 2, 1));
            // The server's refusal comes as soon as the form is filled, and Save then refuses the
            // empty count.
            await Alert("Leave should not be applied before date of joining");
            await Save(add, "Number of days applied should not be empty");
            // Comp Off's only type is "Others", and it has 0 days available.
            await Fill(add, Days[3], Days[3], "Others", category: "Comp Off");
            Assert.Equal("0", Text(add, "lblAvailableLeavesvalue"));
            await Counted(add);
            await Save(add, "Remaining number of days should not be Zero. verify your quota");
            // Comp Off picked after another category offers its one type alone.
            var types = Find<Picker>(add, "ddlLeaveType");
            Pick(add, "ddlleavegroup", "Leave");
            await Until(() => types.Items.Contains("CL"), "the types");
            Pick(add, "ddlleavegroup", "Comp Off");
            await Until(() => types.Items.Contains("Others"), "the Comp Off type");
            // Switching from Leave to Comp Off replaces the list of types and selects its one
            // type.
            Assert.Equal(new[] { "Others" }, types.Items);
            Assert.Equal("Others", types.SelectedItem);

            // Staff without special rights may not enter past days (if a working day of this year is past).
            if (!Year.Any(d => d < DateTime.Today)) return;
            // Arun is the employee refused here.
            add = await OpenAdd(await OpenLeave(true));
            // The latest working day of this year that is already past.
            var past = Year.Last(d => d < DateTime.Today);
            await Fill(add, past, past);
            await Counted(add);
            await Save(add, "Entry for past day(s) is not allowed");

            // Nor a coming day after the twelfth on a day-first device (if one is left this year).
            if (!Year.Any(d => d > DateTime.Today && d.Day > 12)) return;
            // en-GB writes the day first, so a date such as the 13th cannot be read month-first.
            // The save must still succeed.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            var coming = Year.First(d => d > DateTime.Today && d.Day > 12);
            await Fill(add, coming, coming);
            await Counted(add);
            await Save(add, "Leave application saved successfully");
        }

        [Fact]
        public async Task The_server_refuses_more_than_available_overlaps_and_other_years()
        {
            // Kavya already has Days[10] applied for.
            await ApplyLeave(105, Days[10], Days[10]);
            var add = await OpenAdd(await OpenLeave());
            // Seven working days with full sessions count as 7, which is more than SL's 6.
            await Fill(add, Days[0], Days[6], "SL");
            Assert.Equal("7", await Counted(add));
            await Save(add, "SL Leave exceeds the remaining number of leaves");
            // This range starts on Days[10], so it overlaps the existing application.
            await Fill(add, Days[10], Days[11], "EL", Second, Second);
            await Counted(add);
            await Save(add, "Leave has already applied for these dates");
            // The first working day of next year, taken from 1 to 10 January.
            var next = Enumerable.Range(1, 10).Select(i => new DateTime(DateTime.Today.Year + 1, 1, i)).First(Working);
            await Fill(add, next, next);
            await Alert("Leave date does not fall on the selected year");

            // A server that cannot be reached when the category is picked: the app says so.
            DependencyService.Get<IPlatformPreferences>().saveString("127.0.0.1:1");
            // The category pick calls the server, and the alert shows the exception's type name.
            Pick(add, "ddlleavegroup", "LOP");
            await Alert("HttpRequestException");
        }
    }
}
