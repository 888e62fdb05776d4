/*
 * Shows an employee's leave balances in a popup as three lists: normal leaves, loss-of-pay leaves
 * and other leaves. The constructor that takes an employee id and year setting fetches the
 * balances from the configured server, which also supplies each list's height. The parameterless
 * constructor fills the lists with built-in sample rows and sizes them at forty units per row. The
 * popup closes only through the close button, because the back button press is reported as
 * handled.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using ZaldaTia.Model;
using Xamarin.Forms;

namespace ZaldaTia.View
{
    public partial class LeaveQuota : PopupPage
    {
        /// <summary>
        /// Supplies the configured server address read before the request.
        /// </summary>
        BaseAddress ba = new BaseAddress();
        string stripAddress = "";
        DataService objCom = new DataService();
        Prop_CommonParameters pm = new Prop_CommonParameters();

        List<LeaveQuotaProperty> listbalanceLeaves = new List<LeaveQuotaProperty>();
        List<LOPLeaveQuota> listLOPleaves = new List<LOPLeaveQuota>();
        List<OthersLeaveQuota> listOtherLeaves = new List<OthersLeaveQuota>();
        BalanceLeaves balanceLeaves = new BalanceLeaves();
        int height, overall;

        /// <summary>
        /// The load is async void, so the constructor returns before the data arrives.
        /// </summary>
        public LeaveQuota(int Empautoid, string yearSettingID)
        {
            InitializeComponent();
            LoadLeaveDetails(Empautoid, yearSettingID);
        }

        public LeaveQuota()
        {
            InitializeComponent();
            LoadTestLeaveDetails();
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Builds sample rows locally; these local lists shadow the fields of the same names, so
        /// the fields are left untouched.
        /// </summary>
        private async void LoadTestLeaveDetails()
        {
            try
            {
                List<LeaveQuotaProperty> listbalanceLeaves = new List<LeaveQuotaProperty>();

                for (int i = 1; i <= 5; i++)
                {
                    LeaveQuotaProperty leaveQuota = new LeaveQuotaProperty();
                    leaveQuota.LeaveType = "CL " + i.ToString();
                    leaveQuota.NumberOfDays = i.ToString();
                    listbalanceLeaves.Add(leaveQuota);
                }

                lvNormal.ItemsSource = listbalanceLeaves;
                // Each row gets 10 + 30 = 40 units, so five rows request 200.
                lvNormal.HeightRequest = ((10 * listbalanceLeaves.Count) + 30 * listbalanceLeaves.Count);

                List<LOPLeaveQuota> listLOPleaves = new List<LOPLeaveQuota>
                {
                    new LOPLeaveQuota()
                    {
                        LeaveType = "CL",NumberOfDays = "65"
                    }
                };

                lvLop.ItemsSource = listLOPleaves;
                // One row requests 40.
                lvLop.HeightRequest = ((10 * listLOPleaves.Count) + 30 * listLOPleaves.Count);

                List<OthersLeaveQuota> listOtherLeaves = new List<OthersLeaveQuota>
                {
                    new OthersLeaveQuota()
                    {
                        LeaveType = "Restricted Holiday",NumberOfDays = "15"
                    },
                    new OthersLeaveQuota()
                    {
                        LeaveType = "Comp Off",NumberOfDays = "12.5"
                    }

                };

                // Two rows request 80.
                lvOthers.HeightRequest = ((10 * listOtherLeaves.Count) + 30 * listOtherLeaves.Count);
                lvOthers.ItemsSource = listOtherLeaves;

                // overall still holds its default zero here, so the grid requests 20.
                grdQuota.HeightRequest = overall + 20;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Setting -1 clears any fixed height request so the frame sizes to its content.
            FrameContainer.HeightRequest = -1;
        }
        /// <summary>
        /// Unlike the sample loader, list heights come from the server reply rather than from a row
        /// count.
        /// </summary>
        private async void LoadLeaveDetails(int Empautoid, String yearSettingID)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    stripAddress = ba.getConfiguredIPAddressDetails();

                    if (stripAddress != "" && stripAddress != null)
                    {
                        string data = await DataService.getDataFromService(stripAddress, "LeaveQuotaDetails/json?EmployeeID=" + Empautoid + "&YearSettingID=" + yearSettingID ?? "");

                        // An empty reply or a null object leaves the lists blank without any
                        // alert.
                        if (!string.IsNullOrWhiteSpace(data))
                        {
                            // Treated as a failed connection: the start page is pushed and loading
                            // stops.
                            if (data == "ConnectFailure")
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                await Navigation.PushAsync(new Index());
                                return;
                            }
                            // Parsed whole, with all three tables and their heights in one object.
                            allThreeLeaveTypes objModel = JsonConvert.DeserializeObject<allThreeLeaveTypes>(data);

                            if (objModel != null)
                            {
                                lvNormal.HeightRequest = objModel.LeaveListHeight;
                                lvLop.HeightRequest = objModel.LOPListHeight;
                                lvOthers.HeightRequest = objModel.OthersListHeight;
                                lvNormal.ItemsSource = objModel.leaveTable;
                                lvLop.ItemsSource = objModel.LOPTable;
                                lvOthers.ItemsSource = objModel.OtherTable;
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        await Navigation.PushAsync(new IPaddressettings());
                    }
                  
                }
                else
                {
                    // Unlike the missing-address case, lost connectivity only alerts and stays on
                    // the popup.
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.ToString(), "Ok");
            }
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button leaves the
        /// popup open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
    }
}
