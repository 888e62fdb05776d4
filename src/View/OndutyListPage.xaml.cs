/*
 * Shows a list of on-duty entries for one employee, either fetched from a JSON service or, through
 * the image-and-ID constructor, built locally. The long constructor stores the session values in
 * pm, which every navigation handler passes on to the next page, and starts an unfiltered fetch.
 * Search, pull-to-refresh and reset all go through GetIndividualEmployeeOnDutyDetails, which fills
 * lvOD or shows lblAlert in the same grid cell. The from/to pickers use their EnterText
 * placeholder to mark "no date chosen", and the DateSelected handlers clear that placeholder.
 * OnSizeAllocated rebuilds the grid rows for portrait or landscape and for phone or tablet.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZaldaTia.View
{
    public partial class OndutyListPage : ContentPage
    {
        /// <summary>
        /// Last size seen by OnSizeAllocated, so the layout is rebuilt only when the size really
        /// changes.
        /// </summary>
        double width, height;
        /// <summary>
        /// Supplies the configured server address read before each fetch.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        string stripAddress = "";
        string strdateFormat = "dd/MM/yyyy";
        DataService objCom = new DataService();
        /// <summary>
        /// Set to the construction time and compared against in the DateSelected handlers.
        /// </summary>
        DateTime olddate;      
        /// <summary>
        /// Session values from the long constructor, forwarded unchanged to OndutyAdd, LandingPage
        /// and OndutyView.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        bool IsRecordAvailable = true;
        /// <summary>
        /// Sets only EmpCodeId in pm and fills the list with locally built entries, so no service
        /// call is made.
        /// </summary>
        public OndutyListPage(byte[] imagebyte, string TempID)
        {
            InitializeComponent();
            pm.EmpCodeId = TempID;
            LoadTestEntry();
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the page is not
        /// popped; the base call's result is discarded.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
        /// <summary>
        /// Builds six entries, for i from 12 down to 7, each dated i days before today.
        /// </summary>
        async void LoadTestEntry()
        {
            try
            {
                List<OnDutyItems> lstOnduty = new List<OnDutyItems>();
                for (int i = 12; i > 6; i--)
                {
                    OnDutyItems onduty = new OnDutyItems();
                    lvOD.IsVisible = true;
                    onduty.OndutyReason = "Going To client place for Timecheck application demo with sample Data and got the approval for the same";
                    onduty.OndutyFromTime = "09:00 AM ";
                    onduty.OndutyToTime = "05:30 PM";

                    // Traced through the branches, i = 12 and 11 give Approved, 10 and 9 give
                    // Forwarded, and 8 and 7 give Pending.
                    if (i <= 8)
                        onduty.OndutyStatus = "Pending";
                    else if (i > 7 && i <= 10)
                        onduty.OndutyStatus = "Forwarded";
                    else if (i > 10 && i <= 12)
                        onduty.OndutyStatus = "Approved";

                    // The from and to halves are the same day in MM/dd/yyyy, joined by " - ".
                    onduty.OndutyFromDate = DateTime.Now.AddDays(-i).ToString("MM/dd/yyyy") + " - " + DateTime.Now.AddDays(-i).ToString("MM/dd/yyyy");
                    lstOnduty.Add(onduty);
                }
                lvOD.ItemsSource = lstOnduty;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Stores the session values in pm, sets the picker formats and starts an unfiltered fetch.
        /// </summary>
        public OndutyListPage(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, 
                              string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate,  string FY_EndDate, byte[] imagebyte, string hasSpecialRights,string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // The fetch uses only its own arguments, not pm, so it can start before pm is filled.
            // It runs as async void, and the constructor continues once the fetch reaches its
            // first await.
            GetIndividualEmployeeOnDutyDetails(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, "01/01/1900", "01/01/1900");
           
            pm.approvalprivilege = approvalprivilege;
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
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;            
            // Stamps the construction time that the DateSelected handlers compare against.
            olddate = DateTime.Now;
            // strdateFormat keeps the caller's format, but the next assignment below overwrites
            // both pickers' Format with "dd/MM/yyyy".
            dpToDate.Format = dpFromDate.Format = strdateFormat =dateformat;
            pm.hasSpecialRights = hasSpecialRights;
            pm.image = imagebyte;
            dpFromDate.Format= dpToDate.Format= "dd/MM/yyyy";
        }
        /// <summary>
        /// Shows the progress indicator, calls the service and binds the result, or navigates away
        /// when the server is unreachable or not configured. Callers do not await it, so they
        /// continue while the request is in flight.
        /// </summary>
        async void GetIndividualEmployeeOnDutyDetails(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade, string fromDate, string toDate)
        {
            try
            {              
                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;
                // An empty or null address sends the user to the settings page instead of making a
                // request.
                stripAddress = ba.getConfiguredIPAddressDetails();
                if (stripAddress != "" && stripAddress != null)
                {
                    // The employee name is URL-escaped and the other values go into the query as
                    // given. The from/to values are either MM/dd/yyyy dates or the "01/01/1900"
                    // literal that callers pass when no range is chosen.
                    string str = await DataService.getDataFromService(stripAddress, "GetIndividualEmployeeOnDutyDetails/json?" + "LevelRights=" + LevelRights + "&EmpCodeId=" + EmpCodeId + "&EmpFirstName=" + Uri.EscapeDataString(EmpFirstName) + "&Leavefrom=" + fromDate + "&Leaveto=" + toDate + "&strSwipeCard=&Usergroup=" + Usergroup + "&Parentid=" + Parentid + "&Empautoid=" + Empautoid + "&Grade=" + Grade );
                    // A blank response changes neither list nor alert; only the progress indicator
                    // is hidden afterwards.
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // "ConnectFailure" is the text DataService returns on a failed connection,
                        // and it leads to the Index page.
                        if (str != "ConnectFailure")
                        {
                            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OnDutyItems>>(str);
                            if (result.Count > 0)
                            {
                                lblAlert.IsVisible = false;
                                lvOD.IsVisible = true;
                                lvOD.ItemsSource = result;
                            }
                            else
                            {
                                lblAlert.IsVisible = true;
                                lvOD.IsVisible = false;
                                // Binding the empty list clears rows from an earlier search before
                                // the "No records found" label replaces them.
                                lvOD.ItemsSource = result;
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
                // Reached on every path without an exception, including after the two navigation
                // branches.
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }
            catch (Exception er)
            {
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await DisplayAlert("Alert", er.ToString(), "Ok");
            }

        }
        /// <summary>
        /// Called repeatedly by Xamarin.Forms, and the cached width/height keeps the grid from
        /// being rebuilt on every pass.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
                // Landscape layout. The top row is 0.2 star on phones and 0.1 on tablets, then an
                // auto-height separator row, then a star row for the list.
                if (width > height)
                {
                    innerGrid.RowDefinitions.Clear(); innerGrid.ColumnDefinitions.Clear();
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
                    }
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    // Children are removed before being re-added so each sits in its new row only
                    // once.
                    innerGrid.Children.Remove(childgrid); innerGrid.Children.Remove(childgridline); innerGrid.Children.Remove(lvOD); innerGrid.Children.Remove(lblAlert);

                    innerGrid.Children.Add(childgrid, 0, 0); innerGrid.Children.Add(childgridline, 0, 1);
                    // lvOD and lblAlert share row 2, and the fetch makes only one of them visible.
                    innerGrid.Children.Add(lvOD, 0, 2); innerGrid.Children.Add(lblAlert, 0, 2);                  
                    dpToDate.WidthRequest = dpFromDate.WidthRequest = 340;

                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        // Both idioms use the same bounds, at 95% of the position with -1 size so
                        // the view keeps its own measured size.
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, -1, -1));
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, -1, -1));
                    }
                    AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.PositionProportional);
                    // Removing and re-adding contentView makes it the last child, so it is drawn
                    // above the other children.
                    absolutelayOut.Children.Remove(contentView); absolutelayOut.Children.Add(contentView);
                }
                else
                {
                    // Portrait layout uses a 0.1 star top row on both idioms.
                    innerGrid.RowDefinitions.Clear(); innerGrid.ColumnDefinitions.Clear();
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                    innerGrid.Children.Remove(childgrid); innerGrid.Children.Remove(childgridline); innerGrid.Children.Remove(lvOD); innerGrid.Children.Remove(lblAlert);
                    // On tablets the filter row becomes five columns at 1.5 : 0.05 : 1.5 : 0.05 :
                    // 1, a total of 4.1 stars, so each picker gets about 37% of the width and the
                    // search button about 24%.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        childgrid.RowDefinitions.Clear(); childgrid.ColumnDefinitions.Clear();
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.05, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.5, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.05, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        childgrid.Children.Remove(dpFromDate); childgrid.Children.Remove(dpToDate);
                        childgrid.Children.Remove(btnSearch); childgrid.Children.Remove(line1); childgrid.Children.Remove(line2);
                        childgrid.Children.Add(dpFromDate, 0, 0); childgrid.Children.Add(line1, 1, 0);
                        childgrid.Children.Add(dpToDate, 2, 0); childgrid.Children.Add(line2, 3, 0);
                        childgrid.Children.Add(btnSearch, 4, 0);
                    }
                    innerGrid.Children.Add(childgrid, 0, 0); innerGrid.Children.Add(childgridline, 0, 1);
                    innerGrid.Children.Add(lvOD, 0, 2); innerGrid.Children.Add(lblAlert, 0, 2);
                    
                    // Pickers are requested at 320 wide in portrait, against 340 in landscape.
                    dpToDate.WidthRequest = dpFromDate.WidthRequest = 320;
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, -1, -1));
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, -1, -1));
                    }
                    AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.PositionProportional);
                    absolutelayOut.Children.Remove(contentView); absolutelayOut.Children.Add(contentView);
                }

            }
        }
        /// <summary>
        /// Opens the add page with the session values. Its last two arguments come in a different
        /// order than in the LandingPage call, so each call must match its own constructor.
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OndutyAdd(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                                  pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.isMobileClockInOutEnabled,pm.approvalprivilege));
        }

        /// <summary>
        /// Resets the filter: sets both pickers to today, restores the placeholders and fetches
        /// again with no range.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {           
            // The date is set before the placeholders, so if this change raises DateSelected, the
            // placeholder text that handler clears is written back by the next two lines.
            dpToDate.Date = dpFromDate.Date = DateTime.Now.Date;
            dpFromDate.EnterText = "From Date";
            dpToDate.EnterText = "To Date";
            GetIndividualEmployeeOnDutyDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, "01/01/1900", "01/01/1900");
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            LandingPage lp = new LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                           pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);

            // The cast throws if the application's main page is not a MainPage. The new
            // NavigationPage replaces the whole detail stack, and IsPresented = false closes the
            // menu.
            MainPage masterPage = (MainPage)Application.Current.MainPage;
            masterPage.Detail = new NavigationPage(lp);
            masterPage.IsPresented = false;
        }

        private async void lvOD_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this event again with a null item,
                // which returns here.
                if (e.SelectedItem == null)
                {
                    return;
                }
                var listView = (sender as ListView);             

                // Opens the entry's details as a popup page, identified by its OndutyID, with no
                // date range.
                await Navigation.PushPopupAsync(new OndutyView(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                                                "01/01/1900", "01/01/1900", (e.SelectedItem as OnDutyItems).OndutyID, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled));
                // Clearing the selection lets the same row be tapped again.
                listView.SelectedItem = null;
            }
            catch (Exception ee)
            {
                await DisplayAlert("Alert", ee.ToString(), "Ok");
            }
        }

        private async void lvOD_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Rejects a refresh when exactly one picker still shows its placeholder. Both
                // placeholders mean an unfiltered fetch.
                if ((dpFromDate.EnterText != "From Date" && dpToDate.EnterText == "To Date") || (dpFromDate.EnterText == "From Date" && dpToDate.EnterText != "To Date"))
                {
                    await DisplayAlert("Alert", "Select from & to date", "Ok");
                    lvOD.IsRefreshing = false; return;
                }
                else if (dpFromDate.Date > dpToDate.Date)
                {
                    await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                    lvOD.IsRefreshing = false; return;
                }
                // A picker still showing its placeholder contributes "01/01/1900", and otherwise
                // its date goes in as MM/dd/yyyy.
                GetIndividualEmployeeOnDutyDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                    (dpFromDate.EnterText == "From Date" ? "01/01/1900" : dpFromDate.Date.ToString("MM/dd/yyyy")), (dpToDate.EnterText == "To Date" ? "01/01/1900" : dpToDate.Date.ToString("MM/dd/yyyy")));
                // The fetch is not awaited, so the pull spinner stops while the page's own
                // progress indicator covers the request.
                lvOD.IsRefreshing = false;
            }
            catch (Exception ee)
            {
                await DisplayAlert("Alert", ee.ToString(), "Ok");
            }
        }

        private async void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Unlike refresh, search needs both dates chosen. A from date after the to date,
                // such as the 5th against the 1st, is rejected next.
                if ((dpFromDate.EnterText == "From Date" || dpToDate.EnterText == "To Date"))
                {
                    await DisplayAlert("Alert", "Select from & to date", "Ok");
                    return;
                }
                else if (dpFromDate.Date > dpToDate.Date)
                {
                    await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                    return;
                }
                // Each date is turned into text, parsed back with the current culture and then
                // sent as MM/dd/yyyy.
                GetIndividualEmployeeOnDutyDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, DateTime.Parse(dpFromDate.Date.ToString()).ToString("MM/dd/yyyy"), DateTime.Parse(dpToDate.Date.ToString()).ToString("MM/dd/yyyy"));
            }
            catch (Exception ee)
            {
                await DisplayAlert("Alert", ee.ToString(), "Ok");
            }
        }
      
        /// <summary>
        /// Clearing EnterText makes the picker show its date instead of the "From Date"
        /// placeholder, which the search and refresh checks rely on.
        /// </summary>
        private void dpFromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Now != olddate)
                dpFromDate.EnterText = "";
        }

        /// <summary>
        /// Same as the from picker, for the "To Date" placeholder.
        /// </summary>
        private void dpToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Now != olddate)
                dpToDate.EnterText = "";
        }
    }
}
