/*
 * Loads one employee's attendance report rows into the bindable ReportItems collection. The date
 * range runs from CurrentMonthStartDate to CurrentDate. The constructor starts a load at once, and
 * searchCommand repeats it with the same employee arguments. searchCommand reads both date
 * properties when it runs, so changes made to them through bindings alter the range. Both date
 * properties fill themselves on first read, using default(DateTime) as the unset marker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZaldaTia.Model;
using Xamarin.Forms;

namespace ZaldaTia.ViewModel
{
    public class ReportsViewModel : BaseViewModel
    {
        INavigation Navigation;
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        string stripAddress = "";
        string ipAddressDetails;
        string strdateFormat = "dd/MM/yyyy";
        /// <summary>
        /// Captured once at construction. CurrentMonthStartDate is derived from this value, not
        /// from the clock at read time.
        /// </summary>
        DateTime CurrentDateTime = DateTime.Now;
        public DateTime currmonstrtDate;
        public DateTime currentDate;
        Prop_CommonParameters pm = new Prop_CommonParameters();
        bool isbusy;

        ObservableCollection<ReportItems> _reportItems;
        ObservableCollection<List<ReportItems>> _apprvalitems;

        public Command searchCommand { get; }

        public ReportsViewModel(INavigation MainPageNav,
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
            Navigation = MainPageNav;
            // The returned Task is not awaited. The constructor continues once the request is in
            // flight, and ReportItems is replaced later.
            LoadAttendanceDetails(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, CurrentMonthStartDate.ToString("MM/dd/yyyy"), CurrentDate.ToString("MM/dd/yyyy"));
            searchCommand = new Command(async () => await LoadAttendanceDetails(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, CurrentMonthStartDate.ToString("MM/dd/yyyy"), CurrentDate.ToString("MM/dd/yyyy")), () => { return !IsBusy; });
        }
        public ObservableCollection<ReportItems> ReportItems
        {
            get
            {
                // Created on demand so bindings never read null, even after a reply of null
                // replaced the collection.
                if (_reportItems == null)
                {
                    _reportItems = new ObservableCollection<ReportItems>();
                }
                return _reportItems;
            }
            set
            {
                _reportItems = value;
                OnPropertyChanged("ReportItems");
            }
        }
        public DateTime CurrentMonthStartDate
        {
            get
            {
                if (currmonstrtDate == default(DateTime))
                {
                    // Goes back by yesterday's day number: on the 17th yesterday is the 16th, so
                    // 16 days back gives the 1st. On the 1st itself, yesterday is the previous
                    // month's last day. On March 1 it therefore goes back 28 days (29 in a leap
                    // year) to February 1, covering the whole previous month.
                    currmonstrtDate = CurrentDateTime.AddDays(-(CurrentDateTime.AddDays(-1).Day));
                }
                return currmonstrtDate;
            }
            set
            {
                this.currmonstrtDate = value;
                OnPropertyChanged("CurrentMonthStartDate");
            }
        }
        public DateTime CurrentDate
        {
            get
            {
                // The first read pins DateTime.Now, and later reads return that same value until
                // it is set again. Setting default(DateTime) makes the next read take the clock
                // again.
                return currentDate == default(DateTime) ? currentDate = DateTime.Now : currentDate;
            }
            set
            {
                this.currentDate = value;
                OnPropertyChanged("CurrentDate");
            }
        }
        public ObservableCollection<System.Collections.Generic.List<ReportItems>> allapprovalData
        {
            get
            {
                return _apprvalitems;
            }
            set
            {
                this._apprvalitems = value;
                OnPropertyChanged("allapprovalData");
            }
        }
        /// <summary>
        /// Makes no connectivity check. A null or whitespace reply leaves the current rows
        /// unchanged with no alert.
        /// </summary>
        private async Task LoadAttendanceDetails(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade, string fromDate, string toDate)
        {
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
                            // The reply is parsed whole as a JSON array. The collection is
                            // replaced through the setter, so bindings receive a property change
                            // rather than item-level changes.
                            ReportItems = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<ReportItems>>(re);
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
                // Any failure, including a parse error, shows the full exception text.
                await App.Current.MainPage.DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        public bool IsBusy
        {
            get { return isbusy; }
            set
            {
                isbusy = value;
                OnPropertyChanged("IsBusy");
                // Refreshes searchCommand so its IsBusy check runs again.
                searchCommand.ChangeCanExecute();
            }
        }
    }
}
