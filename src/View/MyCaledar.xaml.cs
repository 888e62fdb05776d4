/*
 * Shows one employee's monthly attendance on a XamForms.Controls Calendar, coloring each day by
 * its status and filling summary labels with present, holiday, leave, off, absent and working-day
 * totals. The full constructor builds a calendar bounded by the joining date, then starts two
 * async void loads for the month held in selectedDate. LoadAttendanceDetails draws the day markers
 * and getPresentLeaveDays fills the totals, both from the server address kept by BaseAddress. The
 * arrow handlers move selectedDate by one month and repeat both loads, reading the employee values
 * the full constructor stored in pm. The single-argument constructor instead shows locally
 * generated sample markers from LoadAttendanceDetails_Testing, and empid decides which branch the
 * arrow and home handlers take.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using ZaldaTia.Model;
using XamForms.Controls;
using Xamarin.Forms;

namespace ZaldaTia.View
{
    public partial class MyCaledar : ContentPage
    {
        /// <summary>
        /// Supplies the configured server address that both loaders read before each request; an
        /// empty or null result sends the user to the settings page instead of making a request.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the address read by the most recent load; each loader overwrites it before use, so
        /// it carries nothing from one call to the next.
        /// </summary>
        string stripAddress = "";
        /// <summary>
        /// Instance used here only for sysDateFormat; the network calls go through the static
        /// DataService.getDataFromService.
        /// </summary>
        DataService objCom = new DataService();
        /// <summary>
        /// Signed day offset from now to the joining date, set in Calendar_InitializeComponent and
        /// added to now to give calendar.MinDate; it is negative when joining lies in the past.
        /// </summary>
        double difference = 0;
        EmployeeDetails em = new EmployeeDetails();
        /// <summary>
        /// Collects every value handed to the full constructor so the arrow handlers can reload and
        /// Home_Clicked can rebuild the landing page; the single-argument constructor leaves it
        /// unfilled.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Pattern used to turn a tapped date into the text passed to MyCalendarPopup; the full
        /// constructor replaces this default with its dateformat argument.
        /// </summary>
        string strdateFormat = "dd/MM/yyyy";
        string strdateofJoin = DateTime.Now.ToString();
        string formatDate = "MM/dd/yyyy";
        /// <summary>
        /// Parsed with int.TryParse, so text that is not a whole number leaves it at 0; it is sent
        /// as the LevelRights query value on every attendance load.
        /// </summary>
        int _LevelRights;
        /// <summary>
        /// Must exist before any loader runs, because LoadAttendanceDetails assigns its
        /// SpecialDates after its awaits and the arrow handlers clear them.
        /// </summary>
        Calendar calendar;
        /// <summary>
        /// Scratch slot for the marker being built; every branch overwrites it and the loop adds it
        /// to the list at once, so its value between calls has no meaning.
        /// </summary>
        SpecialDate sp;
        /// <summary>
        /// First day of the month on display. Because it always sits on day 1, AddMonths(1) or
        /// AddMonths(-1) never has to clamp a day such as the 31st, and its "MM/dd/yyyy" text
        /// always starts with the displayed month, which the month filter in LoadAttendanceDetails
        /// relies on.
        /// </summary>
        DateTime selectedDate;
        DateTime currentMonthStartDate;
        /// <summary>
        /// Set only by the single-argument constructor; in the full constructor it stays null, so
        /// the comparisons with the two fixed ids in the arrow and home handlers take the
        /// server-backed branch.
        /// </summary>
        string empid;

        /// <summary>
        /// Constructor that needs only an id: it shows a calendar with generated sample markers and
        /// makes no server call while building, leaving pm, _LevelRights and the date limits unset.
        /// </summary>
        public MyCaledar(string Tempid)
        {
            // Must run before LoadAttendanceDetails_Testing, which is called inside the
            // initializer below and writes to the XAML progress, legend and total controls.
            InitializeComponent();
            formatDate = objCom.sysDateFormat();
           
            // Same look as Calendar_InitializeComponent, with fonts at 20 on tablets and 18
            // elsewhere, except that SpecialDates is filled at once from the sample generator and
            // no MinDate or MaxDate is set.
            calendar = new Calendar
            {
                EnableTitleMonthYearView = false,
                SelectedDate = DateTime.Now,
                StartDay = DayOfWeek.Monday,
                DatesFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                DisabledFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                TitleLabelFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                WeekdaysFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                DisabledBorderColor = Color.FromHex("ffb6b6"),
                BorderColor = Color.FromHex("ffb6b6"),
                SelectedFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                BorderWidth = 1,
                OuterBorderWidth = 1,
                DisabledBorderWidth = 1,
                SelectedBorderWidth = 1,
                TitleLabelFormat = "MMMM - yyyy",
                DatesFontAttributes = FontAttributes.Bold,
                DisabledFontAttributes = FontAttributes.Bold,
                SelectedFontAttributes = FontAttributes.Bold,
                WeekdaysFontAttributes = FontAttributes.Bold,
                WeekdaysTextColor=Color.White,
                DatesFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                WeekdaysFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                DisabledFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                SelectedFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                TitleLabelFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                DatesFontAttributesOutsideMonth = FontAttributes.Bold,
                DatesFontFamilyOutsideMonth = "Roboto-Regular.ttf#Roboto-Regular",
                SpecialDates = LoadAttendanceDetails_Testing(),
            };



            // Only the two arrow events are wired in this constructor.
            calendar.RightArrowClicked += Calendar_RightArrowClicked;
            calendar.LeftArrowClicked += Calendar_LeftArrowClicked;
            calendar.WeekdaysBackgroundColor = Color.FromHex("#ff8383");
            // Moves to day 1 of the current month while keeping the time of day: on day 17,
            // AddDays(-17 + 1) is AddDays(-16), which lands on day 1.
            selectedDate = DateTime.Now.AddDays((-DateTime.Now.Day + 1));
            ActIndi.IsRunning = false;
            // The calendar becomes visible only once it joins slCalendar, the layout declared in
            // the XAML.
            slCalendar.Children.Add(calendar);
            // Assigned after the calendar is wired, which is enough because the arrow handlers
            // read it only when a user taps; if it matches either fixed id, those handlers just
            // write zero totals.
            empid = Tempid;

        }

        /// <summary>
        /// Receives the signed-in employee's values, builds the date-limited calendar, starts the
        /// first month's loads and keeps every argument in pm for later reloads and navigation.
        /// </summary>
        public MyCaledar(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup,string pmParentid,int pmEmpautoid,
            string pmGrade,string dateformat, string dateofjoin,string pmactive_yearID,string FY_StartDate,string FY_EndDate,byte[] imagebyte,string hasSpecialRights,string approvalprivilege,
            bool ismobi_ClockIn_Out_required)
        {            
            // Runs first because Calendar_InitializeComponent writes date.Text and both loaders
            // touch progressbar, ActIndi, grdlegends and the total labels.
            InitializeComponent();
            em.empAutoID = pmEmpautoid;
            // TryParse rather than Parse, so a malformed rights string yields 0 instead of
            // throwing out of the constructor.
            int.TryParse(pmlevelRights, out _LevelRights);
            formatDate = objCom.sysDateFormat();

            // dateofjoin must carry the month at characters 0–1, the day at 3–4 and the year at
            // 6–9 (see DateofJoinConvertion); a shorter string throws here and the page is not
            // created. The 0 selects the joining-date offset for MinDate.
            Calendar_InitializeComponent(dateofjoin, 0);
            // Day 1 of the current month; its text is both the fromDate of the first marker load
            // and the month sent for the totals.
            selectedDate = DateTime.Now.AddDays((-DateTime.Now.Day + 1));

            // Starts the first month's marker load without awaiting it; fromDate is day 1 of this
            // month and toDate is today. The method runs up to its first await right now, showing
            // the progress indicator, and assigns calendar.SpecialDates later, which is why the
            // calendar had to be built above.
            LoadAttendanceDetails(_LevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade,
                selectedDate.ToString("MM/dd/yyyy"), DateTime.Now.ToString("MM/dd/yyyy"));
            // The calendar is placed on the page whether or not its markers have arrived yet; they
            // appear when the load assigns SpecialDates.
            slCalendar.Children.Add(calendar);
            // Second load, for the totals, also not awaited; it runs alongside
            // LoadAttendanceDetails and each hides the progress indicator when it ends, so the
            // indicator goes off with whichever finishes first.
            getPresentLeaveDays(pmEmpCodeId, selectedDate.ToString("MM/dd/yyyy"));

            // Replaces the "dd/MM/yyyy" default used for the popup text.
            strdateFormat = dateformat;
            strdateofJoin = dateofjoin;

            //To pass parameters to other pages
            pm.LevelRights = pmlevelRights;
            // The arrow handlers read EmpCodeId, EmpFirstName, Usergroup, Parentid, Empautoid and
            // Grade from here on every month change, so these must be set before any arrow tap;
            // the rights value itself comes from _LevelRights.
            pm.EmpCodeId = pmEmpCodeId;
            pm.EmpFirstName = pmEmpFirstName;
            pm.Usergroup = pmUsergroup;
            pm.Parentid = pmParentid;
            pm.Empautoid = pmEmpautoid;
            pm.Grade = pmGrade;
            pm.approvalprivilege = approvalprivilege;
            pm.dateformat = dateformat;
            pm.dateofjoining = dateofjoin;
            pm.active_yearID = pmactive_yearID;
            pm.FY_StartDate = FY_StartDate;
            pm.FY_EndDate = FY_EndDate;
            pm.hasSpecialRights = hasSpecialRights;
            pm.image = imagebyte;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            // Subscribed last, once strdateFormat holds the value the handler formats with.
            calendar.DateClicked += Calendar_DateClicked;
        }

        /// <summary>
        /// Opens MyCalendarPopup through Rg.Plugins.Popup, passing the tapped day as text formatted
        /// by strdateFormat rather than as a DateTime; with the default pattern, day 9 of month 3
        /// becomes "09/03/" followed by the four-digit year.
        /// </summary>
        async void Calendar_DateClicked(object sender, DateTimeEventArgs e)
        {
            await Navigation.PushPopupAsync(new MyCalendarPopup(e.DateTime.ToString(strdateFormat)));
        }

        /// <summary>
        /// Builds the calendar for the full constructor and bounds it with MinDate and MaxDate.
        /// With demo equal to 0, the value passed here, difference is the signed day count from now
        /// to the parsed joining date, so MinDate = now + difference lands on the joining moment:
        /// joining 45.5 days ago gives difference -45.5. MaxDate is now, and
        /// DisableDatesLimitToMaxMinRange applies that range using the grey disabled colors set
        /// here. It also writes the parsed joining date into the date label and hooks both arrow
        /// events.
        /// </summary>
        private void Calendar_InitializeComponent(string dateofjoin, int demo)
        {
            calendar = new Calendar
            {
                EnableTitleMonthYearView = false,
                SelectedDate = DateTime.Now,
                StartDay = DayOfWeek.Monday,
                DatesFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                DisabledFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                TitleLabelFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                WeekdaysFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                DisabledBorderColor = Color.FromHex("ffb6b6"),
                BorderColor = Color.FromHex("ffb6b6"),
                SelectedFontFamily = "Roboto-Regular.ttf#Roboto-Regular",
                BorderWidth = 1,
                OuterBorderWidth = 1,
                DisabledBorderWidth = 1,
                SelectedBorderWidth = 1,
                TitleLabelFormat = "MMMM - yyyy",
                DatesFontAttributes = FontAttributes.Bold,
                DisabledFontAttributes = FontAttributes.Bold,
                SelectedFontAttributes = FontAttributes.Bold,
                WeekdaysFontAttributes = FontAttributes.Bold,
                WeekdaysTextColor = Color.White,
                DatesFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                WeekdaysFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                DisabledFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                SelectedFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                TitleLabelFontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 18,
                DatesFontAttributesOutsideMonth = FontAttributes.Bold,
                DatesFontFamilyOutsideMonth = "Roboto-Regular.ttf#Roboto-Regular",               
            };
            calendar.DatesBackgroundColorOutsideMonth = Color.Gray;
            difference = demo == 0 ? (Convert.ToDateTime(DateofJoinConvertion(dateofjoin)) - DateTime.Now).TotalDays : 30;
            date.Text = Convert.ToDateTime(DateofJoinConvertion(dateofjoin)).ToString();
            calendar.DatesBackgroundColorOutsideMonth = Color.FromHex("#DEDEDE");
            calendar.DisabledTextColor = Color.White;
            calendar.DisabledBackgroundColor = Color.FromHex("#DEDEDE");

            calendar.MinDate = DateTime.Now.AddDays(difference);

            calendar.MaxDate = DateTime.Now.AddDays(0);
            calendar.LeftArrowClicked += Calendar_LeftArrowClicked;
            calendar.RightArrowClicked += Calendar_RightArrowClicked;
            calendar.WeekdaysBackgroundColor = Color.FromHex("#ff8383");
            calendar.DisableDatesLimitToMaxMinRange = true;
            calendar.SelectedBackgroundColor = Color.FromHex("#BDE4F8");
        }


        /// <summary>
        /// Reorders fixed character positions, taking the year from 6–9, the month from 0–1 and the
        /// day from 3–4, so an "MM/dd/yyyy"-shaped string becomes "yyyy/MM/dd" for
        /// Convert.ToDateTime. The input must be month-first. A day-first string has its day and
        /// month read from swapped positions, a string shorter than ten characters makes Substring
        /// throw ArgumentOutOfRangeException, and null throws NullReferenceException.
        /// </summary>
        public string DateofJoinConvertion(string strDateTime)
        {
            string strday = "";
            string strmonth = "";
            string stryear = "";

            stryear = strDateTime.Substring(6, 4);
            strmonth = strDateTime.Substring(0, 2);
            strday = strDateTime.Substring(3, 2);

            // Slashes are inserted whatever separators the input used, so "MM-dd-yyyy" gives the
            // same result as "MM/dd/yyyy".
            return stryear + "/" + strmonth + "/" + strday;
        }


        /// <summary>
        /// Fetches one month's totals and writes them with one decimal into the six summary labels.
        /// It checks connectivity first and then needs a configured server address. A missing
        /// network gives an alert only, a missing address opens the settings page, "ConnectFailure"
        /// gives an alert and the Index page, and a blank reply leaves the labels untouched. Any
        /// exception is shown as text, and that path leaves the progress indicator as it was.
        /// </summary>
        private async void getPresentLeaveDays(string empCodeID, string selectedMonth)
        {
            try
            {
                // Only this loader checks connectivity; LoadAttendanceDetails goes straight to the
                // request.
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    // Null and empty both count as not configured and route to IPaddressettings
                    // below.
                    if (stripAddress != "" && stripAddress != null)
                    {
                        // selectedMonth is day 1 of the displayed month as "MM/dd/yyyy", and
                        // selectedtodate is sent empty.
                        string searchresult = await DataService.getDataFromService(stripAddress, "GetTotalPresentAndLeaveDays_selectedMonth/json?empCodeID=" + empCodeID + "&selectedDate=" + selectedMonth + 
                            "&selectedtodate=" + "");
                        // A blank reply skips every label update and alert, but still falls
                        // through to hide the progress indicator.
                        if (!string.IsNullOrWhiteSpace(searchresult))
                        {
                            // The literal "ConnectFailure" is treated as an unreachable server,
                            // not as data.
                            if (searchresult != "ConnectFailure")
                            {
                                // Drops the first and last characters before parsing, so the reply
                                // must carry exactly one wrapping character at each end: a
                                // one-element array "[{...}]" becomes "{...}". A one-character
                                // reply makes Substring throw and ends in the catch.
                                PresentDays presentDays = JsonConvert.DeserializeObject<PresentDays>(searchresult.Substring(1, searchresult.Length - 2));
                                // Only a responseCode of 1 counts as success; any other code puts
                                // "- 0.0" in all six labels.
                                if (presentDays.responseCode == 1)
                                {
                                    // The "0.0" format gives one decimal, so 12.5 shows as "12.5"
                                    // and 3 as "3.0".
                                    Pvalue.Text = presentDays.totPresentDays.ToString("0.0");
                                    Hvalue.Text = presentDays.totHolidayDays.ToString("0.0");
                                    Lvalue.Text = presentDays.totLeaveDays.ToString("0.0");
                                    Offvalue.Text = presentDays.totOffDays.ToString("0.0");
                                    Avalue.Text = presentDays.totAbsentDays.ToString("0.0");
                                    lblTotWorkDaysvalue.Text = presentDays.totworkingDays.ToString("0.0");
                                }
                                else
                                {
                                    // The chained assignment gives all six labels the same "- 0.0"
                                    // text, which sets a failed response apart from a real zero
                                    // shown as "0.0".
                                    lblTotWorkDaysvalue.Text = Avalue.Text = Offvalue.Text = Lvalue.Text = Hvalue.Text = Pvalue.Text = "- 0.0";
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                // Navigates to Index once the alert is closed; the indicator lines
                                // below still run afterwards.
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
                // Reached on every path except an exception, including after navigating away.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }

            catch (Exception ex)
            {
                // Shows the full exception text; progressbar and ActIndi are not reset on this
                // path.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Moves the view forward one month. For the two fixed ids it only writes "0.0" into five
        /// labels, leaving the working-day label as it is. For any other empid it clears the
        /// markers, advances selectedDate and reruns both loaders for the new month.
        /// </summary>
        void Calendar_RightArrowClicked(object sender, XamForms.Controls.DateTimeEventArgs e)
        {
            try
            {
                if (empid != "5550100001" && empid != "5550100002")
                {
                    // Clears the old month's markers at once, so the grid stays blank until the
                    // new load assigns SpecialDates, and stays blank if that load gets an empty or
                    // failed reply.
                    calendar.SpecialDates = null;
                    // Starting from day 1, AddMonths(1) always lands on day 1 of the next month;
                    // day 1 of month 12 becomes day 1 of month 1 in the next year.
                    selectedDate = selectedDate.AddMonths(1);

                    // toDate is always today, also when browsing back; LoadAttendanceDetails keeps
                    // only rows whose month matches fromDate. The employee values come from pm, so
                    // the full constructor must have filled it.
                    LoadAttendanceDetails(_LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                       selectedDate.ToString("MM/dd/yyyy"), DateTime.Now.ToString("MM/dd/yyyy"));
                    // Both loaders are async void and not awaited, so errors inside them go to
                    // their own catch blocks; this catch covers only the synchronous steps.
                    getPresentLeaveDays(pm.EmpCodeId, selectedDate.ToString("MM/dd/yyyy"));
                }
                else
                {
                    Lvalue.Text = Pvalue.Text = Hvalue.Text = Offvalue.Text = Avalue.Text = "0.0";
                }
            }
            catch (Exception)
            {
                // Not awaited, so the handler returns while the alert is still open.
                DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
            }
        }

        /// <summary>
        /// Mirror of the right-arrow handler, stepping back one month instead of forward.
        /// </summary>
        void Calendar_LeftArrowClicked(object sender, XamForms.Controls.DateTimeEventArgs e)
        {
            try
            {
                if (empid != "5550100001" && empid != "5550100002")
                {
                    calendar.SpecialDates = null;
                    // From day 1, AddMonths(-1) lands on day 1 of the previous month; from month 1
                    // it goes to month 12 of the prior year.
                    selectedDate = selectedDate.AddMonths(-1);
                    LoadAttendanceDetails(_LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                       selectedDate.ToString("MM/dd/yyyy"), DateTime.Now.ToString("MM/dd/yyyy"));
                    getPresentLeaveDays(pm.EmpCodeId, selectedDate.ToString("MM/dd/yyyy"));
                }
                else
                {
                    Lvalue.Text = Pvalue.Text = Hvalue.Text = Offvalue.Text = Avalue.Text = "0.0";
                }
            }
            catch (Exception)
            {
                DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
            }
        }

        /// <summary>
        /// Builds twenty sample markers, one per day from now + 20 down to now + 1, without any
        /// network call, and writes their counts into the summary labels. The first matching rule
        /// wins. i = 5–6 gives "EL" (leave) and 11–12 gives "OD" (present). Even i not divisible by
        /// 4 gives "P", multiples of 3 but not 6 give "A", multiples of 4 but not 8 give "W" (off),
        /// multiples of 5 but not 10 give "H", and the rest give "P". Tracing i = 20 down to 1
        /// gives leave 2, present 13, absent 3, off 2 and holiday 0.
        /// </summary>
        List<SpecialDate> LoadAttendanceDetails_Testing()
        {
            // Returned even when an exception stops the loop, holding whatever markers were built
            // before it.
            List<SpecialDate> lsd = new List<SpecialDate>();
            try
            {
                int holiday = 0, Off = 0, present = 0, absent = 0, leavecount = 0;

                // Shows the indicator and legend; nothing here awaits, so the indicator is
                // switched off again within the same call.
                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;
                grdlegends.IsVisible = true;
                // Counts down, so the list runs from the farthest sample day to the nearest.
                for (int i = 20; i > 0; i--)
                {
                    // Checked first, so 5 and 6 count as leave even though 6 is even and not a
                    // multiple of 4, and 5 is a multiple of 5.
                    if (i > 4 && i <= 6)
                    {
                        #region
                        // Every marker uses four bands of 25 % height each. The top three are
                        // white and the last carries the colored status text, which puts the label
                        // along one edge of the day cell.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#6963A6"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#6963A6"),
                                     TextColor=Color.White,
                                     Text="EL",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion                       
                        leavecount++;
                    }
                    else if (i > 10 && i <= 12)
                    {
                        #region
                        // "OD" markers share the present color and add to the present count.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#25942a"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#25942a"),
                                     TextColor=Color.White,
                                     Text="OD",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        present++;
                    }
                    else if (i % 2 == 0 && i % 4 != 0)
                    {
                        #region
                        // Reached for 2, 10, 14 and 18; 6 was already taken by the leave rule.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#25942a"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#25942a"),
                                     TextColor=Color.White,
                                     Text="P",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        present++;
                    }
                    else if (i % 3 == 0 && i % 6 != 0)
                    {
                        #region
                        // Reached for 3, 9 and 15; 15 is taken here before the multiple-of-5 rule
                        // is checked.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#FF5252"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#FF5252"),
                                     TextColor=Color.White,
                                     Text="A",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        absent++;
                    }
                    else if (i % 4 == 0 && i % 8 != 0)
                    {
                        #region
                        // Reached for 4 and 20; 12 was taken by the OD rule, and 8 and 16 are
                        // multiples of 8.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#278bba"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#278bba"),
                                     TextColor=Color.White,
                                     Text="W",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        Off++;
                    }
                    else if (i % 5 == 0 && i % 10 != 0)
                    {
                        #region
                        // Within 1–20, 5 already went to leave and 15 to absent, so the holiday
                        // count comes out 0.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#ea951a"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#ea951a"),
                                     TextColor=Color.White,
                                     Text="H",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        holiday++;
                    }
                    else
                    {
                        #region
                        // Collects 1, 7, 8, 13, 16, 17 and 19 as present.
                        this.sp = new SpecialDate(DateTime.Now.AddDays(i))
                        {
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#25942a"),
                            FontAttributes = FontAttributes.Bold,
                            BackgroundPattern = new BackgroundPattern(1)
                            {
                                Pattern = new List<Pattern>()
                             {
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White,
                                 },
                                 new Pattern()
                                 {

                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.White
                                 },
                                  new Pattern()
                                 {
                                     WidthPercent=1,
                                     HightPercent=0.25f,
                                     Color =Color.FromHex("#25942a"),
                                     TextColor=Color.White,
                                     Text="P",
                                     TextSize=12,
                                     TextAlign=TextAlign.Center
                                 }
                             }
                            }
                        };
                        #endregion
                        present++;
                    }
                    // Adds the marker built in this pass; every branch assigns sp, so nothing is
                    // carried over from the previous pass.
                    lsd.Add(this.sp);
                }
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                // Counts are whole numbers shown with one decimal, so 13 becomes "13.0"; the
                // working-day total label is not written on this path.
                Hvalue.Text = holiday.ToString("0.0");
                Offvalue.Text = Off.ToString("0.0");
                Pvalue.Text = present.ToString("0.0");
                Avalue.Text = absent.ToString("0.0");
                Lvalue.Text = leavecount.ToString("0.0");

            }
            catch (Exception ex)
            {
                // Also hides the legend, which the catch in LoadAttendanceDetails does not do.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                grdlegends.IsVisible = false;
                // Not awaited; the method goes on to return the partial list while the alert is
                // showing.
                DisplayAlert("Alert", ex.ToString(), "Ok");
            }
            return lsd;
        }

        /// <summary>
        /// Requests the employee's attendance from fromDate to toDate, turns each row of the
        /// displayed month into a SpecialDate, and assigns the whole list to calendar.SpecialDates
        /// in one step. Marker color follows FirstSession. The text is Status, with HoursWork added
        /// for present rows and for holiday and weekly-off rows that have hours. Failures end in an
        /// alert, the Index page or the settings page.
        /// </summary>
        async void LoadAttendanceDetails(int LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade
            , string fromDate, string toDate)
        {
            // Built fresh on each call and assigned only after the loop, so this call never leaves
            // the calendar showing a half-filled month.
            List<SpecialDate> lsd = new List<SpecialDate>();
            try
            {
                // Shows the indicator and legend before the first await, so they appear as soon as
                // the call starts.
                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;
                grdlegends.IsVisible = true;
                stripAddress = ba.getConfiguredIPAddressDetails();
                // Null and empty both mean no server is configured.
                if(stripAddress != "" && stripAddress != null)
                {
                    // Query values are joined as given, in this order; fromDate and toDate are
                    // "MM/dd/yyyy" text, and the trailing empty string adds nothing.
                    string Result = await DataService.getDataFromService(stripAddress, "GetIndividualEmployeeAttendanceDetails/json?LevelRights=" + LevelRights + "&EmpCodeId=" + EmpCodeId
                        + "&Leavefrom=" + fromDate + "&Leaveto=" + toDate + "&Usergroup=" + Usergroup + "&Parentid=" + Parentid + "&Empautoid=" + Empautoid + "&Grade=" + Grade + "");

                    // A blank reply leaves SpecialDates as it was (null after an arrow tap) and
                    // only hides the indicator.
                    if (!string.IsNullOrWhiteSpace(Result))
                    {
                        if (Result != "ConnectFailure")
                        {
                            // The whole reply must be a JSON array of ReportItems; a reply of any
                            // other shape throws and lands in the catch.
                            var ItemList = JsonConvert.DeserializeObject<List<ReportItems>>(Result);
                            foreach (var item in ItemList)
                            {
                                var processDate = item.ProcessDate;
                                // Keeps only rows whose month equals the first two characters of
                                // fromDate, so text starting "03" keeps month 3. The year is not
                                // compared, and rows from other months are dropped because the
                                // request runs up to today.
                                if ((Convert.ToInt16(fromDate.Substring(0, 2))) == processDate.Month)
                                {
                                    // Label text is 12 on tablets and 10 elsewhere; the first
                                    // assignment is overwritten immediately.
                                    Int32 SizeForStatus = 12;
                                    SizeForStatus = (Device.Idiom == TargetIdiom.Tablet ? 12 : 10);
                                    // Matching is exact and case-sensitive, including the trailing
                                    // space in "Present (On Duty) "; any session text not listed
                                    // falls to the default style.
                                    switch (item.FirstSession)
                                    {
                                        case "Absent":
                                            #region
                                            this.sp = new SpecialDate(processDate)
                                            {
                                                BackgroundColor = Color.White,
                                                TextColor = Color.FromHex("#FF5252"),
                                                FontAttributes = FontAttributes.Bold,
                                                BackgroundPattern = new BackgroundPattern(1)
                                                {
                                                    Pattern = new List<Pattern>()
                                                 {
                                                     new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                     new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.FromHex("#FF5252"),
                                                         TextColor=Color.White,
                                                         Text=item.Status,
                                                         TextSize=SizeForStatus,
                                                         TextAlign=TextAlign.Center
                                                     }
                                                 }
                                                }
                                            };
                                            #endregion
                                            break;
                                        case "Present":
                                        case "Present #":
                                        case "Present (On Duty) ":
                                            #region
                                            // All three present variants share one style and
                                            // append the hours after " - ".
                                            this.sp = new SpecialDate(processDate)
                                            {
                                                BackgroundColor = Color.White,
                                                TextColor = Color.FromHex("#25942a"),
                                                FontAttributes = FontAttributes.Bold,
                                                BackgroundPattern = new BackgroundPattern(1)
                                                {
                                                    Pattern = new List<Pattern>()
                                                 {
                                                     new Pattern()
                                                     {

                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                     new Pattern()
                                                     {

                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.FromHex("#25942a"),
                                                         TextColor=Color.White,
                                                         Text=item.Status +" - "+item.HoursWork,
                                                         TextSize=SizeForStatus,
                                                         TextAlign=TextAlign.Center
                                                     }
                                                 }
                                                }
                                            };
                                            #endregion
                                            break;
                                        case "Holiday":
                                        case "Holiday #":
                                            #region
                                            // Hours are appended only when HoursWork is not null,
                                            // not empty and not "--:--"; otherwise the label is
                                            // Status alone.
                                            if (item.HoursWork != "" && item.HoursWork != null && item.HoursWork != "--:--")
                                            {
                                                // The hours follow a bare "-" with no spaces, unlike
                                                // the present label.
                                                this.sp = new SpecialDate(processDate)
                                                {
                                                    BackgroundColor = Color.White,
                                                    TextColor = Color.FromHex("#ea951a"),
                                                    FontAttributes = FontAttributes.Bold,
                                                    BackgroundPattern = new BackgroundPattern(1)
                                                    {
                                                        Pattern = new List<Pattern>()
                                                     {
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White,
                                                         },
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.FromHex("#ea951a"),
                                                             TextColor=Color.White,
                                                             Text=item.Status + "-" + item.HoursWork,
                                                             TextSize=SizeForStatus,
                                                             TextAlign=TextAlign.Center
                                                         }
                                                     }
                                                    }
                                                };
                                            }
                                            else
                                            {
                                                this.sp = new SpecialDate(processDate)
                                                {
                                                    BackgroundColor = Color.White,
                                                    TextColor = Color.FromHex("#ea951a"),
                                                    FontAttributes = FontAttributes.Bold,
                                                    BackgroundPattern = new BackgroundPattern(1)
                                                    {
                                                        Pattern = new List<Pattern>()
                                                     {
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White,
                                                         },
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.FromHex("#ea951a"),
                                                             TextColor=Color.White,
                                                             Text=item.Status,
                                                             TextSize=SizeForStatus,
                                                             TextAlign=TextAlign.Center
                                                         }
                                                     }
                                                    }
                                                };
                                            }
                                            #endregion
                                            break;
                                        case "Weekly Off":
                                        case "Weekly Off #":
                                            #region
                                            // Same hours rule as the holiday case, in the
                                            // weekly-off color.
                                            if (item.HoursWork != "" && item.HoursWork != null && item.HoursWork != "--:--")
                                            {
                                                #region
                                                this.sp = new SpecialDate(processDate)
                                                {
                                                    BackgroundColor = Color.White,
                                                    TextColor = Color.FromHex("#278bba"),
                                                    FontAttributes = FontAttributes.Bold,
                                                    BackgroundPattern = new BackgroundPattern(1)
                                                    {
                                                        Pattern = new List<Pattern>()
                                                     {
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White,
                                                         },
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.FromHex("#278bba"),
                                                             TextColor=Color.White,
                                                             Text=item.Status + "-" + item.HoursWork,
                                                             TextSize=SizeForStatus,
                                                             TextAlign=TextAlign.Center
                                                         }
                                                     }
                                                    }
                                                };
                                                #endregion
                                            }
                                            else
                                            {
                                                #region
                                                this.sp = new SpecialDate(processDate)
                                                {
                                                    BackgroundColor = Color.White,
                                                    TextColor = Color.FromHex("#278bba"),
                                                    FontAttributes = FontAttributes.Bold,
                                                    BackgroundPattern = new BackgroundPattern(1)
                                                    {
                                                        Pattern = new List<Pattern>()
                                                     {
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White,
                                                         },
                                                         new Pattern()
                                                         {

                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.White
                                                         },
                                                          new Pattern()
                                                         {
                                                             WidthPercent=1,
                                                             HightPercent=0.25f,
                                                             Color =Color.FromHex("#278bba"),
                                                             TextColor=Color.White,
                                                             Text=item.Status,
                                                             TextSize=SizeForStatus,
                                                             TextAlign=TextAlign.Center
                                                         }
                                                     }
                                                    }
                                                };
                                                #endregion
                                            }
                                            #endregion
                                            break;
                                        default:
                                            #region
                                            // Covers any FirstSession not listed above and shows
                                            // Status alone.
                                            this.sp = new SpecialDate(processDate)
                                            {
                                                BackgroundColor = Color.White,
                                                TextColor = Color.FromHex("#6963A6"),
                                                FontAttributes = FontAttributes.Bold,
                                                BackgroundPattern = new BackgroundPattern(1)
                                                {
                                                    Pattern = new List<Pattern>()
                                                 {
                                                     new Pattern()
                                                     {

                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White,
                                                     },
                                                     new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.White
                                                     },
                                                      new Pattern()
                                                     {
                                                         WidthPercent=1,
                                                         HightPercent=0.25f,
                                                         Color =Color.FromHex("#6963A6"),
                                                         TextColor=Color.White,
                                                         Text=item.Status,
                                                         TextSize=SizeForStatus,
                                                         TextAlign=TextAlign.Center
                                                     }
                                                 }
                                                }
                                            };
                                            #endregion
                                            break;
                                    }

                                    // One marker per kept row; if two rows share a day, both go
                                    // into the list.
                                    lsd.Add(this.sp);
                                }
                            }
                            // Replaces any earlier markers with this month's list in one
                            // assignment.
                            calendar.SpecialDates = lsd;


                            // Enlarges the date text once a load succeeds: 22 on tablets and 24
                            // elsewhere, up from the 20 and 18 set at creation.
                            calendar.DatesFontSize = Device.Idiom == TargetIdiom.Tablet ? 22 : 24;
                            calendar.DatesBackgroundColorOutsideMonth = Color.FromHex("#DEDEDE");
                            calendar.DisabledTextColor = Color.White;
                            calendar.DisabledBackgroundColor = Color.FromHex("#DEDEDE");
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
                // Reached after success, a blank reply, a server failure and a missing address
                // alike.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                
            }
            catch(Exception ex)
            {
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                // Shows the full exception text after the indicator has been reset.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
            
        }

        /// <summary>
        /// Nested type holding only the automatic id, which the full constructor fills from
        /// pmEmpautoid.
        /// </summary>
        public class EmployeeDetails
        {
            public Int32 empAutoID { get; set; }
        }

        /// <summary>
        /// Calls the base handler but returns true, which tells Xamarin.Forms the back press was
        /// handled, so the hardware back button does not close this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
        /// <summary>
        /// Rebuilds the landing page and makes it the new detail page of the app's MainPage.
        /// </summary>
        private async void Home_Clicked(object sender, EventArgs e)
        {
            try
            {
                LandingPage homePage;
                if (empid == "5550100001" || empid == "5550100002")  //demo account
                {
                    // For these two ids, only empid is passed on, with null in place of the
                    // rights.
                    homePage = new LandingPage(null, empid);
                }
                else
                {
                    // Forwards every value pm stored in the full constructor, in LandingPage's
                    // parameter order.
                    homePage = new LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,pm.dateformat,
                    pm.dateofjoining,pm.active_yearID,pm.FY_StartDate,pm.FY_EndDate,pm.image,pm.hasSpecialRights,pm.approvalprivilege,pm.isMobileClockInOutEnabled);
                }
                // The cast throws InvalidCastException if the app's MainPage is another type; the
                // catch below shows that as an alert.
                var mainPage = (MainPage)Application.Current.MainPage;                
                // Wrapping the page in a new NavigationPage starts a fresh navigation stack, so
                // this calendar page cannot be reached again by going back.
                mainPage.Detail = new NavigationPage(homePage);
                mainPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                // Any failure while building or swapping pages is shown as the full exception
                // text, and the current page stays in place.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
    }
}
