/*
 * Builds the attendance calendar data for one employee. It has a per-month summary of present,
 * absent, holiday, leave and off days, plus a list of colour-coded dates. The constructor starts
 * both loads without awaiting them: the summary for the current month, and the attendance list
 * from the financial-year start to today. Results therefore arrive through later property changes.
 * The arrow commands move selectedDate one month at a time and reload only the summary. Both loads
 * read the configured server address; on a server or address problem they alert the user and push
 * another page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using XamForms.Controls;
using Xamarin.Forms;
using ZaldaTia.Model;
using Plugin.Connectivity.Abstractions;

namespace ZaldaTia.ViewModel
{
    public class MyCalendarViewModel : BaseViewModel
    {
        BaseAddress ba;
        string stripAddress;
        DataService objCom;
        double difference;
        /// <summary>
        /// pm is a new Prop_CommonParameters created in the constructor. The arrow commands read
        /// the employee code from it, not from the constructor arguments.
        /// </summary>
        Prop_CommonParameters pm;
        string strdateFormat;
        string strdateofJoin;
        int _LevelRights;
        string formatDate;
        public Command RightArrowClicked { get; }
        public Command LeftArrowClicked { get; }
        /// <summary>
        /// Holds the first day of the month whose summary was last requested.
        /// </summary>
        DateTime selectedDate;
        /// <summary>
        /// Holds the formatted display strings and stays null until the first successful summary
        /// reply is handled.
        /// </summary>
        presentDaysValues _presentModel;
        bool isbusy;
        public presentDaysValues PresentDays
        {
            get { return _presentModel; }
            set
            {
                _presentModel = value;
                OnPropertyChanged("PresentDays");
            }
        }
        /// <summary>
        /// Receives the coloured dates built in LoadAttendanceDetails.
        /// </summary>
        XamForms.Controls.Calendar calendar;
        /// <summary>
        /// Reused as scratch for each report row in LoadAttendanceDetails.
        /// </summary>
        SpecialDate sp;
        INavigation Navigation;
        public MyCalendarViewModel(INavigation MainPageNav,
       string pmlevelRights,
       string pmEmpCodeId,
       string pmEmpFirstName,
       string pmUsergroup,
       string pmParentid,
       int pmEmpautoid,
       string pmGrade,
       string dateformat,
       string dateofjoin,
       string pmactive_yearID,
       string FY_StartDate,
       string FY_EndDate,
       byte[] imagebyte,
       string hasSpecialRights,
       string approvalprivilege)

        {
            this.Navigation = MainPageNav;
            ba = new BaseAddress();
            stripAddress = "";
            objCom = new DataService();
            pm = new Prop_CommonParameters();
            calendar = new XamForms.Controls.Calendar();
            strdateFormat = "dd/MM/yyyy";
            strdateofJoin = DateTime.Now.ToString();
            formatDate = "MM/dd/yyyy";
            // Subtracting Day - 1 days lands on the 1st and keeps the current time of day; on the
            // 17th that is 16 days back. Starting from day 1 means AddMonths never has to clamp a
            // 31st into a shorter month.
            selectedDate = DateTime.Now.AddDays(-(DateTime.Now.Day - 1)); // First Date of Current Month
            RightArrowClicked = new Command(() => redirectToNextMonth(), () => { return !IsBusy; });
            LeftArrowClicked = new Command(() => redirectToPrevMonth(), () => { return !IsBusy; });
            // getPresentLeaveDays is async void. This call returns at its first await and the
            // constructor continues, while the method's own catch handles failures.
            getPresentLeaveDays(pmEmpCodeId, DateTime.Now.AddDays(-(DateTime.Now.Day - 1)).ToString("MM/dd/yyyy"));
            // The attendance list is requested with level rights 0, whatever pmlevelRights holds.
            int emptyLevelRights = 0;
            // FY_StartDate is parsed with the current culture. A value it cannot read throws here,
            // outside any catch, so constructing the view model fails.
            string fromDate = Convert.ToDateTime(FY_StartDate).ToString("MM/dd/yyyy");
            // The range runs from the financial-year start to today, both sent month-first.
            string toDate = DateTime.Now.ToString("MM/dd/yyyy");
            LoadAttendanceDetails(emptyLevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, fromDate, toDate);
        }

        public bool IsBusy
        {
            get { return isbusy; }
            set
            {
                // Every write notifies bindings and re-queries both arrow commands' can-execute.
                isbusy = value;
                OnPropertyChanged("IsBusy");
                RightArrowClicked.ChangeCanExecute();
                LeftArrowClicked.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Steps back one month and requests the summary for the new first-of-month date. The
        /// coloured attendance dates are not reloaded.
        /// </summary>
        public void redirectToPrevMonth()
        {
            selectedDate = selectedDate.AddMonths(-1);
            getPresentLeaveDays(pm.EmpCodeId, selectedDate.ToString("MM/dd/yyyy"));
        }

        /// <summary>
        /// Steps forward one month and requests only the summary, as the previous-month command
        /// does.
        /// </summary>
        public void redirectToNextMonth()
        {
            selectedDate = selectedDate.AddMonths(+1);
            getPresentLeaveDays(pm.EmpCodeId, selectedDate.ToString("MM/dd/yyyy"));

        }

        /// <summary>
        /// Fetches one month's totals and publishes them through PresentDays. Because it is async
        /// void, callers cannot await it or see its exceptions; the catch turns those into an alert
        /// with the full exception text. A null or whitespace reply does nothing, so the previous
        /// totals stay on screen.
        /// </summary>
        private async void getPresentLeaveDays(string empCodeID, string selectedMonth)
        {
            try
            {
                var connectivity = Plugin.Connectivity.CrossConnectivity.Current;
                if (connectivity.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {
                        // The month is appended unescaped in MM/dd/yyyy form, the same month-first
                        // format the constructor uses.
                        var re = await DataService.getDataFromService(stripAddress, "GetTotalPresentAndLeaveDays_selectedMonth/json?" +
                             "empCodeID=" + empCodeID + "" +
                             "&selectedDate=" + selectedMonth + ""
                             );
                        if (!string.IsNullOrWhiteSpace(re))
                        {
                            if (re != "ConnectFailure")
                            {
                                // PresentDays here names the model type from ZaldaTia.Model, not
                                // this class's PresentDays property. The reply's first and last
                                // characters are stripped before parsing.
                                PresentDays model = Newtonsoft.Json.JsonConvert.DeserializeObject<PresentDays>(re.Substring(1, re.Length - 2));
                                // Each total is shown with one decimal in the current culture:
                                // 12.5 gives "- 12.5 Day(s)" and 3 gives "- 3.0 Day(s)". Any
                                // responseCode other than 1 shows zeros for all five.
                                if (model.responseCode == 1)
                                {
                                    PresentDays = new presentDaysValues
                                    {
                                        presentDays = "- " + model.totPresentDays.ToString("0.0") + " Day(s)",
                                        absentDays = "- " + model.totAbsentDays.ToString("0.0") + " Day(s)",
                                        holidayDays = "- " + model.totHolidayDays.ToString("0.0") + " Day(s)",
                                        leaveDays = "- " + model.totLeaveDays.ToString("0.0") + " Day(s)",
                                        offDays = "- " + model.totOffDays.ToString("0.0") + " Day(s)"
                                    };
                                }
                                else
                                {
                                    PresentDays = new presentDaysValues
                                    {
                                        presentDays = "- 0.0 Day(s)",
                                        absentDays = "- 0.0 Day(s)",
                                        holidayDays = "- 0.0 Day(s)",
                                        leaveDays = "- 0.0 Day(s)",
                                        offDays = "- 0.0 Day(s)"
                                    };
                                }
                            }
                            else
                            {
                                await App.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                // On a connect failure the Index page is pushed on top of the
                                // current root page.
                                await App.Current.MainPage.Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await App.Current.MainPage.Navigation.PushAsync(new IPaddressettings());
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Loads attendance rows for the date range and turns each one into a SpecialDate coloured
        /// by its first-session status. Unlike getPresentLeaveDays it makes no connectivity check.
        /// A null or whitespace reply leaves the dates unchanged without an alert.
        /// </summary>
        private async void LoadAttendanceDetails(int LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade, string fromDate, string toDate)
        {
            List<SpecialDate> lsd = new List<SpecialDate>();
            try
            {
                stripAddress = ba.getConfiguredIPAddressDetails();
                if (stripAddress != "" && stripAddress != null)
                {
                    var re = await DataService.getDataFromService(stripAddress, "GetIndividualEmployeeAttendanceDetails/json?" +
                      "LevelRights=" + LevelRights + "&EmpCodeId=" + EmpCodeId + "" +
                      "&Leavefrom=" + fromDate + "" +
                      "&Leaveto=" + toDate + "" +
                      "&Usergroup=" + Usergroup + "" +
                      "&Parentid=" + Parentid + "" +
                      "&Empautoid=" + Empautoid + "" +
                      "&Grade=" + Grade + ""
                      );
                    if (!string.IsNullOrWhiteSpace(re))
                    {
                        if (re != "ConnectFailure")
                        {
                            // The whole reply is parsed as a JSON array with no characters
                            // stripped. A reply of null makes the loop throw, and the catch
                            // reports it.
                            List<ReportItems> results = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportItems>>(re);
                            foreach (ReportItems rpt in results)
                            {
                                // rpt.Date goes through objCom.DateTimeConvertion with the
                                // MM/dd/yyyy format. The result is parsed with the invariant
                                // culture, so the month-first reading does not depend on the
                                // device's culture.
                                DateTime rptDate = DateTime.Parse(objCom.DateTimeConvertion(formatDate, rpt.Date, "D"), CultureInfo.InvariantCulture);
                                // Only FirstSession decides the colour. "Present" and "Present #"
                                // share one colour, and any other text, or null, falls to the
                                // default colour.
                                switch (rpt.FirstSession)
                                {
                                    case "Absent":
                                        sp = new SpecialDate(rptDate) { BackgroundColor = Color.FromHex("#FF5252") };
                                        break;
                                    case "Present":
                                    case "Present #":
                                        sp = new SpecialDate(rptDate) { BackgroundColor = Color.FromHex("#81C784") };
                                        break;
                                    case "Holiday":
                                        sp = new SpecialDate(rptDate) { BackgroundColor = Color.FromHex("#FFB74D") };
                                        break;
                                    case "Weekly Off":
                                        sp = new SpecialDate(rptDate) { BackgroundColor = Color.FromHex("#81D4FA") };
                                        break;
                                    default:
                                        sp = new SpecialDate(rptDate) { BackgroundColor = Color.FromHex("#F06292") };
                                        break;
                                }
                                lsd.Add(sp);
                            }
                            // The list is assigned only after every row has parsed. One bad date
                            // throws before this point and leaves the previous SpecialDates in
                            // place.
                            calendar.SpecialDates = lsd;
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await App.Current.MainPage.Navigation.PushAsync(new Index());
                        }
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await App.Current.MainPage.Navigation.PushAsync(new IPaddressettings());
                }
            }
            catch (Exception ex)
            {
                await App.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
    }
    /// <summary>
    /// Holds display strings for the five summary labels, already formatted as "- n.n Day(s)".
    /// </summary>
    public class presentDaysValues
    {
        public string presentDays { get; set; }
        public string absentDays { get; set; }
        public string leaveDays { get; set; }
        public string offDays { get; set; }
        public string holidayDays { get; set; }
    }
}
