/*
 * Lets the user view and change the server address that the other screens use. On construction the
 * stored "host:port" string is split into the IPAddressValue and PortNumber fields. Saving
 * requires an IP value, network connectivity and a preferences object. It then queries the
 * candidate address's own ValidateIPAddress endpoint. Only when that reply says "Valid" is the
 * address stored through the preferences and the Index page pushed. IsBusy disables the save
 * command while a save is in progress.
 */
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading.Tasks;
using ZaldaTia.Model;
using Xamarin.Forms;

namespace ZaldaTia.ViewModel
{
    public class SettingsViewModel : BaseViewModel
    {
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        public string ipaddress = string.Empty;
        public string portnumber = string.Empty;
        string ipAddressDetails;
        IPlatformPreferences prefs;
        bool isbusy;
        INavigation Navigation;
        /// <summary>
        /// Holds the stored address after loading, and the candidate "host:port" string during a
        /// save.
        /// </summary>
        string ipAddress_PortNo;
        public Command saveCommand { get; }

        public string IPAddressValue
        {
            get { return ipaddress; }
            set
            {
                ipaddress = value;
                OnPropertyChanged("IPAddressValue");
            }
        }
        public string PortNumber
        {
            get { return portnumber; }
            set
            {
                portnumber = value;
                OnPropertyChanged("PortNumber");
            }
        }

        public SettingsViewModel(INavigation MainPageNav)
        {
            this.Navigation = MainPageNav;
            saveCommand = new Command(() => btnsave_Clicked(), () => { return !IsBusy; });
            getIPAddressDetails();
        }

        private void getIPAddressDetails()
        {
            ipAddress_PortNo = ba.getConfiguredIPAddressDetails();
            if (ipAddress_PortNo != null && ipAddress_PortNo != "")
            {
                // Splitting on ':' turns "host:8080" into a host and a port; with no colon, only
                // the host is set. Parts after a second colon are ignored, and a blank part leaves
                // its field at its previous value.
                var ipaddDetails = ipAddress_PortNo.Split(':');
                if (ipaddDetails.Length > 0)
                {
                    if (ipaddDetails.Length > 1)
                    {
                        if (!string.IsNullOrWhiteSpace(ipaddDetails[0]))
                        {
                            IPAddressValue = ipaddDetails[0];
                        }
                        if (!string.IsNullOrWhiteSpace(ipaddDetails[1]))
                        {
                            PortNumber = ipaddDetails[1];
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(ipaddDetails[0]))
                    {
                        IPAddressValue = ipaddDetails[0];
                    }
                }
            }
        }

        public bool IsBusy
        {
            get { return isbusy; }
            set
            {
                isbusy = value;
                OnPropertyChanged("IsBusy");
                saveCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Runs behind saveCommand as async void, and the command does not await it. Exceptions
        /// raised after its first await therefore reach only this catch.
        /// </summary>
        private async void btnsave_Clicked()
        {
            try
            {
                // Only the IP is required; an empty port saves the address without one. This check
                // runs before IsBusy is set, so it needs no reset.
                if (string.IsNullOrWhiteSpace(IPAddressValue))
                {
                    await App.Current.MainPage.DisplayAlert("Alert", "Enter server ip address and port number", "OK");
                    return;
                }
                IsBusy = true;
                var connectivity = Plugin.Connectivity.CrossConnectivity.Current;
                if (connectivity.IsConnected)
                {
                    // If no preferences object is available, the busy flag is cleared with no
                    // alert and nothing is saved.
                    prefs = ba.getPreferenceDetails();
                    if (prefs != null)
                    {
                        await ValidateIPAddress();
                    }
                    else
                    {
                        IsBusy = false;
                    }
                }
                else
                {
                    IsBusy = false;
                    await App.Current.MainPage.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                }
            }
            catch
            {
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");
            }
        }

        private async Task ValidateIPAddress()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PortNumber))
                {
                    // Spaces are removed everywhere, not just at the ends, so " host : 80 "
                    // becomes "host:80". The same composition is repeated when saving, so the
                    // stored text matches what was validated.
                    ipAddress_PortNo = System.Convert.ToString(IPAddressValue).Replace(" ", "").Trim() + ":" + System.Convert.ToString(PortNumber).Replace(" ", "").Trim();
                }
                else
                {
                    ipAddress_PortNo = System.Convert.ToString(IPAddressValue.Replace(" ", "").Trim());
                }
                if (ipAddress_PortNo != "" && ipAddress_PortNo != null)
                {
                    // The request goes to the candidate address, so a reply shows that server
                    // answers before it replaces the stored one.
                    var s = await DataService.getDataFromService(ipAddress_PortNo, "ValidateIPAddress/json?");
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        // The two failure texts are told apart: name resolution gets the Info 2
                        // message, and any other connect failure gets the generic server error.
                        // The numbered Info messages show which check rejected the address.
                        if (s != "ConnectFailure" && s != "NameResolutionFailure")
                        {
                            // The reply's first and last characters are stripped before parsing.
                            // If Prop_ValidateIPAdddress holds anything but "Valid", the user gets
                            // the Info 1 message.
                            var ipresult = Newtonsoft.Json.JsonConvert.DeserializeObject<IPAddress>(s.Substring(1, s.Length - 2));
                            if (ipresult.Prop_ValidateIPAdddress == "Valid")
                            {
                                if (!string.IsNullOrWhiteSpace(PortNumber))
                                {
                                    prefs.saveString(System.Convert.ToString(IPAddressValue).Replace(" ", "").Trim() + ":" + System.Convert.ToString(PortNumber).Replace(" ", "").Trim());
                                }
                                else
                                {
                                    prefs.saveString(System.Convert.ToString(IPAddressValue).Replace(" ", "").Trim());
                                }
                                IsBusy = false;
                                await App.Current.MainPage.DisplayAlert("Alert", "Server ip address has been configured successfully", "OK");
                                // The Index page is pushed on this view model's navigation once
                                // the success alert is dismissed.
                                await Navigation.PushAsync(new Index());
                            }
                            else
                            {
                                IsBusy = false;
                                await App.Current.MainPage.DisplayAlert("Alert", "Info 1: Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                            }
                        }
                        else if (s == "NameResolutionFailure")
                        {
                            IsBusy = false;
                            await App.Current.MainPage.DisplayAlert("Alert", "Info 2: Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                        }
                        else
                        {
                            IsBusy = false;
                            await App.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                        }
                    }
                    else
                    {
                        IsBusy = false;
                        await App.Current.MainPage.DisplayAlert("Alert", "Info 3: Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
                    }
                }
            }
            catch
            {
                IsBusy = false;
                // Info 4 covers any exception, including a parse failure or a one-character reply
                // that makes Substring throw.
                await App.Current.MainPage.DisplayAlert("Alert", "Info 4: Invalid server ip address and port number. Enter valid server ip address and port number", "Ok");
            }
        }

        /// <summary>
        /// Shape of the validation reply; only Prop_ValidateIPAdddress is read.
        /// </summary>
        public class IPAddress
        {
            public string Prop_ValidateIPAdddress { get; set; }
        }
    }
}
