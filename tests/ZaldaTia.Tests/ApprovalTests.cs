// Approvals: counts, lists, bulk and single approve, forward or reject, from My Approvals.
using Messier16.Forms.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.CustomControls;
using ZaldaTia.View;

namespace ZaldaTia.Tests;

/// <summary>
/// The tests log in as different users through LogIn and drive My Approvals on the real pages.
/// Records are made on the server first, and each step waits for a counts string of nine two-digit
/// numbers: leave, on-duty and comp-off, each as Pending, Forwarded and Approved. For example, "03
/// 00 00 …" means three leaves pending.
/// </summary>
public class ApprovalTests : AppTest
{
    // The records are set up on the server, which takes past days.
    static readonly DateTime[] Days = WorkingDays();

    /// <summary>
    /// These are the user IDs with the passwords that Add and Approvals pass to LogIn. An ID
    /// missing here throws KeyNotFoundException before any login.
    /// </summary>
    static readonly Dictionary<string, string> Password = new() { ["1001"] = "arun123", ["1002"] = "meera123", ["1003"] = "rajesh123", ["1004"] = "admin123", ["1005"] = "kavya123" };
    /// <summary>
    /// These are the alert texts the app shows after a save. Then and Decide wait for them through
    /// Alert, which matches on a substring.
    /// </summary>
    const string Saved = "Leave approval request saved", CompOffSaved = "Comp Off Requisition saved Successfully";
    /// <summary>
    /// These are the StyleIds of the count labels on My Approvals. TapTile taps each label's
    /// grandparent, which is the tile view that holds the tap gesture.
    /// </summary>
    const string LeaveP = "leavependingCount", LeaveF = "leaveforwCount", OdP = "ODpendingCount", OdA = "ODApprCount", CompOffP = "COffpendingCount";

    /// <summary>
    /// Find throws when no label has the name, so a missing label fails the test at once instead of
    /// comparing null.
    /// </summary>
    static string Text(Element page, string name) => Find<Label>(page, name).Text;

    /// <summary>
    /// The texts come back in the order the names are given, so an Assert.Equal against an array
    /// checks them position by position.
    /// </summary>
    static string[] Texts(Element page, params string[] names) => names.Select(n => Text(page, n)).ToArray();

    // The applicant's Add on the Leave tab (or the Onduty tab) of Leave & Onduty.
    async Task<Page> Add(string user, int tab = 0)
    {
        // Tab 0 is the Leave tab and tab 1 the Onduty tab. Either list page satisfies the wait,
        // because the chosen tab decides which one appears.
        var main = await LogIn(user, Password[user]);
        Menu(main, "Leave & Onduty");
        ((TabbedPage)main.Detail).CurrentPage = ((TabbedPage)main.Detail).Children[tab];
        await Until(() => Shown is LeaveApplicationListPage || Shown is OndutyListPage, "the list");
        Tap(WithText(Shown, "Add"));
        await Until(() => Shown is LeaveApplicationAdd || Shown is OndutyAdd, "the form");
        return Shown;
    }

    // A day's CL, or a day on duty, as the applicant's Add page sends it.
    Task Apply(int autoId, DateTime day, string reason, bool od = false) =>
        od ? ApplyOnDuty(autoId, day, reason) : ApplyLeave(autoId, day, day, reason);

    // My Approvals from the menu, once it shows these counts.
    async Task<Myapproval> Approvals(string user, string counts)
    {
        // Counted must see exactly these counts before anything else runs. A page still loading,
        // or showing stale numbers, ends in a TimeoutException rather than a wrong pass.
        Menu(await LogIn(user, Password[user]), "My Approvals");
        await Counted(await UntilShown<Myapproval>(), counts);
        return (Myapproval)Shown;
    }

    // The counts as shown: leave, on-duty, comp-off; each Pending, Forwarded, Approved.
    static Task Counted(Myapproval page, string counts) =>
        Until(() => string.Join(" ", All(page).OfType<Label>().Where(l => l.StyleId?.StartsWith("lbl") == false).Select(l => l.Text)) == counts, "the counts " + counts);

    // The user's tap on the tile that shows the count, and the list it opens.
    static void TapTile(Myapproval page, string count) => Tap((Xamarin.Forms.View)Find<Label>(page, count).Parent.Parent);

    /// <summary>
    /// This overload taps a tile on a My Approvals page already shown. The one below logs in first
    /// and then does the same.
    /// </summary>
    Task<MyApprovalBulk> Tile(Myapproval page, string count) { TapTile(page, count); return UntilShown<MyApprovalBulk>(); }

    async Task<MyApprovalBulk> Tile(string user, string counts, string count) => await Tile(await Approvals(user, counts), count);

