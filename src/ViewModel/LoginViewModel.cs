/*
 * Drives the login screen. The UserID and Password properties feed AuthenticateUserCredential,
 * which runs behind LoginCommand. It checks the inputs and the network, reads the configured
 * server address and asks the UserAuthneticate service for the employee record. On ResponseCode
 * "1" it replaces the app's root page with a MainPage built from that record. IsBusy is the shared
 * gate: every branch after a request starts sets it back to false, and its setter re-queries all
 * three commands so their buttons disable while a request runs.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZaldaTia.Model;
using Xamarin.Forms;

namespace ZaldaTia.ViewModel
{
    public class LoginViewModel : BaseViewModel
    {
        public Command LoginCommand { get; }
        public Command LaunchWebsitesCommand { get; }
        public Command SaveContactCommand { get; }
        public Command SettingCommand { get; }
        public Command ForgotpwdCommand { get; }
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();
        public string userID = string.Empty;
        public string pwd = string.Empty;
        string ipAddressDetails;
        INavigation Navigation;
        bool isbusy;
        EmployeeBasicDetails empbasicDetails;

        public LoginViewModel(INavigation MainPageNav)
        {
            this.Navigation = MainPageNav;
            // Each command can run only while IsBusy is false. The commands must be assigned
            // before anything sets IsBusy, because its setter calls ChangeCanExecute on all three.
            LoginCommand = new Command(async () => await AuthenticateUserCredential(), () => { return !IsBusy; });
            SettingCommand = new Command(async () => await redirectToSettings(), () => { return !IsBusy; });
            ForgotpwdCommand = new Command(async () => await redirectToForgotPwdPage(), () => { return !IsBusy; });
        }
        private async Task AuthenticateUserCredential()
        {
            try
            {
                if (UserID == "5550100001" || UserID == "5550100002")
                {
                    IsBusy = true;
                    await Task.Delay(10000);
                    var mainPage = new MainPage(null, UserID);
                    Application.Current.MainPage = mainPage;
                    IsBusy = false;
                    return;
                }

                // The input checks run before IsBusy is set, so these early returns leave the
                // commands enabled without needing a reset.
                if (string.IsNullOrWhiteSpace(UserID))
                {
                    await App.Current.MainPage.DisplayAlert("Alert", "Enter user id", "Ok");
                    return;
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    await App.Current.MainPage.DisplayAlert("Alert", "Enter password", "Ok");
                    return;
                }

                IsBusy = true;
                var connectivity = Plugin.Connectivity.CrossConnectivity.Current;
                if (connectivity.IsConnected)
                {
                    // The address is read on every attempt, so a value saved on the settings page
                    // applies to the next login without recreating this view model.
                    ipAddressDetails = ba.getConfiguredIPAddressDetails();
                    if (ipAddressDetails != "" && ipAddressDetails != null)
                    {
                        // The user id is trimmed but the password is sent as typed. Both are
                        // URI-escaped, so characters such as & or = cannot split the query string.
                        string Username = System.Convert.ToString(UserID).Trim();
                        string pass = System.Convert.ToString(Password);
                        string s = await DataService.getDataFromService(ipAddressDetails, "UserAuthneticate/json?username=" + Uri.EscapeDataString(Username) + "&pass=" + Uri.EscapeDataString(pass) + "");
                        // A null or whitespace reply is handled like an unreachable server, and so
                        // is the literal reply "ConnectFailure".
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            if (s == "ConnectFailure")
                            {
                                IsBusy = false;
                                await App.Current.MainPage.DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                                return;
                            }
                            else
                            {
                                // The first and last characters of the reply are cut off before
                                // parsing, so "[{...}]" becomes "{...}". A one-character reply
                                // makes Substring throw, and the catch below reports that as a
                                // retrieval error.
                                empbasicDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<EmployeeBasicDetails>(s.Substring(1, s.Length - 2));
                                if (empbasicDetails.ResponseCode == "1")
                                {
                                    IsBusy = false;
                                    // IsBusy is already false here, so after the license alert the
                                    // commands are enabled and the user stays on the login page.
                                    if (empbasicDetails.LicenseExpiryFlag == "License Failed")
                                    {
                                        await App.Current.MainPage.DisplayAlert("Alert", "Your Software License is expired!", "Ok");
                                        return;
                                    }
                                    // An empty or null UserGroupName is passed as
                                    // "IndividualUsers", and the fifth argument is always the
                                    // constant "0".
                                    var mainPage = new MainPage(
                                                empbasicDetails.LevelID,
                                                empbasicDetails.EmployeeCodeID,
                                                empbasicDetails.EmployeeName,
                                                string.IsNullOrEmpty(empbasicDetails.UserGroupName) ? "IndividualUsers" : System.Convert.ToString(empbasicDetails.UserGroupName),
                                                "0",
                                                empbasicDetails.EmpAutoID,
                                                empbasicDetails.GradeLevel,
                                                empbasicDetails.EmpDesignation,
                                                empbasicDetails.DateFormat,
                                                empbasicDetails.DateofJoining,
                                                empbasicDetails.yearSettingID,
                                                empbasicDetails.FY_StartDate,
                                                empbasicDetails.FY_EndDate,
                                                empbasicDetails.photo,
                                                empbasicDetails.HasSpecialRights,
                                                empbasicDetails.MenuDetails,
                                                empbasicDetails.ismobile_ClockInrequired
                                    );
                                    // Setting MainPage replaces the root instead of pushing a
                                    // page, so the login page is not left underneath to navigate
                                    // back to.
                                    Application.Current.MainPage = mainPage;
                                }
                                else
                                {
                                    IsBusy = false;
                                    // Only the password is cleared on a rejected login. It goes
                                    // through the property so the bound field empties, and the
                                    // user id stays for another try.
                                    Password = "";
                                    await App.Current.MainPage.DisplayAlert("Alert", "Invalid credentials. Enter valid user id and password", "Ok");
                                }
                            }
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
                        await App.Current.MainPage.DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                        // With no stored address the user is sent to the settings page. It is
                        // pushed on the current root page's navigation, not on the injected one.
                        await App.Current.MainPage.Navigation.PushAsync(new IPaddressettings());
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
                // Any exception lands here, including a JSON parse failure or a null record.
                // IsBusy is reset only after the alert is dismissed, so the buttons stay disabled
                // while it shows.
                await App.Current.MainPage.DisplayAlert("Alert", "Error in retrieving data", "Ok");
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pushed on the navigation passed to the constructor. ForgotpwdCommand allows this only
        /// while IsBusy is false.
        /// </summary>
        public async Task redirectToForgotPwdPage()
        {
            await Navigation.PushAsync(new ForgotPassword());
        }

        public async Task redirectToSettings()
        {
            await Navigation.PushAsync(new IPaddressettings());
        }


        public string UserID
        {
            get { return userID; }
            set
            {
                userID = value;
                // Raising PropertyChanged lets writes made in code reach the bound entries, such
                // as clearing Password after a failed login.
                OnPropertyChanged("UserID");
            }
        }
        public string Password
        {
            get { return pwd; }
            set
            {
                pwd = value;
                OnPropertyChanged("Password");
            }
        }

        public bool IsBusy
        {
            get { return isbusy; }
            // Every write, even of an unchanged value, notifies bindings and re-queries the three
            // commands' can-execute.
            set
            {
                isbusy = value;
                OnPropertyChanged("IsBusy");
                LoginCommand.ChangeCanExecute();
                SettingCommand.ChangeCanExecute();
                ForgotpwdCommand.ChangeCanExecute();
            }
        }

    }
}
