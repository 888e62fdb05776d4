/*
 * Shows one leave application in a popup and lets the employee delete it. The constructor starts
 * an asynchronous fetch of the application's details from the configured server and then stores
 * the employee and session values. The fetch fills the labels and shows or hides the comment
 * sections by the application's status. Deleting asks for confirmation and calls the deletion
 * endpoint with the stored employee and application ids. It then reports the returned status,
 * closes every popup and replaces the main page's detail with a new leave tab built from the
 * stored parameters. While loading, lost connectivity, an unset server address or a failed
 * connection each show an alert and push another page.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using ZaldaTia.Model;
using Xamarin.Forms;

namespace ZaldaTia.View
{
    public partial class LeaveApplicationView : PopupPage
    {
        /// <summary>
        /// Supplies the configured server address, which is read again before every request.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the most recently read server address; both the load and the deletion overwrite it
        /// before use.
        /// </summary>
        string stripAddress = "";
        DataService objCom = new DataService();

        /// <summary>
        /// Employee and application ids kept for the deletion request; the constructor sets them
        /// only after the load has already started.
        /// </summary>
        int Empautoid, intleaveAppID;
        /// <summary>
        /// Bundles the constructor's session values so deletion can rebuild the leave tab with the
        /// same arguments.
        /// </summary>
        Prop_CommonParameters objParameters = new Prop_CommonParameters();
        public LeaveApplicationView(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat,
            string dateofjoin, string leaveAppID, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebytes, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // Being async void, this call runs until its first await and then returns, so the
            // fields below are filled while the fetch is still pending; the load itself uses only
            // leaveAppID.
            LoadLeaveDetailsBasedOnID(leaveAppID);

            Empautoid = pmEmpautoid;
            // A null id converts to 0; non-numeric text throws here, outside any handler.
            intleaveAppID = Convert.ToInt32(leaveAppID);

            objParameters.LevelRights = pmlevelRights;
            objParameters.EmpCodeId = pmEmpCodeId;
            objParameters.EmpFirstName = pmEmpFirstName;
            objParameters.Usergroup = pmUsergroup;
            objParameters.Parentid = pmParentid;
            objParameters.Empautoid = pmEmpautoid;
            objParameters.Grade = pmGrade;
            objParameters.dateformat = dateformat;
            objParameters.active_yearID = pmactive_yearID;
            objParameters.dateofjoining = dateofjoin;
            objParameters.FY_StartDate = FY_StartDate;
            objParameters.FY_EndDate = FY_EndDate;
            objParameters.image = imagebytes;
            objParameters.hasSpecialRights = hasSpecialRights;
            objParameters.approvalprivilege = approvalprivilege;
            objParameters.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
        }

        /// <summary>
        /// Fetches one application by id and shows it; its only result is UI state. Any exception,
        /// including an unreadable reply, is caught and shown as a generic server error alert
        /// without navigating away.
        /// </summary>
        private async void LoadLeaveDetailsBasedOnID(String leaveAppID)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();

                    // An empty or null address means the server was never set up, so the user is
                    // sent to the settings page instead.
                    if (stripAddress != "" && stripAddress != null)
                    {
                        string data = await DataService.getDataFromService(stripAddress, "LeaveApplicationDetails/json?LeaveApplicationID=" + leaveAppID ?? "");

                        if (!string.IsNullOrWhiteSpace(data))
                        {
                            // This exact text is treated as a failed connection rather than as
                            // data.
                            if (data == "ConnectFailure")
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                            else
                            {
                                // Drops the first and last character before parsing, so a reply
                                // such as [{...}] is read as the single object inside; a
                                // one-character reply makes Substring throw and lands in the
                                // catch.
                                LeaveItems objModel = Newtonsoft.Json.JsonConvert.DeserializeObject<LeaveItems>(data.Substring(1, data.Length - 2));

                                if (objModel != null)
                                {
                                    // Example: NumberofDays 0.5 gives "(0.5 Day )" and 2 gives "(2
                                    // Days )"; a value Convert.ToDecimal cannot read throws into
                                    // the catch.
                                    lblDurationValue.Text = objModel.LeaveFromDate + " To " + objModel.LeaveToDate + " (" + objModel.NumberofDays + (Convert.ToDecimal(objModel.NumberofDays) <= 1 ? " Day" : " Days") + " )";
                                    lblSessionValue.Text = objModel.LeaveSessionFrom + " - " + objModel.LeaveSessionTo;
                                    lblReasonValue.Text = objModel.Reason;
                                    lblLeaveTypeValue.Text = objModel.LeaveType;

                                    // Only this branch shows the delete grid, and it hides every
                                    // comment section; a status other than the ones tested here
                                    // leaves labels and sections as the layout defines them.
                                    if (objModel.Status == "Pending")
                                    {
                                        SLComments.IsVisible = false;
                                        SLfwComments.IsVisible = false;
                                        SLsaComments.IsVisible = false;
                                        grdDelete.IsVisible = true;
                                        lineBreak.IsVisible = true;
                                        SLComments.HeightRequest = 0;
                                    }
                                    else if (objModel.Status == "Forwarded" || objModel.Status == "Rejected")
                                    {
                                        // The reporting section stays hidden unless name, comments
                                        // and date are all present.
                                        if (objModel.ReportTo_Name != null && objModel.ReportTo_Comments != null && objModel.ReportTo_SubmitDate != null)
                                        {
                                            // Both statuses share one section; only the icon tells
                                            // a forward from a rejection.
                                            imgforward.Source = objModel.Status == "Forwarded" ? "Forw_16x16.png": "close_circle_button.png";
                                            SLfwComments.IsVisible = true;
                                            SLComments.IsVisible = true;
                                            lblReportingTo.Text = objModel.ReportTo_Name;
                                            lblReportingToComments.Text = objModel.ReportTo_Comments;
                                            lblReportedDate.Text = objModel.ReportTo_SubmitDate;
                                        }
                                    }
                                    else if (objModel.Status == "Approved")
                                    {
                                        // The sanction section is shown for every approval, even
                                        // when the fields checked below are missing.
                                        SLsaComments.IsVisible = true;
                                        SLComments.IsVisible = true;
                                        // With full sanction data both the reporting and sanction
                                        // labels are filled; otherwise the reporting person's
                                        // details are shown as the sanctioning authority and the
                                        // reporting section is not turned on.
                                        if (objModel.Sanctioning_name != null && objModel.Sanctioning_Comments != null && objModel.Sanctioning_ApprovedDate != null)
                                        {
                                            SLfwComments.IsVisible = true;
                                            lblSanctioningAuthority.Text = objModel.Sanctioning_name;
                                            lblSanctioningAuthorityComments.Text = objModel.Sanctioning_Comments;
                                            lblSanctionedDate.Text = objModel.Sanctioning_ApprovedDate;
                                            lblReportingTo.Text = objModel.ReportTo_Name;
                                            lblReportingToComments.Text = objModel.ReportTo_Comments;
                                            lblReportedDate.Text = objModel.ReportTo_SubmitDate;
                                        }
                                        else
                                        {
                                            lblSanctioningAuthority.Text = objModel.ReportTo_Name;
                                            lblSanctioningAuthorityComments.Text = objModel.ReportTo_Comments;
                                            lblSanctionedDate.Text = objModel.ReportTo_SubmitDate;
                                        }
                                    }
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
                else
                {
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                    await Navigation.PushAsync(new Index());
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
            }
        }
        /// <summary>
        /// Awaits the alert's dismissal before running the optional callback, so the callback runs
        /// only after the alert has closed.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // With two buttons, DisplayAlert returns true only when Ok is chosen.
                var result = await DisplayAlert("Alert", "Are you sure to Delete ?", "Ok", "Cancel");
                if (result == true)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {

                        stripAddress = ba.getConfiguredIPAddressDetails();

                        // Without a configured address nothing is sent and no alert is shown.
                        if (stripAddress != "" && stripAddress != null)
                        {
                            // Uses the ids stored by the constructor, not values from the loaded
                            // details.
                            string data = await DataService.getDataFromService(stripAddress, "LeaveApplicationDeletion/json?empAutoID=" + Empautoid + "&leaveAppID=" + intleaveAppID ?? "");

                            if (!string.IsNullOrWhiteSpace(data))
                            {
                                if (data == "ConnectFailure")
                                {
                                    await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                    await Navigation.PushAsync(new Index());
                                    return;
                                }
                                // Unlike the load, the reply is parsed whole, without trimming its
                                // outer characters.
                                LeaveStatus objModel = Newtonsoft.Json.JsonConvert.DeserializeObject<LeaveStatus>(data);
                                if (objModel != null)
                                {
                                    // A DeletionStatus other than these three shows no message,
                                    // but the popups are still closed and the tab rebuilt below.
                                    switch (objModel.DeletionStatus)
                                    {
                                        case "1":
                                            await DisplayAlert("Alert", "Leave application deleted successfully", "Ok");
                                            break;
                                        case "-1":
                                            await DisplayAlert("Alert", "Leave application is not deleted", "Ok");
                                            break;
                                        case "0":
                                            await DisplayAlert("Alert", "Leave application is not found in database", "Ok");
                                            break;
                                    }
                                    // Not awaited, since CloseAllPopup is async void; popping
                                    // continues while the main page is replaced.
                                    CloseAllPopup();
                                 
                                    // Rebuilds the leave tab from the stored parameters, passing
                                    // "leave" as the tab argument.
                                    Leave_OnDutyTab p = new Leave_OnDutyTab(objParameters.LevelRights, objParameters.EmpCodeId, objParameters.EmpFirstName,
                                        objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                        objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID, objParameters.FY_StartDate, objParameters.FY_EndDate,
                                        objParameters.image, objParameters.hasSpecialRights, objParameters.approvalprivilege, "leave", objParameters.isMobileClockInOutEnabled);

                                    // The cast throws if the app's main page is not a MainPage,
                                    // and the catch then shows the exception text.
                                    var mainPage = (MainPage)Application.Current.MainPage;
                                    mainPage.Detail = p;
                                    // Hides the master menu after the detail is switched.
                                    mainPage.IsPresented = false;

                                }
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                        await Navigation.PushAsync(new Index());
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack included, unlike the load's generic
                // message.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }


        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Clears the whole popup stack, whereas OnClose removes only the topmost popup.
        /// </summary>
        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