    /// <summary>
    /// The bulk page holds one ListView per kind of record, and only one is visible. Single throws
    /// when none, or more than one, is visible.
    /// </summary>
    static ListView List(MyApprovalBulk bulk) => All(bulk).OfType<ListView>().Single(l => l.IsVisible);

    /// <summary>
    /// Each row becomes its label texts in logical-tree order, joined with " | ". The row asserted
    /// in the first test shows the resulting format.
    /// </summary>
    static string[] Rows(MyApprovalBulk bulk) => List(bulk).TemplatedItems.Select(c => string.Join(" | ", All(c).OfType<Label>().Select(l => l.Text))).ToArray();

    static void Tick(MyApprovalBulk bulk, params string[] reasons)
    {
        // A row is ticked only when one of its labels equals a reason exactly. Rows with no match
        // stay unticked, and a reason that matches no row ticks nothing without any error.
        foreach (var cell in List(bulk).TemplatedItems.Where(c => All(c).OfType<Label>().Any(l => reasons.Contains(l.Text))))
            All(cell).OfType<Checkbox>().Single().Checked = true;
    }

    // The app's message, then My Approvals anew.
    async Task<Myapproval> Then(string message, string counts)
    {
        // After the alert, the comments popup must have closed and My Approvals must be back. Only
        // then are the reloaded counts compared.
        await Alert(message);
        await Until(() => Shown is Myapproval && PopupNavigation.Instance.PopupStack.Count == 0, "My Approvals again");
        await Counted((Myapproval)Shown, counts);
        return (Myapproval)Shown;
    }

    // Ticks the rows with those reasons, taps the button, comments, taps Ok.
    async Task<Myapproval> Decide(MyApprovalBulk bulk, string button, string comment, string message, string counts, params string[] reasons)
    {
        // Clearing first makes the later Alert match only this save's message, not the same text
        // left over from an earlier save in the test.
        Page.ClearAlerts();
        Tick(bulk, reasons);
        Tap(WithText(bulk, button));
        Find<Editor>(await UntilShown<ApproveRejectComments>(), "editRemarks").Text = comment;
        Tap(Find<Button>(Shown, "btnSave"));
        return await Then(message, counts);
    }

    // The user's tap on a row: the single approval page, once loaded.
    async Task<MyApprovalIndividual> Row(MyApprovalBulk bulk, int row)
    {
        // Clearing the alerts lets the wait below tell this record's own refusal alert apart from
        // older alerts.
        Page.ClearAlerts();
        List(bulk).SelectedItem = List(bulk).ItemsSource.Cast<object>().ElementAt(row);
        var page = await UntilShown<MyApprovalIndividual>();
        // The wait ends on either a filled status label or any alert. A record that may not be
        // approved still returns its page, as the refusal test needs.
        await Until(() => !string.IsNullOrEmpty(Text(page, "lblStatusValue")) || Page.Alerts.Any(), "the record's details");
        return page;
    }

    /// <summary>
    /// This lists which of the four option checkboxes are enabled, in a fixed order and separated
    /// by spaces, for example "approved reject".
    /// </summary>
    static string Options(MyApprovalIndividual page) =>
        string.Join(" ", new[] { "approved", "forward", "pending", "reject" }.Where(n => Find<Checkbox>(page, "chkbox" + n).IsEnabled));

    Task<Myapproval> SaveSingle(MyApprovalIndividual page, string option, string comment, string message, string counts)
    {
        Find<Checkbox>(page, "chkbox" + option).Checked = true;
        // The single page's remarks box is a MyEditor, while the popup's is a plain Editor, so
        // each is found by its own type.
        Find<MyEditor>(page, "txtReason").Text = comment;
        Tap(Find<Button>(page, "btnSave"));
        return Then(message, counts);
    }

    [Fact]
    public async Task My_approvals_counts_each_queue_and_a_tile_opens_its_records()
    {
        await Apply(101, Days[0], "Family function");
        await Apply(101, Days[1], "Client visit", true);
        await Approvals("1003", "01 00 00 01 00 00 02 00 01");
        var page = await Approvals("1002", "01 00 00 01 00 00 03 00 01");
        // The forwarded-leave count is 00, so the tile only alerts and My Approvals stays shown.
        TapTile(page, LeaveF);
        await Alert("No records found");
        Assert.Same(page, Shown);

        var bulk = await Tile(page, OdP);
        Assert.Equal(new[] { "Total Pending OD Records", "01 Nos." }, Texts(bulk, "lblleaveStatus", "lblleaveStatusCount"));
        Assert.Equal($"Arun Kumar | 1001 | Duration : | {Mdy(Days[1])} 09:00 AM To {Mdy(Days[1])} 06:00 PM | Status : | Pending | Reason : | Client visit", Assert.Single(Rows(bulk)));
        Assert.True(Find<StackLayout>(bulk, "saveblog").IsVisible);

        bulk = await Tile("1002", "01 00 00 01 00 00 03 00 01", "CoffApprCount");
        Assert.Contains("| Approved |", Assert.Single(Rows(bulk)));
        Assert.False(Find<StackLayout>(bulk, "saveblog").IsVisible);
    }

