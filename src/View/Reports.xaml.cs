/*
 * Shows one employee's attendance for a date range as a list, plus four summary totals (present,
 * absent, leave, off). Opening the page defaults the range to the start of the month through
 * today. It then runs two service calls side by side: one fills the list and one fills the totals.
 * Two fixed employee ids skip the service and get twenty generated rows. The search button and
 * pull-to-refresh rerun the same loaders. A size handler rebuilds the grid rows on rotation and
 * puts the chosen dates back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldaTia.Model;
using System.Net.Http;
using Plugin.Connectivity;
using Newtonsoft.Json;

namespace ZaldaTia.View
{
    public partial class Reports : ContentPage
    {
        /// <summary>
        /// Supplies the configured server address; it is read again before every request, so a
        /// settings change applies on the next load.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Last server address read; an empty or null value sends the user to the address settings
        /// page instead of making a request.
        /// </summary>
        string stripAddress = "";
        string strdateFormat = "dd/MM/yyyy";
        /// <summary>
        /// Holds the picker dates across a layout rebuild in OnSizeAllocated; OnAppearing also
        /// seeds it with the default range.
        /// </summary>
        DateTime oldFrmDate;
        DateTime oldToDate;
        DataService objCom = new DataService();
        /// <summary>
        /// Session values of the signed-in employee, filled only by the long constructor and passed
        /// unchanged into every service query and back to LandingPage.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Set only by the single-argument constructor; when it matches one of the two fixed ids,
        /// every load path uses LoadTestEntry instead of the service.
        /// </summary>
        private string empid;
        /// <summary>
        /// Last allocated size; both start at 0, so the first real allocation always rebuilds the
        /// layout.
        /// </summary>
        private double width;
        private double height;

        /// <summary>
        /// Takes only an employee id and leaves pm at its defaults, so the service path would
        /// receive empty session values; in practice this constructor pairs with the fixed ids.
        /// </summary>
        public Reports(string Tempid)
        {
            InitializeComponent();
            lvreports.IsVisible = true;
            empid = Tempid;
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page stays on screen;
        /// the base result is ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The whole setup runs as one queued block on the UI thread, because it touches the
            // pickers, the list and the labels.
            Device.BeginInvokeOnMainThread(() =>
            {
                
                // The pickers display day/month/year, while the service calls below receive
                // month/day/year strings.
                dpFromDate.Format = dpToDate.Format = strdateFormat = "dd/MM/yyyy";

                DateTime dtNow = DateTime.Now;
                // Subtracting yesterday's day-of-month gives the first of the month: on the 15th,
                // yesterday is the 14th, and 15 minus 14 days is the 1st. On the 1st of March,
                // yesterday is 28 February, so the result is 1 February, a full previous month.
                DateTime firstDay = dtNow.AddDays(-1 * dtNow.AddDays(-1).Day);
                dpFromDate.Date = oldFrmDate = firstDay;
                dpToDate.Date = oldToDate = System.DateTime.Now;

                // For the fixed ids the From picker is widened to 20 days back to match the
                // generated rows, and the method returns before any service call.
                if (empid == "5550100001" || empid == "5550100002")
                {
                    dpFromDate.Date = DateTime.Now.AddDays(-20);
                    LoadTestEntry();
                    return;
                }

                // Both loaders are async void, so each returns at its first await and both
                // requests run at the same time; each shows and hides the same progress indicator.
                LoadAttendanceDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, firstDay.ToString("MM/dd/yyyy"), oldToDate.ToString("MM/dd/yyyy"));
                getPresentLeaveDays(pm.EmpCodeId, firstDay.ToString("MM/dd/yyyy"), oldToDate.ToString("MM/dd/yyyy"));
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;

            });
        }

        /// <summary>
        /// Copies every session value into pm for later queries and for the Home button; empid
        /// stays null here, so the fixed-id branches never match.
        /// </summary>
        public Reports(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid,
             int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte,
             string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();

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
            pm.hasSpecialRights = hasSpecialRights;
            pm.approvalprivilege = approvalprivilege;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
        }

        /// <summary>
        /// Builds a query string from the session values and the range, fetches the rows, and
        /// either binds them to lvreports or shows "No records found" in lblAlert, which occupies
        /// the same grid cell.
        /// </summary>
        private async void LoadAttendanceDetails(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid,
            int Empautoid, string Grade, string fromDate, string toDate)
        {
            try
            {
                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;
                stripAddress = ba.getConfiguredIPAddressDetails();
                // With no configured address nothing is fetched; the user is told and sent to the
                // settings page.
                if (stripAddress != "" && stripAddress != null)
                {
                    // Values are concatenated into the query without encoding, so dates must
                    // already be in MM/dd/yyyy form.
                    string fetchedDetails = await DataService.getDataFromService(stripAddress, "GetIndividualEmployeeAttendanceDetails/json?LevelRights="
                        + LevelRights + "&EmpCodeId=" + EmpCodeId + "&Leavefrom=" + fromDate + "&Leaveto=" + toDate + "&Usergroup="
                        + Usergroup + "&Parentid=" + Parentid + "&Empautoid=" + Empautoid + "&Grade=" + Grade);
                    // A blank or whitespace reply changes neither the list nor the alert label;
                    // only the indicator is hidden.
                    if (!string.IsNullOrWhiteSpace(fetchedDetails))
                    {
                        // "ConnectFailure" is the reply string treated as a server failure, which
                        // leads to an alert and a push of the Index page.
                        if (fetchedDetails != "ConnectFailure")
                        {
                            // A JSON null reply yields a null list, and the Count check then
                            // throws into the catch, which shows the exception text.
                            List<ReportItems> listdetails = JsonConvert.DeserializeObject<List<ReportItems>>(fetchedDetails);
                            if (listdetails.Count > 0)
                            {
                                lvreports.IsVisible = true;
                                lblAlert.IsVisible = false;
                                lblAlert.Text = "";
                                // Assigning an empty string first empties the list's source before
                                // the new rows are bound.
                                lvreports.ItemsSource = "";
                                lvreports.ItemsSource = listdetails;
                            }
                            else
                            {
                                // Swapping visibility shows the message in place of the empty
                                // list, because both sit in grid row 4.
                                lblAlert.IsVisible = true;
                                lvreports.IsVisible = false;
                                lblAlert.Text = "No records found";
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


                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }
            catch (Exception ex)
            {
                // On any exception the indicator is turned off before the alert, so the spinner
                // does not stay on after the alert.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Generates 20 rows for the days from 20 days ago through yesterday, oldest first, and
        /// sets the four totals from what it generated. It ignores the pickers. It never awaits
        /// outside the catch, so it finishes synchronously before its caller continues.
        /// </summary>
        private async void LoadTestEntry()
        {
            try
            {
                
                List<ReportItems> list = new List<ReportItems>();
                ActIndi.IsRunning = true;
                progressbar.IsVisible = true;
                // Traced over i = 20..1: present 13 (2 OD, 4 late P, 7 plain P), absent 3, leave
                // 2, off 2, no H row. The labels read 2.0, 13.0, 3.0 and 2.0.
                int presentCount = 0, absentCount = 0, leaveCount = 0, offCount = 0;
                // The branch order matters: earlier ranges take their days first. Day 6 is EL, not
                // late P; day 12 is OD, not W; days 5 and 15 are EL and A, so the H branch never
                // fires.
                for (int i = 20; i > 0; i--)
                {
                    ReportItems ri = new ReportItems();
                    // Days 5 and 6 are leave rows with no times.
                    if (i > 4 && i <= 6)
                    {
                        ri.InTime = "--:--"; ri.OutTime = "--:--";
                        ri.HoursWork = "";
                        ri.LATEINMIN = 0;
                        ri.FirstSession = "EL";
                        ri.SecondSession = "EL";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "EL";
                        leaveCount++;
                    }
                    else if (i > 10 && i <= 12)
                    {
                        ri.InTime = "09:00 AM";
                        ri.OutTime = "06:00 PM";
                        ri.HoursWork = "08:00";
                        ri.LATEINMIN = 0;
                        ri.EARLYOUTMIN = 0;
                        ri.FirstSession = "OD";
                        ri.SecondSession = "OD";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "OD";
                        presentCount++;
                    }
                    else if (i % 2 == 0 && i % 4 != 0)
                    {
                        ri.InTime = "09:10 AM"; ri.OutTime = "05:50 PM";
                        ri.HoursWork = "08:00";
                        ri.LATEINMIN = 10;
                        ri.EARLYOUTMIN = 10;
                        ri.FirstSession = "P";
                        ri.SecondSession = "P";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "P";
                        presentCount++;
                    }
                    else if (i % 3 == 0 && i % 6 != 0)
                    {
                        ri.InTime = "--:--"; ri.OutTime = "--:--";
                        ri.HoursWork = "";
                        ri.LATEINMIN = 0;
                        ri.FirstSession = "A";
                        ri.SecondSession = "A";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "A";
                        absentCount++;
                    }
                    else if (i % 4 == 0 && i % 8 != 0)
                    {
                        ri.InTime = "--:--"; ri.OutTime = "--:--";
                        ri.HoursWork = "";
                        ri.LATEINMIN = 0;
                        ri.FirstSession = "W";
                        ri.SecondSession = "W";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "W";
                        offCount++;
                    }
                    else if (i % 5 == 0 && i % 10 != 0)
                    {
                        ri.InTime = "--:--"; ri.OutTime = "--:--";
                        ri.HoursWork = "";
                        ri.LATEINMIN = 0;
                        ri.FirstSession = "H";
                        ri.SecondSession = "H";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "H";
                        offCount++;
                    }
                    else
                    {
                        ri.InTime = "09:00 AM"; ri.OutTime = "05:50 PM";
                        ri.HoursWork = "08:00";
                        ri.LATEINMIN = 0;
                        ri.EARLYOUTMIN = 10;
                        ri.FirstSession = "P";
                        ri.SecondSession = "P";
                        ri.ProcessDate = DateTime.Now.AddDays(-i);
                        ri.Status = "P";
                        presentCount++;
                    }
                    list.Add(ri);
                }
                ActIndi.IsRunning = false;
                progressbar.IsVisible = false;
                lvreports.ItemsSource = list;
                // "0.0" formatting renders the integer counts with one decimal, such as 13 shown
                // as 13.0.
                Ovalue.Text = offCount.ToString("0.0"); Pvalue.Text = presentCount.ToString("0.0"); Avalue.Text = absentCount.ToString("0.0"); Lvalue.Text = leaveCount.ToString("0.0");

            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Validates the pickers, then reloads the list and totals for the chosen range. For the
        /// fixed ids it loads the generated rows instead.
        /// </summary>
        private async void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The placeholder check runs first and the range check second. Equal From and To
                // dates pass, giving a one-day range.
                if (dpToDate.EnterText == "From Date" || dpToDate.EnterText == "From Date")
                {
                    await DisplayAlert("Alert", "Enter both from & to date", "Ok");
                }
                else if (dpFromDate.Date > dpToDate.Date)
                {
                    await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                }
                else
                {
                    if (empid == "5550100001" || empid == "5550100002")
                    {
                        LoadTestEntry();
                        // These fixed strings must follow LoadTestEntry, because that call has
                        // already set the labels synchronously and would otherwise keep the
                        // computed 2.0/13.0/3.0/2.0.
                        Ovalue.Text = "04.0"; Pvalue.Text = "21.5"; Avalue.Text = "02.5"; Lvalue.Text = "03.0";
                        return;
                    }

                    // Each picker date is turned into a string and parsed back under the current
                    // culture, then formatted as month/day/year for the query.
                    LoadAttendanceDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, 
                        pm.Grade, DateTime.Parse(dpFromDate.Date.ToString()).ToString("MM/dd/yyyy"), DateTime.Parse(dpToDate.Date.ToString()).ToString("MM/dd/yyyy"));
                    getPresentLeaveDays(pm.EmpCodeId, DateTime.Parse(dpFromDate.Date.ToString()).ToString("MM/dd/yyyy"), DateTime.Parse(dpToDate.Date.ToString()).ToString("MM/dd/yyyy"));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Replaces the master-detail Detail with a new LandingPage in its own NavigationPage and
        /// closes the flyout. The fixed ids get the two-argument LandingPage, and other users get
        /// all of pm passed back.
        /// </summary>
        private async void Home_Clicked(object sender, EventArgs e)
        {
            try
            {
                LandingPage lp;
                if (empid == "5550100001" || empid == "5550100002")
                {
                    lp = new LandingPage(null, empid);
                }
                else
                {
                    lp = new LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup,
                    pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID,
                    pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                }

                // Throws InvalidCastException, caught below, if the application's MainPage is not
                // a MainPage.
                MainPage mdp = (MainPage)Application.Current.MainPage;
                mdp.Detail = new NavigationPage(lp);
                mdp.IsPresented = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        private void moreInfo_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pull-to-refresh reloads only the list for the current picker range. The totals are left
        /// as they are, except for the fixed ids, where LoadTestEntry recomputes them.
        /// </summary>
        private async void lvreports_Refreshing(object sender, EventArgs e)
        {
            try
            {
                if (empid == "5550100001" || empid == "5550100002")
                {
                    LoadTestEntry();
                }
                else
                {
                    LoadAttendanceDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                    dpFromDate.Date.ToString("MM/dd/yyyy"), dpToDate.Date.ToString("MM/dd/yyyy"));
                }
                // This runs once the loader returns at its first await, so the pull spinner stops
                // while the request may still be pending.
                lvreports.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Fetches the total present, leave, off, holiday and absent days for the range and writes
        /// them to the four summary labels. Unlike the list loader, it first checks connectivity
        /// and only alerts when offline.
        /// </summary>
        private async void getPresentLeaveDays(string empCodeID, string selectedFromDate, string selectedtodate)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    progressbar.IsVisible = true;
                    ActIndi.IsRunning = true;
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {
                        string fetchedDetails = await DataService.getDataFromService(stripAddress, "GetTotalPresentAndLeaveDays_selectedMonth/json?empCodeID=" + empCodeID + "&selectedDate="
                            + selectedFromDate + "&selectedtodate=" + selectedtodate);
                        if (!string.IsNullOrWhiteSpace(fetchedDetails))
                        {
                            if (fetchedDetails != "ConnectFailure")
                            {
                                // The first and last characters of the reply are removed before
                                // parsing it as one PresentDays object. A non-blank reply of a
                                // single character makes Substring throw, which lands in the
                                // catch.
                                PresentDays presentDays = JsonConvert.DeserializeObject<PresentDays>(fetchedDetails.Substring(1, fetchedDetails.Length - 2));
                                // Only responseCode 1 is treated as success. Any other code sets
                                // all four labels to "- 0.0".
                                if (presentDays.responseCode == 1)
                                {
                                    Pvalue.Text = presentDays.totPresentDays.ToString("0.0");
                                    Lvalue.Text = presentDays.totLeaveDays.ToString("0.0");
                                    // The Off label combines weekly offs and holidays: 4 offs and
                                    // 1 holiday show as 5.0.
                                    Ovalue.Text = (presentDays.totOffDays + presentDays.totHolidayDays).ToString("0.0");
                                    Avalue.Text = presentDays.totAbsentDays.ToString("0.0");
                                }
                                else
                                {
                                    Avalue.Text = Ovalue.Text = Lvalue.Text = Pvalue.Text = "- 0.0";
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
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }
            catch (Exception ex)
            {
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        private void ClockInTapGesture_Tapped(object sender, EventArgs e)
        {

        }

        private void ClockoutTabgesture_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the outer grid's five rows for portrait or landscape whenever the allocated
        /// size changes. On tablets in portrait it also lays the date controls out in one row.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The layout runs only when the size actually changes, not on every allocation with
            // the same size.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
                // The current picker dates are saved before the children are moved and written
                // back at the end, so a rotation keeps the chosen range.
                oldFrmDate = dpFromDate.Date;
                oldToDate = dpToDate.Date;

                // Wider than tall is treated as landscape. There the phone's first row gets 2.2
                // star against 0.8 in portrait, while tablets use 0.6 in both.
                if (width > height)
                {
                    outerGrid.RowDefinitions.Clear();
                    outerGrid.ColumnDefinitions.Clear();
                    // An idiom other than Phone or Tablet adds no first row, so only four explicit
                    // rows are defined.
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.2, GridUnitType.Star) });
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
                    }
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7, GridUnitType.Star) });
                    // Each child is removed before being added back with its row index, which
                    // stops Add from giving one element two entries in the grid.
                    outerGrid.Children.Remove(innerGrid);
                    dpToDate.WidthRequest = dpFromDate.WidthRequest = 320;
                    outerGrid.Children.Remove(borderline1);
                    outerGrid.Children.Remove(attendBoard);
                    outerGrid.Children.Remove(borderline2);
                    outerGrid.Children.Remove(lvreports);
                    outerGrid.Children.Remove(lblAlert);
                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(borderline1, 0, 1);
                    outerGrid.Children.Add(attendBoard, 0, 2);
                    outerGrid.Children.Add(borderline2, 0, 3);
                    outerGrid.Children.Add(lvreports, 0, 4);
                    // lvreports and lblAlert share row 4, and the loaders switch which of the two
                    // is visible.
                    outerGrid.Children.Add(lblAlert, 0, 4);
                }
                else
                {
                    outerGrid.RowDefinitions.Clear();
                    outerGrid.ColumnDefinitions.Clear();
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
                    }
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7, GridUnitType.Star) });

                    outerGrid.Children.Remove(innerGrid);
                    // Portrait tablets get a five-column date bar: From, divider, To, divider and
                    // Search, in ratios 1.5 : 0.05 : 1.5 : 0.05 : 1. Landscape leaves innerGrid's
                    // own layout unchanged.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        innerGrid.RowDefinitions.Clear();
                        innerGrid.ColumnDefinitions.Clear();

                        innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                        innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
                        innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                        innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
                        innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        innerGrid.Children.Remove(dpFromDate);
                        innerGrid.Children.Remove(dpToDate);
                        innerGrid.Children.Remove(btnSearch);
                        innerGrid.Children.Remove(line1);
                        innerGrid.Children.Remove(line2);
                        innerGrid.Children.Add(dpFromDate, 0, 0);
                        innerGrid.Children.Add(line1, 1, 0);
                        innerGrid.Children.Add(dpToDate, 2, 0);
                        innerGrid.Children.Add(line2, 3, 0);
                        innerGrid.Children.Add(btnSearch, 4, 0);
                    }
                    dpToDate.WidthRequest = dpFromDate.WidthRequest = 320;

                    outerGrid.Children.Remove(borderline1);
                    outerGrid.Children.Remove(attendBoard);
                    outerGrid.Children.Remove(borderline2);
                    outerGrid.Children.Remove(lvreports);
                    outerGrid.Children.Remove(lblAlert);
                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(borderline1, 0, 1);
                    outerGrid.Children.Add(attendBoard, 0, 2);
                    outerGrid.Children.Add(borderline2, 0, 3);
                    outerGrid.Children.Add(lvreports, 0, 4);
                    outerGrid.Children.Add(lblAlert, 0, 4);
                }

                // Writes back the dates saved at the start of this rebuild.
                dpFromDate.Date = oldFrmDate;
                dpToDate.Date = oldToDate;
            }
        }
    }
}
