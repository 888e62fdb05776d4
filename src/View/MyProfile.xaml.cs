/*
 * Shows an employee's profile page, fills its labels from a server request, and sends edited
 * values plus an optionally picked photo back to the server. The second constructor stores the
 * session parameters in pm, starts loadEmployeeDetails without waiting for it, and builds the
 * circular photo view. The Home and Back handlers later hand pm unchanged to LandingPage. The
 * photo view img and the picked bytes bytesImage are static, so Galleryimage can update them
 * without a page reference, and it acts on whichever page was constructed last. btnModify_Clicked
 * reads the current label texts and bytesImage to build its update request.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using ZaldaTia.Model;

namespace ZaldaTia.View
{
    public partial class MyProfile : ContentPage
    {
        /// <summary>
        /// Static so that the static Galleryimage can reach it; every constructor replaces it with
        /// a new view.
        /// </summary>
        public static ImageCircle.Forms.Plugin.Abstractions.CircleImage img;
        public static bool IsCamera = false;
        /// <summary>
        /// Holds the session values received by the second constructor and forwards them when
        /// navigating to LandingPage.
        /// </summary>
        private Prop_CommonParameters pm = new Prop_CommonParameters();
        private string stripAddress = "";
        private BaseAddress ba = new BaseAddress();
        private DataService objCom = new DataService();
        /// <summary>
        /// Bytes of the photo picked through the gallery; null until Galleryimage runs, and sent as
        /// an empty Base64 string while null.
        /// </summary>
        private static byte[] bytesImage;
        /// <summary>
        /// Used only to turn the byte array passed to the constructor into an image source.
        /// </summary>
        private Model.EmployeeBasicDetails objebd = new Model.EmployeeBasicDetails();

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page stays on the stack;
        /// leaving goes through btnBack_Clicked or Home_Clicked.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }
        /// <summary>
        /// Sets the labels to fixed text, keeps only EmpCodeId in pm and makes no server request,
        /// so the other pm fields keep their defaults.
        /// </summary>
        public MyProfile(string EmpCodeId)
        {
            InitializeComponent();
            // Cleared because the field is static; otherwise a photo picked on an earlier instance
            // would be sent by btnModify_Clicked here.
            bytesImage = null;
            lblDesignationvalue.Text = "Product Leader - Software";
            lblFatherNamevalue.Text = "Robert.K";
            lblMotherNamevalue.Text = "Maria K";
            lblOfficialMailIDvalue .Text = "alex.k@company.example";
            lblPermanentAddressvalue.Text = "12, Sample street, Sample town(post). Sample city-000000";
            lblBloodGroupValue.Text = "B +ive";
            lblUserNamevalue.Text = "Alex.K (787)";

            img = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
            {

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BorderThickness = 3,
                HeightRequest = (Device.Idiom == TargetIdiom.Phone) ? 120 : 150,
                WidthRequest = (Device.Idiom == TargetIdiom.Phone) ? 150 : 150,
                Aspect = Aspect.AspectFit,
                Source = "Duser.png",
                Margin = new Thickness(0, 20, 0, 0),
                BorderColor = Color.LightGray
            };
            pm.EmpCodeId = EmpCodeId;
            slImgeProfile.Children.Add(img);

        }
        public MyProfile(string pmlevelRights, string pmEmpCodeId, string pmEmpFirstName, string pmUsergroup, string pmParentid, int pmEmpautoid, string pmGrade, string dateformat, string dateofjoin, string pmactive_yearID, string FY_StartDate, string FY_EndDate,byte[] imagebyte,string hasSpecialRights,string approvalprivilege, bool ismobi_ClockIn_Out_required)
        {
            InitializeComponent();
            bytesImage = null;
            img = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
            {

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BorderThickness = 3,
                HeightRequest = (Device.Idiom == TargetIdiom.Phone) ? 115 : 150,
                WidthRequest = (Device.Idiom == TargetIdiom.Phone) ? 115 : 150,
                Aspect = Aspect.AspectFit,
                Source = "Duser.png",
                Margin = new Thickness(0, 10,0,0),
                BorderColor = Color.LightGray
            };
            // This is async void, so the constructor continues at once and the labels fill in when
            // the response arrives; the call depends only on its argument, not on pm.
            loadEmployeeDetails(pmEmpautoid);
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
            pm.approvalprivilege = approvalprivilege;
            pm.isMobileClockInOutEnabled = ismobi_ClockIn_Out_required;
            // A null or empty array keeps the placeholder image.
            if (imagebyte != null && imagebyte.Length != 0)
            {
                img.Source = objebd.byteArrayToImage(imagebyte)  ;
            }
           
            // Kept as given, even when null, so navigation forwards the same value.
            pm.image = imagebyte;
            pm.hasSpecialRights = hasSpecialRights;
            // The image is 115 or 150 tall with a top margin of 10, so the container is made
            // slightly taller to fit it.
            slImgeProfile.HeightRequest = (Device.Idiom == TargetIdiom.Phone) ? 130 : 180;
            slImgeProfile.Children.Add(img);
        }

        /// <summary>
        /// Opens the platform gallery through the dependency service; Galleryimage is the static
        /// entry that accepts picked bytes for the page.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IsCamera = false;
            DependencyService.Get<ICameraGallery>().GalleryMedia();
        }
        public async void loadEmployeeDetails(int EmpAutoID)
        {
            stripAddress = ba.getConfiguredIPAddressDetails();
            
            // Without a configured address, the user is told to set one and is sent to Index.
            if (stripAddress != "" && stripAddress != null)
            {
                string uri = "EmpDetails/json?EmpAutoID=" + EmpAutoID + "";
                string response = await DataService.getDataFromService(stripAddress, uri);
                if (!string.IsNullOrWhiteSpace(response))
                {
                    // "ConnectFailure" and an empty array "[]" are both treated as server errors;
                    // a blank response leaves the labels unchanged.
                    if (response != "ConnectFailure" && response != "[]")
                    {
                        // The first and last characters are removed before deserializing, turning
                        // for example "[{...}]" into "{...}", so the text parses as a single
                        // object.
                        ZaldaTia.Model.EmployeeBasicDetails empBasicDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<ZaldaTia.Model.EmployeeBasicDetails>(response.Substring(1, response.Length-2));
                        if(empBasicDetails != null)
                        {
                            lblDesignationvalue.Text = empBasicDetails.EmpDesignation;
                            // Empty strings show as "-"; a null value is assigned as is.
                            lblFatherNamevalue.Text = empBasicDetails.FatherName == "" ? "-" : empBasicDetails.FatherName;
                            lblMotherNamevalue.Text = empBasicDetails.MotherName == "" ? "-" : empBasicDetails.MotherName;
                            lblOfficialMailIDvalue.Text = empBasicDetails.EmailId == "" ? "-" : empBasicDetails.EmailId;
                            lblPermanentAddressvalue.Text = empBasicDetails.Address == "" ? "-" : empBasicDetails.Address;
                            lblBloodGroupValue.Text = empBasicDetails.bloodGroup == "" ? "-" : empBasicDetails.bloodGroup;
                            // For example, name "ab" with code 7 shows as "AB ( 7 )".
                            lblUserNamevalue.Text = empBasicDetails.EmployeeName.ToUpper() + " ( "+ empBasicDetails.EmployeeCodeID + " )";

                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                        await Navigation.PushAsync(new Index());
                    }
                }

            }
            else
            {
                await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                await Navigation.PushAsync(new Index());
            }
        }
        void Home_Clicked(object sender, EventArgs e)
        {
            
            LandingPage landPage;
            // Two specific codes get a LandingPage built from the code alone with null rights;
            // every other code passes the full set of pm values.
            if (pm.EmpCodeId == "5550100001" || pm.EmpCodeId == "5550100002")
            {
                landPage = new View.LandingPage(null, pm.EmpCodeId);
            }
            else
            {
                landPage = new View.LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate,pm.image,pm.hasSpecialRights,pm.approvalprivilege, pm.isMobileClockInOutEnabled);
            }
            // Replaces the detail page of the app's root page instead of pushing a page, and
            // IsPresented = false closes its side menu.
            var rootPage = (MainPage)Application.Current.MainPage;
            rootPage.Detail = new NavigationPage(landPage);
            rootPage.IsPresented = false;
        }
        async void btnModify_Clicked(object sender, EventArgs e)
        {
            try
            {
                stripAddress = ba.getConfiguredIPAddressDetails();
                
                if (stripAddress != "" && stripAddress != null)
                {
                    // Every label text is URL-escaped, with null treated as empty; the photo goes
                    // as Base64 in the query string, so with no picked photo the request ends in
                    // "image=" with nothing after it.
                    string uri = "updateUserProfile/json?EmpAutoID=" + pm.Empautoid + "&fatherName=" + Uri.EscapeDataString(lblFatherNamevalue .Text ?? "") + "&motherName=" + Uri.EscapeDataString(lblMotherNamevalue.Text ?? "") + "&officialmail=" + Uri.EscapeDataString(lblOfficialMailIDvalue.Text ?? "") + "&address=" + Uri.EscapeDataString(lblPermanentAddressvalue.Text ?? "") + "&bloodgrp=" + Uri.EscapeDataString(lblBloodGroupValue.Text ?? "") + "&image=" + Uri.EscapeDataString(Convert.ToBase64String(bytesImage ?? new byte[0]))  + "";
                    string response = await DataService.getDataFromService(stripAddress, uri);
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        if (response != "ConnectFailure" && response != "[]")
                        {
                            // Unlike loadEmployeeDetails, the whole response is deserialized
                            // without trimming.
                            ZaldaTia.Model.EmployeeBasicDetails empBasicDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<ZaldaTia.Model.EmployeeBasicDetails>(response);
                            if(empBasicDetails != null)
                            {
                                // Only "-1" counts as failure; any other ResponseCode is reported
                                // as success.
                                if(empBasicDetails.ResponseCode == "-1")
                                {
                                    await DisplayAlert("Alert", "Profile details are not updated successfully", "Ok");
                                    return;
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "Profile details updated successfully", "Ok");
                                    return;
                                }

                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "Server Error. Connect some other time.", "Ok");
                            await Navigation.PushAsync(new Index());
                            return;
                        }
                    }

                }
                else
                {
                    await DisplayAlert("Information", "Configure server ip address & port number in settings page", "Ok");
                    await Navigation.PushAsync(new Index());
                }
            }
            catch(Exception em)
            {
                // Any exception during the request or parsing is shown to the user as its full
                // text.
                await DisplayAlert("Alert", em.ToString(), "Ok");
            }
         
        }
        async void btnBack_Clicked(object sender, EventArgs e)
        {

            // The landing page is inserted beneath this page, and then this page is popped, so the
            // user lands on a fresh LandingPage without an extra entry on the stack.
            Navigation.InsertPageBefore(new View.LandingPage(pm.LevelRights, pm.EmpCodeId, pm.EmpFirstName, pm.Usergroup, pm.Parentid, pm.Empautoid, pm.Grade, pm.dateformat, pm.dateofjoining, pm.active_yearID, pm.FY_StartDate, pm.FY_EndDate, pm.image, pm.hasSpecialRights, pm.approvalprivilege, pm.isMobileClockInOutEnabled), this);
            // Nothing runs after the pop, so resuming off the UI context affects no code here.
            await Navigation.PopAsync().ConfigureAwait(false);
        }

        public static void  Galleryimage(byte[] imagesource)
        {

            img.Source = null;
            // The factory creates a new MemoryStream each time the source is read, so the same
            // bytes can be loaded more than once.
            img.Source = ImageSource.FromStream(()=>new MemoryStream(imagesource));
            // Stored so that btnModify_Clicked sends this photo with the next update.
            bytesImage = imagesource;

        }
    }
}
