/*
 * Shows one leave or on-duty application to an approver and sends the approver's decision back to
 * the server. The constructor picks the leave or on-duty path from strapp, starts the matching
 * async loader and copies the caller's session values into objParameters. The loader fetches the
 * record, fills the labels and enables only the choices that the employee passed as empAutoID may
 * use for that record, or pops the page when that employee is neither its reporting nor its
 * sanctioning authority. When Save is tapped, the handler checks the choices against the same role
 * rules, maps the checked box to a status string and calls the leave or on-duty save method. On a
 * saved message, that method replaces the main page's detail with a fresh Myapproval list. The
 * loaded record (leaveItems or OdItems), frm and leaveApp are the state shared between loading and
 * saving.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using ZaldaTia.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia.View
{
    public partial class MyApprovalIndividual : ContentPage
    {
        /// <summary>
        /// Record returned by the leave loader; the Save handler reads its authority IDs again. It
        /// stays null until the load finishes, and while it is null, Save on the leave path does
        /// nothing after the first checkbox check.
        /// </summary>
        LeaveItems leaveItems;
        /// <summary>
        /// Same role as leaveItems for on-duty records, filled by LoadODDetailsBasedOnID and read
        /// again by the Save handler.
        /// </summary>
        OnDutyItems OdItems;
        /// <summary>
        /// Numeric application ID parsed in the constructor; both save methods send it, so on the
        /// on-duty path it holds the on-duty ID.
        /// </summary>
        int leaveApp;
        int categoryID;
        /// <summary>
        /// frm keeps the strapp value ("Leave" or "OD") and decides which record and which save
        /// method btnSave_Clicked uses.
        /// </summary>
        string locstatus; string frm;
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the hardware back
        /// button does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
        /// <summary>
        /// leaveID is the leave or on-duty ID as text and strapp selects the path. The remaining
        /// arguments are the approver's session values, kept in objParameters for the role checks
        /// and for rebuilding Myapproval after a save.
        /// </summary>
        public MyApprovalIndividual(string leaveID, int empAutoID, string status, string LevelRights, string fromDate, string toDate, string eempName, string eempID, string Usergroup, string Parentid, int CategoryID,string strapp, string approvalprivilege,bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric text;
            // this runs before either loader starts, so a bad ID makes the constructor itself
            // fail.
            leaveApp = Convert.ToInt32(leaveID);
            frm = strapp;
            // Any strapp other than "Leave" or "OD" loads nothing and keeps the XAML title; Save
            // then goes no further than its first checkbox check.
            if (strapp == "Leave")
            {
                // Leave-only rows are shown here; the on-duty path leaves them as laid out in XAML
                // and instead hides the session and leave-type labels.
                slempnameSeparator.IsVisible = true;
                slleaveType.IsVisible = true;
                slDuration.IsVisible = true;
                slsession.IsVisible = true;
                this.Title = "Leave Approval";
                // The loader is async void, so the constructor does not wait for it. The loader
                // runs up to its first await, and then the constructor continues with the
                // assignments below.
                LoadLeaveDetailsBasedOnID(leaveID);//For leave
            }
            else if (strapp == "OD")
            {
                this.Title = "OnDuty Approval";
                LoadODDetailsBasedOnID(leaveID);//For onduty
            }
           
            // The loaders compare record IDs with objParameters.Empautoid and Usergroup only after
            // awaiting the service call. These values are set after the loader has started, so
            // they are in place whenever that await yields before it completes.
            objParameters.Empautoid = empAutoID;
            objParameters.LevelRights = LevelRights;
            objParameters.FY_StartDate = fromDate;
            objParameters.FY_EndDate = toDate;
            objParameters.EmpFirstName = eempName;
            objParameters.EmpCodeId = eempID;
            objParameters.Usergroup = Usergroup;
            objParameters.Parentid = Parentid;
            objParameters.approvalprivilege = approvalprivilege;
            objParameters.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            categoryID = CategoryID;
            locstatus = status;
        }
        /// <summary>
        /// Parameterless form fills the page with fixed sample values from TestEntry and loads
        /// nothing from the server; frm stays null, so Save goes no further than its first checkbox
        /// check.
        /// </summary>
        public MyApprovalIndividual()
        {
            InitializeComponent();
            TestEntry();
        }
        /// <summary>
        /// ba supplies the configured server address. stripAddress is read again from it at the
        /// start of each load and save, and an empty or null value sends the user to
        /// IPaddressettings.
        /// </summary>
        BaseAddress ba = new BaseAddress(); private string stripAddress = "";
        DataService objCom = new DataService();
        /// <summary>
        /// Holds the approver's session values. Only the fields set in the constructor are filled
        /// by this page; the rest keep whatever Prop_CommonParameters gives them when created and
        /// are passed on unchanged to Myapproval after a save.
        /// </summary>
        Prop_CommonParameters objParameters = new Prop_CommonParameters();
       
        /// <summary>
        /// Fetches one leave application and fills the page. A missing address sends the user to
        /// settings, a "ConnectFailure" reply pushes Index, a blank reply changes nothing, and any
        /// exception is shown in an alert with its full text.
        /// </summary>
        private async void LoadLeaveDetailsBasedOnID(string leaveAppID)
        {
            try
            {
                stripAddress = ba.getConfiguredIPAddressDetails();
                if (stripAddress != "" && stripAddress != null)
                {
                    string strResponse = await DataService.getDataFromService(stripAddress, "LeaveApplicationDetails/json?LeaveApplicationID=" + leaveAppID ?? "");
                    if (!string.IsNullOrWhiteSpace(strResponse))
                    {
                        // The service helper reports a failed connection with this literal text
                        // instead of throwing, so it is tested before any parsing.
                        if (strResponse == "ConnectFailure")
                        {
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await Navigation.PushAsync(new Index());
                        }
                        else
                        {
                            // The first and last characters of the reply are cut off before
                            // parsing, so the JSON object has to sit inside one wrapping character
                            // at each end; the on-duty loader parses its reply as it is.
                            leaveItems = JsonConvert.DeserializeObject<LeaveItems>(strResponse.Substring(1, strResponse.Length - 2));
                            if (leaveItems != null)
                            {
                                lblEmployeeIDValue.Text = leaveItems.EmployeeCodeID;
                                lblEmployeeNameValue.Text = leaveItems.Employeename + "( " + leaveItems.EmployeeCodeID + " )";
                                // For NumberofDays "1" or "0.5" the value is at most 1 and the
                                // text ends "(1 Day )"; for "2" it ends "(2 Days )".
                                // Convert.ToDecimal throws on non-numeric text, and the catch
                                // shows that as an alert.
                                lblDurationValue.Text = leaveItems.LeaveFromDate + " To " + leaveItems.LeaveToDate + " (" + leaveItems.NumberofDays + (Convert.ToDecimal(leaveItems.NumberofDays) <= 1 ? " Day" : " Days") + " )";
                                lblSessionValue.Text = leaveItems.LeaveSessionFrom + " - " + leaveItems.LeaveSessionTo;
                                lblReasonValue.Text = leaveItems.Reason;
                                lblStatusValue.Text = leaveItems.Status;
                                lblLeaveTypeValue.Text = leaveItems.LeaveType;
                                // Made visible for every status here; the status block below hides
                                // it again for Pending.
                                slComments.IsVisible = true;

                                #region control show and hide
                                // Users outside SuperAdmin get choices by role. An employee who is
                                // both reporting and sanctioning authority, or only sanctioning
                                // authority, may approve or reject, and one who is only reporting
                                // authority may forward or reject. Anyone else is alerted and the
                                // page is popped. The combined case is tested first because either
                                // single test would also match it.
                                if (objParameters.Usergroup != "SuperAdmin")
                                {

                                    // Once the record is Approved, Save, the choice group and the
                                    // remarks are hidden, leaving a read-only view.
                                    if (leaveItems.ReportTo_EmpAutoID == objParameters.Empautoid && leaveItems.Sanctioning_EmpAutoID == objParameters.Empautoid)//if Auth is Forwarding and sanctioning
                                    {
                                        chkboxapproved.IsEnabled = true;
                                        chkboxforward.IsEnabled = false;
                                        chkboxpending.IsEnabled = false;
                                        chkboxreject.IsEnabled = true;
                                        if (leaveItems.Status == "Approved")
                                        {
                                            btnSave.IsVisible = false;
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                        }
                                    }
                                    else if (leaveItems.ReportTo_EmpAutoID == objParameters.Empautoid)//if my approval is forward
                                    {
                                        chkboxapproved.IsEnabled = false;
                                        chkboxforward.IsEnabled = true;
                                        chkboxreject.IsEnabled = true;
                                        chkboxpending.IsEnabled = false;
                                        // A reporting authority gets the read-only view once the
                                        // status is Forwarded or Approved; other statuses such as
                                        // Pending keep the choices open.
                                        if (leaveItems.Status == "Forwarded" || leaveItems.Status == "Approved")
                                        {
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                            btnSave.IsVisible = false;
                                        }
                                    }
                                    else if (leaveItems.Sanctioning_EmpAutoID == objParameters.Empautoid)//if my approval is sanctioning authority
                                    {
                                        chkboxapproved.IsEnabled = true;
                                        chkboxforward.IsEnabled = false;
                                        chkboxreject.IsEnabled = true;
                                        chkboxpending.IsEnabled = false;
                                        if (leaveItems.Status == "Approved")
                                        {
                                            btnSave.IsVisible = false;
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Alert", "You dont have previlege to approve this record", "Ok");
                                        // PopAsync removes this page from the navigation stack
                                        // after the alert; the status block below still runs on
                                        // the page being popped.
                                        await Navigation.PopAsync();
                                    }

                                }
                                else
                                {
                                    // SuperAdmin gets all four choices whatever its relation to
                                    // the record; Save can still be disabled by the status block
                                    // when the record is Approved.
                                    chkboxapproved.IsEnabled = true;
                                    chkboxforward.IsEnabled = true;
                                    chkboxpending.IsEnabled = true;
                                    chkboxreject.IsEnabled = true;
                                    btnSave.IsVisible = true;
                                }



                                #endregion


                                #region Status conrtol
                                // Comment panels follow the status. Pending shows none, Forwarded
                                // shows the reporting authority's comments, and Approved shows the
                                // sanctioning comments and disables Save. Any other status keeps
                                // slComments visible as set above.
                                if (leaveItems.Status == "Pending")
                                {
                                    slComments.IsVisible = false;
                                    SLfwComments.IsVisible = false;
                                    SLsaComments.IsVisible = false;
                                }
                                else if (leaveItems.Status == "Forwarded")
                                {
                                    SLfwComments.IsVisible = true;
                                    slCommentsblock.IsVisible = false;
                                    slComments.IsVisible = true;
                                    // Name, comments and submit date of the reporting authority,
                                    // the step that produced the Forwarded status.
                                    lblReportingTo.Text = leaveItems.ReportTo_Name;
                                    lblReportingToComments.Text = leaveItems.ReportTo_Comments;
                                    lblReportedDate.Text = leaveItems.ReportTo_SubmitDate;

                                }
                                else if (leaveItems.Status == "Approved")
                                {
                                    btnSave.IsEnabled = false;
                                    slCommentsblock.IsVisible = false;
                                    SLsaComments.IsVisible = true;
                                    slComments.IsVisible = true;
                                    // All three sanction fields must be non-null for both the
                                    // reporting and the sanctioning comments to appear; otherwise
                                    // the reporting authority's name, comments and date are shown
                                    // in the sanctioning labels.
                                    if (leaveItems.Sanctioning_name != null && leaveItems.Sanctioning_Comments != null && leaveItems.Sanctioning_ApprovedDate != null)
                                    {
                                        SLfwComments.IsVisible = true;
                                        lblSanctioningAuthority.Text = leaveItems.Sanctioning_name;
                                        lblSanctioningAuthorityComments.Text = leaveItems.Sanctioning_Comments;
                                        lblSanctionedDate.Text = leaveItems.Sanctioning_ApprovedDate;
                                        lblReportingTo.Text = leaveItems.ReportTo_Name;
                                        lblReportingToComments.Text = leaveItems.ReportTo_Comments;
                                        lblReportedDate.Text = leaveItems.ReportTo_SubmitDate;
                                    }
                                    else
                                    {
                                        lblSanctioningAuthority.Text = leaveItems.ReportTo_Name;
                                        lblSanctioningAuthorityComments.Text = leaveItems.ReportTo_Comments;
                                        lblSanctionedDate.Text = leaveItems.ReportTo_SubmitDate;
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new IPaddressettings());
                }

            }

            catch (Exception e)
            {
                await DisplayAlert("Alert", e.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Same flow as the leave loader for an on-duty record, with a different endpoint and field
        /// names. The reply is parsed whole, without trimming, and the session and leave-type
        /// labels are hidden.
        /// </summary>
        private async void LoadODDetailsBasedOnID(string odID)
        {
            try
            {
                stripAddress = ba.getConfiguredIPAddressDetails();
                if (stripAddress != "" && stripAddress != null)
                {
                    string strResponse = await DataService.getDataFromService(stripAddress, "GettingParticularODEntryDetails/json?ondutyID=" + odID ?? "");
                    if (!string.IsNullOrWhiteSpace(strResponse))
                    {
                        if (strResponse == "ConnectFailure")
                        {
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await Navigation.PushAsync(new Index());
                        }
                        else
                        {
                            OdItems = JsonConvert.DeserializeObject<OnDutyItems>(strResponse);
                            if (OdItems != null)
                            {
                                lblEmployeeIDValue.Text = OdItems.OndutyEmpID;
                                lblEmployeeNameValue.Text = OdItems.Onduty_EmpName + " ( " + OdItems.OndutyEmpID + " ) ";
                                // Duration arrives already formatted from the service, whereas the
                                // leave path builds it from two dates and a day count.
                                lblDurationValue.Text = OdItems.Duration;

                                //For OD not visible below labels
                                lblSessionValue.IsVisible = false;
                                lblSession.IsVisible = false;
                                lblReasonValue.Text = OdItems.OndutyReason;
                                lblStatusValue.Text = OdItems.OndutyStatus;
                                lblLeaveType.IsVisible = false;
                                lblLeaveTypeValue.IsVisible = false;
                                slComments.IsVisible = true;
                                #region control show and hide
                                // Same role rules as the leave loader, with Reporting_To and
                                // Leave_Sanc_Authority as the reporting and sanctioning IDs.
                                if (objParameters.Usergroup != "SuperAdmin")
                                {

                                    if (OdItems.Reporting_To == objParameters.Empautoid && OdItems.Leave_Sanc_Authority == objParameters.Empautoid)//if Auth is Forwarding and sanctioning
                                    {
                                        chkboxapproved.IsEnabled = true;
                                        chkboxforward.IsEnabled = false;
                                        chkboxpending.IsEnabled = false;
                                        chkboxreject.IsEnabled = true;
                                        if (OdItems.OndutyStatus == "Approved")
                                        {
                                            btnSave.IsVisible = false;
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                        }

                                    }
                                    else if (OdItems.Reporting_To == objParameters.Empautoid)//if my approval is forward
                                    {
                                        chkboxapproved.IsEnabled = false;
                                        chkboxforward.IsEnabled = true;
                                        chkboxreject.IsEnabled = true;
                                        chkboxpending.IsEnabled = false;
                                        if (OdItems.OndutyStatus == "Forwarded" || OdItems.OndutyStatus == "Approved")
                                        {
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                            btnSave.IsVisible = false;
                                        }
                                    }
                                    else if (OdItems.Leave_Sanc_Authority == objParameters.Empautoid)//if my approval is sanctioning authority
                                    {
                                        chkboxapproved.IsEnabled = true;
                                        chkboxforward.IsEnabled = false;
                                        chkboxreject.IsEnabled = true;
                                        chkboxpending.IsEnabled = false;
                                        if (OdItems.OndutyStatus == "Approved")
                                        {
                                            btnSave.IsVisible = false;
                                            chkboxgroup.IsVisible = false;
                                            slRemarks.IsVisible = false;
                                        }
                                    }
                                    else
                                    {
                                        // After this pop, the status block below still runs on the
                                        // departing page.
                                        await DisplayAlert("Alert", "You dont have previlege to approve this record", "Ok");
                                        await Navigation.PopAsync();
                                    }

                                }
                                else
                                {
                                    chkboxapproved.IsEnabled = true;
                                    chkboxforward.IsEnabled = true;
                                    chkboxpending.IsEnabled = true;
                                    chkboxreject.IsEnabled = true;
                                    btnSave.IsVisible = true;
                                }



                                #endregion

                                #region status control
                                // Same status rules as the leave path, using the on-duty field
                                // names.
                                if (OdItems.OndutyStatus == "Pending")
                                {
                                    slComments.IsVisible = false;
                                    SLfwComments.IsVisible = false;
                                    SLsaComments.IsVisible = false;
                                }
                                else if (OdItems.OndutyStatus == "Forwarded")
                                {
                                    SLfwComments.IsVisible = true;
                                    slComments.IsVisible = true;
                                    slCommentsblock.IsVisible = false;
                                    lblReportingTo.Text = OdItems.Reporting_ToName;
                                    lblReportingToComments.Text = OdItems.ReportTo_Comments;
                                    lblReportedDate.Text = OdItems.ReportTo_SubmitDate;
                                }
                                else if (OdItems.OndutyStatus == "Approved")
                                {
                                    btnSave.IsEnabled = false;
                                    slCommentsblock.IsVisible = false;
                                    SLsaComments.IsVisible = true;
                                    slComments.IsVisible = true;
                                    // Shows the reporting authority's details in the sanctioning
                                    // labels unless all three sanction fields are non-null.
                                    if (OdItems.Leave_Sanc_AuthorityName != null && OdItems.Sanctioning_Comments != null && OdItems.Sanctioning_ApprovedDate != null)
                                    {
                                        SLfwComments.IsVisible = true;
                                        lblSanctioningAuthority.Text = OdItems.Leave_Sanc_AuthorityName;
                                        lblSanctioningAuthorityComments.Text = OdItems.Sanctioning_Comments;
                                        lblSanctionedDate.Text = OdItems.Sanctioning_ApprovedDate;
                                        lblReportingTo.Text = OdItems.Reporting_ToName;
                                        lblReportingToComments.Text = OdItems.ReportTo_Comments;
                                        lblReportedDate.Text = OdItems.ReportTo_SubmitDate;
                                    }
                                    else
                                    {
                                        lblSanctioningAuthority.Text = OdItems.Reporting_ToName;
                                        lblSanctioningAuthorityComments.Text = OdItems.ReportTo_Comments;
                                        lblSanctionedDate.Text = OdItems.ReportTo_SubmitDate;
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new IPaddressettings());
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Alert", e.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Fills the labels with fixed sample values and pre-checks Forward. It is called only by
        /// the parameterless constructor and loads no record, so Save from this state never reaches
        /// a save method.
        /// </summary>
        public void TestEntry()
        {
            lblEmployeeIDValue.Text = "787";
            lblEmployeeNameValue.Text = "Sample Employee";
            lblLeaveTypeValue.Text = "CL";
            // AddDays(0) keeps today's date, so both ends of the range show the current day in
            // dd/MM/yyyy form.
            lblDurationValue.Text = DateTime.Now.AddDays(0).ToString("dd/MM/yyyy") + " To " + DateTime.Now.AddDays(0).ToString("dd/MM/yyyy") + " & 1 day";
            lblSessionValue.Text = "First Half & Second Half";
            lblReasonValue.Text = "Going to native place for formality pooja";
            SLfwComments.IsVisible = true;
            slComments.IsVisible = true;
            lblReportingTo.Text = "Sample Manager";
            lblReportedDate.Text = DateTime.Now.ToString();
            lblReportingToComments.Text = "complete the as per the monthly plan";
            btnSave.IsVisible = true;
            chkboxforward.Checked = true;
        }


        /// <summary>
        /// Checks the choice against the same role rules the loader used, requires a comment, turns
        /// the checked box into a status string and passes it to the leave or on-duty save method.
        /// Each failed check shows an alert and returns without saving.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {

                // At least one box must be checked for every user, SuperAdmin included, before the
                // role-specific checks run.
                if (chkboxapproved.Checked == false && chkboxforward.Checked == false && chkboxpending.Checked == false && chkboxreject.Checked == false)
                {
                    await DisplayAlert("Alert", "Select any one option", "Ok");
                    return;
                }
                if (frm == "Leave")
                {
                    #region If its Leave
                    if (leaveItems != null)
                    {
                        if (leaveItems.ReportTo_EmpAutoID == objParameters.Empautoid && leaveItems.Sanctioning_EmpAutoID == objParameters.Empautoid)//if Auth is Forwarding and sanctioning
                        {
                            // Exactly one of Approve and Reject must be checked. Forward and
                            // Pending are not inspected here, so they matter only through the
                            // status order below.
                            if ((chkboxapproved.Checked && chkboxreject.Checked) || (chkboxapproved.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else if (leaveItems.ReportTo_EmpAutoID == objParameters.Empautoid)//if my approval is forward
                        {
                            if ((chkboxforward.Checked && chkboxreject.Checked) || (chkboxforward.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else if (leaveItems.Sanctioning_EmpAutoID == objParameters.Empautoid)//if my approval is sanctioning authority
                        {

                            if ((chkboxapproved.Checked && chkboxreject.Checked) || (chkboxapproved.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else
                        {
                            // For an employee matching neither authority, SuperAdmin included, all
                            // choices are disabled and Save is hidden. Execution then continues to
                            // the comment check below.
                            chkboxapproved.IsEnabled = false;
                            chkboxforward.IsEnabled = false;
                            chkboxpending.IsEnabled = false;
                            chkboxreject.IsEnabled = false;
                            btnSave.IsVisible = false;
                        }
                        // A null or empty comment stops the save; text made only of spaces passes.
                        if (string.IsNullOrEmpty(txtReason.Text))
                        {
                            await DisplayAlert("Alert", "Enter your comments", "Ok");
                            return;
                        }
                        else
                        {
                            // Status follows a fixed priority: Approved, then Forwarded, then
                            // Rejected, and Pending only when none of those is checked. For
                            // example, with Approve and Forward both checked, a combined authority
                            // passes the check above and sends "Approved".
                            string status = "";
                            if (chkboxapproved.Checked)
                            {
                                status = "Approved";
                            }
                            else if (chkboxforward.Checked)
                            {
                                status = "Forwarded";
                            }
                            else if (chkboxreject.Checked)
                            {
                                status = "Rejected";
                            }
                            else
                            {
                                status = "Pending";
                            }
                            await saveApprovalData(objParameters.Empautoid, leaveApp, Convert.ToString(txtReason.Text), status);
                        }
                    }
                    #endregion
                }
                else if (frm == "OD")
                {
                    if (OdItems != null)
                    {
                        // The combined check lists the sanctioning ID first here, which gives the
                        // same outcome as the leave path's order.
                        if (OdItems.Leave_Sanc_Authority == objParameters.Empautoid && OdItems.Reporting_To == objParameters.Empautoid)//if Auth is Forwarding and sanctioning
                        {
                            if ((chkboxapproved.Checked && chkboxreject.Checked) || (chkboxapproved.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else if (OdItems.Reporting_To == objParameters.Empautoid)//if my approval is forward
                        {
                            if ((chkboxforward.Checked && chkboxreject.Checked) || (chkboxforward.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else if (OdItems.Leave_Sanc_Authority == objParameters.Empautoid)//if my approval is sanctioning authority
                        {

                            if ((chkboxapproved.Checked && chkboxreject.Checked) || (chkboxapproved.Checked == false && chkboxreject.Checked == false))
                            {
                                await DisplayAlert("Alert", "Select any one option", "Ok");
                                return;
                            }
                        }
                        else
                        {
                            chkboxapproved.IsEnabled = false;
                            chkboxforward.IsEnabled = false;
                            chkboxpending.IsEnabled = false;
                            chkboxreject.IsEnabled = false;
                            btnSave.IsVisible = false;
                        }
                        if (string.IsNullOrEmpty(txtReason.Text))
                        {
                            await DisplayAlert("Alert", "Enter your comments", "Ok");
                            return;
                        }
                        else
                        {
                            string status = "";
                            if (chkboxapproved.Checked)
                            {
                                status = "Approved";
                            }
                            else if (chkboxforward.Checked)
                            {
                                status = "Forwarded";
                            }
                            else if (chkboxreject.Checked)
                            {
                                status = "Rejected";
                            }
                            else
                            {
                                status = "Pending";
                            }

                            // Unlike the leave save, the on-duty save also sends Usergroup;
                            // leaveApp holds the on-duty ID parsed in the constructor.
                            await saveApprovalODData(objParameters.Empautoid, leaveApp, Convert.ToString(txtReason.Text), status, objParameters.Usergroup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Sends the leave decision as query parameters and acts on the reply's borrowMessage.
        /// Three messages only show an alert and keep this page. Two saved messages also rebuild
        /// Myapproval and make it the main page's detail. Any other value shows nothing.
        /// </summary>
        private async Task saveApprovalData(int Empautoid, int leaveAppId, string remarks, string status)
        {
            try
            {
                // Connectivity is checked first; without a network only the alert is shown and the
                // service is not called.
                if (CrossConnectivity.Current.IsConnected)
                {
                    progressbar.IsVisible = true;
                    ActIndi.IsRunning = true;
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {

                        // Only the remarks go through Uri.EscapeDataString because they are free
                        // text; the IDs are integers and status is one of four fixed words.
                        string strResponse = await DataService.getDataFromService(stripAddress, "GetLeaveApprovalDetails/json?empApprovalAutoID=" + Empautoid + "&LeaveApplication_Id=" + leaveAppId + "&Remarks=" + Uri.EscapeDataString(remarks) + "&status=" + status + "" ?? "");
                        // A blank reply ends the call with no alert; only the progress indicator
                        // is hidden afterwards.
                        if (!string.IsNullOrWhiteSpace(strResponse))
                        {
                            if (strResponse != "ConnectFailure")
                            {
                                leaveApprovalItem resleaveApprovalItem = JsonConvert.DeserializeObject<leaveApprovalItem>(strResponse);
                                // A reply of the JSON literal null parses to null and leads to "No
                                // records found".
                                if (resleaveApprovalItem != null)
                                {
                                    //response is BorrowLeavesareavailabletoapprovereject

                                    #region MessageBoxItem.BorrowLeavesareavailabletoapprovereject
                                    switch (resleaveApprovalItem.borrowMessage)
                                    {
                                        case "Msg_BorrowLeavesareavailabletoapprovereject":
                                            await DisplayAlert("Alert", "Borrow leaves are available to approve/reject", "Ok");
                                            break;
                                        //response is CurrentyearquotaavailableforthisleavetypeBorrowLeaves
                                        case "Msg_Currentyearquotaavailableforthisleavetype":
                                            await DisplayAlert("Alert", "Current year quota available for this leave type", "Ok");
                                            break;
                                        //response is AlreadycurrentyearleaveapplicationsareavailabletoapproverejectBorrowLeaves
                                        case "Msg_Alreadycurrentyearleaveapplicationsareavailabletoapprovereject":
                                            await DisplayAlert("Alert", "Already current year leave applications are available to approve/reject", "Ok");
                                            break;
                                        //response is LeaveSanctionApplicationsaved
                                        case "Alert_LeaveSanctionApplicationSaved":
                                            await DisplayAlert("Alert", "Leave approval request saved", "Ok");
                                            // The list page is rebuilt from objParameters, so
                                            // fields this page's constructor did not set reach
                                            // Myapproval with their initial values.
                                            Myapproval myappSanctionApplicationsaved = new Myapproval(objParameters.LevelRights, objParameters.EmpCodeId,
                                            objParameters.EmpFirstName, objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                            objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID,
                                            objParameters.FY_StartDate, objParameters.FY_EndDate, objParameters.image, objParameters.hasSpecialRights, objParameters.approvalprivilege, objParameters.isMobileClockInOutEnabled);
                                            // The cast expects the app's main page to be a
                                            // MainPage; otherwise an InvalidCastException is
                                            // raised and shown by the catch below. Setting Detail
                                            // to a new NavigationPage replaces the detail stack
                                            // holding this page, and IsPresented = false closes
                                            // the flyout.
                                            MainPage objMainPage = (MainPage)App.Current.MainPage;
                                            objMainPage.Detail = new NavigationPage(myappSanctionApplicationsaved);
                                            objMainPage.IsPresented = false;
                                            break;
                                        case "Alert_LeaveSanctionApplicationSavedEmailnotsent":
                                            await DisplayAlert("Alert", "Leave approval request saved, but email not sent.", "Ok");
                                            Myapproval myappSanctionApplicationsavedEmailnotsent = new Myapproval(objParameters.LevelRights, objParameters.EmpCodeId,
                                              objParameters.EmpFirstName, objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                              objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID,
                                              objParameters.FY_StartDate, objParameters.FY_EndDate, objParameters.image, objParameters.hasSpecialRights, objParameters.approvalprivilege,objParameters.isMobileClockInOutEnabled);
                                            MainPage objMainPagen = (MainPage)App.Current.MainPage;
                                            objMainPagen.Detail = new NavigationPage(myappSanctionApplicationsavedEmailnotsent);
                                            objMainPagen.IsPresented = false;
                                            break;
                                    }

                                    #endregion
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "No records found", "Ok");
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                // On ConnectFailure, Index is pushed on top of this page instead
                                // of replacing the detail.
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
                // Reached after every path that does not throw, including those that end early,
                // and the catch hides the indicator too, so it does not stay on.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }
            catch (Exception e)
            {
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await DisplayAlert("Alert", e.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Same flow as saveApprovalData for on-duty decisions, but without the progress indicator
        /// and switching on responseMessage instead of borrowMessage.
        /// </summary>
        private async Task saveApprovalODData(int Empautoid, int odAppID, string remarks, string status, string usergroup)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {

                        // The on-duty call uses other parameter names and order: odId, status,
                        // Remarks (escaped), usergroup and empAutoid.
                        string strResponse = await DataService.getDataFromService(stripAddress, "SaveODApprovalDetails/json?odId=" + odAppID + "&status=" + status + "&Remarks=" + Uri.EscapeDataString(remarks) + "&usergroup=" + usergroup + "&empAutoid=" + Empautoid + "" ?? "");
                        if (!string.IsNullOrWhiteSpace(strResponse))
                        {
                            if (strResponse != "ConnectFailure")
                            {
                                OndutyApprovalItems resOndutyApprovalItem = JsonConvert.DeserializeObject<OndutyApprovalItems>(strResponse);
                                if (resOndutyApprovalItem != null)
                                {
                                    #region MessageBoxItem.OndutyaSanction
                                    switch (resOndutyApprovalItem.responseMessage)
                                    {
                                        case "Alert_OndutyApplicationsavedSanction":
                                            await DisplayAlert("Alert", "Onduty approval request saved", "Ok");
                                            Myapproval myapprovalSanction = new Myapproval(objParameters.LevelRights, objParameters.EmpCodeId,
                                             objParameters.EmpFirstName, objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                             objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID,
                                             objParameters.FY_StartDate, objParameters.FY_EndDate, objParameters.image, objParameters.hasSpecialRights, objParameters.approvalprivilege, objParameters.isMobileClockInOutEnabled);
                                            MainPage objMainPageOdA = (MainPage)App.Current.MainPage;
                                            objMainPageOdA.Detail = new NavigationPage(myapprovalSanction);
                                            objMainPageOdA.IsPresented = false;
                                            break;
                                        case "Alert_OndutyApplicationsavedSanctionButemailnotsend":
                                            await DisplayAlert("Alert", "Onduty approval request saved, but email not sent.", "Ok");
                                            Myapproval myapprovalSanctionEmail = new Myapproval(objParameters.LevelRights, objParameters.EmpCodeId,
                                            objParameters.EmpFirstName, objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                            objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID,
                                            objParameters.FY_StartDate, objParameters.FY_EndDate, objParameters.image, objParameters.hasSpecialRights, objParameters.approvalprivilege, objParameters.isMobileClockInOutEnabled);
                                            MainPage objMainPageOdAEmail = (MainPage)App.Current.MainPage;
                                            objMainPageOdAEmail.Detail = new NavigationPage(myapprovalSanctionEmail);
                                            objMainPageOdAEmail.IsPresented = false;
                                            break;
                                        // Only this case and the two saved cases are handled. Here
                                        // the alert is shown and the page stays open; any other
                                        // responseMessage keeps the page with no alert.
                                        case "Alert_ApprovedOnDutyEntryCannotbeModified":
                                            await DisplayAlert("Alert", "Approved onduty entry cannot be modified", "Ok");
                                            break;
                                    }

                                    #endregion
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "No records found", "Ok");
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Alert", e.ToString(), "Ok");
            }
        }
    }
}
