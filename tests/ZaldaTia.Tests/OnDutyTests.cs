// On-duty: list and search, apply, view and delete, on the Onduty tab of Leave & Onduty.
using Xamarin.Forms;
using Xunit;
using ZaldaTia.CustomControls;
using ZaldaTia.View;

namespace ZaldaTia.Tests
{
    public class OnDutyTests : AppTest
    {
        /// <summary>
        /// Filled once for the class. The tests sort or compare these days and take nothing about
        /// their order for granted.
        /// </summary>
        static readonly DateTime[] Days = WorkingDays();

        // The user opens Leave & Onduty from the menu and taps the Onduty tab.
        async Task<OndutyListPage> OpenOnduty(string userId, string password)
        {
            var main = await LogIn(userId, password);
            Menu(main, "Leave & Onduty");
            // Leave & Onduty shows a tabbed detail page. Children[1] is the Onduty tab, and making
            // it current shows its list page.
            var tabs = (Leave_OnDutyTab)main.Detail;
            tabs.CurrentPage = tabs.Children[1];
            var list = await UntilShown<OndutyListPage>();
            // The list is ready when rows are bound or the empty-state label shows. Waiting on
            // either covers a user with no entries.
            await Until(() => Find<ListView>(list, "lvOD").ItemsSource != null || Find<Label>(list, "lblAlert").IsVisible, "the on-duty list");
            return list;
        }

        // The rows as shown: each row's labels.
        static List<string> Rows(OndutyListPage list) =>
            Find<ListView>(list, "lvOD").TemplatedItems.Select(c => string.Join(" | ", All(c).OfType<Label>().Select(l => l.Text))).ToList();

        // Waits for the list to be loaded again after an action.
        static async Task Reloaded(OndutyListPage list, Action action)
        {
            var view = Find<ListView>(list, "lvOD");
            // The old ItemsSource is kept so the wait can see a different collection bound. This
            // relies on each reload assigning a new object; reusing the same one would never end
            // the wait.
            var old = view.ItemsSource;
            action();
            await Until(() => view.ItemsSource != old, "the list reloaded");
        }

        [Fact]
        public async Task The_list_shows_my_entries_and_search_narrows_them_and_reset_shows_all()
        {
            // Three days sorted ascending, so d[0] is the earliest. Entries are applied in that
            // order with reasons "Client visit 0" to "Client visit 2".
            var d = Days.Take(3).OrderBy(x => x).ToArray();
            foreach (var (day, i) in d.Select((x, i) => (x, i)))
                await ApplyOnDuty(105, day, "Client visit " + i);
            // An entry under another employee, which must not appear in this user's list.
            await ApplyOnDuty(101, d[0], "Not mine");
            var list = await OpenOnduty("1005", "kavya123");
            var rows = Rows(list);
            Assert.Equal(3, rows.Count);
            // Rows come newest date first, so rows[0] is the entry on d[2]. A row's labels are
            // joined with " | ", and the date range keeps two spaces after its hyphen as the page
            // formats it.
            Assert.Equal(Mdy(d[2]) + " -  " + Mdy(d[2]) + " | Pending | 09:00 AM -  06:00 PM | Client visit 2", rows[0]);

            await Reloaded(list, () =>
            {
                Find<DatePickerCtrl>(list, "dpFromDate").Date = d[0];
                Find<DatePickerCtrl>(list, "dpToDate").Date = d[1];
                Tap(Find<Button>(list, "btnSearch"));
            });
            // Searching d[0] to d[1] keeps the two earliest entries, newest first. Field 3 of each
            // row is the reason.
            Assert.Equal(new[] { "Client visit 1", "Client visit 0" }, Rows(list).Select(r => r.Split(" | ")[3]));

            await Reloaded(list, () => Tap(WithText(list, "Reset")));
            Assert.Equal(3, Rows(list).Count);
            await Reloaded(list, () => Find<ListView>(list, "lvOD").BeginRefresh()); // a pull after Reset shows all too
            Assert.Equal(3, Rows(list).Count);
        }

