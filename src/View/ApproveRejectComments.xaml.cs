/*
 * A popup page that collects an approver's remarks and sends a bulk approve or reject for leave,
 * on-duty or comp-off requests to a configured web service. The constructor copies the caller's
 * session details into a parameter object and records which request kind, which selected items and
 * which action apply. On save, the handler checks connectivity and remarks, builds a query for the
 * request kind and sends it through DataService. It then deserializes the JSON reply and maps its
 * message code to an alert. Codes that report a save replace the main page's detail with a fresh
 * Myapproval page, and the popup stack is then closed.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproveRejectComments : PopupPage
    {
        /// <summary>
        /// Supplies the server base address, which is read again on every save tap rather than
        /// cached at construction.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the base address for the current save; when it is empty or null no request is sent
        /// and only the finally block takes effect.
        /// </summary>
        string stripAddress = "";
        DataService objCom = new DataService();
        /// <summary>
        /// Carries the session values copied in the constructor; every branch that reports a save
        /// rebuilds a Myapproval page from these same values.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Identifiers of the selected requests, passed as given into the query as
        /// LeaveApplication_Id, odID or appsID depending on the branch.
        /// </summary>
        string selectItemlist = string.Empty;
        /// <summary>
        /// Only the exact value "Save" is sent as an approval; any other value, including the empty
        /// default, is sent as "Reject".
        /// </summary>
        string calledBy = string.Empty;
        /// <summary>
        /// Chooses the branch in the save handler: "Leave", "OD" or "COff". Any other value means
        /// nothing is sent, and the popup stays open.
        /// </summary>
        string fromLeaveOrOD = "Leave";
        /// <summary>
        /// Used only by the comp-off branch, where it becomes the Status query parameter.
        /// </summary>
        string requestStatus = "";

        /// <summary>
        /// Only stores its arguments and does no network work. selectItems, isCalledby, frm and
        /// oldStatus decide what the save sends, and the remaining values are kept so the approvals
        /// page can be rebuilt afterwards.
        /// </summary>
        public ApproveRejectComments(string selectItems, string levelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade, string dateformat, string dateofjoin, string yearid, string FY_StartDate, string FY_EndDate, Byte[] imagebyte, string hasSpecialRights, string approvalprivilege, string isCalledby,string frm,string oldStatus,bool mobileClkInOut)
        {
            // Creates the XAML controls such as editRemarks, btnSave, btnReject and ActIndi, which
            // the save handler reads later.
            InitializeComponent();
            selectItemlist = selectItems;
            pm.Empautoid = Empautoid;
            pm.LevelRights = levelRights;
            pm.FY_StartDate = FY_StartDate;
            pm.FY_EndDate = FY_EndDate;
            pm.EmpFirstName = EmpFirstName;
            pm.EmpCodeId = EmpCodeId;
            pm.Grade = Grade;
            pm.Usergroup = Usergroup;
            pm.Parentid = Parentid;
            pm.approvalprivilege = approvalprivilege;
            pm.image = imagebyte;
            pm.active_yearID = yearid;
            pm.dateformat = dateformat;
            pm.dateofjoining = dateofjoin;
            pm.hasSpecialRights = hasSpecialRights;
            calledBy = isCalledby;
            fromLeaveOrOD = frm;
            requestStatus = oldStatus;
            pm.isMobileClockInOutEnabled = mobileClkInOut;
        }

        /// <summary>
        /// Closes every popup without sending anything, so any typed remarks are discarded.
        /// </summary>
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Being async void, callers cannot await it, so code after a call continues while the
        /// popups are still being removed.
        /// </summary>
        async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync(true);
        }
        /// <summary>
        /// Each branch shares the same shape: it builds a query, sends it, checks the reply for
        /// empty or the "ConnectFailure" marker, deserializes it, and switches on a message code.
        /// </summary>
        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try {
                // When the device is offline the handler does nothing visible: there is no alert,
                // and the finally block just resets the controls.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Only empty or null remarks are rejected, so remarks made only of spaces pass
                    // this check.
                    if (editRemarks.Text == "" || editRemarks.Text == null)
                    {
                        await DisplayAlert("Alert", "Enter your comments", "Ok");
                        return;
                    }
                    // Disabling both buttons stops a second submission while the request is in
                    // flight; the finally block always turns them back on.
                    btnSave.IsEnabled = false;
                    btnReject.IsEnabled = false;
                    ActIndi.IsRunning = true;
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    String response = String.Empty;
                    if (stripAddress != "" && stripAddress != null)
                    {
                        Myapproval nextPage;
                        string isCalledBy = string.Empty;
                        // Collapses the caller's action to the two values the service accepts, for
                        // example "Approve" becomes "Reject" because it is not exactly "Save".
                        isCalledBy = calledBy == "Save" ? "Save" : "Reject";
                        if (fromLeaveOrOD == "Leave")
                        {
                            // The remarks are escaped so that spaces or ampersands cannot break
                            // the query string; for example "ok & done" is sent as
                            // "ok%20%26%20done".
                            string data = string.Format("GetbulkLeaveApprovalDetails/json?empApprovalAutoID={0}&LeaveApplication_Id={1}&Remarks={2}&usergroup={3}&calledBy={4}", pm.Empautoid, selectItemlist, Uri.EscapeDataString(editRemarks.Text), pm.Usergroup, isCalledBy);
                            // An empty or whitespace reply skips all alerts and leaves the popup
                            // open. The literal "ConnectFailure" is treated as a server error.
                            response = await DataService.getDataFromService(stripAddress, data);
                            if (!string.IsNullOrWhiteSpace(response))
                            {
                                if (response != "ConnectFailure")
                                {
                                    var approvalResult = JsonConvert.DeserializeObject<leaveApprovalItem>(response);
                                    // A reply that deserializes to null returns before
                                    // CloseAllPopup is reached, so the popup remains on screen.
                                    if (approvalResult == null) return;
                                    // The service reports its outcome as a message code in
                                    // borrowMessage. Codes that confirm a save also navigate,
                                    // while the other known codes only show an alert.
                                    switch (approvalResult.borrowMessage)
                                    {
                                        case "Msg_CantApprovePastDays":
                                            await DisplayAlert("Alert", "You can't approve past days leave applications", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            // The root page is cast to MainPage. If the root is
                                            // some other type the cast yields null and the next
                                            // line throws, and the catch block shows that
                                            // exception as an alert.
                                            var objRootPage5 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage5.Detail = new NavigationPage(nextPage);
                                            objRootPage5.IsPresented = false;
                                            break;
                                        // Informational codes such as this one leave the current
                                        // detail page in place; the popup is still closed after
                                        // the switch.
                                        case "Msg_Alreadycurrentyearleaveapplicationsareavailabletoapprovereject":
                                            await DisplayAlert("Alert", "Already current year leave applications are available to approve/reject", "Ok");
                                            break;
                                        case "Msg_Currentyearquotaavailableforthisleavetype":
                                            await DisplayAlert("Alert", "Current year quota available for this leave type", "Ok");
                                            break;
                                        case "Alert_LeaveSanctionApplicationSaved":
                                            await DisplayAlert("Alert", "Leave approval request saved", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage6 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage6.Detail = new NavigationPage(nextPage);
                                            objRootPage6.IsPresented = false;
                                            break;
                                        case "Alert_LeaveSanctionApplicationSavedEmailnotsent_Bulk":
                                        case "Alert_LeaveSanctionApplicationSavedEmailnotsent":
                                            await DisplayAlert("Alert", "Leave approval request saved, email not sent to the some employees", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage7 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage7.Detail = new NavigationPage(nextPage);
                                            objRootPage7.IsPresented = false;
                                            break;
                                        case "Msg_BorrowLeavesareavailabletoapprovereject":
                                            await DisplayAlert("Alert", "Borrow leaves are available to approve/reject", "Ok");
                                            break;
                                        // An unrecognised code pops the page beneath the popup
                                        // without any alert, and the popup stack is then closed.
                                        default:
                                            await Navigation.PopAsync();
                                            break;
                                    }
                                    // Runs for every code, so the popup closes even when the
                                    // service refused the request. It is not awaited, so the
                                    // finally block may run while the popups are still closing.
                                    CloseAllPopup();
                                }
                                else
                                {
                                    // After the server-error alert, an Index page is pushed onto
                                    // the navigation stack and this popup is not closed.
                                    await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                    await Navigation.PushAsync(new Index());
                                }
                            }
                        }
                        else if (fromLeaveOrOD == "OD")
                        {
                            // The on-duty service uses its own parameter names (odID, empAutoID,
                            // strRemarks) and a different parameter order from the leave call.
                            string query = string.Format("savebulkOndutyApproval/json?odID={0}&usergroup={1}&empAutoID={2}&calledBy={3}&strRemarks={4}", selectItemlist, pm.Usergroup, pm.Empautoid, isCalledBy, Uri.EscapeDataString(editRemarks.Text));
                            response = await DataService.getDataFromService(stripAddress, query);
                            if (!string.IsNullOrWhiteSpace(response))
                            {
                                if (response != "ConnectFailure")
                                {
                                    // On-duty replies use a different result type and carry their
                                    // code in responseMessage.
                                    var approvalResult = JsonConvert.DeserializeObject<OndutyApprovalItems>(response);
                                    if (approvalResult == null) return;
                                    // Codes not listed here produce no alert and no navigation,
                                    // but the popup is still closed below.
                                    switch (approvalResult.responseMessage)
                                    {
                                        case "EmailNotSend":
                                        case "Alert_OndutyApplicationsavedSanctionButemailnotsend":
                                            await DisplayAlert("Alert", "OnDuty approval request saved, email not sent to the some employees", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage8 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage8.Detail = new NavigationPage(nextPage);
                                            objRootPage8.IsPresented = false;
                                            break;
                                        case "Alert_OndutyApplicationsavedSanction":
                                            await DisplayAlert("Alert", "OnDuty approval request saved", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage9 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage9.Detail = new NavigationPage(nextPage);
                                            objRootPage9.IsPresented = false;
                                            break;
                                    }
                                    CloseAllPopup();
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                    await Navigation.PushAsync(new Index());
                                }
                            }
                        }
                        else if (fromLeaveOrOD == "COff")
                        {
                            string fromdate = "";
                            string todate = "";
                            // Rebuilds the date by taking characters 3–4, then 0–1, then 6–9, so
                            // the first two two-digit fields swap places, as in dd/MM/yyyy
                            // becoming MM/dd/yyyy. A value shorter than ten characters throws, and
                            // the catch block reports it.
                            fromdate = pm.FY_StartDate.Substring(3, 2) + "/" + pm.FY_StartDate.Substring(0, 2) + "/" + pm.FY_StartDate.Substring(6, 4);
                            todate = pm.FY_EndDate.Substring(3, 2) + "/" + pm.FY_EndDate.Substring(0, 2) + "/" + pm.FY_EndDate.Substring(6, 4);
                            // The comp-off call does not send the remarks, so they only act as a
                            // required field here. EmployeeName and EmployeeCodeId are sent empty,
                            // EmpCategory is fixed at 0, and appType is fixed at "Leave".
                            String data = string.Format("UpdateEmployeeOTStatus/json?EmpAutoID={0}&LevelId={1}&Status={2}&FromDate={3}&ToDate={4}&EmployeeName=&EmployeeCodeId=&UserGroupName={5}&parentLevelId={6}&EmpCategory=0&gradeLevel={7}&appsID={8}&isCalledBy={9}&appType=Leave", pm.Empautoid, pm.LevelRights, requestStatus, fromdate, todate, pm.Usergroup, pm.Parentid,  pm.Grade, selectItemlist, isCalledBy);
                            response = await DataService.getDataFromService(stripAddress, data);
                            if (!string.IsNullOrWhiteSpace(response))
                            {
                                if (response != "ConnectFailure")
                                {
                                    // Comp-off replies are read with the same result type and
                                    // borrowMessage field as leave replies, but they use their own
                                    // set of codes.
                                    var approvalResult = JsonConvert.DeserializeObject<leaveApprovalItem>(response);
                                    if (approvalResult == null) return;
                                    switch (approvalResult.borrowMessage)
                                    {
                                        case "Alert_SavedSuccessfully":
                                            await DisplayAlert("Alert", "Comp Off Requisition saved Successfully", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage11 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage11.Detail = new NavigationPage(nextPage);
                                            objRootPage11.IsPresented = false;
                                            break;
                                        case "Alert_SavedEmailnotsent":
                                            await DisplayAlert("Alert", "Comp Off Requisition saved Successfully,but email is not sent to some employees", "Ok");
                                            nextPage = new Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights,pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                                            var objRootPage12 = Xamarin.Forms.Application.Current.MainPage as MainPage;
                                            objRootPage12.Detail = new NavigationPage(nextPage);
                                            objRootPage12.IsPresented = false;
                                            break;
                                        case "Alert_NoRecordFound":
                                            await DisplayAlert("Alert", "No Record Found", "Ok");
                                            break;
                                    }
                                    // As in the other branches, this also runs when the code is
                                    // "Alert_NoRecordFound" or an unlisted code.
                                    CloseAllPopup();
                                }
                                else
                                {
                                    // In this branch the "ConnectFailure" reply shows a
                                    // connectivity message instead of a server error, and no Index
                                    // page is pushed.
                                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { await DisplayAlert("Alert", ex.ToString(), "Ok"); }
            finally
            {
                // Runs after every path, including the early returns and the caught exceptions, so
                // the buttons are re-enabled and the spinner stops even after the handler has
                // navigated away.
                btnSave.IsEnabled = true;
                btnReject.IsEnabled = true;
                ActIndi.IsRunning = false;
            }

        }
    }
}
