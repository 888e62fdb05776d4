/*
 * Shows an approver's counts of pending, forwarded and approved leave, OD and comp-off requests,
 * and opens the matching request list when a count is tapped. The full constructor copies the
 * session values into pm and starts three fire-and-forget loads, each of which fetches a count
 * summary from the configured server and writes it into two-digit labels. Each tap handler first
 * checks its label: the text "00" gives an alert without any network call. Otherwise it either
 * pushes MyApprovalBulk directly for two fixed employee codes, or calls LoadApprovalDetails, which
 * fetches that kind and status and pushes MyApprovalBulk with the records. Every network path runs
 * the same checks in the same order: connectivity, configured address, empty reply, then the
 * "ConnectFailure" reply.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Messier16.Forms.Controls;

namespace ZaldaTia.View
{
    public partial class Myapproval : ContentPage
    {
        /// <summary>
        /// Supplies the server address that every request on this page is built on.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Shared by all four network methods, and each one overwrites it before use. The three
        /// count loads run at the same time, so each one reads the value it just stored only
        /// because all three fetch it from the same source.
        /// </summary>
        string stripAddress = "";
        private string fyStartDate;
        private string fyEndDate;
        /// <summary>
        /// Used only for sysDateFormat in the full constructor; the network calls use the static
        /// DataService.getDataFromService.
        /// </summary>
        DataService objCom = new DataService();
        /// <summary>
        /// Replaced by objCom.sysDateFormat() in the full constructor; the TempID constructor keeps
        /// this default.
        /// </summary>
        string formatDate = "MM/dd/yyyy";
        /// <summary>
        /// Holds the session values that the tap handlers, LoadApprovalDetails and Home_Clicked
        /// pass on to the next page, so it must be filled before any of them run.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Stores every argument in pm before the loads start, so that later taps and Home_Clicked
        /// find a complete pm.
        /// </summary>
        public Myapproval(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string yearid, string FY_StartDate, string FY_EndDate,
            byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool mobileClkInOut)
        {
            InitializeComponent();
            pm.LevelRights = pmlevelRights;
            pm.EmpCodeId = pmEmpCodeId;
            pm.active_yearID = yearid;
            pm.dateformat = dateformat;
            pm.dateofjoining = dateofjoin;
            pm.Empautoid = pmEmpautoid;
            pm.EmpFirstName = pmEmpFirstName;
            pm.FY_EndDate = FY_EndDate;
            pm.FY_StartDate = FY_StartDate;
            pm.Grade = pmGrade;
            pm.Parentid = pmParentid;
            pm.Usergroup = pmUsergroup;
            pm.image = imagebyte;
            pm.approvalprivilege = approvalprivilege;
            pm.hasSpecialRights = hasSpecialRights;
            pm.isMobileClockInOutEnabled = mobileClkInOut;
            // These three async void calls are not awaited. The constructor returns as soon as
            // each reaches its first await, and the labels fill in whenever each reply arrives, in
            // any order. A tap made before that sees the label text set in XAML.
            this.Onload_getLeaveCountDetails(pmUsergroup, pmEmpautoid);
            this.Onload_getODCountDetails(pmUsergroup, pmEmpautoid);
            this.Onload_getCoffLeaveCountDetails(pmUsergroup, pmEmpautoid);
            // Runs after the loads have started, not after they finish.
            formatDate = objCom.sysDateFormat();
        }
        /// <summary>
        /// Fills pm.EmpCodeId alone and makes no network call. Only the leave and OD labels get
        /// fixed values here; the comp-off labels keep their XAML text. LoadApprovalDetails and the
        /// long LandingPage constructor would read unset pm fields, so the tap handlers and
        /// Home_Clicked send these two fixed codes to the short constructors instead.
        /// </summary>
        public Myapproval(string TempID)
        {
            InitializeComponent();
            pm.EmpCodeId = TempID;
            // "02" is not "00", so the leave and OD tap handlers go past their empty check and
            // open the list.
            leavependingCount.Text = "02";
            leaveforwCount.Text = "02";
            leaveApprCount.Text = "02";
            lblleavePenCount.Text = "Nos.";
            lblleaveForwCount.Text = "Nos.";
            lblleaveApprCount.Text = "Nos.";
            ODpendingCount.Text = "02";
            ODforwCount.Text = "02";
            ODApprCount.Text = "02";
            lblODPenCount.Text = "Nos.";
            lblODForwCount.Text = "Nos.";
            lblODApprCount.Text = "Nos.";
        }

        /// <summary>
        /// Calling the base method and then returning true marks the press as handled, so the
        /// hardware back button does not pop this page; leaving happens through Home_Clicked or
        /// other navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }

        /// <summary>
        /// Fetches the comp-off count summary and writes it into the three comp-off labels. Being
        /// async void, it cannot report to the constructor, so every failure ends up in an alert
        /// here.
        /// </summary>
        private async void Onload_getCoffLeaveCountDetails(string Usergroup, int Empautoid)
        {
            try
            {
                // Without a connection, the method only shows an alert and leaves the labels as
                // they are.
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    // An address that is null or empty sends the user to IPaddressettings instead
                    // of making a request.
                    if (stripAddress != "" && stripAddress != null)
                    {
                        string jsonvalue = string.Empty;
                        jsonvalue = await DataService.getDataFromService(stripAddress, "GetCompOffRequisitionCountDetails/json?EmpAutoID=" + Empautoid + "&UserGroupName=" + Usergroup);
                        // An empty or whitespace reply falls through every branch, so the labels
                        // keep their current text and no message is shown.
                        if (!string.IsNullOrWhiteSpace(jsonvalue))
                        {
                            // "ConnectFailure" is the text that getDataFromService hands back in
                            // place of JSON. It is tested before parsing so that this reply
                            // becomes an alert and not a JSON exception.
                            if (jsonvalue != "ConnectFailure")
                            {
                                // Comp-off counts use the same reply shape as leave counts.
                                var _appcount = JsonConvert.DeserializeObject<leaveApprovalItem>(jsonvalue);
                                if (_appcount != null)
                                {
                                    // Only a borrowMessage of "100" lets the counts be shown. Any
                                    // other value shows zeros, which also makes the tap handlers
                                    // answer "No records found".
                                    if (_appcount.borrowMessage == "100")
                                    {
                                        // The "00" format pads to at least two digits: 7 becomes
                                        // "07", 0 becomes "00" and 123 stays "123". The tap
                                        // handlers' "00" test depends on this format for zero.
                                        COffpendingCount.Text = _appcount.pending.ToString("00");
                                        CoffforwCount.Text = _appcount.forward.ToString("00");
                                        CoffApprCount.Text = _appcount.Approved.ToString("00");
                                        lblCompoffPending.Text = _appcount.pending > 1 ? "Nos." : "Nos.";
                                        lblCoffForwCount.Text = _appcount.forward > 1 ? "Nos." : "Nos.";
                                        lblCoffApprCount.Text = _appcount.Approved > 1 ? "Nos." : "Nos.";
                                    }
                                    else
                                    {
                                        // With "00" in these labels, the comp-off tap handlers
                                        // treat the list as empty without asking the server.
                                        COffpendingCount.Text = "00"; CoffforwCount.Text = "00"; CoffApprCount.Text = "00";
                                        lblCompoffPending.Text = "Nos."; lblCoffForwCount.Text = "Nos."; lblCoffApprCount.Text = "Nos.";
                                    }
                                }
                            }
                            else
                            {
                                // After the alert, Index is pushed on top of this page, not in its
                                // place.
                                await this.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                            
                        }
                       
                    }
                    else
                    {
                        await this.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await this.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the request, the JSON parse or the label updates. The
                // alert shows the exception's full text.
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Same steps as the comp-off load, but against the leave count endpoint, and it writes
        /// into the leave labels.
        /// </summary>
        private async void Onload_getLeaveCountDetails(string Usergroup, int Empautoid) {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {
                        string jsonvalue = string.Empty;
                        // The user group goes into the query string as it is, with no escaping.
                        jsonvalue = await DataService.getDataFromService(stripAddress, "GetLeaveSanctionCount/json?EmpAutoID=" + Empautoid + "&UserGroupName=" + Usergroup);
                        if (!string.IsNullOrWhiteSpace(jsonvalue))
                        {
                            if (jsonvalue != "ConnectFailure")
                            {
                                var _appcount = JsonConvert.DeserializeObject<leaveApprovalItem>(jsonvalue);
                                if (_appcount != null)
                                {
                                    // A value other than "100" turns all three leave counts into
                                    // "00", which blocks the leave tap handlers.
                                    if (_appcount.borrowMessage == "100")
                                    {
                                        leavependingCount.Text = _appcount.pending.ToString("00");
                                        leaveforwCount.Text = _appcount.forward.ToString("00");
                                        leaveApprCount.Text = _appcount.Approved.ToString("00");
                                        lblleavePenCount.Text = _appcount.pending > 1 ? "Nos." : "Nos.";
                                        lblleaveForwCount.Text = _appcount.forward > 1 ? "Nos." : "Nos.";
                                        lblleaveApprCount.Text = _appcount.Approved > 1 ? "Nos." : "Nos.";
                                    }
                                    else
                                    {
                                        leavependingCount.Text = "00";
                                        leaveforwCount.Text = "00";
                                        leaveApprCount.Text = "00";
                                        lblleavePenCount.Text = "Nos.";
                                        lblleaveForwCount.Text = "Nos.";
                                        lblleaveApprCount.Text = "Nos.";
                                    }
                                }
                            }
                            else
                            {
                                await this.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                           
                        }
                        
                    }
                    else
                    {
                        await this.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await this.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Same steps as the other count loads for OD, with two differences: it parses
        /// OndutyApprovalItemsCount, and it shows the counts without any borrowMessage check.
        /// </summary>
        private async void Onload_getODCountDetails(string Usergroup, int Empautoid) {

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {
                        string jsonvalue = string.Empty;
                        // This endpoint names the group parameter "usergroup", where the other two
                        // count calls use "UserGroupName".
                        jsonvalue = await DataService.getDataFromService(stripAddress, "GetODSanctionCount/json?EmpAutoID=" + Empautoid + "&usergroup=" + Usergroup);
                        if (!string.IsNullOrWhiteSpace(jsonvalue))
                        {
                            if (jsonvalue != "ConnectFailure")
                            {
                                // A reply that parses to null leaves the OD labels with their
                                // current text.
                                var _appcount = JsonConvert.DeserializeObject<OndutyApprovalItemsCount>(jsonvalue);
                                if (_appcount != null)
                                {
                                    // Written whenever the parse succeeds, so a zero count shows
                                    // as "00" and blocks the OD tap handlers.
                                    ODpendingCount.Text = _appcount.pending.ToString("00");
                                    ODforwCount.Text = _appcount.forward.ToString("00");
                                    ODApprCount.Text = _appcount.Approved.ToString("00");
                                    lblODPenCount.Text = _appcount.pending > 1 ? "Nos." : "Nos.";
                                    lblODForwCount.Text = _appcount.forward > 1 ? "Nos." : "Nos.";
                                    lblODApprCount.Text = _appcount.Approved > 1 ? "Nos." : "Nos.";
                                }
                            }
                            else
                            {
                                await this.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                            
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Information", "Configure erver ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await this.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Fetches the requests of one kind ("Leave", "OD" or "Coff") and one status, then opens
        /// MyApprovalBulk with them. Unlike the count loads, it returns a Task, so the tap handlers
        /// await it. It needs pm filled by the full constructor, since the FY dates are cut up by
        /// position.
        /// </summary>
        private async Task LoadApprovalDetails(string strApp, string status) {
            try {
                if (CrossConnectivity.Current.IsConnected) {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    // Always 0 here. It is sent both as EmpCategory and as the CategoryID passed
                    // to MyApprovalBulk.
                    int CategoryID = 0;
                    if (stripAddress != "" && stripAddress != null) {
                        string jsonvalue = string.Empty;
                        string _fd, _td; _fd = ""; _td = "";
                        // Reorders the fixed-position fields: characters 0–1 and 3–4 trade places
                        // and 6–9 stay last, so "AB/CD/EFGH" becomes "CD/AB/EFGH". Any date string
                        // shorter than ten characters makes Substring throw, and the catch below
                        // shows it as an alert.
                        _fd = (pm.FY_StartDate.Substring(3, 2)) + "/" + pm.FY_StartDate.Substring(0, 2) + "/" + pm.FY_StartDate.Substring(6, 4);
                        _td = (pm.FY_EndDate.Substring(3, 2) + "/" + pm.FY_EndDate.Substring(0, 2) + "/" + pm.FY_EndDate.Substring(6, 4));
                        String _urlSuffix = "";
                        // Any kind other than "Leave" or "OD" uses the comp-off endpoint. Only
                        // "Coff" is handled after the reply, though, so some other kind would make
                        // a request and then show nothing.
                        if (strApp == "Leave")
                            _urlSuffix = "GetApprovalDatas";
                        else if (strApp == "OD")
                            _urlSuffix = "GetODApprovalDetails";
                        else
                            _urlSuffix = "GetCompoffRequisitionDetails";
                        // Sends the reordered FY range as FromDate and ToDate, with empty
                        // EmployeeName and EmployeeCodeId. appType=Leave goes out for all three
                        // kinds.
                        jsonvalue = await DataService.getDataFromService(stripAddress, _urlSuffix + "/json?EmpAutoID=" + pm.Empautoid + "&LevelId=" + pm.LevelRights + "&Status=" + status + "&FromDate=" + _fd + "&ToDate=" + _td +
                            "&EmployeeName=&EmployeeCodeId=&UserGroupName=" + pm.Usergroup + "&parentLevelId=" + pm.Parentid + "&EmpCategory=" + CategoryID + "&gradeLevel=" + pm.Grade + "&appType=Leave");
                        if (!string.IsNullOrWhiteSpace(jsonvalue)) {
                            if (jsonvalue != "ConnectFailure") {
                                // The kind picks the model: a list of ApprovalData for leave and
                                // comp-off, and a list of OndutyApprovalItems for OD. Each branch
                                // handles a null list and an empty list with the same alert.
                                if (strApp == "Leave") {
                                    var _panddings = JsonConvert.DeserializeObject<List<ApprovalData>>(jsonvalue);
                                    if (_panddings != null) {
                                        if (_panddings.Count > 0) {
                                            // The closing "Leave" argument tells MyApprovalBulk
                                            // which kind of ApprovalData list it is getting; the
                                            // comp-off branch passes "COff" in that place.
                                            await Navigation.PushAsync(new MyApprovalBulk(_panddings, status, pm.Empautoid, pm.LevelRights, pm.FY_StartDate, pm.FY_EndDate, pm.EmpFirstName, pm.EmpCodeId, pm.Usergroup, pm.Parentid, CategoryID, pm.approvalprivilege, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.image, pm.hasSpecialRights, pm.isMobileClockInOutEnabled, "Leave"));
                                        }
                                        else {
                                            await this.DisplayAlert("Alert", "No records found", "Ok");
                                        }
                                    }
                                    else {
                                        await this.DisplayAlert("Alert", "No records found", "Ok");
                                    }
                                }
                                else if (strApp == "OD") {
                                    var _ODPandding = JsonConvert.DeserializeObject<List<OndutyApprovalItems>>(jsonvalue);
                                    if (_ODPandding != null) {
                                        if (_ODPandding.Count > 0) {
                                            // The OD list uses a MyApprovalBulk overload with no
                                            // trailing kind string.
                                            await Navigation.PushAsync(new MyApprovalBulk(_ODPandding, status, pm.Empautoid, pm.LevelRights, pm.FY_StartDate, pm.FY_EndDate, pm.EmpFirstName, pm.EmpCodeId, pm.Usergroup, pm.Parentid, CategoryID, pm.approvalprivilege, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.image, pm.hasSpecialRights, pm.isMobileClockInOutEnabled));
                                        }
                                        else {
                                            await this.DisplayAlert("Alert", "No records found", "Ok");
                                        }
                                    }
                                    else {
                                        await this.DisplayAlert("Alert", "No records found", "Ok");
                                    }

                                }
                                else if (strApp == "Coff") {
                                    var _panddings = JsonConvert.DeserializeObject<List<ApprovalData>>(jsonvalue);
                                    if (_panddings != null) {
                                        if (_panddings.Count > 0) {
                                            // Same list type and arguments as the leave branch,
                                            // apart from the trailing "COff".
                                            await Navigation.PushAsync(new MyApprovalBulk(_panddings, status, pm.Empautoid, pm.LevelRights, pm.FY_StartDate, pm.FY_EndDate, pm.EmpFirstName, pm.EmpCodeId, pm.Usergroup, pm.Parentid, CategoryID, pm.approvalprivilege, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.image, pm.hasSpecialRights, pm.isMobileClockInOutEnabled, "COff"));
                                        }
                                        else {
                                            await this.DisplayAlert("Alert", "No records found", "Ok");
                                        }
                                    }
                                    else {
                                        await this.DisplayAlert("Alert", "No records found", "Ok");
                                    }
                                }
                            }
                            else
                            {
                                // Same reaction to "ConnectFailure" as the count loads: an alert,
                                // then Index is pushed.
                                await this.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                        
                    }
                    else
                    {
                        await this.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await this.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Resets the flyout's detail to a new landing page, so the navigation stack built up
        /// inside the detail is dropped, this page included.
        /// </summary>
        private void Home_Clicked(object sender, EventArgs e) {
            // This hard cast throws if the application's main page is not a MainPage; this handler
            // has no catch.
            var mainPage = (MainPage)Application.Current.MainPage;
            // For these two fixed codes, pm holds only EmpCodeId (see the TempID constructor), so
            // the short LandingPage constructor is used with null for its first argument.
            if(pm.EmpCodeId=="5550100001"|| pm.EmpCodeId == "5550100002")
            {
                LandingPage landingPage = new LandingPage(null, pm.EmpCodeId);
                mainPage.Detail = new NavigationPage(landingPage);
            }
            else
            {
                // Passes the whole session on, so the landing page can rebuild later pages without
                // another login.
                LandingPage landingp = new LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                mainPage.Detail = new NavigationPage(landingp);
            }
             
            // Closes the flyout menu after the detail has been swapped.
            mainPage.IsPresented = false;
        }

        /// <summary>
        /// Opens the pending leave list. The nine tap handlers differ only in the label they test
        /// and the kind and status they pass on.
        /// </summary>
        private async void tapleavePending_Tapped(object sender, EventArgs e) {
            try {
                // The text check stands in for the count itself, so "00", whether from a zero
                // count or a borrowMessage other than "100", stops here without a request.
                if (leavependingCount.Text == "00") {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    // These two codes skip the server and open MyApprovalBulk through its short
                    // constructor, given only the status, the code and the kind.
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Pending", pm.EmpCodeId, "Leave"));
                    }
                    else
                    {
                        // Awaited inside this try block, but LoadApprovalDetails catches its own
                        // errors, so this catch mainly covers the direct PushAsync above.
                        await LoadApprovalDetails("Leave", "Pending");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }

        }

        /// <summary>
        /// Same gate as the leave handlers, read from ODpendingCount; the request goes out with
        /// kind "OD".
        /// </summary>
        private async void tapODPending_Tapped(object sender, EventArgs e) {
            try {
                if (ODpendingCount.Text == "00") {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Pending", pm.EmpCodeId, "OD"));
                    }
                    else
                    {
                        await LoadApprovalDetails("OD", "Pending");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Forwarded leave. Status strings are passed through unchanged, so "Forwarded" becomes the
        /// Status query value.
        /// </summary>
        private async void tapleaveForwarded_Tapped(object sender, EventArgs e) {
            try {
                if (leaveforwCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Forwarded", pm.EmpCodeId, "Leave"));
                    }
                    else
                    {
                        await LoadApprovalDetails("Leave", "Forwarded");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Approved leave: "Approved" is sent as Status, or passed to the short MyApprovalBulk
        /// constructor.
        /// </summary>
        private async void tapleaveApproved_Tapped(object sender, EventArgs e) {
            try {
                if (leaveApprCount.Text == "00") {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Approved", pm.EmpCodeId, "Leave"));
                    }
                    else
                    {
                        await LoadApprovalDetails("Leave", "Approved");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Approved OD, gated by ODApprCount.
        /// </summary>
        private async void tapODApproved_Tapped(object sender, EventArgs e) {
            try {
                if (ODApprCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else
                {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Approved", pm.EmpCodeId, "OD"));
                    }
                    else
                    {
                        await LoadApprovalDetails("OD", "Approved");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Pending comp-off. The kind string here is "Coff", which is the one value that
        /// LoadApprovalDetails' third branch accepts.
        /// </summary>
        private async void TapCoffPending_Tapped(object sender, EventArgs e) {
            try {
                if (COffpendingCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Pending", pm.EmpCodeId, "Coff"));
                    }
                    else
                    {
                        await LoadApprovalDetails("Coff", "Pending");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Forwarded comp-off, gated by CoffforwCount.
        /// </summary>
        private async void TapCoffForwarded_Tapped(object sender, EventArgs e) {
            try {
                if (CoffforwCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Forwarded", pm.EmpCodeId, "Coff"));
                    }
                    else
                    {
                        await LoadApprovalDetails("Coff", "Forwarded");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Approved comp-off, gated by CoffApprCount.
        /// </summary>
        private async void TapCoffApproved_Tapped(object sender, EventArgs e) {
            try {
                if (CoffApprCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Approved", pm.EmpCodeId, "Coff"));
                    }
                    else
                    {
                        await LoadApprovalDetails("Coff", "Approved");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Forwarded OD, gated by ODforwCount. The TempID constructor sets this label to "02", so
        /// for the fixed codes the handler reaches the direct push.
        /// </summary>
        private async void tapODForwarded_Tapped(object sender, EventArgs e) {
            try {
                if (ODforwCount.Text == "00")
                {
                    await this.DisplayAlert("Alert", "No records found", "Ok");
                }
                else {
                    if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                    {
                        await Navigation.PushAsync(new MyApprovalBulk("Forwarded", pm.EmpCodeId, "OD"));
                    }
                    else
                    {
                        await LoadApprovalDetails("OD", "Forwarded");
                    }
                }
            }
            catch (Exception ex) {
                await this.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
    }
}
