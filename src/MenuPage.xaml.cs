/*
 * Code-behind for the sliding menu used as MainPage's master. Either constructor fills lvmenu with
 * six fixed categories. The full constructor also copies the employee's details into the shared
 * field pm, which the selection and profile handlers later read to build each destination page.
 * Selecting an item builds the matching page and, through ChangeDetail, makes it the Detail of the
 * MainPage that is the application's root, then closes the menu. ViewCell_Appearing shades
 * alternate rows, and OnSizeAllocated sets logo heights by device idiom.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZaldaTia.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace ZaldaTia
{
    //In this class, we are adding items in our sliding menu.
    public partial class MenuPage : ContentPage
    {
        //In Xamarin Forms, each menu item contains an icon and a title. We are using a list since we are dealing with more than 1 menu item.

        public Action<ContentPage> OnMenuSelect { get; set; }

        /// <summary>
        /// Holds the details handed to the constructor so every handler below can pass the same
        /// values to the page it opens; the short constructor fills only EmpCodeId.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();

        /// <summary>
        /// Flipped on each ViewCell_Appearing call; it starts false, so the first cell to appear
        /// keeps its default background.
        /// </summary>
        private Boolean isRowEven;
        /// <summary>
        /// Used here only for byteArrayToImage, which turns the photo bytes into an image source.
        /// </summary>
        ZaldaTia.Model.EmployeeBasicDetails objempbasdetails = new Model.EmployeeBasicDetails();
        /// <summary>
        /// Short constructor taking image bytes and an ID; of pm it sets only EmpCodeId, so all
        /// other pm fields stay at their defaults.
        /// </summary>
        public MenuPage(byte[] imagebytes , string TempID)
        {
            InitializeComponent();

            Title = "Menu";

            // List items and their respective icons are added.

            Icon = "settings.png";
            // These names must match the case labels in lvmenu_ItemSelected exactly, since
            // selection switches on the Name string; a renamed item would match no case and do
            // nothing.
            var menuItems = new List<Category>
            {
                new Category("Dashboard", "Mdashboard.png"),
                new Category("Leave & Onduty", "Mmyapplication.png"),
                new Category("My Approvals", "Mmyaprovals.png"),
                new Category("My Calendar", "Dmycalendar.png"),
                new Category("Reports", "Mreports.png"),
                new Category("Logout", "Mlogout.png")
            };


            lvmenu.ItemsSource = menuItems;

            lblEmployeeName.Text = "John.D";

            prdlogo.Source = "logo.png";

            // The selection handler compares this value with two fixed codes to choose which page
            // constructors to call.
            pm.EmpCodeId = TempID;
        }


        /// <summary>
        /// Full constructor: copies every employee detail into pm for later menu selections, then
        /// fills the menu list, header labels, logo tap, profile photo and version label.
        /// </summary>
        public MenuPage(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade,string EmpDesignation,
            string dateFormat,string dateofJoin, string active_yearID,string FY_StartDate,string FY_EndDate,Byte[] imagebyte,string hasSpecialRights,string approvalprivilege,bool isEnabled)
        {
            InitializeComponent();



            pm.LevelRights = LevelRights;
            pm.EmpCodeId = EmpCodeId;
            pm.EmpFirstName = EmpFirstName;

            pm.Usergroup = Usergroup;
            pm.Parentid = Parentid;
            pm.Empautoid = Empautoid;
            pm.Grade = Grade;
            pm.dateformat = dateFormat;

            pm.dateofjoining = dateofJoin;
            pm.active_yearID = active_yearID;
            pm.FY_StartDate = FY_StartDate;
            pm.FY_EndDate = FY_EndDate;
            pm.image = imagebyte;
            pm.hasSpecialRights = hasSpecialRights;
            pm.approvalprivilege = approvalprivilege;
            pm.isMobileClockInOutEnabled = isEnabled;

            Title = "Menu";

            // List items and their respective icons are added.

            Icon = "menuicon.png";
            // Same six categories as the short constructor; both lists and the switch below must
            // stay in step.
            var menuItems = new List<Category>
            {
                new Category("Dashboard", "Mdashboard.png"),
                new Category("Leave & Onduty", "Mmyapplication.png"),
                new Category("My Approvals", "Mmyaprovals.png"),
                new Category("My Calendar", "Dmycalendar.png"),
                new Category("Reports", "Mreports.png"),
                new Category("Logout", "Mlogout.png")
            };


            lvmenu.ItemsSource = menuItems;

            // Header shows the first name and designation passed in.
            lblEmployeeName.Text = EmpFirstName;
            lblEmployeedesignation.Text = EmpDesignation;

            prdlogo.Source = "logo.png";

            // Tapping the logo opens a fixed web address in the device's browser.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri("http://www.vendor.example/"));
            };

            prdlogo.GestureRecognizers.Add(tap);



            // The photo is converted only when bytes were supplied; with null or empty bytes
            // profileImage keeps the source set in the XAML, if any.
            if (imagebyte != null && imagebyte.Length > 0)
            {
                
                profileImage.Source = objempbasdetails.byteArrayToImage(imagebyte);
            }

            // AppInfo from Xamarin.Essentials supplies the installed app's version string.
            lblappversion.Text = "App Version : " + AppInfo.VersionString;

        }

        //Codes to display respective page when a menu is selected
        private async void lvmenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Skips the second ItemSelected event raised when SelectedItem is reset to null at the
            // end of this handler, which also lets the same item be selected again.
            if (e.SelectedItem != null)
            {
                // A name matching no case falls through with no page change, though the selection
                // is still cleared.
                switch (((Category)(e.SelectedItem)).Name)
                {
                    case "Dashboard":
                        // For either of the two fixed codes the page is built from the code alone,
                        // with LandingPage also getting null rights; any other code gets the full
                        // parameter set from pm. The same split repeats in every case below and in
                        // profileTab_Tapped.
                        if (pm.EmpCodeId == "5550100001" ||pm.EmpCodeId=="5550100002")
                        {
                            ChangeDetail(new View.LandingPage(null, pm.EmpCodeId), "Dashboard");
                        }
                        else
                        {
                            ChangeDetail(new View.LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled), "Dashboard");

                        }
                        break;

                    case "Leave & Onduty":
                        if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                        {
                            ChangeDetail(new View.Leave_OnDutyTab(null, pm.EmpCodeId), "Leave & Onduty");
                        }
                        else
                        {
                            // Unlike the other pages, this constructor also receives the string
                            // "landing" just before the clock-in flag.
                            ChangeDetail(new View.Leave_OnDutyTab(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege,"landing", pm.isMobileClockInOutEnabled), "Leave & Onduty");
                        }
                        break;

                    case "My Approvals":
                        if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                        {
                            ChangeDetail(new View.Myapproval(pm.EmpCodeId), "My Approvals");
                        }
                        else
                        {
                            // Approvals open only when approvalprivilege is exactly "Exists"; any
                            // other value, including null, shows an alert and leaves the current
                            // Detail page in place.
                            if (pm.approvalprivilege == "Exists")
                            {
                                ChangeDetail(new View.Myapproval(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled), "My Approvals");

                            }
                            else
                            {

                                await DisplayAlert("Alert", "You are not privileged for any approvals", "Ok");
                            }
                        }
                        break;
                    case "My Calendar":
                        if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                        {
                            ChangeDetail(new View.MyCaledar(pm.EmpCodeId), "My Calendar");
                        }
                        else
                        {
                          
                            ChangeDetail(new View.MyCaledar(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled), "My Calendar");
                            
                        }
                        break;
                    case "Reports":
                        if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
                        {
                            ChangeDetail(new View.Reports(pm.EmpCodeId), "Reports");
                        }
                        else
                        {

                            ChangeDetail(new View.Reports(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights,pm.approvalprivilege, pm.isMobileClockInOutEnabled), "Reports");
                        }
                        break;
                    case "Logout":
                        // Awaits the user's choice; answering No leaves the menu and the current
                        // page as they are.
                        bool answer = await DisplayAlert("Alert", "Are you sure, do you want to logout?", "Yes", "No");
                        if (answer == true)
                        {

                            // Replaces the whole root page with a new NavigationPage around Index,
                            // dropping MainPage, this menu and the employee details held in pm.
                            Application.Current.MainPage = new NavigationPage((new Index()));
                        }
                        break;
                }
                ((ListView)sender).SelectedItem = null;
            }
        }

        /// <summary>
        /// Shared by the menu cases: makes the page the root MainPage's Detail and hides the menu.
        /// A null page does nothing, and the cast throws if the application's root page is not a
        /// MainPage at that moment.
        /// </summary>
        private void ChangeDetail(Page page, String pageName)
        {
            if (page != null)
            {
                MainPage rootPage = (MainPage)Application.Current.MainPage;

                // The test uses the name string passed by the caller, so only a caller passing
                // exactly "Leave & Onduty" gets the page set unwrapped.
                if (pageName == "Leave & Onduty")
                {
                    rootPage.Detail = page;         // tabbed Pages <=> No Navigation History.
                }
                else
                {
                    rootPage.Detail = new NavigationPage(page);
                }
                // Closing the master drawer after the swap leaves the new Detail page on screen.
                rootPage.IsPresented = false;
            }
        }


        /// <summary>
        /// Opens the profile page from the header tap, using the same fixed-code split as the menu.
        /// It sets Detail directly instead of calling ChangeDetail, so the page is wrapped in a
        /// NavigationPage with no name check.
        /// </summary>
        void profileTab_Tapped(object sender, EventArgs e)
        {
            Page page;
            if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
            {
                page = new View.MyProfile(pm.EmpCodeId);
            }
            else
            {
                page = new View.MyProfile(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate,pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled);
            }
            MainPage rootPage = (MainPage)Application.Current.MainPage;
            rootPage.Detail = new NavigationPage(page);

            rootPage.IsPresented = false;
        }



        /// <summary>
        /// Shades every second cell gray as cells appear; e.g. cells appearing in the order 1, 2,
        /// 3, 4 get default, gray, default, gray. The flag follows the order in which cells appear
        /// rather than each item's index.
        /// </summary>
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            if (isRowEven)
            {
                var viewCell = (ViewCell)sender;
                // Colors the cell only when it has a view.
                if (viewCell.View != null)
                {
                    viewCell.View.BackgroundColor = Color.Gray;
                }
            }
            isRowEven = !isRowEven;
        }

        /// <summary>
        /// Start at 0 and are compared with each new allocation, so the layout below runs only on a
        /// real size change.
        /// </summary>
        double width;           //currentwidth
        double height;          //current Height

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
                // In the shown branches the heights depend only on idiom: tablets get 100 for both
                // the logo area and the logo, phones get 60 for the area and 34 for the logo.
                if (width > height)
                {

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // The three sections are removed and then added back in the order profile,
                        // menu list, logo, so they end up as mainSL's last children in that order.
                        mainSL.Children.Remove(profileSL);

                        mainSL.Children.Remove(lvmenu);
                        mainSL.Children.Remove(logoSL);
                        logoSL.HeightRequest = 100;
                        prdlogo.HeightRequest = 100;
                        mainSL.Children.Add(profileSL);
                        mainSL.Children.Add(lvmenu);
                        mainSL.Children.Add(logoSL);

                    }
                    else
                    {

                        mainSL.Children.Remove(profileSL);

                        mainSL.Children.Remove(lvmenu);
                        mainSL.Children.Remove(logoSL);
                        logoSL.HeightRequest = 60;
                        prdlogo.HeightRequest = 34;
                        mainSL.Children.Add(profileSL);
                        mainSL.Children.Add(lvmenu);
                        mainSL.Children.Add(logoSL);

                    }

                }
                else
                {

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {

                        mainSL.Children.Remove(profileSL);

                        mainSL.Children.Remove(lvmenu);
                        mainSL.Children.Remove(logoSL);
                        logoSL.HeightRequest = 100;
                        prdlogo.HeightRequest = 100;
                        mainSL.Children.Add(profileSL);
                        mainSL.Children.Add(lvmenu);
                        mainSL.Children.Add(logoSL);
                    }
                    else
                    {
                        mainSL.Children.Remove(profileSL);

                        mainSL.Children.Remove(lvmenu);
                        mainSL.Children.Remove(logoSL);
                        logoSL.HeightRequest = 60;
                        prdlogo.HeightRequest = 34;
                        mainSL.Children.Add(profileSL);
                        mainSL.Children.Add(lvmenu);
                        mainSL.Children.Add(logoSL);
                    }

                }

            }
        }


    }
}
