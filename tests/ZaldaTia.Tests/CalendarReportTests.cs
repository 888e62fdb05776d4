// My calendar, a date's details, reports, for Kavya Rao (1005): the seed's punches, weekly offs and
// holidays, and an approved leave (CL) and on-duty made through the server's own operations.
using Xamarin.Forms;
using XamForms.Controls;
using Xunit;
using ZaldaTia.View;

namespace ZaldaTia.Tests
{
    public class CalendarReportTests : AppTest
    {
        /// <summary>
        /// All expectations in the class use this one value.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;
        // The month with the leave and the on-duty: the previous one, or January when that is in another year.
        static readonly DateTime Month = Today.Month > 1 ? new DateTime(Today.Year, Today.Month, 1).AddMonths(-1) : new DateTime(Today.Year, 1, 1);
        /// <summary>
        /// MinValue means none was made, so Expected then never shows CL or OD.
        /// </summary>
        DateTime leave = DateTime.MinValue, onDuty = DateTime.MinValue;

        /// <summary>
        /// Punch offsets in the seed count from today, and only working days can show P.
        /// </summary>
        static bool Punched(DateTime d) => Working(d) &&
            Seed["punches"].Where(p => (string)p["employee"] == "1005").SelectMany(p => p["dayOffsets"]).Any(o => Today.AddDays((int)o) == d);
        /// <summary>
        /// Ends at today at the latest. It is empty when from is after today, so a future month has
        /// no days, no marks and zero totals.
        /// </summary>
        static IEnumerable<DateTime> Range(DateTime from, DateTime to) =>
            Enumerable.Range(0, Math.Max(0, (int)((to > Today ? Today : to) - from).TotalDays + 1)).Select(i => from.AddDays(i));
        static IEnumerable<DateTime> MonthOf(DateTime first) => Range(first, first.AddMonths(1).AddDays(-1));

        // A day as the server gives it: status, in, out, hours worked (late and early are 0 for all of these).
        string[] Expected(DateTime d) =>
            d == leave ? new[] { "CL", "--:--", "--:--", "" }
            : d == onDuty ? new[] { "OD", "09:00 AM", "06:00 PM", "09:00" }
            : Holiday(d) ? new[] { "H", "--:--", "--:--", "" }
            : WeeklyOff(d) ? new[] { "W", "--:--", "--:--", "" }
            : Punched(d) ? new[] { "P", "08:55 AM", "06:10 PM", "09:15" }
            : new[] { "A", "--:--", "--:--", "" };

        /// <summary>
        /// Formatted as the app shows totals, for example 3 as "3.0".
        /// </summary>
        static string Count(IEnumerable<string[]> days, params string[] statuses) => days.Count(d => statuses.Contains(d[0])).ToString("0.0");

        // Set-up: a day's CL leave and a day's on-duty for 1005 in Month, each approved in one step by 1002, as the
        // leave, on-duty and approval pages send them. The two latest working days there without a punch (in the first
        // days of January the active year has none yet: then there is nothing to make).
        async Task LeaveAndOnDuty()
        {
            // Latest first: the leave takes the latest free day, and the on-duty takes the one
            // before it.
            var free = MonthOf(Month).Where(d => Working(d) && !Punched(d)).OrderByDescending(d => d).ToArray();
            if (free.Length < 2) return;
            (leave, onDuty) = (free[0], free[1]);
            await ApproveLeave(102, await ApplyLeave(105, leave, leave), "ok");
            await ApproveOnDuty(102, await ApplyOnDuty(105, onDuty, "Audit"), "ok");
        }

        async Task<(MyCaledar, Calendar)> OpenCalendar()
        {
            Menu(await LogIn("1005", "kavya123"), "My Calendar");
            var page = await UntilShown<MyCaledar>();
            return (page, All(page).OfType<Calendar>().Single());
        }

        // Waits for the month's marks and totals (present, absent, leave, holiday, weekly off, working days), then checks the marks.
        async Task Shows(MyCaledar page, Calendar calendar, DateTime first)
        {
            var days = MonthOf(first).ToDictionary(d => d, Expected);
            // Working days count P, OD, A and CL, but not H or W.
            var totals = new[] { Count(days.Values, "P", "OD"), Count(days.Values, "A"), Count(days.Values, "CL"), Count(days.Values, "H"), Count(days.Values, "W"), Count(days.Values, "P", "OD", "A", "CL") };
            var labels = new[] { "Pvalue", "Avalue", "Lvalue", "Hvalue", "Offvalue", "lblTotWorkDaysvalue" }.Select(n => Find<Label>(page, n)).ToArray();
            // SpecialDates is null until the month loads.
            await Until(() => calendar.SpecialDates != null && labels.Select(l => l.Text).SequenceEqual(totals), "the totals of " + first.ToString("MMMM"));
            // A mark is the status alone, or status and hours, for example "P - 09:15".
            Assert.Equal(days.Select(d => (d.Key, d.Value[3] == "" ? d.Value[0] : d.Value[0] + " - " + d.Value[3])),
                calendar.SpecialDates.Select(s => (s.Date, s.BackgroundPattern.Pattern.Last().Text)));
        }

        [Fact]
        public async Task My_calendar_marks_each_day_with_its_status_and_totals_and_the_arrows_load_the_other_months()
        {
            await LeaveAndOnDuty();
            var (page, calendar) = await OpenCalendar();
            var first = new DateTime(Today.Year, Today.Month, 1);
            await Shows(page, calendar, first);
            calendar.SendLeftArrowClicked();
            await Shows(page, calendar, first.AddMonths(-1));
            calendar.SendRightArrowClicked();
            await Shows(page, calendar, first);
            calendar.SendRightArrowClicked();
            await Shows(page, calendar, first.AddMonths(1));
            // Next month lies wholly after today, so it has no marks.
            Assert.Empty(calendar.SpecialDates);
        }

