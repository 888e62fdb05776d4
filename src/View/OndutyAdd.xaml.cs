/*
 * Lets an employee submit an on-duty (OD) entry. The constructor stores the session values passed
 * in and sets up the date and time pickers. The save handler checks the chosen range and reason,
 * sends them to the configured server's InsertODEntry endpoint and reacts to the status string
 * that comes back. On success the main page's detail is replaced with the leave/on-duty tab opened
 * on "OD", while server rejections show a message and leave the page open for correction. The two
 * date handlers clear a picker's placeholder text once a date other than the construction-time
 * value is picked, and the save check relies on that.
 */
using System;
using System.Linq;
using System.Net.Http;
using ZaldaTia.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
namespace ZaldaTia.View
{
    public partial class OndutyAdd : ContentPage
    {
        /// <summary>
        /// Timestamp taken at construction; the date handlers compare picked dates against it to
        /// decide whether to clear the placeholder text.
        /// </summary>
        DateTime olddate;
        public OndutyAdd(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, bool ismobi_ClockIn_Out_required, string appr_privilege)
        {
            InitializeComponent();
            
            // The arguments are copied into pm so the save handler can send the employee ids and
            // year, and later pass the same set on to Leave_OnDutyTab.
            pm.LevelRights = pmlevelRights;
            pm.EmpCodeId = pmEmpCodeId;
            pm.EmpFirstName = pmEmpFirstName;
            pm.Usergroup = pmUsergroup;
            pm.Parentid = pmParentid;
            pm.Empautoid = pmEmpautoid;
            pm.Grade = pmGrade;
            pm.dateformat = dateformat;
            pm.dateofjoining = dateofjoin;
            pm.active_yearID = pmactive_yearID;
            pm.FY_StartDate = FY_StartDate;
            pm.FY_EndDate = FY_EndDate;
            pm.image = imagebyte;
            olddate = System.DateTime.Now;
            pm.hasSpecialRights = hasSpecialRights;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            // Both times start at the current time of day, so an untouched pair passes the
            // same-day time comparison in the save handler.
            tpfrmTime.Time = tptoTime.Time = DateTime.Now.TimeOfDay;
            tpfrmTime.Format = tptoTime.Format = "hh:mm tt";
            dpFromdate.Format = dpToDate.Format = "dd/MM/yyyy";
            pm.approvalprivilege = appr_privilege;
        }
        /// <summary>
        /// Field initializers run before the constructor body, so pm already exists when the
        /// constructor assigns to it.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Server base address, read again on every save; empty or null means none is configured.
        /// </summary>
        string stripAddress = "";
        DataService objCom = new DataService();
        
        BaseAddress ba = new BaseAddress();
        EmployeeBasicDetails objebd = new EmployeeBasicDetails();

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
               
