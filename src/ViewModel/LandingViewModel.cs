/*
 * Drives a landing screen for an employee attendance app. On creation it loads the current month's
 * attendance summary from a configured server, and later calls set which clock-in and clock-out
 * buttons are enabled. The clock commands confirm with the user, get a GPS fix, reverse-geocode it
 * to an address and send the punch with that position to the server, then reload the summary. The
 * other commands replace the detail page of the master-detail root with a leave, calendar,
 * approval or reports page. Shared IsBusy state blocks overlapping punches and feeds each
 * command's canExecute.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldaTia.Model;
using Plugin.Connectivity;
using ZaldaTia.View;
using Xamarin.Forms.Maps;

namespace ZaldaTia.ViewModel
{
    /// <summary>
    /// Every bindable property raises OnPropertyChanged, or uses SetProperty, from BaseViewModel,
    /// so the page refreshes whenever a value is replaced.
    /// </summary>
    public class LandingViewModel : BaseViewModel
    {
        /// <summary>
        /// Text shown by FormatLocation for altitude, heading or speed when the location leaves
        /// them null.
        /// </summary>
        string notAvailable = "not available";
        /// <summary>
        /// Stored as an int and cast back to GeolocationAccuracy when a fix is requested, so the
        /// default request asks for the Best level.
        /// </summary>
        int accuracy = (int)GeolocationAccuracy.Best;
        /// <summary>
        /// Supplies the configured server address, read again before every server call rather than
        /// cached.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        /// <summary>
        /// Converts the employee photo bytes into an ImageSource in the constructor.
        /// </summary>
        EmployeeBasicDetails objebd = new EmployeeBasicDetails();
        /// <summary>
        /// Backing fields for CurrentLocation and LatlngAddress, which are filled during a clock
        /// punch.
        /// </summary>
        string currentLocation,latlngAddress;
        CancellationTokenSource cts;
        Geocoder geoCoder;
    
        string ipAddressDetails;
        bool isbusy = false;
        ClockInAndOutModel objclkInAndOut;

        /// <summary>
        /// Server address used by getAttendanceDetails; ipAddressDetails plays the same role for a
        /// punch.
        /// </summary>
        string stripAddress;
        /// <summary>
        /// Navigation passed in by the page; getAttendanceDetails uses it to push the error or
        /// settings pages.
        /// </summary>
        INavigation Navigation;
        MainPage masterDetailRootPage;
        public Command LeaveCommand { get; }
        public Command MycalenderCommand { get; }
        public Command MyApprovalCommand { get; }
        public Command MyreportsCommand { get; }
        public Command MyClockInCommand { get; }
        public Command MyClockOutCommand { get; }
        /// <summary>
        /// Holds the month totals and today's clock times that the page binds to; it is replaced as
        /// a whole, never edited in place.
        /// </summary>
        private PresentDays _presentModel;
        public PresentDays PresentDays
        {
            get => _presentModel;
            set
            {
                _presentModel = value;
                OnPropertyChanged("PresentDays");
            }
        }
        private string _currmonth;
        public string CurrentMonth
        {
            get => _currmonth;
            set
            {
                _currmonth = value;
                OnPropertyChanged("CurrentMonth");
            }
        }
        private string _username;
        public string UserName
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged("UserName");
            }
        }
        private ImageSource _userimage;
        public ImageSource UserImage
        {
            get => _userimage;
            set
            {
                _userimage = value;
                OnPropertyChanged("UserImage");
            }
        }
        /// <summary>
        /// Backing fields for the clock button flags. The _First and _Second pairs are set as
        /// opposites in getAttendanceDetails, so each action has one version shown for each state.
        /// </summary>
        private DateTime clockIntime;
        private DateTime clockOuttime;
        private bool isClockIn;
        private bool isClockIn_Second;
        private bool isClockOut, isClockOut_Second;
        private bool isEnableClocking;
        private bool toEnableImgPrfile;
        public DateTime ClockIntime
        {
            get => clockIntime;
            set
            {
                clockIntime = value;
                OnPropertyChanged("ClockIntime");
            }
        }
        public DateTime ClockOuttime
        {
            get => clockOuttime;
            set
            {
                clockOuttime = value;
                OnPropertyChanged("ClockOuttime");
            }
        }
        /// <summary>
        /// True when today's record has no clock-in yet.
        /// </summary>
        public bool EnableClockIn_First
        {
            get => isClockIn;
            set
            {
                isClockIn = value;
                OnPropertyChanged("EnableClockIn_First");
            }
        }
        public bool EnableClockIn_Second
        {
            get => isClockIn_Second;
            set
            {
                isClockIn_Second = value;
                OnPropertyChanged("EnableClockIn_Second");
            }
        }
        /// <summary>
        /// True when today's record has a clock-in but no clock-out.
        /// </summary>
        public bool EnableClockOut_First
        {
            get => isClockOut;
            set
            {
                isClockOut = value;
                OnPropertyChanged("EnableClockOut_First");
            }
        }
        public bool EnableClockOut_Second
        {
            get => isClockOut_Second;
            set
            {
                isClockOut_Second = value;
                OnPropertyChanged("EnableClockOut_Second");
            }
        }
        /// <summary>
        /// Mirrors the constructor's ismobi_ClockIn_Out_required flag; ToenableImgPrfile always
        /// holds its opposite.
        /// </summary>
        public bool EnableClockInAndOut
        {
            get => isEnableClocking;
            set
            {
                isEnableClocking = value;
                OnPropertyChanged("EnableClockInAndOut");
            }
        }

        public bool ToenableImgPrfile
        {
            get => toEnableImgPrfile;
            set
            {
                toEnableImgPrfile = value;
                OnPropertyChanged("ToenableImgPrfile");
            }
        }
        /// <summary>
        /// Fetches the month's totals and today's punches for the employee, replaces PresentDays
        /// and sets the four clock button flags. It is async void, so callers do not wait for it,
        /// and every failure ends in an alert. The userName parameter is not read here.
        /// </summary>
        private async void getAttendanceDetails(string empCodeID, string userName)
        {
            try
            {
                // With no connectivity, no request is made and the current values stay as they
                // are.
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    // A null or empty configured address sends the user to the settings page
                    // instead of calling the server.
                    if (!(stripAddress == "" || stripAddress == null))
                    {
                        string selCriteria = empCodeID;
                        // The date is today in month/day/year order, with '/' replaced by the
                        // current culture's date separator. A null selTodate concatenates as empty
                        // text, so the query ends in "&selectedtodate=".
                        String selDate = System.DateTime.Now.ToString("MM/dd/yyyy");
                        String selTodate = null;

                        string result = await DataService.getDataFromService(stripAddress,"GetTotalPresentAndLeaveDays_selectedMonth/json?empCodeID=" + selCriteria + "&selectedDate=" + selDate+ "&selectedtodate=" +selTodate);
                        // An empty or whitespace reply falls through with no alert and no change
                        // to the shown values.
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            if (result != "ConnectFailure")
                            {
                                // Drops the first and last characters of the reply before parsing.
                                // For a reply of n characters it keeps the n−2 between them, so
                                // [{...}] becomes {...}.
                                PresentDays objPresentDays = JsonConvert.DeserializeObject<PresentDays>(result.Substring(1, result.Length - 2));

                                // A responseCode other than 1 resets the screen to zero totals,
                                // with only clock-in enabled.
                                if (objPresentDays.responseCode == 1)
                                {
                                    // Totals are rounded to one decimal by formatting with "0.0"
                                    // and parsing back, so 12.46 becomes 12.5. Times other than
                                    // "-" or blank are cut to their first 8 characters, so
                                    // "09:15:32.0000000" shows as "09:15:32". Empty location names
                                    // show as "-".
                                    PresentDays = new PresentDays()
                                    {
                                        totAbsentDays = Convert.ToDecimal((objPresentDays.totAbsentDays).ToString("0.0")),
                                        totPresentDays = Convert.ToDecimal((objPresentDays.totPresentDays).ToString("0.0")),
                                        totLeaveDays = Convert.ToDecimal((objPresentDays.totLeaveDays).ToString("0.0")),

                                        ClockInTime =Convert.ToString(objPresentDays.ClockInTime) == "-" || string.IsNullOrWhiteSpace(objPresentDays.ClockInTime) ? objPresentDays.ClockInTime: Convert.ToString(objPresentDays.ClockInTime).Substring(0, 8),
                                        ClockOutTime = Convert.ToString(objPresentDays.ClockOutTime) == "-" || string.IsNullOrWhiteSpace(objPresentDays.ClockOutTime) ? objPresentDays.ClockOutTime : Convert.ToString(objPresentDays.ClockOutTime).Substring(0, 8),
                                        ClockInLocName = Convert.ToString(objPresentDays.ClockInLocName) == "" ? "-" : Convert.ToString(objPresentDays.ClockInLocName),
                                        ClockOutLocName = Convert.ToString(objPresentDays.ClockOutLocName) == "" ? "-" : Convert.ToString(objPresentDays.ClockOutLocName),

                                        ClockInLatValue = Convert.ToString(objPresentDays.ClockInLatValue),
                                        ClockInLongValue = Convert.ToString(objPresentDays.ClockInLongValue),
                                        ClockOutLatValue = Convert.ToString(objPresentDays.ClockOutLatValue),
                                        ClockOutLongValue = Convert.ToString(objPresentDays.ClockOutLongValue),
                                    };

                                    // The server marks a missing punch as "-" or a single space.
                                    // No clock-in yet enables the first clock-in button.
                                    EnableClockIn_First = Convert.ToString(objPresentDays.ClockInTime) == "-" || Convert.ToString(objPresentDays.ClockInTime) == " " ? true : false;
                                    // Trace: in "-" and out "-" give InFirst true and OutFirst
                                    // false. In "09:00:00" and out "-" give InFirst false and
                                    // OutFirst true. When both times are set, both are false.
                                    EnableClockOut_First = (Convert.ToString(objPresentDays.ClockInTime) != "-" && Convert.ToString(objPresentDays.ClockInTime) != " ") && (Convert.ToString(objPresentDays.ClockOutTime) == "-" || Convert.ToString(objPresentDays.ClockOutTime) == " ") ? true : false;
                                    // The second buttons are always the inverse of the first, so
                                    // exactly one of each pair is enabled.
                                    this.EnableClockIn_Second = !EnableClockIn_First;
                                    this.EnableClockOut_Second = !EnableClockOut_First;
                                }
                                else
                                {
                                    PresentDays = new PresentDays()
                                    {

                                        totAbsentDays = Convert.ToDecimal("0.0"),
                                        totPresentDays = Convert.ToDecimal("0.0"),
                                        totLeaveDays = Convert.ToDecimal("0.0"),

                                        ClockInTime = "",
                                        ClockOutTime = "",
                                        isEnableClockIn = true,
                                        isEnableClockOut = true,
                                    };
                                    this.EnableClockIn_First = true;
                                    this.EnableClockOut_First = false;
                                    this.EnableClockIn_Second = !EnableClockIn_First;
                                    this.EnableClockOut_Second = !EnableClockOut_First;
                                }
                            }
                            else
                            {
                                // "ConnectFailure" is the marker string returned on a failed
                                // connection. The user is told and taken to the Index page.
                                await Application.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch
            {
                // Any exception from the request, parsing or property updates ends here. This
                // includes a time shorter than 8 characters, which makes Substring throw.
                await Application.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");
            }
        }
        public string CurrentLocation
        {
            get => currentLocation;
            set => SetProperty(ref currentLocation, value);
        }
        public string LatlngAddress
        {
            get { return latlngAddress; }
            set { SetProperty(ref latlngAddress, value); }
        }
        /// <summary>
        /// Names of all GeolocationAccuracy values, in enum order, for binding to a selection list.
        /// </summary>
        public string[] Accuracies => Enum.GetNames(typeof(Xamarin.Essentials.GeolocationAccuracy));

        /// <summary>
        /// Index into GeolocationAccuracy; ClockInAndOutCommand casts it back when it requests a
        /// fix.
        /// </summary>
        public int Accuracy
        {
            get => accuracy;
            set => SetProperty(ref accuracy, value);
        }
        /// <summary>
        /// Builds readable text for a location fix, or a failure message when location is null.
        /// Every call in this class passes null with the caught exception, so the output is "Unable
        /// to detect location. Exception: " followed by the exception message.
        /// </summary>
        string FormatLocation(Location location, Exception ex = null)
        {
            if (location == null)
                return $"Unable to detect location. Exception: {ex?.Message ?? string.Empty}";

            return
                $"Latitude: {location.Latitude}\n" +
                $"Longitude: {location.Longitude}\n" +
                $"HorizontalAccuracy: {location.Accuracy}\n" +
                $"Altitude: {(location.Altitude == null ? notAvailable : location.Altitude.ToString())}\n" +
                $"Heading: {(location.Course == null ? notAvailable : location.Course.ToString())}\n" +
                $"Speed: {(location.Speed == null ? notAvailable : location.Speed.ToString())}\n" +
                $"Date (UTC): {location.Timestamp:d}\n" +
                $"Time (UTC): {location.Timestamp:T}\n" +
                $"Moking Provider: {location.IsFromMockProvider}";
        }
        /// <summary>
        /// Receives the signed-in employee's session values and captures them in each command's
        /// lambda. These lambdas pass them on unchanged to the next page or to the punch request.
        /// </summary>
        public LandingViewModel(INavigation MainPageNav, string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            Navigation = MainPageNav;
            // For these two employee codes the constructor fills fixed totals, a default image and
            // a fixed greeting, and never calls the server. The redirect methods also give these
            // codes the short page constructors.
            if (pmEmpCodeId== "5550100001" || pmEmpCodeId == "5550100002")
            {
                UserImage = "Duser.png";
                UserName = "Welcome - Alex";
                PresentDays = new PresentDays()
                {
                    totAbsentDays = Convert.ToDecimal((4).ToString("00.0")),
                    totPresentDays = Convert.ToDecimal((12.5).ToString("00.0")),
                    totLeaveDays = Convert.ToDecimal((2.5).ToString("00.0")),
                };
            }
            else
            {
                // Not awaited: the constructor finishes at once, and PresentDays and the clock
                // flags are set later when the reply arrives.
                getAttendanceDetails(pmEmpCodeId, pmEmpFirstName);
                UserName = "Welcome - " + pmEmpFirstName;
                // An empty or null photo falls back to the bundled default image.
                if (imagebyte != null && imagebyte.Length > 0)
                    UserImage = objebd.byteArrayToImage(imagebyte);
                else
                    UserImage = "Duser.png";
            }
            // Every command's canExecute reports !IsBusy, read each time the command is queried.
            LeaveCommand = new Command(
            execute: () =>
            {
                redirectToLeave_OnDutyTab(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
            },
           canExecute: () =>
           {
               return !IsBusy;
           });

            MycalenderCommand = new Command(
           execute: () =>
           {
               redirectToMyCaledar(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
           },
          canExecute: () =>
          {
              return !IsBusy;
          });

            MyApprovalCommand = new Command(
          execute: () =>
          {
              redirectToMyapproval(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
          },
         canExecute: () =>
         {
             return !IsBusy;
         });

            MyreportsCommand = new Command(
            execute: () =>
            {
                redirectToMyReports(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
            },
           canExecute: () =>
           {
               return !IsBusy;
           });

            // Both clock commands share ClockInAndOutCommand and differ only in the punch type
            // text, "Clock In" or "Clock Out", which is also sent to the server.
            MyClockInCommand = new Command(
             execute: async () =>
             {
                 await ClockInAndOutCommand(pmEmpCodeId, "Clock In", pmEmpautoid, pmactive_yearID, pmUsergroup);
             },
            canExecute: () =>
            {
                return !IsBusy;
            });

            MyClockOutCommand = new Command(
            execute: async () =>
            {
                await ClockInAndOutCommand(pmEmpCodeId, "Clock Out", pmEmpautoid, pmactive_yearID, pmUsergroup);
            },
           canExecute: () =>
           {
               return !IsBusy;
           });

            // Uses the abbreviated month name in the current culture; in March under English this
            // reads "Month of Mar - ".
            CurrentMonth = "Month of " + System.DateTime.Now.ToString("MMM") + " - ";

            // Shows the clock area when mobile clocking is required, and the profile image
            // otherwise.
            this.EnableClockInAndOut = ismobi_ClockIn_Out_required;
            this.ToenableImgPrfile = !ismobi_ClockIn_Out_required;
        }
        /// <summary>
        /// Swaps the detail page to the leave and on-duty tab and closes the side menu. Unlike the
        /// other redirects it assigns the page directly, without wrapping it in a NavigationPage.
        /// </summary>
        private async void redirectToLeave_OnDutyTab(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {

            try
            {
                // The cast throws if the app's MainPage is not a MainPage. The catch then shows
                // the full exception text.
                masterDetailRootPage = (MainPage)Xamarin.Forms.Application.Current.MainPage;
                Page page = new Page();
                // "Landing" is passed to the tab page along with the session values.
                page = pmEmpCodeId == "5550100001" || pmEmpCodeId == "5550100002" ? new Leave_OnDutyTab(null, pmEmpCodeId) : new Leave_OnDutyTab(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, "Landing", ismobi_ClockIn_Out_required);
                masterDetailRootPage.Detail = page;
                masterDetailRootPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Same flow as redirectToLeave_OnDutyTab for the calendar page, wrapped in a
        /// NavigationPage so it has its own navigation stack.
        /// </summary>
        private async void redirectToMyCaledar(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            try
            {
                masterDetailRootPage = (MainPage)Xamarin.Forms.Application.Current.MainPage;
                Page page = new Page();
                page = pmEmpCodeId == "5550100001" || pmEmpCodeId == "5550100002" ? new MyCaledar(pmEmpCodeId) : new MyCaledar(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
                masterDetailRootPage.Detail = new NavigationPage(page);
                masterDetailRootPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Opens the approvals page only for users whose approvalprivilege is exactly "Exists".
        /// Anyone else gets an alert and no navigation.
        /// </summary>
        public async void redirectToMyapproval(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            try
            {
                if (approvalprivilege == "Exists")
                {
                    masterDetailRootPage = (MainPage)Xamarin.Forms.Application.Current.MainPage;
                    Page page = new Page();
                    page = pmEmpCodeId == "5550100001" || pmEmpCodeId == "5550100002" ? new Myapproval(pmEmpCodeId) : new Myapproval(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
                    masterDetailRootPage.Detail = new NavigationPage(page);
                    masterDetailRootPage.IsPresented = false;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "You are not privileged for any approvals", "Ok");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
      
        /// <summary>
        /// Same flow as redirectToMyCaledar for the reports page.
        /// </summary>
        private async void redirectToMyReports(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            
            try
            {
                masterDetailRootPage = (MainPage)Xamarin.Forms.Application.Current.MainPage;
                Page page = new Page();
                page = pmEmpCodeId == "5550100001" || pmEmpCodeId == "5550100002" ? new Reports(pmEmpCodeId) : new Reports(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
                masterDetailRootPage.Detail = new NavigationPage(page);
                masterDetailRootPage.IsPresented = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Sends one clock punch. The steps are: confirm, busy check, connectivity, server address,
        /// location permission, GPS fix, reverse geocode, server call, then reload attendance. A
        /// failure at any step shows an alert and stops there. IsBusy is cleared on every path
        /// after it is set.
        /// </summary>
        private async Task ClockInAndOutCommand(string EmployeeId,string punchType,int UserId,string YearSettings_Id,string usergroup)
        {
            try
            {
                // The confirmation comes before the busy check, so a second tap can still show the
                // dialog. Once confirmed, it returns at once if an earlier punch is still running.
                if (await Application.Current.MainPage.DisplayAlert("Alert", "Are you sure to, " + punchType,
                "Yes", "No"))
                {
                    // Returns before setting IsBusy, so an early exit here leaves the running
                    // punch's flag alone.
                    if (IsBusy)
                        return;
                    IsBusy = true;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        ipAddressDetails = ba.getConfiguredIPAddressDetails();
                        if (!(ipAddressDetails == "" || ipAddressDetails == null))
                        {
                            try
                            {

                                // Permission is requested only when not already granted. If it is
                                // still not granted, the method ends silently and finally clears
                                // IsBusy.
                                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                                if (status != PermissionStatus.Granted)
                                {
                                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                                }

                                if (status == PermissionStatus.Granted)
                                {

                                    // May return null when no fix is available; that case shows
                                    // the "Unable to detect locations" alert.
                                    var location = await Geolocation.GetLocationAsync(new GeolocationRequest((GeolocationAccuracy)Accuracy));

                                    if (location != null)
                                    {
                                        CurrentLocation = $"Latitude: {location.Latitude}\n" + $"Longitude: {location.Longitude}\n";

                                        if (!string.IsNullOrEmpty(CurrentLocation))
                                        {
                                            // Formatting with the invariant culture gives '.' as
                                            // the decimal mark, so the comma only separates the
                                            // two values. For example, 12.97 and 77.59 join to
                                            // "12.97,77.59" and split back into those two strings.
                                            string[] arrlatlng = (location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture)).Split(',');
                                            double? latitude = Convert.ToDouble(arrlatlng.FirstOrDefault(), CultureInfo.InvariantCulture);
                                            double? longitude = Convert.ToDouble(arrlatlng.Skip(1).FirstOrDefault(), CultureInfo.InvariantCulture);
                                            if ((latitude != null) && (longitude != null))
                                            {
                                                geoCoder = new Geocoder();
                                                Position position = new Position(latitude.Value, longitude.Value);
                                                // Only the first address the geocoder returns is
                                                // used. With no address, nothing is sent and the
                                                // user sees "Unable to detect locations".
                                                var possibleAddresses = await geoCoder.GetAddressesForPositionAsync(position);
                                                var approximateAddress = possibleAddresses.FirstOrDefault();
                                                if (!string.IsNullOrEmpty(approximateAddress))
                                                {
                                                    LatlngAddress = approximateAddress;

                                                    // Rebuilds the current local time on today's date to
                                                    // the second. A punch at 14:05:09 is formatted as
                                                    // "02:05:09 PM" using the current culture's AM/PM
                                                    // marker.
                                                    TimeSpan punchTimeSpan = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
                                                    System.DateTime punchDateTime = System.DateTime.Today.Add(punchTimeSpan);
                                                    string punchTimeString = punchDateTime.ToString("hh:mm:ss tt");

                                                    // The date is sent as yyyy/MM/dd and the time in
                                                    // 12-hour form. The coordinates use the invariant
                                                    // culture, and the address is escaped with
                                                    // Uri.EscapeDataString because it may contain
                                                    // spaces, commas and similar characters.
                                                    string result = await DataService.getDataFromService(ipAddressDetails, "MobileClockInAndOutWithLoc/json?EmployeeId=" + Convert.ToString(EmployeeId).Trim() + "&punchDate=" + DateTime.Now.ToString("yyyy/MM/dd") + "&punchTime=" + punchTimeString + "&punchType=" + Convert.ToString(punchType).Trim() + "&UserId=" + Convert.ToString(UserId).Trim() + "&YearSettings_Id=" + Convert.ToString(YearSettings_Id) + "&latitude=" + Convert.ToString(latitude, CultureInfo.InvariantCulture) + "&longitude=" + Convert.ToString(longitude, CultureInfo.InvariantCulture) +"&address=" + Uri.EscapeDataString(approximateAddress) + "");

                                                    if (!string.IsNullOrWhiteSpace(result))
                                                    {
                                                        // Empty replies, "ConnectFailure" and a
                                                        // responseMessage other than "1" all show the same
                                                        // server error alert.
                                                        if (result == "ConnectFailure")
                                                        {
                                                            await Application.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                                        }
                                                        else
                                                        {
                                                            // The reply is parsed without the outer-character
                                                            // trimming used in getAttendanceDetails.
                                                            this.objclkInAndOut = JsonConvert.DeserializeObject<ClockInAndOutModel>(result);
                                                            if (objclkInAndOut.responseMessage == "1")
                                                            {
                                                                await Application.Current.MainPage.DisplayAlert("Alert", punchType + " punch has been send successfully", "Ok");
                                                                // Not awaited. The summary and button flags refresh
                                                                // in the background after the success alert is
                                                                // dismissed.
                                                                getAttendanceDetails(EmployeeId, usergroup);

                                                            }
                                                            else
                                                            {
                                                                await Application.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        await Application.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                                    }
                                                }
                                                else
                                                {
                                                    CurrentLocation = "Unable to detect locations";
                                                    await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        CurrentLocation = "Unable to detect locations";
                                        await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                                    }
                                }
                            }
                            catch (FeatureNotSupportedException fnsEx)
                            {
                                // Location exceptions are caught from most specific to the general
                                // one. Each is shown through FormatLocation, and the finally block
                                // clears IsBusy.
                                CurrentLocation = FormatLocation(null, fnsEx);
                                await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                            }
                            catch (FeatureNotEnabledException fneEx)
                            {
                                CurrentLocation = FormatLocation(null, fneEx);
                                await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                            }
                            catch (PermissionException pEx)
                            {
                                CurrentLocation = FormatLocation(null, pEx);
                                await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                            }
                            catch (Exception ex)
                            {
                                CurrentLocation = FormatLocation(null, ex);
                                await Application.Current.MainPage.DisplayAlert("Alert", CurrentLocation, "Ok");
                            }
                            finally
                            {
                                IsBusy = false;
                            }

                        }
                        else
                        {
                            // These failure branches sit outside the finally block, so they clear
                            // IsBusy themselves before alerting.
                            IsBusy = false;
                            await Application.Current.MainPage.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                            // Here the settings page is pushed through the app's MainPage
                            // navigation, not the Navigation field that getAttendanceDetails uses.
                            await Application.Current.MainPage.Navigation.PushAsync(new IPaddressettings());
                        }
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                    }
                }



            }
            catch
            {
                // Catches failures outside the location block, such as an exception from the
                // confirmation dialog itself, and clears IsBusy after the alert.
                await Application.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");
                IsBusy = false;
            }
        }
    }
}