        [Fact]
        public async Task A_clicked_date_opens_its_details()
        {
            var (page, calendar) = await OpenCalendar();
            calendar.SendDateClicked(Today.AddDays(-3));
            var popup = await UntilShown<MyCalendarPopup>();
            // This popup writes the day first, unlike Mdy.
            Assert.Equal(Today.AddDays(-3).ToString("dd'/'MM'/'yyyy"), Find<Label>(popup, "lblLeaveType").Text);
        }

        async Task<Reports> OpenReports()
        {
            Menu(await LogIn("1005", "kavya123"), "Reports");
            var page = await UntilShown<Reports>();
            // The rows and the totals load separately, so the wait is for both.
            await Until(() => Find<ListView>(page, "lvreports").ItemsSource != null && Find<Label>(page, "Pvalue").Text != null, "the report");
            return page;
        }

        // The rows as shown: date, status, in, out, hours worked, late and early minutes.
        static List<string> Rows(Reports page) => Find<ListView>(page, "lvreports").TemplatedItems
            .Select(c => All(c).OfType<Label>().Select(l => l.Text).ToArray())
            .Select(l => string.Join(" | ", Mdy(DateTime.Parse(l[0])), l[1], l[3], l[5], l[7], l[9], l[11])).ToList();

        // Waits for the totals (present, leave, off and holiday, absent) of from..to, then checks the rows.
        async Task Shows(Reports page, DateTime from, DateTime to)
        {
            var days = Range(from, to).ToDictionary(d => d, Expected);
            // Here weekly offs and holidays share one total.
            var totals = new[] { Count(days.Values, "P", "OD"), Count(days.Values, "CL"), Count(days.Values, "W", "H"), Count(days.Values, "A") };
            var labels = new[] { "Pvalue", "Lvalue", "Ovalue", "Avalue" }.Select(n => Find<Label>(page, n)).ToArray();
            await Until(() => labels.Select(l => l.Text).SequenceEqual(totals), "the totals of " + Mdy(from) + " - " + Mdy(to));
            Assert.Equal(days.Select(d => string.Join(" | ", new[] { Mdy(d.Key) }.Concat(d.Value)) + " | 0 | 0"), Rows(page));
        }

        [Fact]
        public async Task Reports_show_the_month_so_far_and_search_loads_another_range()
        {
            await LeaveAndOnDuty();
            var page = await OpenReports();
            // The first of the month; on the 1st the app's default is the first of the previous month.
            var from = Today.AddDays(-Today.AddDays(-1).Day);
            Assert.Equal(from, Find<DatePicker>(page, "dpFromDate").Date);
            Assert.Equal(Today, Find<DatePicker>(page, "dpToDate").Date);
            await Shows(page, from, Today);

            var list = Find<ListView>(page, "lvreports");
            // Kept so the wait below stops only when the list is given new rows.
            var old = list.ItemsSource;
            Find<DatePicker>(page, "dpFromDate").Date = Month;
            Find<DatePicker>(page, "dpToDate").Date = Month.AddMonths(1).AddDays(-1);
            Tap(Find<Button>(page, "btnSearch"));
            await Until(() => list.ItemsSource != old, "the rows reloaded");
            await Shows(page, Month, Month.AddMonths(1).AddDays(-1));
        }

        [Fact]
        public async Task Search_refuses_a_bad_range_says_when_none_are_found_and_a_pull_reloads_the_rows()
        {
            var page = await OpenReports();
            var (from, to, list) = (Find<DatePicker>(page, "dpFromDate"), Find<DatePicker>(page, "dpToDate"), Find<ListView>(page, "lvreports"));
            var rows = Rows(page);
            (from.Date, to.Date) = (Today, Today.AddDays(-1));
            Tap(Find<Button>(page, "btnSearch"));
            await Alert("From date should be less than to date");
            Assert.Equal(rows, Rows(page));

            (to.Date, from.Date) = (Today.AddDays(2), Today.AddDays(1));
            Tap(Find<Button>(page, "btnSearch"));
            // A future range has no records: the list is hidden, the totals are zero and the label
            // says so.
            await Until(() => !list.IsVisible && Find<Label>(page, "Pvalue").Text == "0.0", "no records");
            Assert.Equal("No records found", Find<Label>(page, "lblAlert").Text);
            Assert.True(Find<Label>(page, "lblAlert").IsVisible);

            // Today's punches, late in and early out, as the dashboard's clock sends them.
            foreach (var (type, time) in new[] { ("Clock In", "10:15:00 AM"), ("Clock Out", "04:30:00 PM") })
                Assert.Contains("\"1\"", await Call($"MobileClockInAndOutWithLoc/json?EmployeeId=1005&punchDate={Today:yyyy'/'MM'/'dd}&punchTime={time}&punchType={type}&UserId=105&YearSettings_Id=1&latitude=12.9&longitude=77.5&address=Office"));
            (from.Date, to.Date) = (Today, Today);
            // The same refresh a pull starts. It reloads with the pickers' current dates.
            list.BeginRefresh();
            await Until(() => list.IsVisible, "the rows again");
            // 10:15 AM to 04:30 PM is 06:15 worked. The 75 minutes late and 90 early match a 09:00
            // AM to 06:00 PM day.
            Assert.Equal(Mdy(Today) + " | P | 10:15 AM | 04:30 PM | 06:15 | 75 | 90", Assert.Single(Rows(page)));
            // The refresh indicator must end once the rows load.
            Assert.False(list.IsRefreshing);
        }
    }
}
