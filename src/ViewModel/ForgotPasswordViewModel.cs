/*
 * Sends a forgotten-password request for the entered user id and reports the server's answer in
 * alerts. ValidateUser checks the id, then network connectivity, then the configured server
 * address. It then calls the SendEmployeePassword service and maps the returned status text to an
 * alert, sometimes followed by navigation. This class's IsBusy refreshes the command on each
 * change, so SendCommand is disabled while a request runs. Every exit taken after IsBusy is set
 * clears it again, including the catch.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace ZaldaTia.ViewModel
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        public Command SendCommand { get; }
        private string ipAddressDetails;
        private bool isbusy;
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        public string userID = string.Empty;
        public ForgotPasswordViewModel()
        {
            // CanExecute reads IsBusy, so a second tap during a request is ignored once
            // ChangeCanExecute has run.
            SendCommand = new Command(async () => await ValidateUser(), () => !IsBusy);
        }
        public string UserID
        {
            get { return userID; }
            set { userID = value; OnPropertyChanged(nameof(UserID)); }
        }
        public bool IsBusy
        {
            get { return isbusy; }
            // ChangeCanExecute makes the bound control query CanExecute again; without it, the
            // control would keep its old enabled state.
            set { isbusy = value; OnPropertyChanged(nameof(IsBusy)); SendCommand.ChangeCanExecute(); }
        }
        async Task ValidateUser()
        {
            try
            {
                // Blank or whitespace-only ids are rejected before IsBusy is set, so this exit
                // needs no reset.
                if (string.IsNullOrWhiteSpace(UserID))
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Enter user id", "OK");
                    return;
                }
                IsBusy = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    ipAddressDetails = ba.getConfiguredIPAddressDetails();
                    // A null or empty address sends the user to the settings page instead of
                    // calling the service.
                    if (ipAddressDetails != "" && ipAddressDetails != null)
                    {
                        // Uri.EscapeDataString keeps spaces or '&' in the id from breaking the
                        // query string.
                        string response = await DataService.getDataFromService(ipAddressDetails, "SendEmployeePassword/json?username=" + Uri.EscapeDataString(UserID) ?? "");
                        if (response != "")
                        {
                            // Drops the first and last character before deserializing; a
                            // five-character response yields its middle three characters. A null
                            // or one-character response makes this throw, and the catch handles
                            // it.
                            EmailStatus email = JsonConvert.DeserializeObject<EmailStatus>(response.Substring(1, response.Length - 2));
                            // Status is compared exactly, including case and wording, so any other
                            // text falls through to the generic server error below.
                            if (email.Status == "Enter Valid User ID")
                            {
                                IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Alert", "Entered user id is not found. Re-enter the valid user id", "OK");
                                return;
                            }
                            else if (email.Status == "Email ID is not configured. Contact your administrator")
                            {
                                IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Alert", "Email id is not configured. Contact your administrator", "OK");
                                await Application.Current.MainPage.Navigation.PushAsync(new Index());
                                return;
                            }
                            else if (email.Status == "Mail Server is not working. Contact your administrator")
                            {
                                IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Alert", "Mail server is not working. Contact your administrator", "OK");
                                return;
                            }
                            else if (email.Status == "Check your Internet connectivity")
                            {
                                IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Alert", "Check your internet connectivity and server", "OK");
                                return;
                            }
                            else if (email.Status == "Password has been send to your email id")
                            {
                                IsBusy = false;
                                await Application.Current.MainPage.DisplayAlert("Alert", "Password has been send to your email id", "OK");
                                await Application.Current.MainPage.Navigation.PushAsync(new Index());
                                return;
                            }
                        }
                        // Reached when the response is empty or its status matches none of the
                        // known texts.
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "OK");
                    }
                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Information", "Configure valid server ip address & port number in settings page", "Ok");
                        await Application.Current.MainPage.Navigation.PushAsync(new IPaddressettings());
                        return;
                    }
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Alert", "No internet connectivity. Turn on mobile data/WIFI", "Ok");
                    return;
                }
            }
            catch
            {
                // The alert is awaited before IsBusy is cleared, so the command stays disabled
                // until the user dismisses it.
                await Application.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");
                IsBusy = false;
            }
        }
    }
}
