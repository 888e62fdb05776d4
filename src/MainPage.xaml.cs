using System;
using System.Collections.Generic;

using Xamarin.Forms;
using ZaldaTia.ViewModel;

namespace ZaldaTia
{
    public partial class MainPage : MasterDetailPage
    {
        private MenuPage menuPage;
        public List<MasterPageItem> menuList { get; set; }
        
        public MainPage(Byte[] imagebyte, string TempID)
        {
            InitializeComponent();

            menuPage = new MenuPage(imagebyte, TempID);

            // Code to display page on tabing icon in menu.
            menuPage.OnMenuSelect = categoryPage =>    // (categoryPage is a parameter of type ContentPage to which we will assign the landing page as a value )
            {    
                 var type = categoryPage.GetType();     // gets the type of page
                 Detail = new NavigationPage(categoryPage);  //object "detail" is assigned to referenced page   
                IsPresented = false;  //after assigning Detail for the current page, we set IsPresented to false .In other words,we will be closing the menu and showing the detail page.
            };
            Master = menuPage;
            // Detail starts on the landing page inside a NavigationPage so it can push further
            // pages.
            Detail =new NavigationPage(new View.LandingPage(imagebyte, TempID));       // Display the landing page first (Navigation Page is set as Detail since we need navigation between pages.)

        }
        public MainPage(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade,string EmpDesignation, string dateformat, string dateofjoining, string active_yearID, string FY_StartDate, string FY_EndDate, Byte[] photo, string hasSpecialRights, string approvalprivilege,bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();

            // Same Master/Detail setup as the other constructor, with the employee and session
            // values handed to the menu and landing pages.
            MenuPage tempPage = new MenuPage(LevelRights, EmpCodeId,EmpFirstName, Usergroup, Parentid, Empautoid, Grade, EmpDesignation,dateformat,dateofjoining,active_yearID,FY_StartDate,FY_EndDate,photo, hasSpecialRights,approvalprivilege, ismobi_ClockIn_Out_required) ;
            tempPage.OnMenuSelect = categoryPage =>
            {
                Detail = new NavigationPage(categoryPage);
                IsPresented = false;
            };
            Master = tempPage;
            Detail = new NavigationPage(new View.LandingPage(LevelRights, EmpCodeId, EmpFirstName, Usergroup, Parentid, Empautoid, Grade, dateformat,dateofjoining, active_yearID, FY_StartDate, FY_EndDate,photo, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required));
        }

        void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem must be a MasterPageItem, and its TargetType must be a Page with a
            // public parameterless constructor, or the cast or Activator.CreateInstance throws.
            var target = ((MasterPageItem)e.SelectedItem).TargetType;
            Detail = new NavigationPage((Page)Activator.CreateInstance(target));
            IsPresented = false;
        }

    }
    /// <summary>
    /// One menu entry; TargetType is created fresh each time the entry is picked.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }




}
