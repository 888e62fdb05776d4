/*
 * Builds a two-tab screen with a leave list and an on-duty list, each wrapped in its own
 * NavigationPage so each tab keeps a separate navigation stack. The first constructor passes the
 * full set of employee and financial-year values to both list pages, picks the starting tab from
 * frm, and copies most values into pm. The second constructor passes only an image and TempID to
 * both pages.
 */
using Rg.Plugins.Popup.Extensions;
using ZaldaTia.Model;
using ZaldaTia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia.View
{
	public partial class Leave_OnDutyTab : TabbedPage
	{
        /// <summary>
        /// Filled at the end of the first constructor; the second constructor leaves it with its
        /// initial values.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        ZaldaTia.Model.EmployeeBasicDetails objebd = new Model.EmployeeBasicDetails();
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        public Leave_OnDutyTab (string pmlevelRights,string pmEmpCodeId,string pmEmpFirstName,string pmUsergroup,string pmParentid,int pmEmpautoid,string pmGrade,string dateformat,string dateofjoin,string pmactive_yearID,string FY_StartDate,string FY_EndDate,byte[] imagebyte,string hasSpecialRights,string approvalprivilege,string frm,bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent ();
            // The Title set here is the label shown on the tab.
            NavigationPage leaveTab = new NavigationPage(new LeaveApplicationListPage(pmlevelRights,pmEmpCodeId, pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege,ismobi_ClockIn_Out_required)) { Title = "Leave" };
            NavigationPage ondutyTab = new NavigationPage(new OndutyListPage(pmlevelRights, pmEmpCodeId,pmEmpFirstName, pmUsergroup, pmParentid, pmEmpautoid, pmGrade, dateformat, dateofjoin, pmactive_yearID, FY_StartDate, FY_EndDate, imagebyte, hasSpecialRights, approvalprivilege, ismobi_ClockIn_Out_required)) { Title = "Onduty" };
            // The cast turns the file name into an image source for the tab icon.
            leaveTab.Icon = (FileImageSource)"Tableave.png";
            ondutyTab.Icon = (FileImageSource)"TabOD.png";
            Children.Add(leaveTab);
            Children.Add(ondutyTab);

            // "landing" or "leave" selects the leave tab and "OD" the on-duty tab; any other
            // value, null included, keeps the first added child, the leave tab, as current.
            if (frm == "landing" ||frm== "leave")
            {
                CurrentPage = leaveTab;
            }
            else if(frm=="OD")
            {
                CurrentPage = ondutyTab;
            }
                      
            // approvalprivilege, frm and ismobi_ClockIn_Out_required are not copied into pm; they
            // reach only the list pages or the tab choice.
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


        }
        /// <summary>
        /// No tab is selected here, so the leave tab opens first.
        /// </summary>
        public Leave_OnDutyTab(byte[] imagebyte,string TempID)
        {
            InitializeComponent();
            NavigationPage leaveTab = new NavigationPage(new LeaveApplicationListPage(imagebyte,TempID)) { Title = "Leave" };
            NavigationPage ondutyTab = new NavigationPage(new OndutyListPage(imagebyte,TempID)) { Title = "Onduty" };
            leaveTab.Icon = (FileImageSource)"Tableave.png";
            ondutyTab.Icon = (FileImageSource)"TabOD.png";
            
            Children.Add(leaveTab);
            Children.Add(ondutyTab);


        }
    }
}