                // A picker still showing "-Select Date-" has not been picked, because its handler
                // clears that text. Saving is blocked until both ends are chosen.
                if ((dpFromdate.EnterText == "-Select Date-") || (dpToDate.EnterText == "-Select Date-"))
                {
                    await DisplayAlert("Alert", "Select from & to date", "Ok");
                    return;
                }
                if (dpFromdate.Date > dpToDate.Date)
                {
                    await DisplayAlert("Alert", "To date should be greater than or equal to from date", "Ok");
                    return;
                }
                // Times are compared only when both dates fall on the same day. For example, 10:00
                // to 09:30 on one day is rejected, while 10:00 to 09:30 on a later day passes.
                if (dpFromdate.Date == dpToDate.Date && tpfrmTime.Time > tptoTime.Time)
                {
                    await DisplayAlert("Alert", "To date and time should be greater than or equal to from date and time", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(txtReason.Text))
                {
                    await DisplayAlert("Alert", "Enter reason", "Ok");
                    return;
                }

                // Convert.ToString turns null into an empty string, so missing values count as an
                // ordinary user. SuperAdmin or special rights skip this check; anyone else cannot
                // start or end an entry before today.
                if (Convert.ToString(pm.Usergroup) != "SuperAdmin" && Convert.ToString(pm.hasSpecialRights) != "True")
                {
                    DateTime currentdate = DateTime.Today;

                    if (dpFromdate.Date < currentdate || dpToDate.Date < currentdate)
                    {
                        await DisplayAlert("Alert", "OnDuty entry is not allowed for past date", "Ok");
                        return;
                    }
                }

                // Busy indicators are shown and the button is disabled so the request is not sent
                // twice while it is awaited.
                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;
                btnSave.IsEnabled = false;
                stripAddress = ba.getConfiguredIPAddressDetails();
                if (stripAddress != "" && stripAddress != null)
                {
                    // Rebuilds the picked time from hours, minutes and seconds and anchors it to
                    // today only to format it in 12-hour form. For example, 14:05 becomes "02:05
                    // PM", which is the form sent as inTime and outTime.
                    TimeSpan fromTimeSpan = new TimeSpan(tpfrmTime.Time.Hours, tpfrmTime.Time.Minutes, tpfrmTime.Time.Seconds);
                    DateTime fromTime = System.DateTime.Today.Add(fromTimeSpan);
                    string fromtime = fromTime.ToString("hh:mm tt");

                    TimeSpan toTimeSpan = new TimeSpan(tptoTime.Time.Hours, tptoTime.Time.Minutes, tptoTime.Time.Seconds);
                    DateTime totime = System.DateTime.Today.Add(toTimeSpan);
                    string toTime = totime.ToString("hh:mm tt");

                    // Dates are sent as "yyyy/MM/dd". The free-text reason goes through
                    // Uri.EscapeDataString so that characters such as & or spaces do not break the
                    // query.
                    string response = await DataService.getDataFromService(stripAddress, "InsertODEntry/json?empid=" + pm.EmpCodeId + "&EmpAutoId=" + pm.Empautoid + "&inTime=" + fromtime + "&outTime=" + toTime + "&reason=" + Uri.EscapeDataString(txtReason.Text) + "&YearSettings_Id=" + pm.active_yearID + "&FrmDate=" + dpFromdate.Date.ToString("yyyy/MM/dd") + "&ToDate=" + dpToDate.Date.ToString("yyyy/MM/dd")); 
                    
                    // An empty or whitespace response shows no message and falls through to
                    // resetting the indicators and the button.
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        // "ConnectFailure" and "[]" are both treated as a server error, which
                        // sends the user back to Index.
                        if (response != "ConnectFailure" && response != "[]")
                        {
                            OndutyInsertItems od = JsonConvert.DeserializeObject<OndutyInsertItems>(response);

                            // A null deserialization result shows nothing; the indicators are
                            // still reset after the branches.
                            if (od == null)
                            { }
                            else
                            {
                                // Each rejection status re-enables the button and keeps this page
                                // so the user can change the range. The button is also re-enabled
                                // after the branches in every case.
                                if (od.status == "Msg_MannualODDateOFJoining")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Manual OD entry date should not be before date of joining", "Ok");
                                }



                                else if (od.status == "Msg_MannualODShiftNotAllocated")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Manual OD entry is not added as shift is not allocated", "Ok");
                                }
                                else if (od.status == "AlertSelectedintimeandouttime")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Start time and end time should be entered with in the shift timings", "Ok");
                                }

                                else if (od.status == "Manual_AlreadyExists")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Manual OD entry is already added for this duration", "Ok");
                                }

                                else if (od.status == "Permissionentryalreadyavailed")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Permission entry is already availed for this duration", "Ok");
                                }

                                else if (od.status == "Leaveentryalreadyavailed")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Leave entry is already availed for this duration", "Ok");
                                }

                                else if (od.status == "Holidayentryalreadyavailed")
                                {
                                    btnSave.IsEnabled = true;
                                    await DisplayAlert("Alert", "Holiday is already availed for this duration", "Ok");
                                }



                                else if (od.status == "SuccessEmailNotSend")
                                {
                                    // This status means the entry was stored; only the message
                                    // differs from the final branch.
                                    await DisplayAlert("Alert", "OnDuty entry saved successfully,but email not sent.", "Ok" );
                                    // The master-detail page's Detail is swapped for the tab
                                    // opened on "OD" and the menu is closed, instead of pushing
                                    // onto the navigation stack.
                                    Leave_OnDutyTab page = new Leave_OnDutyTab(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "OD", pm.isMobileClockInOutEnabled);
                                    MainPage md = (MainPage)App.Current.MainPage;
                                    md.Detail = page; md.IsPresented = false;
                                }

                                else
                                {
                                    // Any status not matched above, including an unknown one, is
                                    // reported as a successful save.
                                    await DisplayAlert("Alert", "OnDuty entry saved successfully", "Ok");
                                    Leave_OnDutyTab page = new Leave_OnDutyTab(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "OD", pm.isMobileClockInOutEnabled);
                                    MainPage md = (MainPage)App.Current.MainPage;
                                    md.Detail = page; md.IsPresented = false;
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await this.Navigation.PushAsync(new Index());
                        }
                    }
                }
                else
                {
                    // No server address is configured, so the user is sent to Index.
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await this.Navigation.PushAsync(new Index());
                }
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                btnSave.IsEnabled = true;
            }
            catch (Exception ex)
            { btnSave.IsEnabled = true; progressbar.IsVisible = false; ActIndi.IsRunning = false; await DisplayAlert("Alert", ex.ToString(), "Ok"); }
        }
        private void dpFromdate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Picking a date that differs from olddate clears the placeholder, which lets the save
            // check accept this end of the range.
            if (dpFromdate.Date != olddate)
            {
                dpFromdate.EnterText = "";
            }
        }
        private void dpToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Same rule for the end date.
            if (dpToDate.Date != olddate)
            {
                dpToDate.EnterText = "";
            }
        }
    }
}