    [Fact]
    public async Task Bulk_reject_and_approve_move_the_ticked_leave_on_but_not_unticked_or_uncommented()
    {
        await Apply(101, Days[0], "Family function");
        await Apply(105, Days[1], "Exam");
        await Apply(105, Days[2], "Trip");
        var bulk = await Tile("1002", "03 00 00 00 00 00 03 00 01", LeaveP);
        // With nothing ticked, Approve and Reject each alert and open no comments popup.
        Tap(WithText(bulk, "Approve"));
        await Alert("Please select any one leave application(s) for approval");
        Tap(WithText(bulk, "Reject"));
        await Alert("Please select any one leave application(s) for rejection");
        Tick(bulk, "Trip");
        Tap(WithText(bulk, "Reject"));
        var popup = await UntilShown<ApproveRejectComments>();
        // Saving empty comments alerts and keeps the popup open, so the same popup is filled and
        // saved again.
        Tap(Find<Button>(popup, "btnSave"));
        await Alert("Enter your comments");
        Find<Editor>(popup, "editRemarks").Text = "Not now";
        Tap(Find<Button>(popup, "btnSave"));
        // Rejecting only the ticked row lowers the pending leaves from 03 to 02. The unticked rows
        // stay pending.
        var page = await Then(Saved, "02 00 00 00 00 00 03 00 01");
        // Both ticked leaves leave pending (02 to 00). One is then counted as forwarded and one as
        // approved.
        await Decide(await Tile(page, LeaveP), "Approve", "Fine", Saved, "00 01 01 00 00 00 03 00 01", "Family function", "Exam");
    }

    [Fact]
    public async Task Bulk_approve_saves_on_duty_and_comp_off_which_adds_to_the_balance()
    {
        await Apply(105, Days[0], "Site survey", true);
        // The on-duty moves from pending to approved: "00 00 00 01 00 00" becomes "00 00 00 00 00
        // 01".
        var page = await Decide(await Tile("1002", "00 00 00 01 00 00 03 00 01", OdP), "Approve", "Fine & thanks", "OnDuty approval request saved", "00 00 00 00 00 01 03 00 01", "Site survey");
        Assert.Equal("Fine & thanks", Text(await Row(await Tile(page, OdA), 0), "lblSanctioningAuthorityComments"));
        // Approving one comp-off moves the comp-off counts from 03 pending and 01 approved to 02
        // and 02.
        page = await Decide(await Tile(page, CompOffP), "Approve", "Thanks", CompOffSaved, "00 00 00 00 00 01 02 00 02", "Support on the weekend");
        var bulk = await Tile(page, CompOffP);
        Tap(WithText(bulk, "Reject"));
        await Alert("Please select any one Coff requisition application(s) for rejection");
        // The rejection lowers comp-off pending from 02 to 01 and leaves the approved count at 02.
        await Decide(bulk, "Reject", "No", CompOffSaved, "00 00 00 00 00 01 01 00 02", "Worked on the release weekend");

        var add = await Add("1005");
        Find<Picker>(add, "ddlleavegroup").SelectedItem = "Comp Off";
        // The applicant's Comp Off balance reads 1, which the test's name ties to the approved
        // requisition.
        await Until(() => Text(add, "lblAvailableLeavesvalue") == "1", "a Comp Off balance of 1");
    }

