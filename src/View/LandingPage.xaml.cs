/*
 * Code-behind whose two constructors each load the page's XAML and then bind it to a
 * LandingViewModel built from the page's Navigation and the given values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldaTia.ViewModel;

namespace ZaldaTia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        public LandingPage(byte[] imagebyte, string TempID)
        {
            InitializeComponent();

            // The short form puts TempID where the long form puts EmpCodeId, keeps the image
            // bytes, passes "Exists" as the approval privilege and leaves every other value null,
            // 0 or false.
            BindingContext = new LandingViewModel(Navigation, null, TempID, null, null, null, 0, null, null, null, null, null, null, imagebyte, null, "Exists", false);
        }

        public LandingPage(string LevelRights, string EmpCodeId, string EmpFirstName, string Usergroup, string Parentid, int Empautoid, string Grade, string dateformat, string dateofjoin, string active_yearID, string FY_StartDate, string FY_EndDate, byte[] imagebyte, string hasSpecialRights, string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();

            BindingContext = new LandingViewModel(Navigation, LevelRights, EmpCodeId, EmpFirstName, Usergroup, Parentid, Empautoid, Grade, dateformat, dateofjoin, active_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required);
        }
    }
}
