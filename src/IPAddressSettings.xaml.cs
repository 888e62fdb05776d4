/*
 * Settings page where the user enters a server address and an optional port, which is checked
 * against the server before it is stored in platform preferences. The save handler checks the
 * input and connectivity, fetches the preferences service into the prefs field, then awaits
 * ValidateIPAddress. ValidateIPAddress builds the address, calls DataService, reads a Valid flag
 * from the reply, and only then saves the address and pushes the login page. ValidateIPAddress
 * relies on prefs having been set by the save handler first. OnSizeAllocated changes padding,
 * spacing and image height when the page turns between landscape and portrait.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZaldaTia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPaddressettings : ContentPage
    {
        /// <summary>
        /// Address sent to the server, in the form "ip" or "ip:port"; rebuilt on each validation.
        /// </summary>
        string ipAddress_PortNo;
        /// <summary>
        /// Set by btnsave_Clicked before ValidateIPAddress runs, which writes the address through
        /// it.
        /// </summary>
        IPlatformPreferences prefs;
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        private double width;
        private double height;

        public IPaddressettings()
        {
            InitializeComponent();

            BindingContext = new SettingsViewModel(Navigation);
        }

        /// <summary>
        /// Runs input and network checks, then validation, showing the progress overlay for the
        /// whole call and hiding it again on every exit path.
        /// </summary>
        async void btnsave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the address is required; the port may stay blank and is then left out of
                // the saved value.
                if (string.IsNullOrWhiteSpace(txtipAddress.Text))
                {
                    await DisplayAlert("Alert", "Enter server ip address and port number", "OK");
                    txtipAddress.Focus();
                    return;
                }

                progressbar.IsVisible = true;
                ActIndi.IsRunning = true;

                if (CrossConnectivity.Current.IsConnected)
                {
                    // When no preferences implementation is registered, prefs is null and the
                    // handler just hides the progress overlay without any message.
                    prefs = ba.getPreferenceDetails();
                    if (prefs != null)
                    {
                        await ValidateIPAddress();
                    }
                }
                else
                {
                    progressbar.IsVisible = false;
                    ActIndi.IsRunning = false;
                    await DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                    return;
                }
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
            }
            catch
            {
                progressbar.IsVisible = false;
                ActIndi.IsRunning = false;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");

            }

        }


        /// <summary>
        /// Shape of the validation reply; only this one property is read, and its value must be
        /// exactly "Valid".
        /// </summary>
        public class IPAddress
        {
            public string Prop_ValidateIPAdddress { get; set; }
        }
        async Task ValidateIPAddress()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(txtportNo.Text))
                {
                    ipAddress_PortNo = txtipAddress.Text + ":" + txtportNo.Text;
                }
                else
                {
                    ipAddress_PortNo = txtipAddress.Text;
                }

                // When reached from btnsave_Clicked the address text is non-blank, so this check
                // always passes there.
                if (ipAddress_PortNo != "" && ipAddress_PortNo != null)
                {
                    // The caller compares the result against the two exact strings
                    // "ConnectFailure" and "NameResolutionFailure" before parsing it, treating
                    // them as failure markers rather than JSON.
                    string JSONResult = await DataService.getDataFromService(ipAddress_PortNo, "ValidateIPAddress/json?");

                    if (!string.IsNullOrWhiteSpace(JSONResult))
                    {

                        if (JSONResult != "ConnectFailure" && JSONResult != "NameResolutionFailure")
                        {
                            // Drops the first and last character of the reply before parsing. A
                            // one-character reply makes Substring throw, and the outer catch then
                            // reports an invalid address.
                            IPAddress ipaddress =
                                  Newtonsoft.Json.JsonConvert.DeserializeObject<IPAddress>(JSONResult.Substring(1, JSONResult.Length - 2));


                            // The address is saved only on this path, in the same "ip" or
                            // "ip:port" form that was validated.
                            if (ipaddress.Prop_ValidateIPAdddress == "Valid")
                            {
                                if (!string.IsNullOrWhiteSpace(txtportNo.Text))
                                {
                                    prefs.saveString(txtipAddress.Text + ":" + txtportNo.Text);
                                }
                                else
                                {
                                    prefs.saveString(txtipAddress.Text);
                                }
                                await DisplayAlert("Alert", "Server ip address has been configured successfully", "OK");

                                await Navigation.PushAsync(new Index());
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                                txtipAddress.Focus();
                            }
                        }
                        else
                        {
                            // A connect failure is reported as a server problem, while a name
                            // resolution failure is treated as a bad address; neither branch moves
                            // focus back to the address box.
                            if (JSONResult != "NameResolutionFailure")
                            {
                                await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                            }
                        }
                    }
                    else
                    {

                        await DisplayAlert("Alert", "Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                        txtipAddress.Focus();
                    }
                }
            }
            catch
            {
                await DisplayAlert("Alert", "Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");

                txtipAddress.Focus();
            }

        }

        private void txtipAddress_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Layout runs many times, so the cached width and height let the rearranging happen only
        /// when the size really changes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Wider than tall counts as landscape and gets tighter padding, spacing and a
                // shorter image so the form fits the smaller height.
                if (width > height)
                {
                    outerGrid.RowDefinitions.Clear();

                    // Both views are taken out and put back into cell 0,0, with progressbar added
                    // after innerGrid so it lies above the form in the same cell.
                    outerGrid.Children.Remove(innerGrid);
                    outerGrid.Children.Remove(progressbar);

                    innerGrid.Padding = 6;

                    innerGrid.RowSpacing=2;

                    bgImg.HeightRequest = 100;

                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(progressbar, 0, 0);

                }
                else
                {
                    outerGrid.RowDefinitions.Clear();

                    outerGrid.Children.Remove(innerGrid);
                    outerGrid.Children.Remove(progressbar);

                    innerGrid.Padding = 20;

                    innerGrid.RowSpacing = 20;

                    bgImg.HeightRequest = 130;

                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(progressbar, 0, 0);

                }
            }
        }
    }
}
