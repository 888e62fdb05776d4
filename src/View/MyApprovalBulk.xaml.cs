/*
 * Shows a page that lists leave, on-duty ("OD") or compensatory-off ("COff") applications and lets
 * the user approve or reject them in bulk. Each of the three constructors puts its records into a
 * ViewModel.ApprovalMainModel, sets the header and count labels, and picks which list view is
 * visible. It also stores the record kind in frm. The save and reject handlers branch on frm, read
 * the view model's selected items, join their ids into a comma-separated string and open the
 * ApproveRejectComments popup with the caller context held in pm. Tapping a row instead opens
 * MyApprovalIndividual for that single record.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ZaldaTia.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia.View
{
    public partial class MyApprovalBulk : ContentPage
    {
        /// <summary>
        /// Category id from the two list-data constructors, used only when a row tap opens
        /// MyApprovalIndividual. The first constructor never sets it, so it stays 0.
        /// </summary>
        int categoryID;
        /// <summary>
        /// Status string from the list-data constructors, passed to the detail page and to the COff
        /// save popup. The first constructor leaves it null.
        /// </summary>
        string locstatus;

        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is already handled, so the hardware
        /// back button does not leave this page. The base call's result is discarded.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }

        /// <summary>
        /// Gives the configured server address, which both button handlers read again on every
        /// click into stripAddress.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        string stripAddress = ""; DataService objCom = new DataService();
        /// <summary>
        /// Caller's employee and session context, filled in by the constructors and passed field by
        /// field to ApproveRejectComments and MyApprovalIndividual. The first constructor sets only
        /// EmpCodeId, so every other value keeps its default.
        /// </summary>
        Prop_CommonParameters pm = new Prop_CommonParameters();
        /// <summary>
        /// The handlers act only when frm is exactly "Leave", "OD" or "COff". Any other value
        /// passes the connectivity check and then does nothing.
        /// </summary>
        string frm = string.Empty; string oldStatus = string.Empty;
        /// <summary>
        /// Builds the page from two records created here rather than received from a caller. status
        /// picks the date offsets and header text, and frmdemo picks the OD or leave layout. The
        /// count label is fixed text because the list always holds two records.
        /// </summary>
        public MyApprovalBulk(string status, string eempID, string frmdemo)
        {
            InitializeComponent();
            pm.EmpCodeId = eempID;
            lblleaveStatusCount.Text = "2.0 Nos.";
            frm = frmdemo;
            // The OD branch ends with a return, so the leave setup further down runs only when
            // frmdemo is not "OD".
            if (frmdemo == "OD")
            {
                // For "Pending" and "Forwarded" the save/reject bar (saveblog) stays visible. Any
                // other status, for example "Approved", hides it so no bulk action can be started.
                if (status == "Pending" || status == "Forwarded")
                    lblleaveStatus.Text = status == "Pending" ? "Total Pending OD Records" : "Total Forwarded OD Records ";
                else
                {
                    lblleaveStatus.Text = "Total OD Records";
                    saveblog.IsVisible = false;
                }
                Title = "OnDuty Approval";

                // Only one of the two list views is shown at a time; here the OD list replaces the
                // leave list.
                lvleaveApproval.IsVisible = false;
                lvOndutyApproval.IsVisible = true;
                // Two OD records whose dates are offset from today and formatted MM/dd/yyyy.
                // Pending uses +7 and +8 days, Forwarded +9 and +10, any other status +11 and +12.
                // From and to dates are equal, so each record spans one day. chkbox is true unless
                // status is "Approved".
                List<OndutyApprovalItems> lstOndutyData = new List<OndutyApprovalItems>()
                {
                    new OndutyApprovalItems(){ empFirstname="Anand",
                        odfromDate=(status=="Pending"?DateTime.Now.AddDays(7).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(9).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(11).ToString("MM/dd/yyyy")),
                        odtoDate=(status=="Pending"?DateTime.Now.AddDays(7).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(9).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(11).ToString("MM/dd/yyyy")),odfromTime="09:00 AM",odtoTime="05:30 PM",
                        odReason="Going to client place for Timecheck Demo",chkbox=(status=="Approved"?false:true)},
                    new OndutyApprovalItems(){ empFirstname="Anand",
                        odfromDate=(status=="Pending"?DateTime.Now.AddDays(8).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(10).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(12).ToString("MM/dd/yyyy")),
                        odtoDate=(status=="Pending"?DateTime.Now.AddDays(8).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(10).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(12).ToString("MM/dd/yyyy")),odfromTime="09:00 AM",odtoTime="05:30 PM",
                        odReason="Going to client place for Timecheck Demo",chkbox=(status=="Approved"?false:true)}
                };

                // Both buttons bind the same OD command. Approve and reject are told apart only by
                // the handler that runs, which passes "Save" or "Reject" to the popup.
                BindingContext = new ViewModel.ApprovalMainModel(lstOndutyData);
                btnSave.SetBinding(Button.CommandProperty, "GetSelectedODItemsCommand");
                btnReject.SetBinding(Button.CommandProperty, "GetSelectedODItemsCommand");
                return;
            }
            // Leave layout, used for every frmdemo value other than "OD". The header and saveblog
            // rules are the same as in the OD branch.
            if (status == "Pending" || status == "Forwarded")
                lblleaveStatus.Text = status == "Pending" ? "Total Pending Leave Records" : "Total Forwarded Leave Records ";
            else
            {
                lblleaveStatus.Text = "Total Leave Records";
                saveblog.IsVisible = false;
            }
            Title = "Leave Approval";
            lvleaveApproval.IsVisible = true;
            lvOndutyApproval.IsVisible = false;
            // Two leave records with Duration written as "start - end", both sides the same date.
            // Pending uses +1 and +2 days, Forwarded +3 and +4, any other status +5 and +6.
            // LeaveStatus copies status, and Chkbox is true whatever the status.
            List<ApprovalData> lstData = new List<ApprovalData>()
            {
                new ApprovalData()
                {
                    Duration=(status=="Pending"?DateTime.Now.AddDays(1).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(1).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(3).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(3).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(5).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(5).ToString("MM/dd/yyyy")),
                    EmpFirstName="Anand",Employeeid="956",LeaveStatus=status,
                    NumberOfDays="1.0",Reason="Going To Native Place for personal work",Chkbox=true
                },
                new ApprovalData()
                {
                    Duration=(status=="Pending"?DateTime.Now.AddDays(2).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(2).ToString("MM/dd/yyyy"):status=="Forwarded"?DateTime.Now.AddDays(4).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(4).ToString("MM/dd/yyyy"):DateTime.Now.AddDays(6).ToString("MM/dd/yyyy")+" - "+DateTime.Now.AddDays(6).ToString("MM/dd/yyyy")),
                    EmpFirstName="Anand",Employeeid="956",LeaveStatus=status,Applic_Date="",
                    NumberOfDays="1.0",Reason="Going To Native Place for personal work",Chkbox=true
                },
            };
            // Leave and COff lists use GetSelectedItemsCommand; only OD lists use
            // GetSelectedODItemsCommand.
            BindingContext = new ViewModel.ApprovalMainModel(lstData);
            btnSave.SetBinding(Button.CommandProperty, "GetSelectedItemsCommand");
            btnReject.SetBinding(Button.CommandProperty, "GetSelectedItemsCommand");
        }

        /// <summary>
        /// Builds the page from a caller-supplied list of leave or COff applications. requestfrm
        /// equal to "Leave" selects the leave layout; any other value is treated as COff.
        /// </summary>
        public MyApprovalBulk(List<ApprovalData> appData,
            string status, int empAutoID, string LevelRights,
            string fromDate, string toDate, string eempName, string eempID,
            string Usergroup, string Parentid, int CategoryID, string approvalprivilege,
            string pmGrade, string dateformat, string dateofjoining, string active_yearID, byte[] image, string hasSpecialRights, bool mobileClkInOut, string requestfrm)
        {
            InitializeComponent();
            // The view model wraps appData before the labels are set. The count shown below is
            // taken from that same list.
            BindingContext = new ViewModel.ApprovalMainModel(appData);

            btnSave.SetBinding(Button.CommandProperty, "GetSelectedItemsCommand");
            btnReject.SetBinding(Button.CommandProperty, "GetSelectedItemsCommand");
            // Copies every caller value into pm so the handlers can pass it on to the popup and
            // the detail page.
            pm.LevelRights = LevelRights; pm.EmpCodeId = eempID; pm.EmpFirstName = eempName;
            pm.Usergroup = Usergroup; pm.Parentid = Parentid; pm.Empautoid = empAutoID; pm.Grade = pmGrade;
            pm.dateformat = dateformat; pm.dateofjoining = dateofjoining;
            pm.active_yearID = active_yearID; pm.FY_StartDate = fromDate; pm.FY_EndDate = toDate; pm.image = image;
            pm.isMobileClockInOutEnabled = mobileClkInOut;
            pm.hasSpecialRights = hasSpecialRights; pm.approvalprivilege = approvalprivilege; categoryID = CategoryID; locstatus = status;
            // The count is padded to two digits by the "00" format: 1 gives "01 Nos.", 12 gives
            // "12 Nos.", 123 gives "123 Nos.". Either branch gives the same text.
            lblleaveStatusCount.Text = appData.Count == 1 ? appData.Count.ToString("00") + " Nos." : appData.Count.ToString("00") + " Nos.";
            // frm must be set here, because the save and reject handlers branch on it later.
            if (requestfrm == "Leave")
            {
                frm = "Leave"; getStatusContent(appData, status, "Leave");
            }
            else
            {
                frm = "COff";getStatusContent(appData, status, "COff");
            }
        }

        /// <summary>
        /// Sets the header from status and appendContent, then shows the list view for that kind
        /// only when appData is not empty. For example, ("Pending", "COff") gives "Total Pending
        /// COff Records ", the title "COff Approval", and makes lvCompoff visible. An empty list
        /// leaves Title and the list views' visibility unchanged.
        /// </summary>
        private void getStatusContent(List<ApprovalData> appData, string status, string appendContent)
        {
            if (status == "Pending" || status == "Forwarded")
                lblleaveStatus.Text = (status == "Pending" ? "Total Pending "+appendContent+" Records " : "Total Forwarded "+appendContent+" Records");
            else
            {
                // A status other than "Pending" or "Forwarded" hides the save/reject bar, the same
                // rule the other constructors follow.
                saveblog.IsVisible = false;
                lblleaveStatus.Text = "Total "+appendContent+" Records ";
            }

            if (appData.Count > 0)
            {
                Title = appendContent+" Approval";
                // Only "Leave" selects the leave list; any other appendContent shows the COff
                // list.
                if (appendContent == "Leave")
                    lvleaveApproval.IsVisible = true;
                else
                    lvCompoff.IsVisible = true;
                lvOndutyApproval.IsVisible = false;
            }
        }

        /// <summary>
        /// Builds the page from a caller-supplied list of OD applications. The record kind is fixed
        /// to "OD", so this constructor takes no requestfrm argument.
        /// </summary>
        public MyApprovalBulk(List<OndutyApprovalItems> appData,
            string status, int empAutoID, string LevelRights,
            string fromDate, string toDate, string eempName, string eempID,
            string Usergroup, string Parentid, int CategoryID, string approvalprivilege,
            string pmGrade, string dateformat, string dateofjoining, string active_yearID,
            byte[] image, string hasSpecialRights, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            // Fixes frm so both handlers take their OD branch and read selectedodApprovalItem.
            frm = "OD";
            BindingContext = new ViewModel.ApprovalMainModel(appData);
            btnSave.SetBinding(Button.CommandProperty, "GetSelectedODItemsCommand");
            btnReject.SetBinding(Button.CommandProperty, "GetSelectedODItemsCommand");
            pm.LevelRights = LevelRights; pm.EmpCodeId = eempID; pm.EmpFirstName = eempName;
            pm.Usergroup = Usergroup; pm.Parentid = Parentid; pm.Empautoid = empAutoID; pm.Grade = pmGrade;
            pm.dateformat = dateformat; pm.dateofjoining = dateofjoining;
            pm.active_yearID = active_yearID; pm.FY_StartDate = fromDate; pm.FY_EndDate = toDate; pm.image = image;
            pm.hasSpecialRights = hasSpecialRights;
            pm.approvalprivilege = approvalprivilege; pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            categoryID = CategoryID; locstatus = status;
            // Same two-digit count format as in the leave/COff constructor.
            lblleaveStatusCount.Text = appData.Count == 1 ? appData.Count.ToString("00") + " Nos." : appData.Count.ToString("00") + " Nos.";
            if (status == "Pending" || status == "Forwarded")
                lblleaveStatus.Text = (status == "Pending" ? "Total Pending OD Records" : "Total Forwarded OD Records ");
            else
            {
                saveblog.IsVisible = false; lblleaveStatus.Text = "Total OD Records";
            }

            // Only a non-empty list changes the title and visibility. It then shows the OD list
            // and hides the leave and COff lists.
            if (appData.Count > 0)
            {
                Title = "OnDuty Approval";
                lvOndutyApproval.IsVisible = true;
                lvleaveApproval.IsVisible = false;
                lvCompoff.IsVisible = false;
            }
        }

        /// <summary>
        /// Approve path. It checks connectivity, then branches on frm. In each branch, a null view
        /// model does nothing and an empty selection shows an alert and returns. A missing server
        /// address shows an alert and opens Index. Otherwise the selected ids are joined and
        /// ApproveRejectComments opens with the "Save" action. Any exception is shown in an alert
        /// with its full text.
        /// </summary>
        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // `as` gives null when BindingContext is not an ApprovalMainModel. Every
                    // branch then skips all of its work without an alert.
                    ViewModel.ApprovalMainModel pVM =
                        this.BindingContext as ViewModel.ApprovalMainModel;
                    // The address is read on each click, so a change made in settings is picked up
                    // without reopening the page.
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    string selectedIds = "";
                    if (frm == "Leave")
                    {
                        if (pVM != null)
                        {
                            // The selection check comes before the address check. With nothing
                            // selected, the user sees this alert even when no server is
                            // configured.
                            if (pVM.selectedApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one leave application(s) for approval", "Ok");
                                return;
                            }

                            // Both null and the empty string count as "not configured".
                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (ApprovalData items in pVM.selectedApprovalItem)
                                {
                                    // Builds the id list without a trailing comma. Selected ids
                                    // 12, 15 and 20 give "12,15,20".
                                    selectedIds = selectedIds == "" ? items.LeaveId.ToString() : selectedIds + "," + items.LeaveId.ToString();
                                }

                                // The final true asks Rg.Plugins.Popup to animate the popup. The
                                // arguments are the ids, the pm context, the action "Save", the
                                // kind "Leave" and an empty status.
                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                    pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image,
                                    pm.hasSpecialRights, pm.approvalprivilege, "Save", "Leave", "", pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                // Index is pushed onto the navigation stack after the alert, so
                                // this page stays below it.
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else if (frm == "OD")
                    {
                        if (pVM != null)
                        {
                            // OD branch: it reads the separate selectedodApprovalItem list and
                            // uses ondutyID as the id.
                            if (pVM.selectedodApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one OD application(s) for approval", "Ok");
                                return;
                            }

                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (OndutyApprovalItems items in pVM.selectedodApprovalItem)
                                {
                                    // Same comma-joining rule as the leave branch, applied to
                                    // on-duty ids.
                                    selectedIds = selectedIds == "" ? items.ondutyID.ToString() : selectedIds + "," + items.ondutyID.ToString();
                                }

                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                                    pm.dateformat, pm.dateofjoining, pm.active_yearID,
                                    pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege,
                                    "Save", "OD", "", pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else if (frm == "COff")
                    {
                        // COff reads the same selectedApprovalItem list as leave and uses LeaveId
                        // as the id.
                        if (pVM != null)
                        {
                            if (pVM.selectedApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one COff application(s) for approval", "Ok");
                                return;
                            }

                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (ApprovalData items in pVM.selectedApprovalItem)
                                {
                                    selectedIds = selectedIds == "" ? items.LeaveId.ToString() : selectedIds + "," + items.LeaveId.ToString();
                                }

                                // Unlike the Leave and OD branches, COff approval passes locstatus
                                // as the status argument instead of an empty string.
                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                    pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image,
                                    pm.hasSpecialRights, pm.approvalprivilege, "Save", "COff", locstatus, pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                }
                else
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
            }
            catch (Exception ex) { await DisplayAlert("Alert", ex.ToString(), "Ok"); }
        }
        /// <summary>
        /// A row tap opens the detail page for one record. The cast requires SelectedItem to be a
        /// SelectableItemWrapper&lt;OndutyApprovalItems&gt;; the unwrapped ondutyID is sent as a
        /// string with kind "OD".
        /// </summary>
        async void lvOndutyApproval_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PushAsync(new MyApprovalIndividual(((SelectableItemWrapper<OndutyApprovalItems>)e.SelectedItem).Item.ondutyID.ToString(), pm.Empautoid, locstatus, pm.LevelRights, pm.FY_StartDate, pm.FY_EndDate, pm.EmpFirstName, pm.EmpCodeId, pm.Usergroup, pm.Parentid, categoryID, "OD", pm.approvalprivilege, pm.isMobileClockInOutEnabled));
        }
        /// <summary>
        /// Same as the OD handler for leave rows: it unwraps
        /// SelectableItemWrapper&lt;ApprovalData&gt;, sends LeaveId and uses kind "Leave".
        /// </summary>
        async void lvleaveApproval_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            await Navigation.PushAsync(new MyApprovalIndividual(((SelectableItemWrapper<ApprovalData>)e.SelectedItem).Item.LeaveId.ToString(), pm.Empautoid, locstatus, pm.LevelRights, pm.FY_StartDate, pm.FY_EndDate, pm.EmpFirstName, pm.EmpCodeId, pm.Usergroup, pm.Parentid, categoryID, "Leave", pm.approvalprivilege, pm.isMobileClockInOutEnabled));
        }

        /// <summary>
        /// Reject path, with the same checks and branches as btnSave_Clicked but passing "Reject"
        /// to ApproveRejectComments. Here the server address is read before the view model; the
        /// order has no effect on the outcome.
        /// </summary>
        async void tbReject_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();
                    ViewModel.ApprovalMainModel pVM =
                        this.BindingContext as ViewModel.ApprovalMainModel;
                    string selectedIds = "";
                    // frm selects the branch exactly as on approve; any other value does nothing.
                    if (frm == "Leave")
                    {
                        if (pVM != null)
                        {
                            if (pVM.selectedApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one leave application(s) for rejection", "Ok");
                                return;
                            }

                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (ApprovalData items in pVM.selectedApprovalItem)
                                {
                                    selectedIds = selectedIds == "" ? items.LeaveId.ToString() : selectedIds + "," + items.LeaveId.ToString();
                                }
                                // The arguments match the leave approval call except for the
                                // action, which is "Reject".
                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                    pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image,
                                    pm.hasSpecialRights, pm.approvalprivilege, "Reject", "Leave", "", pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else if (frm == "OD")
                    {
                        if (pVM != null)
                        {
                            if (pVM.selectedodApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one OD application(s) for rejection", "Ok");
                                return;
                            }

                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (OndutyApprovalItems items in pVM.selectedodApprovalItem)
                                {
                                    selectedIds = selectedIds == "" ? items.ondutyID.ToString() : selectedIds + "," + items.ondutyID.ToString();
                                }
                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade,
                                    pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate,
                                    pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "Reject", "OD", "", pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                    else if (frm == "COff")
                    {
                        // COff rejection again uses selectedApprovalItem and LeaveId, like the
                        // leave branch.
                        if (pVM != null)
                        {
                            if (pVM.selectedApprovalItem.Count == 0)
                            {
                                await DisplayAlert("Alert", "Please select any one Coff requisition application(s) for rejection", "Ok");
                                return;
                            }

                            if (stripAddress != "" && stripAddress != null)
                            {
                                foreach (ApprovalData items in pVM.selectedApprovalItem)
                                {
                                    selectedIds = selectedIds == "" ? items.LeaveId.ToString() : selectedIds + "," + items.LeaveId.ToString();
                                }
                                // COff rejection passes an empty status, unlike COff approval,
                                // which passes locstatus.
                                await Rg.Plugins.Popup.Extensions.
                                    NavigationExtension.PushPopupAsync(Navigation,
                                    new ApproveRejectComments(selectedIds, pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName,
                                    pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat,
                                    pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, "Reject", "COff", "", pm.isMobileClockInOutEnabled), true);
                            }
                            else
                            {
                                await DisplayAlert("Information",
                                    "Configure server ip address & port number in settings page", "Ok");
                                await Navigation.PushAsync(new Index());
                            }
                        }
                    }
                }
                else
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
            }
            catch (Exception ex) { await DisplayAlert("Alert", ex.ToString(), "Ok"); }
        }
    }
}
