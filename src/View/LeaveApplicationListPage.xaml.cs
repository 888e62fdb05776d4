/*
 * Shows an employee's leave applications in a list and lets the user filter them by a from/to date
 * range, add a new application, open one in a popup or go back home. The list is loaded as JSON
 * from a server whose address comes from settings. Each constructor fills the shared pm parameter
 * object: the long one calls LoadLeaveDetails with 01/01/1900 for both dates, and the short one
 * fills the list from LoadLeaveDetailsTesting instead. The other handlers read pm back and pass it
 * on to other pages, and two fixed EmpCodeId values send every handler down the sample-data path.
 * The date pickers' EnterText doubles as the "no date chosen" marker, and OnSizeAllocated rebuilds
 * the layout whenever the page size changes.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using ZaldaTia.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace ZaldaTia.View
{
	public partial class LeaveApplicationListPage : ContentPage
    {
        /// <summary>
        /// Supplies the configured server address that LoadLeaveDetails reads before every request.
        /// </summary>
        private BaseAddress ba = new BaseAddress();
        /// <summary>
        /// Holds the address from the last load; an empty or null value sends the user to the
        /// settings page instead of calling the service.
        /// </summary>
        private string stripAddress = "";
        private DataService objCom= new DataService();
        /// <summary>
        /// Session parameters copied in by the constructor and later passed unchanged to
        /// LeaveApplicationAdd, LandingPage and LeaveApplicationView.
        /// </summary>
        private Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// Set once in the long constructor; the DateSelected handlers compare the current time
        /// against it before treating a pick as a real choice.
        /// </summary>
        DateTime olddate;
        /// <summary>
        /// Last size handled by OnSizeAllocated; both start at 0, so the first real allocation
        /// always triggers a layout rebuild.
        /// </summary>
        double width = 0;
        double height = 0;
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the hardware back
        /// button does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }

        /// <summary>
        /// Sets only EmpCodeId in pm and fills the list with generated rows rather than calling the
        /// server; imagebyte is not stored.
        /// </summary>
        public LeaveApplicationListPage(byte[] imagebyte,string TempID)
        {
            InitializeComponent();
            pm.EmpCodeId = TempID;
            LoadLeaveDetailsTesting();
        }
        /// <summary>
        /// Takes the whole session context so the page can both query the server and rebuild the
        /// add, home and detail pages with the same values.
        /// </summary>
        public LeaveApplicationListPage(string pmlevelRights,String pmEmpCodeId,String pmEmpFirstName,String pmUsergroup,string pmParentid,int pmEmpautoid,string pmGrade,string dateformat,string dateofjoin,string pmactive_yearID,string FY_StartDate, string FY_EndDate, byte[] imagebyte,string hasSpecialRights,String approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // TO KEEP THE PARAMETERS in GLOBAL VARIABLE
            pm.LevelRights= pmlevelRights;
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
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            // Records construction time for the date-picker handlers below.
            olddate = System.DateTime.Now;
            pm.approvalprivilege = approvalprivilege;
            pm.hasSpecialRights = hasSpecialRights;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;

            // Pickers show day-first dates, while queries are sent month-first: day 5 of month 3
            // appears as 05/03/yyyy but is sent as 03/05/yyyy.
            dpFromDate.Format = dpToDate.Format = "dd/MM/yyyy";
            // 01/01/1900 in both date slots is the value this page sends whenever no range has
            // been chosen, which is how the first load runs.
            LoadLeaveDetails(pmlevelRights, pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, "01/01/1900", "01/01/1900");
        }
        /// <summary>
        /// Calls the LeaveDetails endpoint and shows either the returned rows or a "No records
        /// found" label, which share the same grid cell. It is async void, so callers continue
        /// before the data arrives.
        /// </summary>
        async void LoadLeaveDetails(string LevelRights, String EmpCodeId, String EmpFirstName, String Usergroup, string Parentid, int Empautoid, string Grade ,string fromDate,string toDate)
        {
            try
            {
                // Without connectivity only an alert is shown, and the current list stays as it
                // is.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The progress bar and activity indicator are switched off after every branch
                    // below and again in the catch block, so they never stay on after an
                    // exception.
                    progressbar.IsVisible = true;
                    ActIndi.IsRunning = true;
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    if (stripAddress != "" && stripAddress != null)
                    {
                        // Only EmpFirstName is URL-escaped; the other values, including the
                        // MM/dd/yyyy dates, go into the query string as they are. strSwipeCard is
                        // always sent empty.
                        var response = await DataService.getDataFromService(stripAddress, "LeaveDetails/json?LevelRights="+ LevelRights+"&EmpCodeId="+ EmpCodeId+"&EmpFirstName="+ Uri.EscapeDataString(EmpFirstName) + "&Leavefrom="+ fromDate + "&Leaveto="+ toDate + "&strSwipeCard=&Usergroup="+ Usergroup + "&Parentid="+ Parentid + "&Empautoid="+ Empautoid + "&Grade="+ Grade);
                        // A blank response changes nothing on screen apart from hiding the
                        // progress indicators.
                        if (!string.IsNullOrWhiteSpace(response))
                        {
                            // The service reports a failed connection as the literal text
                            // ConnectFailure rather than as JSON, so it is checked before
                            // deserializing.
                            if (response != "ConnectFailure") 
                            {
                                List<LeaveItems> list = JsonConvert.DeserializeObject<List<LeaveItems>>(response);
                                if (list.Count > 0)
                                {
                                    lblAlert.IsVisible = false;
                                    lvLeaveApp.IsVisible = true;
                                    // ItemsSource is cleared and then set to the new list.
                                    lvLeaveApp.ItemsSource = null;
                                    lvLeaveApp.ItemsSource = list;
                                }
                                else
                                {
                                    // lblAlert and lvLeaveApp sit in the same grid row, so exactly
                                    // one of them is made visible.
                                    lblAlert.IsVisible = true;
                                    lvLeaveApp.IsVisible = false;
                                    lvLeaveApp.ItemsSource = null;
                                    lblAlert.Text = "No records found";
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                // After a server error the user is taken to a new Index page
                                // instead of staying on this list.
                                await Navigation.PushAsync(new Index());
                            }


                        }
                    }
                    else
                    {
                        await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        // A missing server address leads straight to the address settings page.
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
                // The full exception text, including its stack trace, is shown to the user.
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Builds six one-day rows locally without any network call. i runs from 6 down to 1, so
        /// the first row is 6 days ago (EL, Approved), followed by 5 days ago (EL), 4 and 3 (ML,
        /// Forwarded), then 2 and 1 (CL, Pending).
        /// </summary>
        async void LoadLeaveDetailsTesting()
        {
            try
            {
                List<LeaveItems> list = new List<LeaveItems>();               
                for (int i = 6; i > 0; i--)
                {
                    LeaveItems li = new LeaveItems();
                    if(i<=2)
                    {
                        li.LeaveType = "CL / Leave";
                        li.Status = "Pending";
                    }
                    else if(i>2 && i<=4)
                    {                        
                        li.LeaveType = "ML / Leave";
                        li.Status = "Forwarded";
                    }
                    else if (i>4 && i<=6)
                    {
                        li.LeaveType = "EL / Leave";
                        li.Status = "Approved";
                    }
                    // Start and end are the same day, written month-first, which matches
                    // NumberofDays being 1.0.
                    li.Duration = System.DateTime.Now.AddDays(-i).ToString("MM/dd/yyyy") + " - " + System.DateTime.Now.AddDays(-i).ToString("MM/dd/yyyy");
                    li.NumberofDays = "1.0";
                    list.Add(li);
                }
                lblAlert.IsVisible = false;
                lvLeaveApp.IsVisible = true;
                lvLeaveApp.ItemsSource = list;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// The two fixed EmpCodeId values open the add page with only the code; every other user's
        /// full context is forwarded.
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                {
                    await Navigation.PushAsync(new LeaveApplicationAdd(pm.EmpCodeId));
                }
                else
                {
                    await Navigation.PushAsync(new LeaveApplicationAdd(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Replaces the root page's Detail with a new navigation stack rooted at LandingPage
        /// instead of pushing onto this one, then closes the menu. The cast requires the app's main
        /// page to be a MainPage.
        /// </summary>
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
            {
                LandingPage objlp = new LandingPage(null, pm.EmpCodeId);
                var rootPage = (MainPage)Application.Current.MainPage;
                rootPage.Detail = new NavigationPage(objlp);
                rootPage.IsPresented = false;
            }
            else
            {
                LandingPage objlp = new LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
                var rootPage = (MainPage)Application.Current.MainPage;
                rootPage.Detail = new NavigationPage(objlp);
                rootPage.IsPresented = false;
            }
        }

        /// <summary>
        /// Search needs both dates set, unlike pull-to-refresh, which also accepts no dates at all.
        /// </summary>
        private async void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                {
                    LoadLeaveDetailsTesting();
                }
                else
                {
                    // EnterText still holding its placeholder means that picker has not been
                    // picked since the page opened or since Tclear reset it.
                    if(dpFromDate.EnterText == "From Date" || dpToDate.EnterText == "To Date")
                    {
                        await DisplayAlert("Alert", "Select from & to date", "Ok");
                        return;
                    }
                    if(dpFromDate.Date> dpToDate.Date)
                    {
                        await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                        return;
                    }
                        // Each picker date is turned into a string with the current culture,
                        // parsed back and then written as MM/dd/yyyy for the query.
                        LoadLeaveDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, System.DateTime.Parse(dpFromDate.Date.ToString()).ToString("MM/dd/yyyy"), System.DateTime.Parse(dpToDate.Date.ToString()).ToString("MM/dd/yyyy"));
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
           
        }

        /// <summary>
        /// Putting the placeholder text back marks both dates as unchosen again for the search and
        /// refresh checks.
        /// </summary>
        private void Tclear_Clicked(object sender, EventArgs e)
        {
            dpFromDate.EnterText = "From Date";
            dpToDate.EnterText = "To Date";
        }

        /// <summary>
        /// The refresh indicator is turned off on every return path. After validation it is cleared
        /// straight after calling LoadLeaveDetails, which runs on without being awaited.
        /// </summary>
        private async void lvLeaveApp_Refreshing(object sender, EventArgs e)
        {
            try
            {
                if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                {
                    LoadLeaveDetailsTesting();
                    lvLeaveApp.IsRefreshing = false;
                }
                else
                {
                    // Rejects the case where exactly one date is set. When both are set the range
                    // is used, and when neither is set the 1900 values below fetch the unfiltered
                    // list.
                    if (dpFromDate.EnterText != "From Date" && dpToDate.EnterText == "To Date" || dpFromDate.EnterText == "From Date" && dpToDate.EnterText != "To Date")
                    {
                        await DisplayAlert("Alert", "Select from & to date", "Ok");
                        lvLeaveApp.IsRefreshing = false;
                        return;
                    }
                    if (dpFromDate.Date > dpToDate.Date)
                    {
                        await DisplayAlert("Alert", "From date should be less than to date", "Ok");
                        lvLeaveApp.IsRefreshing = false;
                        return;
                    }
                    // Each unset picker is replaced with 01/01/1900; each set picker's date is
                    // written month-first.
                    LoadLeaveDetails(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, dpFromDate.EnterText == "From Date" ? "01/01/1900" : dpFromDate.Date.ToString("MM/dd/yyyy"), dpToDate.EnterText == "To Date" ? "01/01/1900" : dpToDate.Date.ToString("MM/dd/yyyy"));
                    lvLeaveApp.IsRefreshing = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Clearing EnterText is what marks the from date as chosen. The time check skips this only
        /// when the event fires at exactly the instant stored in olddate.
        /// </summary>
        private void dpFromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if(System.DateTime.Now!=olddate)
            { 
                dpFromDate.EnterText = "";
            }
        }

        /// <summary>
        /// Same rule as the from-date handler, applied to the to date.
        /// </summary>
        private void dpToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (System.DateTime.Now != olddate)
            {
                dpToDate.EnterText = "";
            }
        }

        private async void lvLeaveApp_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this event again with a null item,
                // which must be ignored.
                if (e.SelectedItem == null)
                    return;
                // Opens the chosen application's LeaveAppID in a popup page through
                // Rg.Plugins.Popup, passing 1900 dates and the session context.
                await Navigation.PushPopupAsync(new LeaveApplicationView(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, "01/01/1900", "01/01/1900", (e.SelectedItem as LeaveItems).LeaveAppID, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled));
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Xamarin calls this many times during layout; the cached width and height limit the grid
        /// rebuild to real size changes such as rotation.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called        

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Width greater than height is treated as landscape, so a square size takes the
                // portrait branch.
                if (width > height) //landscape
                {
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();                
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        // The top row gets 0.2 star on phones and 0.1 star on tablets, then an
                        // auto row for the divider and a star row for the list takes the rest.
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
                    }
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                    // Each view is removed before being added again at its row, so repeated size
                    // changes move the same views instead of inserting them twice.
                    innerGrid.Children.Remove(childgrid);
                    innerGrid.Children.Remove(childgridline);
                    innerGrid.Children.Remove(lvLeaveApp);
                    innerGrid.Children.Remove(lblAlert);

                    innerGrid.Children.Add(childgrid, 0,0);
                    innerGrid.Children.Add(childgridline, 0,1);
                    innerGrid.Children.Add(lvLeaveApp,0,2);
                    // Both share row 2; LoadLeaveDetails makes only one of them visible.
                    innerGrid.Children.Add(lblAlert, 0, 2);

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        dpToDate.WidthRequest = dpFromDate.WidthRequest = 340;
                    }
                    if(Device.Idiom == TargetIdiom.Phone)
                    {
                        // With PositionProportional, X and Y of 0.95 place the auto-sized
                        // contentView near the bottom-right corner of absolutelayOut.
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    }
                    AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.PositionProportional);
                    // Removing and re-adding puts contentView last among absolutelayOut's
                    // children, so it is drawn above the grid.
                    absolutelayOut.Children.Remove(contentView);
                    absolutelayOut.Children.Add(contentView);
                }
                else
                {
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();
                    // Portrait uses a 0.1 star top row on every device.
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                    innerGrid.Children.Remove(childgrid);
                    innerGrid.Children.Remove(childgridline);
                    innerGrid.Children.Remove(lvLeaveApp);
                    innerGrid.Children.Remove(lblAlert);
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {

                        childgrid.RowDefinitions.Clear();
                        childgrid.ColumnDefinitions.Clear();
                        // The five columns hold from-date, spacer, to-date, spacer and search at
                        // 1.5 : 0.05 : 1.5 : 0.05 : 1. Out of 4.1 stars this gives each picker
                        // about 37% of the width and the button about 24%.
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
                        childgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        childgrid.Children.Remove(dpFromDate);
                        childgrid.Children.Remove(dpToDate);
                        childgrid.Children.Remove(btnSearch);
                        childgrid.Children.Remove(line1);
                        childgrid.Children.Remove(line2);

                        childgrid.Children.Add(dpFromDate, 0, 0);
                        childgrid.Children.Add(line1, 1, 0);
                        childgrid.Children.Add(dpToDate, 2, 0);
                        childgrid.Children.Add(line2, 3, 0);
                        childgrid.Children.Add(btnSearch, 4, 0);
                        // Tablet pickers are set to 320 here, compared with 340 in landscape.
                        dpToDate.WidthRequest = dpFromDate.WidthRequest = 320;
                    }
                    innerGrid.Children.Add(childgrid, 0, 0);
                    innerGrid.Children.Add(childgridline, 0, 1);
                    innerGrid.Children.Add(lvLeaveApp, 0, 2);
                    innerGrid.Children.Add(lblAlert, 0, 2);

                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0.95, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    }
                    AbsoluteLayout.SetLayoutFlags(contentView, AbsoluteLayoutFlags.PositionProportional);
                    // Moves contentView back to the top of the drawing order, as in the landscape
                    // branch.
                    absolutelayOut.Children.Remove(contentView);
                    absolutelayOut.Children.Add(contentView);
                }
            }
        }
    }
}