        [Fact]
        public async Task The_list_refreshes_on_a_pull_and_says_so_when_empty_or_the_range_is_bad()
        {
            var list = await OpenOnduty("1005", "kavya123");
            // With no entries, the label says so and the list itself is hidden.
            Assert.Equal("No records found", Find<Label>(list, "lblAlert").Text);
            Assert.True(Find<Label>(list, "lblAlert").IsVisible);
            Assert.False(Find<ListView>(list, "lvOD").IsVisible);

            var day = Days[0];
            await ApplyOnDuty(105, day, "Audit");
            // The entry is added behind the page, so only a pull shows it.
            await Reloaded(list, () => Find<ListView>(list, "lvOD").BeginRefresh());
            Assert.Equal(Mdy(day) + " -  " + Mdy(day) + " | Pending | 09:00 AM -  06:00 PM | Audit", Assert.Single(Rows(list)));
            Assert.False(Find<Label>(list, "lblAlert").IsVisible);

            // lo and hi are the earlier and later of Days[1] and Days[2], whatever order
            // WorkingDays gave them.
            var (lo, hi) = (Days[1] < Days[2] ? Days[1] : Days[2], Days[1] < Days[2] ? Days[2] : Days[1]);
            var (from, to) = (Find<DatePickerCtrl>(list, "dpFromDate"), Find<DatePickerCtrl>(list, "dpToDate"));
            // Search with neither date picked is refused.
            Tap(Find<Button>(list, "btnSearch"));
            await Alert("Alert: Select from & to date");
            Page.ClearAlerts();
            from.Date = hi;
            // A pull with only the from date set is refused the same way, so refresh applies the
            // same range check as Search.
            Find<ListView>(list, "lvOD").BeginRefresh();
            await Alert("Alert: Select from & to date");
            to.Date = lo;
            Tap(Find<Button>(list, "btnSearch"));
            // From hi to lo is refused on Search, and on a pull after clearing alerts.
            await Alert("From date should be less than to date");
            Page.ClearAlerts();
            Find<ListView>(list, "lvOD").BeginRefresh();
            await Alert("From date should be less than to date");
            // The refused searches leave the earlier single row in place.
            Assert.Single(Rows(list));

            from.Date = lo;
            // The valid range lo to hi leaves out Days[0], so the search returns no rows and the
            // empty-state label shows again.
            await Reloaded(list, () => Tap(Find<Button>(list, "btnSearch")));
            Assert.Empty(Rows(list));
            Assert.True(Find<Label>(list, "lblAlert").IsVisible);
        }

        // The user taps Add and fills in the on-duty form.
        async Task<OndutyAdd> Fill(OndutyListPage list, DateTime? from, DateTime? to, TimeSpan fromTime, TimeSpan toTime, string reason)
        {
            Tap(WithText(list, "Add"));
            var add = await UntilShown<OndutyAdd>();
            // A null date leaves that picker untouched, which is how the missing-date check is
            // reached.
            if (from != null) Find<DatePickerCtrl>(add, "dpFromdate").Date = from.Value;
            if (to != null) Find<DatePickerCtrl>(add, "dpToDate").Date = to.Value;
            Find<TimePicker>(add, "tpfrmTime").Time = fromTime;
            Find<TimePicker>(add, "tptoTime").Time = toTime;
            Find<MyEditor>(add, "txtReason").Text = reason;
            return add;
        }

        [Fact]
        public async Task Apply_saves_the_entry_and_the_list_shows_it_pending()
        {
            var list = await OpenOnduty("1005", "kavya123");
            var day = Days[0];
            var add = await Fill(list, day, day, new TimeSpan(10, 0, 0), new TimeSpan(13, 30, 0), "Client & vendor meeting");
            Tap(Find<Button>(add, "btnSave"));

            await Alert("OnDuty entry saved successfully");
            // Saving rebuilds the tab as a new list page, so the wait compares against the old
            // instance, not just the type.
            await Until(() => Shown is OndutyListPage && Shown != list, "the Onduty tab again");
            var shown = (OndutyListPage)Shown;
            // Rows are bound after the page appears, so the count is awaited before the row is
            // read.
            await Until(() => Rows(shown).Count == 1, "the new row");
            Assert.Equal(Mdy(day) + " -  " + Mdy(day) + " | Pending | 10:00 AM -  01:30 PM | Client & vendor meeting", Rows(shown)[0]);
        }

        [Fact]
        public async Task Apply_refuses_missing_dates_a_wrong_order_no_reason_and_an_overlap()
        {
            var day = Days[0];
            // An earlier entry on the same day, which the final save below is expected to overlap.
            await ApplyOnDuty(105, day, "Earlier entry", "12:00 PM");
            var list = await OpenOnduty("1005", "kavya123");
            var add = await Fill(list, null, null, new TimeSpan(9, 0, 0), new TimeSpan(17, 0, 0), "Training");
            var save = Find<Button>(add, "btnSave");
            Tap(save);
            await Alert("Select from & to date");

            // Max as from and Min as to puts from after to, whatever order Days has.
            Find<DatePickerCtrl>(add, "dpFromdate").Date = Days.Max();
            Find<DatePickerCtrl>(add, "dpToDate").Date = Days.Min();
            Tap(save);
            await Alert("To date should be greater than or equal to from date");

            Find<DatePickerCtrl>(add, "dpFromdate").Date = day;
            Find<DatePickerCtrl>(add, "dpToDate").Date = day;
            // On the same day, an 18:00 start after the 17:00 end fails the combined date-and-time
            // check.
            Find<TimePicker>(add, "tpfrmTime").Time = new TimeSpan(18, 0, 0);
            Tap(save);
            await Alert("To date and time should be greater than or equal to from date and time");

            // 11:00 to 17:00 passes the time check, leaving the empty reason as the only failing
            // check.
            Find<TimePicker>(add, "tpfrmTime").Time = new TimeSpan(11, 0, 0);
            Find<MyEditor>(add, "txtReason").Text = "";
            Tap(save);
            await Alert("Enter reason");

            Find<MyEditor>(add, "txtReason").Text = "Training";
            Tap(save);
            // With every field valid, only the overlap with the earlier entry is refused. The form
            // stays open with Save usable, and nothing is saved.
            await Alert("Manual OD entry is already added for this duration");
            Assert.Same(add, Shown);
            Assert.True(save.IsEnabled);
            Assert.DoesNotContain(Page.Alerts, a => a.Contains("saved successfully"));
        }

