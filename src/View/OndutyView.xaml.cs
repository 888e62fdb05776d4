/*
 * Shows one on-duty application in a popup and lets the employee delete it. The detailed
 * constructor stores the caller's session values and starts LoadingOnDutyDetails, which reads the
 * configured server address, fetches the entry as JSON and fills the labels, choosing which
 * comment sections to show from the entry's status. The delete handler asks for confirmation,
 * checks connectivity, calls the delete service with the stored employee and entry ids, reports
 * the mailStatus result, then closes every popup and rebuilds the leave/on-duty tab from the
 * stored parameters. Both service paths send the user to the settings page when no address is
 * configured, and to Index when the service returns ConnectFailure.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia.View
{
    public partial class OndutyView : PopupPage
	{
        /// <summary>
        /// Set only by the detailed constructor and both sent to the delete service, so they keep
        /// their default 0 when the other constructor was used.
        /// </summary>
        private int Empautoid = 0, intOdID = 0;
        /// <summary>
        /// Supplies the configured server address, which is read again before each service call.
        /// </summary>
        private BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the last address read; an empty or null value means nothing is configured, and the
        /// user is sent to the settings page.
        /// </summary>
        private string stripAddress = "";
        DataService objCom = new DataService();
        /// <summary>
        /// Copy of the caller's session values, kept so the delete handler can construct a
        /// Leave_OnDutyTab with the same arguments after a deletion.
        /// </summary>
        Prop_CommonParameters objParameters = new Prop_CommonParameters();
        /// <summary>
        /// Awaits a single-button alert, then runs the callback if one was given; a null callback
        /// is skipped.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText,
               Action afterHideCallback)
        {
            await DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        /// <summary>
        /// Builds the popup without contacting the server: both date labels show today's date
        /// formatted as day-month-year with dashes, and the reason label gets a fixed text, while
        /// the employee and entry ids stay 0.
        /// </summary>
        public OndutyView(string status)
        {
            InitializeComponent();
            lblFromDateValue.Text = DateTime.Now.ToString("dd-MM-yyyy");
            lblToDateValue.Text = DateTime.Now.ToString("dd-MM-yyyy");
            lblReasonValue.Text = "Going to native place for formality pooja";
        }
        public OndutyView(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid,
                        int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string ODId, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebytes, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // The load starts before the fields below are set, but it reads only its argument.
            // Because it is async void and not awaited, the constructor carries on from the first
            // await inside it.
            LoadingOnDutyDetails(ODId);
            Empautoid = pmEmpautoid;
            // Convert.ToInt32 returns 0 for a null ODId and throws for text that is not a whole
            // number, which would fail the constructor itself.
            intOdID = Convert.ToInt32(ODId);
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
        /// Async void so the constructor can start it. Nothing awaits it, so any exception raised
        /// inside is caught here and shown as an alert with the full exception text.
        /// </summary>
        async void LoadingOnDutyDetails(string ondutyID)
        {
            try
            {
                stripAddress = ba.getConfiguredIPAddressDetails();                
                if (stripAddress != "" && stripAddress != null)
                {
                    // Requests the single entry by id. The reply is either the JSON of an
                    // OnDutyItems or the literal text ConnectFailure, which is handled in the else
                    // branch below; an empty or whitespace reply leaves the labels as they are.
                    string responseFromServices = await DataService.getDataFromService(stripAddress, "GettingParticularODEntryDetails/json?ondutyID=" + ondutyID ?? "");
                    if (!string.IsNullOrWhiteSpace(responseFromServices))
                    {
                        if (responseFromServices != "ConnectFailure")
                        {
                            OnDutyItems objOnDutyEntry = JsonConvert.DeserializeObject<OnDutyItems>(responseFromServices);
                            if (objOnDutyEntry != null)
                            {
                                // Each label is overwritten only when its field is present, so a
                                // null field keeps the label's earlier text.
                                if (objOnDutyEntry.OndutyReason != null)
                                {
                                    lblReasonValue.Text = objOnDutyEntry.OndutyReason;
                                }
                                if (objOnDutyEntry.OndutyFromDate != null)
                                {
                                    lblFromDateValue.Text = objOnDutyEntry.OndutyFromDate;
                                }
                                if (objOnDutyEntry.OndutyToDate != null)
                                {
                                    lblToDateValue.Text = objOnDutyEntry.OndutyToDate;
                                }
                                // Status decides the layout: Pending hides all comment sections
                                // and shows the delete controls; Forwarded and Rejected show the
                                // reporting-to comments; Approved shows the sanctioning comments;
                                // any other status changes no visibility.
                                if (objOnDutyEntry.OndutyStatus == "Pending")
                                {
                                    SLComments.IsVisible = false;
                                    SLfwComments.IsVisible = false;
                                    SLsaComments.IsVisible = false;
                                    grdDelete.IsVisible = true;
                                    lineBreak.IsVisible = true;
                                }
                                else if (objOnDutyEntry.OndutyStatus == "Forwarded" || objOnDutyEntry.OndutyStatus == "Rejected")
                                {
                                    // Without reporting-to comments, nothing is shown for
                                    // Forwarded or Rejected, even when a name or date is present.
                                    if (objOnDutyEntry.ReportTo_Comments != null)
                                    {
                                        if (objOnDutyEntry.OndutyStatus == "Forwarded")
                                        {
                                            // The same image slot shows the forward icon for
                                            // Forwarded and the close icon for Rejected.
                                            imgforward.Source = "Forw_16x16.png";
                                        }
                                        else
                                        {
                                            imgforward.Source = "close_circle_button.png";
                                        }
                                        SLfwComments.IsVisible = true;
                                        SLComments.IsVisible = true;
                                        if (objOnDutyEntry.Reporting_ToName != null)
                                        {
                                            lblReportingTo.Text = objOnDutyEntry.Reporting_ToName;
                                        }
                                        if (objOnDutyEntry.ReportTo_Comments != null)
                                        {
                                            lblReportingToComments.Text = objOnDutyEntry.ReportTo_Comments;
                                        }
                                        if (objOnDutyEntry.ReportTo_SubmitDate != null)
                                        {
                                            lblReportedDate.Text = objOnDutyEntry.ReportTo_SubmitDate.ToString();
                                        }
                                    }
                                }
                                else if (objOnDutyEntry.OndutyStatus == "Approved")
                                {
                                    SLsaComments.IsVisible = true;
                                    SLComments.IsVisible = true;
                                    // All three sanctioning fields must be present for the
                                    // two-level view, where both the reporting-to and the
                                    // sanctioning sections are filled; the inner null checks on
                                    // those three repeat this outer condition.
                                    if (objOnDutyEntry.Leave_Sanc_AuthorityName != null && objOnDutyEntry.Sanctioning_Comments != null && objOnDutyEntry.Sanctioning_ApprovedDate != null)
                                    {
                                        SLfwComments.IsVisible = true;
                                        if (objOnDutyEntry.Leave_Sanc_AuthorityName != null)
                                        {
                                            lblSanctioningAuthority.Text = objOnDutyEntry.Leave_Sanc_AuthorityName;
                                        }
                                        if (objOnDutyEntry.Sanctioning_Comments != null)
                                        {
                                            lblSanctioningAuthorityComments.Text = objOnDutyEntry.Sanctioning_Comments;
                                        }
                                        if (objOnDutyEntry.Sanctioning_ApprovedDate != null)
                                        {
                                            lblSanctionedDate.Text = objOnDutyEntry.Sanctioning_ApprovedDate;
                                        }
                                        if (objOnDutyEntry.Reporting_ToName != null)
                                        {
                                            lblReportingTo.Text = objOnDutyEntry.Reporting_ToName;
                                        }
                                        if (objOnDutyEntry.ReportTo_Comments != null)
                                        {
                                            lblReportingToComments.Text = objOnDutyEntry.ReportTo_Comments;
                                        }
                                        if (objOnDutyEntry.ReportTo_SubmitDate != null)
                                        {
                                            lblReportedDate.Text = objOnDutyEntry.ReportTo_SubmitDate.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // When an approval lacks full sanctioning details, the
                                        // reporting-to values go into the sanctioning labels, so
                                        // the single approver appears as the sanctioning authority
                                        // and the forward section keeps its earlier visibility.
                                        if (objOnDutyEntry.Reporting_ToName != null)
                                        {
                                            lblSanctioningAuthority.Text = objOnDutyEntry.Reporting_ToName;
                                        }
                                        if (objOnDutyEntry.ReportTo_Comments != null)
                                        {
                                            lblSanctioningAuthorityComments.Text = objOnDutyEntry.ReportTo_Comments;
                                        }
                                        if (objOnDutyEntry.ReportTo_SubmitDate != null)
                                        {
                                            lblSanctionedDate.Text = objOnDutyEntry.ReportTo_SubmitDate.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else if (responseFromServices == "ConnectFailure")
                        {
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            // Index is pushed onto the navigation stack on top of the current
                            // page; it does not replace the root.
                            await Navigation.PushAsync(new Index());
                        }
                    }
                }
                else
                {
                    // Reached when no address is configured; the settings page is pushed so the
                    // user can enter the server address and port.
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new IPaddressettings());
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(),"Ok");
            }
        }
        /// <summary>
        /// Closes only the topmost popup and leaves any popups beneath it open.
        /// </summary>
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // With two buttons, DisplayAlert returns true only for Ok. Cancel ends the handler
                // without sending a request.
                if (await DisplayAlert("Alert", "Are you sure to Delete ?", "Ok", "Cancel") == true)
                {
                    // Connectivity is checked only on this path; the load path relies on the
                    // service reply instead.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        stripAddress = ba.getConfiguredIPAddressDetails();
                        if (stripAddress != "" && stripAddress != null)
                        {
                            // Sends the employee id and the entry id kept from the constructor,
                            // with the entry id passed as ManualTimeEntryId.
                            string responseFromServices = await DataService.getDataFromService(stripAddress, "DeleteOnDutyDetails/json?EmpAutoID=" + Empautoid + "&ManualTimeEntryId=" + intOdID ?? "");
                            if (!string.IsNullOrWhiteSpace(responseFromServices))
                            {
                                if (responseFromServices == "ConnectFailure")
                                {
                                    await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                    await Navigation.PushAsync(new Index());
                                    return;
                                }
                                // The delete reply reuses OnDutyItems, and only its mailStatus
                                // string is read.
                                OnDutyItems objDeleteResult = JsonConvert.DeserializeObject<OnDutyItems>(responseFromServices);
                                if (objDeleteResult != null)
                                {
                                    // Codes 1 and 1000 get the deleted message, 0 gets deleted
                                    // without mail, and -1 or any other value gets the not-deleted
                                    // message. Every case then goes on to the page reset below.
                                    if (objDeleteResult.mailStatus == "1")
                                    {
                                        await DisplayAlert("Alert", "OnDuty application deleted successfully", "Ok");
                                    }
                                    else if (objDeleteResult.mailStatus == "-1")
                                    {
                                        await DisplayAlert("Alert", "OnDuty application is not deleted", "Ok");
                                    }
                                    else if (objDeleteResult.mailStatus == "0")
                                    {
                                        await DisplayAlert("Alert", "OnDuty application is deleted successfully,but email is not sent", "Ok");
                                    }
                                    else if (objDeleteResult.mailStatus == "1000")
                                    {
                                        await DisplayAlert("Alert", "OnDuty application deleted successfully", "Ok");
                                    }
                                    else
                                    {
                                        await DisplayAlert("Alert", "OnDuty application is not deleted", "Ok");
                                    }
                                    // CloseAllPopup is async void and not awaited, so the detail
                                    // page is replaced while the popups may still be closing.
                                    CloseAllPopup();
                                    // Builds a new tab page from the stored session values, with
                                    // the literal OD as the tab argument, in place of the current
                                    // detail.
                                    Leave_OnDutyTab nxtPage = new Leave_OnDutyTab(objParameters.LevelRights, objParameters.EmpCodeId, objParameters.EmpFirstName, objParameters.Usergroup, objParameters.Parentid, objParameters.Empautoid,
                                                                                                    objParameters.Grade, objParameters.dateformat, objParameters.dateofjoining, objParameters.active_yearID,
                                                                                                    objParameters.FY_StartDate, objParameters.FY_EndDate, objParameters.image,
                                                                                                    objParameters.hasSpecialRights, objParameters.approvalprivilege, "OD", objParameters.isMobileClockInOutEnabled);
                                    // The cast throws if the app's main page is not a MainPage;
                                    // the catch below would then show that exception.
                                    MainPage md = (MainPage)Application.Current.MainPage;
                                    md.Detail = nxtPage;
                                    // Setting IsPresented to false closes the flyout menu so the
                                    // new detail page is in view.
                                    md.IsPresented = false;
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
                await DisplayAlert("Alert", ex.ToString(),"Ok");
            }
        }
        /// <summary>
        /// Unlike the back button, this closes every open popup.
        /// </summary>
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Async void wrapper that lets handlers close every popup without awaiting; an exception
        /// thrown after its await does not reach the callers' try blocks.
        /// </summary>
        async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }
    }
}
