/*
 * Drives a Xamarin.Forms page on which an employee fills in and submits a leave application to a
 * remote HTTP service. Choosing a leave category calls loadLeaveTypes, which fills the leave-type
 * picker and caches LeaveTypes. Choosing a leave type fetches the remaining balance, and choosing
 * both sessions calls validatingDateAndSession, which asks the server for the number of days.
 * btnSave_Clicked repeats local checks on dates, sessions, reason and those two labels, then sends
 * the form's values as query parameters and maps the server's AlertMessage code to a message or to
 * navigation. State shared between these calls lives in pm, LeaveTypes, GetIPAddress,
 * payrollConfig and the text of the value labels.
 */
namespace ZaldaTia.View
{
    using Messier16.Forms.Controls;
    using Plugin.Connectivity;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;
    using ZaldaTia.Model;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class LeaveApplicationAdd : ContentPage
    {
        /// <summary>
        /// Source of the server address. Each network call reads it through
        /// getConfiguredIPAddressDetails and treats a null or empty string as "not configured".
        /// </summary>
        private BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the signed-in employee's session values set by the constructors. Empautoid,
        /// EmpCodeId, active_yearID and dateofjoining are sent as query parameters, and the whole
        /// set is handed unchanged to Leave_OnDutyTab after a successful save.
        /// </summary>
        private Prop_CommonParameters pm = new Prop_CommonParameters();
        private DataService objCom = new DataService();
        /// <summary>
        /// Leave types returned by the last loadLeaveTypes call; null until that has run. The
        /// leave-type handler, validatingDateAndSession and btnSave_Clicked find the numeric
        /// LeaveTypeId here by matching the picker's selected text against LeaveTypeName, so the
        /// picker items and this list must come from the same response.
        /// </summary>
        public List<LeaveType> LeaveTypes { get; set; }
        /// <summary>
        /// Server address as last read from ba. btnSave_Clicked does not read it again and relies
        /// on the value stored by an earlier handler.
        /// </summary>
        public string GetIPAddress { get; set; }
        /// <summary>
        /// Passed as the Format argument to DateTimeConvertion. The date strings handed over with
        /// it are always built with the month-first pattern.
        /// </summary>
        private string formatDate = "MM/dd/yyyy";
        /// <summary>
        /// Cached results of CompareCurrentdate, CompareTodate and CompareDate. Each method
        /// overwrites its flag when parsing succeeds and then returns it, so if parsing throws the
        /// flag keeps the value from the previous call (false before any call).
        /// </summary>
        bool IsValid_FromDate = false;
        bool IsValid_ToDate = false;
        bool IsValid_BothFromToDate = false;
        /// <summary>
        /// Intermediate date text produced by DateTimeConvertion inside the compare methods;
        /// overwritten on each call.
        /// </summary>
        string strFromDateTime;
        string strToDateTime;
        /// <summary>
        /// Moment captured by the full constructor. The date-selected handlers compare the current
        /// time against it before clearing a picker's placeholder text.
        /// </summary>
        DateTime olddate;
        /// <summary>
        /// Set only in the Comp Off branch of loadLeaveTypes, from the server's payrollConfig.
        /// While it is 0, btnSave_Clicked refuses a save whose available-leave label reads exactly
        /// "0"; once set, it stays set for later categories on this page.
        /// </summary>
        int payrollConfig = 0;
        /// <summary>
        /// Last size seen by OnSizeAllocated. Both start at 0 so the first real allocation always
        /// rebuilds the grid.
        /// </summary>
        double width = 0;
        double height = 0;

        /// <summary>
        /// Lightweight constructor: builds the page and session pickers and records only the
        /// employee code. Every other pm value and olddate stay at their defaults, so later
        /// requests send those defaults.
        /// </summary>
        public LeaveApplicationAdd(string TempID)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the session pickers it fills are created
            // from the XAML there.
            bindSession();
            pm.EmpCodeId = TempID;
        }