        [Fact]
        public async Task Staff_without_special_rights_cannot_apply_for_a_past_date()
        {
            var list = await OpenOnduty("1001", "arun123");
            // Yesterday as both dates is refused for this account, before any save.
            var add = await Fill(list, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1), new TimeSpan(9, 0, 0), new TimeSpan(17, 0, 0), "Site visit");
            Tap(Find<Button>(add, "btnSave"));
            await Alert("OnDuty entry is not allowed for past date");
            Assert.Same(add, Shown);
        }

        // The user taps the row with the reason.
        async Task<OndutyView> Open(OndutyListPage list, string reason)
        {
            var lv = Find<ListView>(list, "lvOD");
            // Setting SelectedItem opens the entry's view. Single() requires the reason to be
            // unique in the bound list.
            lv.SelectedItem = lv.ItemsSource.Cast<OnDutyItems>().Single(o => o.OndutyReason == reason);
            var view = await UntilShown<OndutyView>();
            // The details load after the view appears, so the reason label is awaited.
            await Until(() => Find<Label>(view, "lblReasonValue").Text == reason, "the entry's details");
            return view;
        }

        [Fact]
        public async Task View_shows_a_pending_entry_and_delete_asks_then_removes_it()
        {
            var (a, b) = (Days[0], Days[1]);
            await ApplyOnDuty(105, a, "Keep");
            await ApplyOnDuty(105, b, "Drop");
            var list = await OpenOnduty("1005", "kavya123");
            var view = await Open(list, "Drop");
            Assert.Equal(Mdy(b), Find<Label>(view, "lblFromDateValue").Text);
            Assert.Equal(Mdy(b), Find<Label>(view, "lblToDateValue").Text);
            // A pending entry offers delete and has no comments yet.
            Assert.True(Find<Grid>(view, "grdDelete").IsVisible);
            Assert.False(Find<Grid>(view, "SLComments").IsVisible);

            await Delete(view, "OnDuty application deleted successfully");
            // After a delete, the tab is rebuilt as a new list page, unlike closing the popup,
            // which returns to the same one.
            await Until(() => Shown is OndutyListPage && Shown != list, "the Onduty tab again");
            var shown = (OndutyListPage)Shown;
            await Until(() => Rows(shown).Count == 1, "the list without it");
            Assert.EndsWith("| Keep", Rows(shown)[0]);
            Tap(WithText(shown, "Home")); // the rebuilt tab keeps Kavya's mobile clock-in
            // The check reads the visibility of the layout two levels above the Clock In label.
            Assert.True(((StackLayout)WithText(await UntilShown<LandingPage>(), "Clock In").Parent.Parent).IsVisible);
        }

        [Fact]
        public async Task View_shows_the_approvers_comments_once_it_has_moved_on_and_no_delete()
        {
            await ApplyOnDuty(101, Days[0], "Vendor demo");
            var list = await OpenOnduty("1001", "arun123");
            // Single() needs exactly one entry for this user. Its id lets the approval be recorded
            // directly.
            string id = Find<ListView>(list, "lvOD").ItemsSource.Cast<OnDutyItems>().Single().OndutyID;
            await ApproveOnDuty(102, id, "Fine");
            var view = await Open(list, "Vendor demo");
            // Once the first approval has moved the entry on, delete is hidden and the forwarding
            // comments show.
            Assert.False(Find<Grid>(view, "grdDelete").IsVisible);
            Assert.True(Find<Grid>(view, "SLfwComments").IsVisible);
            Assert.Equal("Meera Nair", Find<Label>(view, "lblReportingTo").Text);
            Assert.Equal("Fine", Find<Label>(view, "lblReportingToComments").Text);
            // The reported date is the day the approval was recorded, today.
            Assert.Equal(Mdy(DateTime.Today), Find<Label>(view, "lblReportedDate").Text);

            Tap(Find<Image>(view, "CloseImage"));
            // Closing the popup returns to the same list instance.
            await Until(() => Shown == list, "the popup closed");
            // A second approval adds the sanctioning comments, and the first comments stay.
            await ApproveOnDuty(103, id, "Go ahead");
            view = await Open(list, "Vendor demo");
            Assert.True(Find<Grid>(view, "SLsaComments").IsVisible);
            Assert.Equal("Rajesh Iyer", Find<Label>(view, "lblSanctioningAuthority").Text);
            Assert.Equal("Go ahead", Find<Label>(view, "lblSanctioningAuthorityComments").Text);
            Assert.Equal("Fine", Find<Label>(view, "lblReportingToComments").Text);
            Tap(WithText(view, "Back"));
            // Back closes the popup the same way the close image does.
            await Until(() => Shown == list, "the popup closed by Back");
        }
    }
}