    [Fact]
    public async Task A_tapped_row_opens_the_single_page_with_the_options_of_the_approver_s_role()
    {
        await Apply(101, Days[0], "Family function");
        await Apply(105, Days[1], "Site survey", true);
        // The options the page enables differ by the approver. This user gets only approve and
        // reject, while the next gets all four.
        Assert.Equal("approved reject", Options(await Row(await Tile("1003", "01 00 00 00 00 00 02 00 01", LeaveP), 0)));
        var single = await Row(await Tile("1004", "01 00 00 01 00 00 03 00 01", LeaveP), 0);
        Assert.Equal("approved forward pending reject", Options(single));
        // Saving Pending leaves every count unchanged.
        await SaveSingle(single, "pending", "Keep it open", Saved, "01 00 00 01 00 00 03 00 01");

        single = await Row(await Tile("1002", "01 00 00 01 00 00 03 00 01", LeaveP), 0);
        Assert.Equal(new[] { "1001", "Arun Kumar( 1001 )", "CL / Leave", $"{Mdy(Days[0])} To {Mdy(Days[0])} (1.0 Day )", "First half - Second half", "Family function", "Pending" },
            Texts(single, "lblEmployeeIDValue", "lblEmployeeNameValue", "lblLeaveTypeValue", "lblDurationValue", "lblSessionValue", "lblReasonValue", "lblStatusValue"));
        Assert.Equal("forward reject", Options(single));
        // Forwarding moves the leave from this approver's pending count to forwarded (01 00
        // becomes 00 01).
        var page = await SaveSingle(single, "forward", "Looks fine, see ticket #12", Saved, "00 01 00 01 00 00 03 00 01");

        single = await Row(await Tile(page, OdP), 0);
        Assert.Equal(new[] { "Kavya Rao ( 1005 ) ", "Site survey", "Pending" }, Texts(single, "lblEmployeeNameValue", "lblReasonValue", "lblStatusValue"));
        Assert.Equal("approved reject", Options(single));
        await SaveSingle(single, "approved", "Fine for visit #2", "Onduty approval request saved", "00 01 00 00 00 01 03 00 01");
    }

    [Fact]
    public async Task The_single_page_refuses_a_record_not_mine_no_option_and_no_comment()
    {
        await Apply(101, Days[0], "Family function");
        await Apply(101, Days[1], "Wedding");
        var bulk = await Tile("1002", "02 00 00 00 00 00 03 00 01", LeaveP);
        // Meanwhile the applicant withdraws the second one on their own phone: no one may approve it now.
        var id = ((SelectableItemWrapper<ApprovalData>)List(bulk).ItemsSource.Cast<object>().ElementAt(1)).Item.LeaveId;
        // The record is deleted straight through the server while the list still shows it. The
        // server's answer must contain "1".
        Assert.Contains("\"1\"", await Call("LeaveApplicationDeletion/json?empAutoID=101&leaveAppID=" + id));
        await Row(bulk, 1);
        await Alert("You dont have previlege to approve this record");
        // After refusing the record, the app returns to the same list page object.
        await Until(() => Shown == bulk, "the list again");

        var single = await Row(bulk, 0);
        var save = Find<Button>(single, "btnSave");
        // The checks run in order: an option is required first, then comments. The second Save is
        // refused only for the missing comment.
        Tap(save);
        await Alert("Select any one option");
        Find<Checkbox>(single, "chkboxforward").Checked = true;
        Tap(save);
        await Alert("Enter your comments");
    }

    [Fact]
    public async Task Staff_leave_forwarded_then_approved_shows_approved_with_both_comments()
    {
        await Apply(101, Days[0], "Family function");
        // The first approver's approval leaves the leave forwarded, not approved. It then appears
        // on the second approver's forwarded tile.
        await Decide(await Tile("1002", "01 00 00 00 00 00 03 00 01", LeaveP), "Approve", "Looks fine & noted", Saved, "00 01 00 00 00 00 03 00 01", "Family function");
        await Decide(await Tile("1003", "00 01 00 00 00 00 02 00 01", LeaveF), "Approve", "Enjoy", Saved, "00 00 01 00 00 00 02 00 01", "Family function");

        Menu(await LogIn("1001", "arun123"), "Leave & Onduty");
        var list = Find<ListView>(await UntilShown<LeaveApplicationListPage>(), "lvLeaveApp");
        // ItemsSource stays null until the list has loaded from the server, so the rows are read
        // only after this wait.
        await Until(() => list.ItemsSource != null, "the leave list");
        Assert.Equal($"CL / Leave | Approved | {Mdy(Days[0])} - {Mdy(Days[0])} | 1.0 | day(s)", string.Join(" | ", All(list.TemplatedItems.Single()).OfType<Label>().Select(l => l.Text)));
        list.SelectedItem = list.ItemsSource.Cast<object>().Single();
        var view = await UntilShown<LeaveApplicationView>();
        await Until(() => Text(view, "lblSanctioningAuthorityComments") != null, "the comments");
        // The view shows each approver's name, the date of their step (today, since both steps ran
        // in this test) and their comment.
        Assert.Equal(new[] { "Meera Nair", Mdy(DateTime.Today), "Looks fine & noted", "Rajesh Iyer", Mdy(DateTime.Today), "Enjoy" },
            Texts(view, "lblReportingTo", "lblReportedDate", "lblReportingToComments", "lblSanctioningAuthority", "lblSanctionedDate", "lblSanctioningAuthorityComments"));
    }
}