        /// <summary>
        /// Main constructor: copies every session value into pm so they can be sent to the server
        /// and passed on to Leave_OnDutyTab after saving.
        /// </summary>
        public LeaveApplicationAdd(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid,
            int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string active_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            formatDate = "MM/dd/yyyy";
            // The pickers show day-first dates, but every request and every comparison formats the
            // same DateTime values month-first. The display format can therefore change without
            // changing what is sent.
            dpToDate.Format = dpFromDate.Format = "dd/MM/yyyy";
            pm.LevelRights = pmlevelRights;
            pm.EmpCodeId = pmEmpCodeId;
            pm.EmpFirstName = pmEmpFirstName;
            pm.Usergroup = pmUsergroup;
            pm.Parentid = pmParentid;
            pm.Empautoid = pmEmpautoid;
            pm.Grade = pmGrade;
            pm.dateformat = dateformat;
            pm.dateofjoining = dateofjoin;
            pm.active_yearID = active_yearID;
            pm.FY_StartDate = FY_StartDate;
            pm.FY_EndDate = FY_EndDate;
            pm.image = imagebyte;
            pm.hasSpecialRights = hasSpecialRights;
            pm.approvalprivilege = approvalprivilege;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            // Captured before any date selection; see dpFromDate_DateSelected for how it is used.
            olddate = DateTime.Now;
            bindSession();
        }
        #region calendar
        /// <summary>
        /// Fetches the employee's availed-leave counts and builds three coloured two-line texts,
        /// each with a count on the first line and a caption on the second. If responseCode is
        /// anything other than 1, all three counts fall back to "00". A missing address sends the
        /// user to Index. An empty or whitespace response ends the method with no message.
        /// </summary>
        private async void bindingAvailedLeaveDetails(string empAutoID, string empCodeID)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The address is read again on each call, so a change in settings takes effect
                    // the next time this runs.
                    GetIPAddress = ba.getConfiguredIPAddressDetails();
                    if (GetIPAddress != "" && GetIPAddress != null)
                    {
                        // Query values are joined into the URL without escaping, so empAutoID and
                        // empCodeID must already be URL-safe.
                        string responseResult = await DataService.getDataFromService(GetIPAddress, "GetAvailedLeaveDetails/json?empAutoID=" + empAutoID + "&empCodeID=" + empCodeID + "");
                        if (!string.IsNullOrWhiteSpace(responseResult))
                        {
                            if (responseResult != "ConnectFailure")
                            {
                                FormattedString fusedx = new FormattedString();
                                FormattedString fusedym = new FormattedString();
                                FormattedString fusedz = new FormattedString();
                                #region Leave Availed Details 
                                // Drops the first and last character of the response so that the
                                // remaining text is read as one CurrentYearAvailedLeaves object. A
                                // one-character response makes Substring throw, and the catch
                                // shows that as an alert.
                                var itemsAvailed = Newtonsoft.Json.JsonConvert.DeserializeObject<CurrentYearAvailedLeaves>(responseResult.Substring(1, responseResult.Length - 2));
                                if (itemsAvailed.responseCode == 1)
                                {
                                    // A count is padded only when its text has a single character:
                                    // 5 becomes "05", while 12 and 0.5 stay as they are.
                                    string availedYear = Convert.ToString(itemsAvailed.totLeaveAvailed_CurrentYear);
                                    string availedMonth = Convert.ToString(itemsAvailed.totLeaveAvailed_CurrentMonth);
                                    string pendingMonth = Convert.ToString(itemsAvailed.totLeavePending_CurrentMonth);
                                    fusedx.Spans.Add(new Span
                                    {
                                        Text = (availedYear.Length <= 1 ? "0" + availedYear : availedYear) + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#0085B2")
                                    });
                                    fusedx.Spans.Add(new Span
                                    {
                                        Text = "Leave Availed on Current Year",
                                        ForegroundColor = Color.FromHex("#0085B2")
                                    });
                                    fusedym.Spans.Add(new Span
                                    {
                                        Text = (availedMonth.Length <= 1 ? "0" + availedMonth : availedMonth) + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#00B285")
                                    });
                                    fusedym.Spans.Add(new Span
                                    {
                                        Text = "Leave Availed on Current Month",
                                        ForegroundColor = Color.FromHex("#00B285")
                                    });
                                    fusedz.Spans.Add(new Span
                                    {
                                        Text = (pendingMonth.Length <= 1 ? "0" + pendingMonth : pendingMonth) + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#FF7F00")
                                    });
                                    fusedz.Spans.Add(new Span
                                    {
                                        Text = "Leave Pending",
                                        ForegroundColor = Color.FromHex("#FF7F00")
                                    });
                                }
                                else
                                {
                                    // Fallback when the service reports no data: every count shows
                                    // as "00" with the same captions and colours as the normal
                                    // case.
                                    fusedx.Spans.Add(new Span
                                    {
                                        Text = "00" + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#0085B2")
                                    });
                                    fusedx.Spans.Add(new Span
                                    {
                                        Text = "Leave Availed on Current Year",
                                        ForegroundColor = Color.FromHex("#0085B2")
                                    });
                                    fusedym.Spans.Add(new Span
                                    {
                                        Text = "00" + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#00B285")
                                    });
                                    fusedym.Spans.Add(new Span
                                    {
                                        Text = "Leave Availed on Current Month",
                                        ForegroundColor = Color.FromHex("#00B285")
                                    });
                                    fusedz.Spans.Add(new Span
                                    {
                                        Text = "00" + Environment.NewLine,
                                        ForegroundColor = Color.FromHex("#FF7F00")
                                    });
                                    fusedz.Spans.Add(new Span
                                    {
                                        Text = "Leave Pending",
                                        ForegroundColor = Color.FromHex("#FF7F00")
                                    });
                                }
                                #endregion
                            }
                            else
                            {
                                // The text "ConnectFailure" from the service layer is treated as a
                                // server outage, and the user is sent to Index.
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else
                    {
                        // No address has been configured, so no request is made and the user is
                        // sent to Index.
                        await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new Index());
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a JSON parsing error, is shown to the user with its
                // full text.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        #endregion
        #region event
        /// <summary>
        /// Reloads leave types whenever the category changes. When the picker is cleared,
        /// SelectedItem is null and Convert.ToString returns an empty string, which is not
        /// "-Select-", so loadLeaveTypes runs in that case too. Only an item whose text is exactly
        /// "-Select-" resets the sessions and controls.
        /// </summary>
        private async void ddlleavegroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToString(ddlleavegroup.SelectedItem) != "-Select-")
                {
                    await loadLeaveTypes();
                }
                else
                {
                    // Refilling the session pickers clears their selections, so the user must
                    // choose sessions again before the days are recalculated.
                    bindSession();
                    ClearControls();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Both session pickers call validatingDateAndSession, which does nothing until category,
        /// leave type and both sessions are all chosen.
        /// </summary>
        private async void ddlfrmsession_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the day-count request surface here and are shown with their full
                // text.
                await validatingDateAndSession();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        private async void ddlTosession_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                await validatingDateAndSession();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Fetches the available balance for the chosen leave type. For every category except Comp
        /// Off, the numeric id is looked up in LeaveTypes; for Comp Off it stays 0. The first item
        /// in the server's list decides the label: "Fail" or empty shows 0.0, "R" shows 0.0 with an
        /// ineligibility alert, and anything else shows NoofDaysLeave.
        /// </summary>
        private async void ddlLeaveType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Clearing the picker raises this event with index -1. That case is ignored,
                    // so no request is made.
                    if (ddlLeaveType.SelectedIndex != -1)
                    {

                        GetIPAddress = ba.getConfiguredIPAddressDetails();
                        if (GetIPAddress != "" && GetIPAddress != null)
                        {
                            int LeaveTypeId = 0;
                            // The category is matched on its exact display text, so renaming the
                            // Comp Off item changes which branch runs.
                            if (Convert.ToString(ddlleavegroup.SelectedItem) != "Comp Off")
                            {
                                foreach (LeaveType leavetype in LeaveTypes)
                                {
                                    if (Convert.ToString(ddlLeaveType.SelectedItem) == leavetype.LeaveTypeName)
                                    {
                                        // Convert.ToInt16 limits ids to -32768..32767. A larger id
                                        // throws and ends in the catch's generic message.
                                        LeaveTypeId = Convert.ToInt16(leavetype.LeaveTypeId);
                                        break;
                                    }
                                }
                            }
                            // The category's display text is sent as LeaveType and the numeric id
                            // is sent separately. Dates are sent month-first.
                            string responseResult = await DataService.getDataFromService(GetIPAddress, "AvailableLeaves/json?EmployeeID=" + pm.Empautoid + "&Leavefrom=" + dpFromDate.Date.ToString("MM/dd/yyyy") + "&Leaveto=" + dpToDate.Date.ToString("MM/dd/yyyy") + "&LeaveType=" + ddlleavegroup.SelectedItem + "&YearSettingID=" + pm.active_yearID + "&LeaveTypeId=" + LeaveTypeId + "");
                            if (!string.IsNullOrWhiteSpace(responseResult))
                            {
                                if (responseResult != "ConnectFailure")
                                {
                                    var items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LeaveType>>(responseResult);
                                    if (items != null)
                                    {
                                        // Only the first element is read. An empty list throws on
                                        // items[0] and ends in the catch's "Error in retrieving
                                        // details" alert.
                                        if (items[0].isValid == "Fail" || items[0].isValid == "")
                                        {
                                            lblAvailableLeavesvalue.Text = "0.0";
                                        }
                                        else if (items[0].isValid == "R")
                                        {
                                            lblAvailableLeavesvalue.Text = "0.0";
                                            await DisplayAlert("Alert", "Presently not eligible for this leave", "Ok");
                                        }
                                        else
                                        {
                                            lblAvailableLeavesvalue.Text = Convert.ToString(items[0].NoofDaysLeave);
                                            // Refills the session pickers after a new balance
                                            // arrives, so the day count must be recomputed by
                                            // choosing sessions again.
                                            bindSession();
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Alert", "Error in retrieving details", "Ok");
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "Server Error. Connect some other time", "Ok");
                                    // A ConnectFailure response leaves this page for Index, and
                                    // the form values are not kept.
                                    await Navigation.PushAsync(new Index());
                                }
                            }
                        }
                        else
                        {
                            // With no configured address no request is made, and the user is taken
                            // to Index.
                            await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                            await Navigation.PushAsync(new Index());
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Error in retrieving details", "Ok");
            }
        }

        /// <summary>
        /// Returns the form to its starting state. It clears the three value labels and the reason,
        /// sets both dates to now, restores the to-date placeholder and deselects all four pickers.
        /// Deselecting a category that was selected raises ddlleavegroup_SelectedIndexChanged.
        /// </summary>
        void btnRest_Clicked(System.Object sender, System.EventArgs e)
        {
            lblAvailableLeavesvalue.Text = lblNoDaysvalue.Text = txtReason.Text = "";
            dpToDate.Date = dpFromDate.Date = DateTime.Now;
            dpToDate.EnterText = "-Select Date-";
            ddlLeaveType.SelectedIndex = ddlTosession.SelectedIndex = ddlfrmsession.SelectedIndex = ddlleavegroup.SelectedIndex = -1;
        }
        /// <summary>
        /// Validates the form locally in a fixed order, stopping at the first failure with an
        /// alert, and then submits the application. The order is: both dates chosen, from not after
        /// to, category chosen, same-day session order, leave type, both sessions, reason, day
        /// count, remaining balance, past-date rules, connectivity. Only after every check passes
        /// does it show the progress indicator and disable both buttons, which blocks a second
        /// submit while the request is pending.
        /// </summary>
        async void btnSave_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                /*Validate the Calendar Date*/
                if (dpFromDate.EnterText == "-Select Date-" || dpToDate.EnterText == "-Select Date-")
                {
                    await DisplayAlert("Alert", "Select from & to date", "Ok");
                    return;
                }
                /*Validate the Calendar Date*/
                if (dpFromDate.Date > dpToDate.Date)
                {
                    await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                    return;
                }

                // After the early return above, from is never after to here, so this condition
                // depends only on whether a category is selected.
                if (ddlleavegroup.SelectedIndex != -1 && dpFromDate.Date <= dpToDate.Date)
                {
                    /*Same Day,Same Session*/
                    if (dpFromDate.Date == dpToDate.Date)
                    {
                        // On the same day, Second half to First half would end before it starts,
                        // so that pair is rejected. All other same-day pairs pass.
                        if (Convert.ToString(ddlfrmsession.SelectedItem) == "Second half" && Convert.ToString(ddlTosession.SelectedItem) == "First half")
                        {
                            await DisplayAlert("Alert ", "Invalid Session Selection", "Ok");
                            return;
                        }
                    }

                    if (ddlLeaveType.SelectedIndex != -1)
                    {
                        if (ddlfrmsession.SelectedIndex == -1)
                        {
                            await DisplayAlert("Alert", "Select from session", "Ok");
                            return;
                        }
                        if (ddlTosession.SelectedIndex == -1)
                        {
                            await DisplayAlert("Alert", "Select to session", "Ok");
                            return;
                        }
                        // A reason of only spaces passes this test; it is then escaped and sent as
                        // written.
                        if (txtReason.Text == null || txtReason.Text == "")
                        {
                            await DisplayAlert("Alert", "Fill reason", "Ok");
                            return;
                        }
                        // The day count comes from validatingDateAndSession. An empty value, "-"
                        // or "0" means no valid count is in place, for example after the sessions
                        // were refilled.
                        if (lblNoDaysvalue.Text == null || lblNoDaysvalue.Text == "" || lblNoDaysvalue.Text == "-" || lblNoDaysvalue.Text == "0")
                        {
                            await DisplayAlert("Alert", "Number of days applied should not be empty", "Ok");
                            return;
                        }
                        // A zero balance blocks saving only while payrollConfig is 0. The test
                        // compares the label text with "0" exactly.
                        if (lblAvailableLeavesvalue.Text == "0" && payrollConfig == 0)
                        {
                            await DisplayAlert("Alert", "Remaining number of days should not be Zero. verify your quota", "Ok");
                            return;
                        }

                        // All three date checks must pass: from not before today, from not after
                        // to, and to not before today. SuperAdmin users, and users whose
                        // hasSpecialRights is "True", pass both today checks whatever the date.
                        if (CompareCurrentdate() == false || CompareDate() == false || CompareTodate() == false)
                        {
                            await DisplayAlert("Alert", "Entry for past day(s) is not allowed", "Ok");
                            return;
                        }
                        // DateDifference returns an inclusive count and is negative only when the
                        // to date comes before the from date.
                        if (DateDifference(dpFromDate.Date, dpToDate.Date) < 0)
                        {
                            await DisplayAlert("Alert", "To date should be greater than from date", "Ok");
                            return;
                        }
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            // From here to the end of the try block both buttons stay disabled.
                            // The lines after the outer if, and the catch, enable them again.
                            progressbar.IsVisible = true;
                            ActIndi.IsRunning = true;
                            btnRest.IsEnabled = false;
                            btnSave.IsEnabled = false;
                            // Uses the address stored by an earlier handler; this handler does not
                            // call getConfiguredIPAddressDetails itself.
                            if (GetIPAddress != "" && GetIPAddress != null)
                            {
                                int LeaveTypeId = 0;

                                // Finds the numeric id by name in LeaveTypes. For Comp Off the
                                // picker holds "Others", so the id stays 0 unless the Comp Off
                                // response included a type with that name.
                                foreach (LeaveType leavetype in LeaveTypes)
                                {
                                    if (Convert.ToString(ddlLeaveType.SelectedItem) == leavetype.LeaveTypeName)
                                    {
                                        LeaveTypeId = Convert.ToInt16(leavetype.LeaveTypeId);
                                        break;
                                    }
                                }

                                // Every form value goes into the query string. Only Reason goes
                                // through Uri.EscapeDataString, so free text with spaces, & or #
                                // is encoded. The other values go in as displayed, and TotalDays
                                // and RemNoOfDays are read straight from the labels.
                                string responseResult = await DataService.getDataFromService(GetIPAddress, "LeaveApplicationAdd/json?EmployeeID=" + pm.Empautoid + "" +
                                                                                                                                  "&LeaveStartDate=" + dpFromDate.Date.ToString("MM/dd/yyyy") + "" +
                                                                                                                                  "&LeaveEndDate=" + dpToDate.Date.ToString("MM/dd/yyyy") + "" +
                                                                                                                                  "&LeaveType=" + Convert.ToString(ddlleavegroup.SelectedItem) + "" +
                                                                                                                                  "&YearSettingID=" + pm.active_yearID + "" +
                                                                                                                                  "&LeaveTypeId=" + LeaveTypeId + "" +
                                                                                                                                  "&SessionFrom=" + Convert.ToString(ddlfrmsession.SelectedItem) + "" +
                                                                                                                                  "&SessionTo=" + Convert.ToString(ddlTosession.SelectedItem) + "" +
                                                                                                                                  "&TotalDays=" + Convert.ToString(lblNoDaysvalue.Text) + "" +
                                                                                                                                  "&Reason=" + Uri.EscapeDataString(Convert.ToString(txtReason.Text)) + "" +
                                                                                                                                  "&RemNoOfDays=" + Convert.ToString(lblAvailableLeavesvalue.Text) + "");

                                // An empty or whitespace response ends here with no message; the
                                // indicator and buttons are restored after the outer if.
                                if (!string.IsNullOrWhiteSpace(responseResult))
                                {
                                    if (responseResult != "ConnectFailure")
                                    {
                                        // The whole response is read as one
                                        // LeaveApplication_Insert object, with no characters
                                        // stripped, unlike the day-count and availed-leave calls.
                                        var items = Newtonsoft.Json.JsonConvert.DeserializeObject<LeaveApplication_Insert>(responseResult);
                                        if (items != null)
                                        {
                                            // Maps each server code to a message for the user.
                                            // Every failure code enables both buttons and leaves
                                            // the form filled in so it can be corrected. The two
                                            // success codes open Leave_OnDutyTab instead. A code
                                            // not listed here shows nothing, and the buttons are
                                            // enabled again by the lines after the outer if.
                                            switch (items.AlertMessage)
                                            {
                                                case "Msg_InvalidDateFormat":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Invalid Date Format", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leavedurationshouldnotbelessthanthecurrentyear":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave duration should not be less than the current year", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveentrycrossingmonth":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave entry is crossing the month so split as monthwise,then update", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveshouldnotbeappliedpastdays":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave should not be applied for past days", "Ok");
                                                        break;
                                                    }
                                                case "Msg_SelectvalidLeavetype":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select valid Leave type", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveapplicationcannotberaisedbeyondnextyear":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave application cannot be raised beyond the next year", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveapplicationcannotbeappliedforcrossyear":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave application cannot be applied for cross year, so please enter the leave for next year as a separate leave application", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveapplicationcannotberaisedcurrentyear":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave application cannot be raised beyond the current year", "Ok");
                                                        break;
                                                    }
                                                case "Msg_LeavedatesPolicyperiod":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave dates should be within the Policy period", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leavedatesarenotapplicable":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave dates are not applicable", "Ok");
                                                        break;
                                                    }
                                                case "Msg_LeavedatesDateofJoining":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave dates should be greater than Date of Joining", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Shiftnotallocated":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Shift not allocated for these leave days", "Ok");
                                                        break;
                                                    }

                                                case "Msg_MaxLeaveTakenExceedsInMonth":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        // This message names CL whatever leave type is
                                                        // selected.
                                                        await DisplayAlert("Alert", "CL Leave Exceeds the Limit", "Ok");
                                                        break;
                                                    }

                                                case "Msg_MaxLeaveTakenInMonth":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "CL already taken in this month", "Ok");
                                                        break;
                                                    }
                                                case "Msg_HalfDayIsDisabled":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Half day is not allowed", "Ok");
                                                        break;
                                                    }
                                                case "Msg_InvalidYear":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select valid year", "Ok");
                                                        break;
                                                    }
                                                case "Msg_NoLeavePolicyDates":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "No Leave Policy exists for this Leave From Date or To Date", "Ok");
                                                        break;
                                                    }
                                                case "Msg_ApplicableAfterDays":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave should be applied, applicable after days", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Holiday":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are selecting Holiday", "Ok");
                                                        break;
                                                    }
                                                case "Msg_WeeklyOffFromDate":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are selecting Weekly Off in From date", "Ok");
                                                        break;
                                                    }
                                                case "Msg_WeeklyOffToDate":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are selecting Weekly Off in To date", "Ok");
                                                        break;
                                                    }
                                                case "WeeklyOff":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are selecting Weekly Off", "Ok");
                                                        break;
                                                    }
                                                case "Msg_HolidayWeeklyOff":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave Application cannot be raised during Weekly Off / Global Holiday", "Ok");
                                                        break;
                                                    }
                                                case "Msg_NoLeaveTypeId":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select Leave and LeaveTypeId", "Ok");
                                                        break;
                                                    }
                                                case "Msg_halfdayleavesaturday":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "kindly apply half day leave in saturday", "Ok");
                                                        break;
                                                    }
                                                case "Msg_splithalfdayleavesaturday":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "kindly split up the records and apply half day leave in saturday", "Ok");
                                                        break;
                                                    }
                                                case "Msg_CantAppliedMoreThan2DaysContinously":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Cant Applied Leave More Than [2] Days Continously", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Leaveexceedsremainingnumber":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        // The selected leave type's text starts the message;
                                                        // an item named X produces "X Leave exceeds the
                                                        // remaining number of leaves".
                                                        await DisplayAlert("Alert", ddlLeaveType.SelectedItem + " Leave exceeds the remaining number of leaves", "Ok");
                                                        break;
                                                    }
                                                case "Msg_LeaveExceedsquotaMonth":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", ddlLeaveType.SelectedItem + " Leave Exceeds the quota", "Ok");
                                                        break;
                                                    }
                                                case "Msg_SelfEmp":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select employee", "Ok");
                                                        break;
                                                    }
                                                case "Msg_NoCompOff":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "No compensation available", "Ok");
                                                        break;
                                                    }
                                                case "Msg_SelLeaveType":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select a leave type", "Ok");
                                                        break;
                                                    }
                                                case "Msg_DaysShouldGreater":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Number of days applied should be greater than zero", "Ok");
                                                        break;
                                                    }
                                                case "Msg_NoOfdayslessToRemining":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Number of days applied should be less than or equal to remaining number of leaves", "Ok");
                                                        break;
                                                    }
                                                case "Msg_Maxdaysexceed":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Maximum days/spell exceeded", "Ok");
                                                        break;
                                                    }
                                                case "Msg_MinDayslimit":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Minimum days/spell lesser than the limit", "Ok");
                                                        break;
                                                    }
                                                case "Msg_exceedSpell":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are exceeding the spell", "Ok");
                                                        break;
                                                    }
                                                case "Msg_NoPolicyLeave":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "No leave policy defined for this employee for these days", "Ok");
                                                        break;
                                                    }
                                                case "Msg_exceedLeave":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are exceeding the leave limit", "Ok");
                                                        break;
                                                    }
                                                case "Msg_RestirctHolidays":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Restricted holiday already applied", "Ok");
                                                        break;
                                                    }
                                                case "Msg_exceedRestrictHoliday":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "You are exceeding the restricted holiday leave limit", "Ok");
                                                        break;
                                                    }
                                                case "Msg_SelectHolidayToDate":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select valid holiday to date", "Ok");
                                                        break;
                                                    }
                                                case "Msg_SelectValidHoliday":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Select valid holiday from date", "Ok");
                                                        break;
                                                    }
                                                case "Msg_LeaveAfterPermission":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave after permission not allowed", "Ok");
                                                        break;
                                                    }
                                                case "Msg_LeaveBeforePermission":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave before permission not allowed", "Ok");
                                                        break;
                                                    }
                                                case "Msg_PermissionApplied":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Permission already applied for this day", "Ok");
                                                        break;
                                                    }
                                                case "Msg_PermissionappliedDates":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Permission has already applied for these dates", "Ok");
                                                        break;
                                                    }
                                                case "Msg_ApprovalSettings":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Approval settings yet to defined for this company", "Ok");
                                                        break;
                                                    }
                                                case "Alert_ApplySeparateLeaveforFromdateandToDate":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Apply separate leave for fromdate and toDate", "Ok");
                                                        break;
                                                    }
                                                case "Alert_ApplyLeaveonavailableYearsettingsDays":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Apply leave on available year settings days", "Ok");
                                                        break;
                                                    }
                                                case "Msg_AlreadyApplied":
                                                    {
                                                        btnSave.IsEnabled = true;
                                                        btnRest.IsEnabled = true;
                                                        await DisplayAlert("Alert", "Leave has already applied for these dates", "Ok");
                                                        break;
                                                    }
                                                // On success the form is not reset. The master
                                                // page's Detail is replaced with a new
                                                // Leave_OnDutyTab opened on its "leave" view with
                                                // the same session values, and the side menu is
                                                // closed. The cast needs
                                                // Application.Current.MainPage to be a MainPage; any
                                                // other page type throws, and the catch reports it.
                                                case "Alert_LeaveApplicationSaved":
                                                    {
                                                        await DisplayAlert("Alert", "Leave application saved successfully", "Ok");
                                                        var page = new Leave_OnDutyTab(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "leave", pm.isMobileClockInOutEnabled);
                                                        var master = (MainPage)Application.Current.MainPage;
                                                        master.Detail = page;
                                                        master.IsPresented = false;
                                                        break;
                                                    }
                                                // The application was saved on the server but its
                                                // email step did not complete. Navigation is the
                                                // same as in the success case.
                                                case "Alert_LeaveApplicationSavedEmailnotsent":
                                                    {
                                                        await DisplayAlert("Alert", "Leave application saved, email not sent", "Ok");
                                                        var page = new Leave_OnDutyTab(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "leave", pm.isMobileClockInOutEnabled);
                                                        var master = (MainPage)Application.Current.MainPage;
                                                        master.Detail = page;
                                                        master.IsPresented = false;
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On a ConnectFailure, the buttons are enabled and the
                                        // user is sent to Index.
                                        btnSave.IsEnabled = true;
                                        btnRest.IsEnabled = true;
                                        await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                        await Navigation.PushAsync(new Index());
                                    }
                                }
                            }
                            else
                            {
                                // Reached when no earlier handler has stored an address.
                                btnSave.IsEnabled = true;
                                btnRest.IsEnabled = true;
                                await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                        else
                        {
                            // No request is made. The buttons are still enabled, because they are
                            // disabled only inside the connected branch.
                            await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "Select leave type", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "Select leave category", "Ok");
                }
                // Every path that reaches the end of the try block, including unlisted server
                // codes, hides the indicator and enables the buttons.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                btnSave.IsEnabled = true;
                btnRest.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // The catch repeats that restore so that an exception during the request or
                // navigation does not leave the buttons disabled.
                btnSave.IsEnabled = true;
                btnRest.IsEnabled = true;
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        #endregion
        /// <summary>
        /// Counts days inclusively when d2 is on or after d1, and otherwise returns the plain
        /// negative difference. Examples: d1 = 1 March and d2 = 3 March gives 2 + 1 = 3; d1 = d2
        /// gives 1; d1 = 3 March and d2 = 1 March gives -2. TimeSpan.Days truncates, so two moments
        /// 23 hours apart give 0 + 1 = 1.
        /// </summary>
        public int DateDifference(DateTime d1, DateTime d2)
        {
            int days;
            var d3 = d2.Subtract(d1);
            if (d3.Days >= 0) { days = (d3.Days + 1); }
            else { days = (d3.Days); }
            return (days);
        }
        /// <summary>
        /// Loads the leave types for the selected category and date range. For ordinary categories
        /// it refills ddlLeaveType with each LeaveTypeName and stops at the first entry marked
        /// "CrossLeavePolicy", "Fail" or empty, showing an alert; items added before that entry
        /// remain. For Comp Off it lists no types: it takes the balance and payrollConfig from the
        /// response and offers a single "Others" item, which it selects at once.
        /// </summary>
        public async Task loadLeaveTypes()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // The address is read again here, and this also refreshes the GetIPAddress value
                // that btnSave_Clicked later uses.
                GetIPAddress = ba.getConfiguredIPAddressDetails();
                if (GetIPAddress != "" && GetIPAddress != null)
                {
                    // The category's display text is sent as the LeaveType parameter, so the
                    // picker's item texts must match what the service expects.
                    string responseResult = await DataService.getDataFromService(GetIPAddress, "LeaveType/json?EmployeeID=" + pm.Empautoid + "&Leavefrom=" + dpFromDate.Date.ToString("MM/dd/yyyy") + "&Leaveto=" + dpToDate.Date.ToString("MM/dd/yyyy") + "&LeaveType=" + ddlleavegroup.SelectedItem + "&YearSettingID=" + pm.active_yearID + "");
                    if (!string.IsNullOrWhiteSpace(responseResult))
                    {
                        // Comp Off is detected by its exact display text; a renamed item would
                        // fall into this ordinary branch.
                        if (responseResult != "ConnectFailure" && Convert.ToString(ddlleavegroup.SelectedItem) != "Comp Off")
                        {

                            // Replaces the cached list before the picker is refilled, so the name
                            // lookups in the other handlers match the new items.
                            LeaveTypes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LeaveType>>(responseResult);
                            if (LeaveTypes != null)
                            {
                                // Empties the picker before adding, so items from a previous
                                // category never mix with the new ones.
                                ddlLeaveType.Items.Clear();
                                foreach (LeaveType leavetype in LeaveTypes)
                                {
                                    // A single "CrossLeavePolicy" entry ends the whole load,
                                    // leaving only the types added before it.
                                    if (leavetype.isValid == "CrossLeavePolicy")
                                    {
                                        await DisplayAlert("Alert", "The leave duration crosses the leave policy", "Ok");
                                        return;
                                    }
                                    // A "Fail" or empty isValid clears the two value labels and
                                    // resets the sessions. The message names LOP or Restricted
                                    // Holiday when that category is selected, and otherwise is a
                                    // generic policy message.
                                    if (leavetype.isValid == "Fail" || leavetype.isValid == "")
                                    {
                                        if (Convert.ToString(ddlleavegroup.SelectedItem) == "LOP")
                                        {
                                            bindSession();
                                            lblNoDaysvalue.Text = "";
                                            lblAvailableLeavesvalue.Text = "";
                                            await DisplayAlert("Alert", "LOP not defined", "Ok");
                                            return;
                                        }
                                        else if (Convert.ToString(ddlleavegroup.SelectedItem) == "Restricted Holiday")
                                        {
                                            bindSession();
                                            lblNoDaysvalue.Text = "";
                                            lblAvailableLeavesvalue.Text = "";
                                            await DisplayAlert("Alert", "Restricted holiday not defined", "Ok");
                                            return;
                                        }
                                        else
                                        {
                                            bindSession();
                                            lblNoDaysvalue.Text = "";
                                            lblAvailableLeavesvalue.Text = "";
                                            await DisplayAlert("Alert", "Leave policy not defined", "Ok");
                                            return;
                                        }
                                    }
                                    ddlLeaveType.Items.Add(leavetype.LeaveTypeName);
                                }
                            }
                        }
                        else if (responseResult != "ConnectFailure" && Convert.ToString(ddlleavegroup.SelectedItem) == "Comp Off")
                        {
                            // The Comp Off response also replaces LeaveTypes, which
                            // btnSave_Clicked then searches for the name "Others".
                            LeaveTypes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LeaveType>>(responseResult);
                            if (LeaveTypes != null)
                            {
                                // If several entries come back, the label and payrollConfig end
                                // with the values of the last one. An empty list leaves both
                                // unchanged.
                                foreach (LeaveType leavetype in LeaveTypes)
                                {
                                    lblAvailableLeavesvalue.Text = Convert.ToString(leavetype.NoofDaysLeave );
                                    payrollConfig = leavetype.payrollConfig;
                                }
                            }
                            // After Clear the index is -1, so selecting index 0 raises
                            // ddlLeaveType_SelectedIndexChanged. That handler requests the balance
                            // again with LeaveTypeId 0 and replaces the label with its own
                            // response.
                            ddlLeaveType.Items.Clear();
                            ddlLeaveType.Items.Add("Others");
                            ddlLeaveType.SelectedIndex = 0;
                        }
                        else
                        {
                            // A ConnectFailure response in either category ends here and navigates
                            // to Index.
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await Navigation.PushAsync(new Index());
                        }
                    }
                }
                else
                {
                    // Here a missing address opens the address settings page rather than Index.
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new IPaddressettings());
                }
            }
            else
            {
                await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
            }
        }
        #region functions
        /// <summary>
        /// Refills both session pickers with exactly two items, which fixes the index meanings used
        /// by validatingDateAndSession: 0 is "First half" and 1 is "Second half". Clearing the
        /// items also clears any selection.
        /// </summary>
        private void bindSession()
        {
            ddlfrmsession.Items.Clear();
            ddlfrmsession.Items.Add("First half");
            ddlfrmsession.Items.Add("Second half");
            // The Title is the prompt shown while nothing is selected.
            ddlfrmsession.Title = "-Select-";
            ddlTosession.Items.Clear();
            ddlTosession.Items.Add("First half");
            ddlTosession.Items.Add("Second half");
            ddlTosession.Title = "-Select-";
        }
        /// <summary>
        /// Clears the day count and deselects the category and both sessions. The leave-type
        /// picker, reason, dates and balance label are left as they are.
        /// </summary>
        private void ClearControls()
        {
            lblNoDaysvalue.Text = "";
            ddlleavegroup.SelectedIndex = -1;
            ddlfrmsession.SelectedIndex = -1;
            ddlTosession.SelectedIndex = -1;
        }
        /// <summary>
        /// Asks the server for the number of days applied once category, leave type and both
        /// sessions are chosen. It first rejects a same-day Second half to First half locally. It
        /// then resolves the leave type id ("Others" for Comp Off) and sends the dates month-first
        /// with the employee and year ids. It checks the response flags in order and stops at the
        /// first blocking one; otherwise it writes difference into the day label and explains any
        /// weekly-off or holiday adjustment shown by ResponseNo.
        /// </summary>
        private async Task validatingDateAndSession()
        {
            if (ddlleavegroup.SelectedIndex != -1 && ddlLeaveType.SelectedIndex != -1 && ddlfrmsession.SelectedIndex != -1 && ddlTosession.SelectedIndex != -1)
            {
                // Index 1 is Second half and 0 is First half, in the order bindSession adds them.
                // Both the day label and the selections are cleared.
                if (ddlfrmsession.SelectedIndex == 1 && ddlTosession.SelectedIndex == 0 && dpFromDate.Date == dpToDate.Date)
                {
                    lblNoDaysvalue.Text = "";
                    ClearControls();
                    await DisplayAlert("Alert", "Select valid from session and to session", "Ok");
                    return;
                }

                GetIPAddress = ba.getConfiguredIPAddressDetails();
                if (GetIPAddress != "" && GetIPAddress != null)
                {

                    string leaveTypeId = "0";

                    // For Comp Off no lookup is made, and the text "Others" is sent as the id.
                    if (Convert.ToString(ddlleavegroup.SelectedItem) != "Comp Off")
                    {
                        // LeaveTypes must already have been loaded by loadLeaveTypes. If no name
                        // matches, "0" is sent.
                        foreach (LeaveType leavetype in LeaveTypes)
                        {
                            if (Convert.ToString(ddlLeaveType.SelectedItem) == leavetype.LeaveTypeName)
                            {
                                leaveTypeId = Convert.ToString(leavetype.LeaveTypeId);
                                break;
                            }
                        }
                    }
                    else if (Convert.ToString(ddlleavegroup.SelectedItem) == "Comp Off")
                    {
                        leaveTypeId = "Others";
                    }

                    // Session values are sent as their display text, and dateOfJoining is passed
                    // through as stored in pm.
                    string responseResult = await DataService.getDataFromService(GetIPAddress, "NumberOfDaysApplied/json?gstrleavetypename=" + ddlleavegroup.SelectedItem +
                                                                                "&LeaveTypeId=" + leaveTypeId +
                                                                               "&FromDate=" + dpFromDate.Date.ToString("MM/dd/yyyy") +
                                                                                "&ToDate=" + dpToDate.Date.ToString("MM/dd/yyyy") +
                                                                                "&EmployeeAutoID=" + pm.Empautoid +
                                                                                "&EmployeeCodeId=" + pm.EmpCodeId +
                                                                                "&Fromsession=" + Convert.ToString(ddlfrmsession.SelectedItem) +
                                                                                "&Tosession=" + Convert.ToString(ddlTosession.SelectedItem) +
                                                                                "&dateOfJoining=" + pm.dateofjoining + "&yearSettingID=" + pm.active_yearID + "");
                    // An empty or whitespace response ends the method silently and leaves the day
                    // label unchanged.
                    if (!string.IsNullOrWhiteSpace(responseResult))
                    {
                        if (responseResult != "ConnectFailure")
                        {
                            // As in the availed-leave call, the first and last characters are
                            // dropped before the text is read as one NumberOfDaysItems object.
                            var items = Newtonsoft.Json.JsonConvert.DeserializeObject<NumberOfDaysItems>(responseResult.Substring(1, responseResult.Length - 2));

                            if (items != null)
                            {
                                // Checks run in this order, and the first "NA" or matching marker
                                // wins. The first three only show an alert and keep the
                                // selections. The rest also call ClearControls, so the user must
                                // choose category and sessions again.
                                if (items.Respon_DateOfjoining == "NA")
                                {
                                    await DisplayAlert("Alert", "Leave should not be applied before date of joining", "Ok");
                                    return;
                                }
                                if (items.Respon_Applicable == "NA")
                                {
                                    await DisplayAlert("Alert", "Leave should be applied, applicable after days", "Ok");
                                    return;
                                }
                                if (items.Respon_leaveFallOnCur_year == "NA")
                                {
                                    await DisplayAlert("Alert", "Leave date does not fall on the selected year", "Ok");
                                    return;
                                }
                                if (items.Respon_ShiftAlloc == "NA")
                                {
                                    await DisplayAlert("Alert", "Shift is not allocated", "Ok");
                                    ClearControls();
                                    return;
                                }
                                if (items.Respon_NoLeavePolicyDates == "NA")
                                {
                                    await DisplayAlert("Alert", "No Leave Policy exists for this Leave From Date or To Date", "Ok");
                                    ClearControls();
                                    return;
                                }
                                if (items.Respon_ExceedSuccessiveDays == "NA")
                                {
                                    await DisplayAlert("Alert", "Given Application Date exceeds the Successive Days", "Ok");
                                    ClearControls();
                                    return;
                                }
                                // The weekly-off checks compare against the exact marker text the
                                // server returns in each field.
                                if (items.Respon_offFrmDate == "WeeklyOffFromDate")
                                {
                                    await DisplayAlert("Alert", "You are selecting weekly off in from date", "Ok");
                                    ClearControls();
                                    return;
                                }
                                if (items.Respon_offToDate == "WeeklyOffToDate")
                                {
                                    await DisplayAlert("Alert", "You are selecting weekly off in to date", "Ok");
                                    ClearControls();
                                    return;
                                }
                                if (items.Respon_Holiday == "Holiday")
                                {
                                    await DisplayAlert("Alert", "You are selecting holiday", "Ok");
                                    ClearControls();
                                    return;
                                }
                                // Off_Holiday is tested against two different values, and each one
                                // ends the method.
                                if (items.Off_Holiday == "WeeklyOff")
                                {
                                    await DisplayAlert("Alert", "You are selecting weekly off", "Ok");
                                    ClearControls();
                                    return;
                                }
                                if (items.Off_Holiday == "HolidayWeeklyOff")
                                {
                                    await DisplayAlert("Alert", "Leave application cannot be raised during weekly off / global holiday", "Ok");
                                    ClearControls();
                                    return;
                                }

                                // The day count is written before the ResponseNo alerts, so the
                                // label already shows the adjusted total while the alert explains
                                // it. ResponseNo 1 and 2 report one day added next to a weekly
                                // off. 3 and 4 report intervening off days deducted or included,
                                // using Off_HolidayCount. 5 and 6 report one day added next to a
                                // weekly off or holiday. Any other value shows nothing.
                                lblNoDaysvalue.Text = Convert.ToString(items.difference);
                                if (items.ResponseNo == 1)
                                {
                                    await DisplayAlert("Alert", "You have choosed after weekly off, one day added", "Ok");
                                }
                                else if (items.ResponseNo == 2)
                                {
                                    await DisplayAlert("Alert", "You have choosed before weekly off, one day added", "Ok");
                                }
                                else if (items.ResponseNo == 3)
                                {
                                    await DisplayAlert("Alert", "You have selected intervening weekly off / global holiday " + items.Off_HolidayCount + " day(s) deducted", "Ok");
                                }
                                else if (items.ResponseNo == 4)
                                {
                                    await DisplayAlert("Alert", "You have selected intervening weekly off / global holiday " + items.Off_HolidayCount + " day(s) included", "Ok");
                                }
                                else if (items.ResponseNo == 5)
                                {
                                    await DisplayAlert("Alert", "You have choosed after weeklyoff\\holiday,one day added", "Ok");
                                }
                                else if (items.ResponseNo == 6)
                                {
                                    await DisplayAlert("Alert", "You have choosed before weeklyoff\\holiday,one day added", "Ok");
                                }
                            }
                        }
                        else if (Convert.ToString(ddlleavegroup.SelectedItem) == "Comp Off")
                        {
                            ddlLeaveType.Items.Add("Others");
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
                    // A missing address opens the address settings page.
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new IPaddressettings());
                }
            }
        }
        #endregion
        #region comparedate
        /// <summary>
        /// Checks, to the day, that the to date is not before the from date. Both picker dates are
        /// formatted with InvariantCulture, which keeps "/" as the separator so DateTimeConvertion
        /// can split them, and are then parsed back month-first with the same culture. Example:
        /// from 03/07 and to 03/06 (month/day) gives -1 day and false; equal dates give 0 and true.
        /// </summary>
        public bool CompareDate()
        {
            try
            {
                strFromDateTime = DateTimeConvertion(formatDate, dpFromDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), "D");
                strToDateTime = DateTimeConvertion(formatDate, dpToDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), "D");
                DateTime datetodate = DateTime.Parse(strToDateTime, CultureInfo.InvariantCulture);
                DateTime datefromdate = DateTime.Parse(strFromDateTime, CultureInfo.InvariantCulture);
                TimeSpan ts = datetodate.Subtract(datefromdate);
                if (ts.Days >= 0)
                {
                    IsValid_BothFromToDate = true;
                }
                else
                {
                    IsValid_BothFromToDate = false;
                }
            }
            catch (Exception ex)
            {
                // A parse failure is swallowed, and the method returns whatever
                // IsValid_BothFromToDate held before.
                ex.ToString();
            }
            return IsValid_BothFromToDate;
        }
        #endregion
        #region calendar events
        /// <summary>
        /// Clears the placeholder text once the user picks a date. olddate is captured in the full
        /// constructor, and DateTime.Now has moved on by any later selection, so in practice the
        /// comparison always holds. btnSave_Clicked relies on EnterText no longer being "-Select
        /// Date-".
        /// </summary>
        private void dpFromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Now != olddate)
            {
                dpFromDate.EnterText = "";
            }
        }

        /// <summary>
        /// Same rule for the to-date picker.
        /// </summary>
        private void dpToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Now != olddate)
            {
                dpToDate.EnterText = "";
            }
        }
        #endregion
        #region leave quota
        /// <summary>
        /// Opens the leave quota popup through the Rg.Plugins.Popup navigation extension. For the
        /// two employee codes listed, the popup is created without arguments. Everyone else's popup
        /// receives the employee's auto id and active year id.
        /// </summary>
        private async void tbQuota_Clicked(object sender, EventArgs e)
        {
            if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
            {
                await Navigation.PushPopupAsync(new LeaveQuota());
            }
            else
            {
                await Navigation.PushPopupAsync(new LeaveQuota(pm.Empautoid, pm.active_yearID));
            }
        }
        #endregion
        #region comparedates
        /// <summary>
        /// Decides whether the from date is today or later. The picker date is at midnight,
        /// DateTime.Now has a time of day, and TimeSpan.Days truncates toward zero. Today at
        /// midnight minus now at 10:00 is -10 hours, so Days = 0 and the date is valid. Yesterday
        /// at midnight minus now at 10:00 is -34 hours, so Days = -1 and it is not valid.
        /// SuperAdmin users, and users whose hasSpecialRights is "True", may use any from date.
        /// </summary>
        public bool CompareCurrentdate()
        {
            try
            {
                strFromDateTime = DateTimeConvertion(formatDate, dpFromDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), "D");
                DateTime datenow = DateTime.Now;
                DateTime datefromdate = DateTime.Parse(strFromDateTime, CultureInfo.InvariantCulture);
                TimeSpan ts = datefromdate.Subtract(datenow);
                if (ts.Days >= 0) { IsValid_FromDate = true; }
                else { IsValid_FromDate = false; }
            }
            catch (Exception ex)
            {
                // A parse failure is swallowed, so IsValid_FromDate keeps its earlier value unless
                // the override below applies.
                ex.ToString();

            }
            // The override comes after the try block, so it applies even when parsing failed.
            if (Convert.ToString(pm.Usergroup) == "SuperAdmin" || Convert.ToString(pm.hasSpecialRights) == "True")
            {
                IsValid_FromDate = true;
            }
            return IsValid_FromDate;
        }
        /// <summary>
        /// Same rule and override as CompareCurrentdate, applied to the to date. Because of the
        /// truncation, a to date of today passes at any time of day, and any earlier date fails.
        /// </summary>
        public bool CompareTodate()
        {
            try
            {
                /*Date Conversion*/ strToDateTime = DateTimeConvertion(formatDate, dpToDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), "D");

                /*Current date*/
                DateTime datenow = DateTime.Now;
                /*Converting to date*/ DateTime datetodate = DateTime.Parse(strToDateTime, CultureInfo.InvariantCulture);
                /*date now minus to date*/ TimeSpan ts = datetodate.Subtract(datenow);
                if (ts.Days >= 0) { IsValid_ToDate = true; }
                else { IsValid_ToDate = false; }
            }
            catch (Exception ex)
            {
                ex.ToString();

            }
            if (Convert.ToString(pm.Usergroup) == "SuperAdmin" || Convert.ToString(pm.hasSpecialRights) == "True")
            {
                IsValid_ToDate = true;
            }
            return IsValid_ToDate;

        }
        #endregion
        #region datetimeconversion
        /// <summary>
        /// Splits a slash-separated date into three parts, pads the first two to two digits, keeps
        /// at most four characters of the third, and joins them with slashes in the same order.
        /// Example: "3/7/2024" becomes "03/07/2024". The part order is kept, so a month-first input
        /// stays month-first whatever the local names d and m say. Fewer than three parts make the
        /// indexing throw before the try block.
        /// </summary>
        public string DateTimeConvertion(string Format, string strDateTime, string FormatType)
        {
            string[] strtempdatearr = new string[3];
            string d = string.Empty;
            string m = string.Empty;
            string y = string.Empty;
            string setdate = "";
            strtempdatearr = strDateTime.Split('/');

            d = strtempdatearr[0].Length == 1 ? "0" + Convert.ToString(strtempdatearr[0]) : Convert.ToString(strtempdatearr[0]);
            m = strtempdatearr[1].Length == 1 ? "0" + Convert.ToString(strtempdatearr[1]) : Convert.ToString(strtempdatearr[1]);
            // Keeping only the first four characters drops anything after the year, such as a
            // time: "03/07/2024 10:00" becomes "03/07/2024". A shorter year is kept as it is.
            y = Convert.ToString(strtempdatearr[2]).Length >= 4 ? Convert.ToString(strtempdatearr[2]).Substring(0, 4) : Convert.ToString(strtempdatearr[2]);
            setdate = d + "/" + m + "/" + y;
            try
            {
                setdate = d + "/" + m + "/" + y;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return setdate;
        }
        #endregion
        #region layout
        /// <summary>
        /// Rebuilds innerGrid's rows and child positions whenever the page size changes. Both
        /// orientations build the same 15 rows: six pairs of a 50-unit field row and an auto-height
        /// row, an 80-unit reason row with its auto row, and a star row at index 14 for the
        /// buttons. The only difference is that landscape on a tablet widens the category picker to
        /// 250.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Xamarin can call this many times with the same size. The cached values stop the grid
            // from being cleared and refilled on each of those calls.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Width greater than height is treated as landscape; a square size goes to the
                // portrait branch.
                if (width > height) //Landscape
                {
                    // Clearing the definitions before adding new ones keeps the row count at 15 on
                    // every rebuild instead of growing each time.
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();
                    // Configure the grid for Landscape

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // Horizontal padding only; top and bottom stay at 0.
                    innerGrid.Padding = new Thickness(4, 0, 4, 0);

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // The last star row takes the remaining height and holds the Save and Reset
                    // buttons.
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    //Remove the items.
                    innerGrid.Children.Remove(lblFromDate);
                    innerGrid.Children.Remove(dpFromDate);
                    innerGrid.Children.Remove(fromDatebox);
                    innerGrid.Children.Remove(dpToDate);
                    innerGrid.Children.Remove(lblToDate);
                    innerGrid.Children.Remove(toDatebox);
                    innerGrid.Children.Remove(lblleavegroup);
                    innerGrid.Children.Remove(ddlleavegroup);
                    innerGrid.Children.Remove(leavegrpbox);
                    innerGrid.Children.Remove(lblLeaveType);
                    innerGrid.Children.Remove(ddlLeaveType);
                    innerGrid.Children.Remove(leavetypebox);
                    innerGrid.Children.Remove(lblSessionFrom);
                    innerGrid.Children.Remove(ddlfrmsession);
                    innerGrid.Children.Remove(frmsessionbox);
                    innerGrid.Children.Remove(lblSessionTo);
                    innerGrid.Children.Remove(ddlTosession);
                    innerGrid.Children.Remove(tosessionbox);
                    innerGrid.Children.Remove(lblReason);
                    innerGrid.Children.Remove(txtReason);
                    innerGrid.Children.Remove(reasonbox);
                    innerGrid.Children.Remove(btnSave);
                    innerGrid.Children.Remove(btnRest);

                    //Add new ones
                    innerGrid.Children.Add(lblFromDate, 0, 0);
                    innerGrid.Children.Add(dpFromDate, 1, 0);
                    innerGrid.Children.Add(fromDatebox, 0, 1); Grid.SetColumnSpan(fromDatebox, 2);

                    innerGrid.Children.Add(lblToDate, 0, 2);
                    innerGrid.Children.Add(dpToDate, 1, 2);
                    innerGrid.Children.Add(toDatebox, 0, 3); Grid.SetColumnSpan(toDatebox, 2);

                    innerGrid.Children.Add(lblleavegroup, 0, 4);
                    // The portrait branch never resets this width request, so it stays in effect
                    // after rotating back.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        ddlleavegroup.WidthRequest = 250;
                    }
                    innerGrid.Children.Add(ddlleavegroup, 1, 4);
                    innerGrid.Children.Add(leavegrpbox, 0, 5); Grid.SetColumnSpan(leavegrpbox, 2);
                    innerGrid.Children.Add(lblLeaveType, 0, 6);
                    innerGrid.Children.Add(ddlLeaveType, 1, 6);
                    innerGrid.Children.Add(leavetypebox, 0, 7); Grid.SetColumnSpan(leavetypebox, 2);

                    innerGrid.Children.Add(lblSessionFrom, 0, 8);
                    innerGrid.Children.Add(ddlfrmsession, 1, 8);
                    innerGrid.Children.Add(frmsessionbox, 0, 9); Grid.SetColumnSpan(frmsessionbox, 2);

                    innerGrid.Children.Add(lblSessionTo, 0, 10);
                    innerGrid.Children.Add(ddlTosession, 1, 10);
                    innerGrid.Children.Add(tosessionbox, 0, 11); Grid.SetColumnSpan(tosessionbox, 2);

                    innerGrid.Children.Add(lblReason, 0, 12);
                    innerGrid.Children.Add(txtReason, 1, 12);
                    innerGrid.Children.Add(reasonbox, 0, 13); Grid.SetColumnSpan(reasonbox, 2);

                    // Save and Reset share the last row, one per column.
                    innerGrid.Children.Add(btnSave, 0, 14);
                    innerGrid.Children.Add(btnRest, 1, 14);
                }
                else // Portrait
                {
                    // Portrait repeats the landscape rows one for one. The two branches must be
                    // changed together, because each rebuilds the same set of children.
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();

                    // Configure the grid for Portrait
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.Padding = new Thickness(4, 0, 4, 0);

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    //Remove the items. 
                    innerGrid.Children.Remove(lblFromDate);
                    innerGrid.Children.Remove(dpFromDate);
                    innerGrid.Children.Remove(fromDatebox);
                    innerGrid.Children.Remove(dpToDate);
                    innerGrid.Children.Remove(lblToDate);
                    innerGrid.Children.Remove(toDatebox);
                    innerGrid.Children.Remove(lblleavegroup);
                    innerGrid.Children.Remove(ddlleavegroup);
                    innerGrid.Children.Remove(leavegrpbox);
                    innerGrid.Children.Remove(lblLeaveType);
                    innerGrid.Children.Remove(ddlLeaveType);
                    innerGrid.Children.Remove(leavetypebox);
                    innerGrid.Children.Remove(lblSessionFrom);
                    innerGrid.Children.Remove(ddlfrmsession);
                    innerGrid.Children.Remove(frmsessionbox);
                    innerGrid.Children.Remove(lblSessionTo);
                    innerGrid.Children.Remove(ddlTosession);
                    innerGrid.Children.Remove(tosessionbox);
                    innerGrid.Children.Remove(lblReason);
                    innerGrid.Children.Remove(txtReason);
                    innerGrid.Children.Remove(reasonbox);
                    innerGrid.Children.Remove(btnSave);
                    innerGrid.Children.Remove(btnRest);

                    //Add new ones 

                    innerGrid.Children.Add(lblFromDate, 0, 0);
                    innerGrid.Children.Add(dpFromDate, 1, 0);
                    innerGrid.Children.Add(fromDatebox, 0, 1); Grid.SetColumnSpan(fromDatebox, 2);

                    innerGrid.Children.Add(lblToDate, 0, 2);
                    innerGrid.Children.Add(dpToDate, 1, 2);
                    innerGrid.Children.Add(toDatebox, 0, 3); Grid.SetColumnSpan(toDatebox, 2);

                    innerGrid.Children.Add(lblleavegroup, 0, 4);
                    innerGrid.Children.Add(ddlleavegroup, 1, 4);
                    innerGrid.Children.Add(leavegrpbox, 0, 5); Grid.SetColumnSpan(leavegrpbox, 2);
                    innerGrid.Children.Add(lblLeaveType, 0, 6);
                    innerGrid.Children.Add(ddlLeaveType, 1, 6);
                    innerGrid.Children.Add(leavetypebox, 0, 7); Grid.SetColumnSpan(leavetypebox, 2);

                    innerGrid.Children.Add(lblSessionFrom, 0, 8);
                    innerGrid.Children.Add(ddlfrmsession, 1, 8);
                    innerGrid.Children.Add(frmsessionbox, 0, 9); Grid.SetColumnSpan(frmsessionbox, 2);

                    innerGrid.Children.Add(lblSessionTo, 0, 10);
                    innerGrid.Children.Add(ddlTosession, 1, 10);
                    innerGrid.Children.Add(tosessionbox, 0, 11); Grid.SetColumnSpan(tosessionbox, 2);

                    innerGrid.Children.Add(lblReason, 0, 12);
                    innerGrid.Children.Add(txtReason, 1, 12);
                    innerGrid.Children.Add(reasonbox, 0, 13); Grid.SetColumnSpan(reasonbox, 2);

                    innerGrid.Children.Add(btnSave, 0, 14);
                    innerGrid.Children.Add(btnRest, 1, 14);
                }
            }
        }
        #endregion
    }
}
