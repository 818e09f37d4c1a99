/*
 * Runs the login screen. The constructor loads page configuration and a version check for the
 * current client code, then shows either the login layout or the version layout. It also picks the
 * web-user frame or the driver frame from the saved "DriverLogin" preference. When App.Company is
 * not yet set, a company and login are rebuilt from Preferences and SecureStorage first.
 * Radio-button handlers keep the two frames and the two login-type preferences in step, and the
 * remember-me switches write or clear stored credentials. The view model is created last, after
 * App.Company has been set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Booking_Delivery_App.ViewModel;
using Booking_Delivery_App.Model;
using System.IO;
using System.Net;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Services;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);          
            InitializeComponent();                    
            // With build "12" and version "1.4" this shows "V.:12(1.4)".
            Versiondisplay.Text = "V.:" + VersionTracking.CurrentBuild + "(" + VersionTracking.CurrentVersion + ")";
            // Layout is recomputed on every size change, including rotation.
            SizeChanged += LoginPage_SizeChanged;            
            // This async void call is not awaited, so the constructor goes on while the request is
            // pending, and BtnTracking may change visibility after the page is shown.
            GetBookingPageConfig();
            // Unlike the config call, this one runs synchronously, so the constructor waits for
            // the server's reply.
            Login VersionData = GetVersionCheck();
            // Only the exact string "5" shows the login layout. Any other value, including null,
            // shows the version layout instead.
            if (VersionData.ApkVersion == "5")
            {
                this.Loginlayout.IsVisible = true;
                this.Versionlayout.IsVisible = false;
            }
            else
            {
                this.Loginlayout.IsVisible = false;
                this.Versionlayout.IsVisible = true;
            }            
            // When a company is already cached, its logo is reused and only its driver flag is
            // refreshed from preferences.
            if (App.Company!=null)
            {
               
                logoimage.Source = App.Company.LogoImage;
                WebtransLoginFrame.IsVisible = false;
                DriverLoginFrame.IsVisible = false;
                // The preference defaults to false, so web-user login is chosen when nothing was
                // saved.
                App.Company.IsDiverLogin = Preferences.Get("DriverLogin", false);
                if (App.Company.IsDiverLogin)
                {
                    // Checks the matching radio button so the selected option agrees with the
                    // frame being shown.
                    DriverLogin.IsChecked = true;
                    DriverLoginFrame.IsVisible = true;
                    WebtransLoginFrame.IsVisible = false;
                }
                else
                {
                    WebTransUserLogin.IsChecked = true;
                    DriverLoginFrame.IsVisible = false;
                    WebtransLoginFrame.IsVisible = true;
                }
               
            }
            else
            {
                Company oCompany = new Company();
                Login oLogin = new Login();

                // This branch depends on the value the Company constructor leaves in IsDiverLogin,
                // not on the saved preference. That preference is only read inside each branch.
                if (oCompany.IsDiverLogin)
                {
                    oCompany.ClientCode = Preferences.Get("ClientCode", "");
                    oCompany.ClientName = Preferences.Get("ClientName", "");
                    oCompany.LogoImage = Preferences.Get("LogoImage", "");
                    oCompany.IsDiverLogin = Preferences.Get("DriverLogin", false);
                    DriverLoginFrame.IsVisible = true;
                    WebtransLoginFrame.IsVisible = false;
                    // The driver path restores only the mobile number. URL, username and password
                    // are not read here.
                    oLogin.MobileNo = Preferences.Get("MobileNo", "");
                }
                else
                {
                    oCompany.ClientCode = Preferences.Get("ClientCode", "");
                    oCompany.ClientName = Preferences.Get("ClientName", "");
                    oCompany.URL = Preferences.Get("URL", "");
                    oCompany.LogoImage = Preferences.Get("LogoImage", "");
                    oCompany.IsDiverLogin =Preferences.Get("DriverLogin",false);
                    DriverLoginFrame.IsVisible = false;
                    WebtransLoginFrame.IsVisible = true;
                    oLogin.Username = Preferences.Get("Username", "");
                    // Blocks on the secure-storage read, which yields null when no password was
                    // stored.
                    oLogin.Password = SecureStorage.GetAsync("Password").Result;
                    oLogin.UserType = Preferences.Get("LoginType", "");
                    // This defaults to 0 when no party row id was saved.
                    oLogin.PartyNameRowId = Preferences.Get("PartyNameRowId", 0);
                }
                logoimage.Source = oCompany.LogoImage;
                // Caches the rebuilt company, so later constructions take the first branch.
                App.Company = oCompany;
            }
            // Receives the page's Navigation so the view model can push pages itself.
            BindingContext = new LoginViewmodel(Navigation);
        }

        private Login GetVersionCheck()
        {
            Xamarin.Forms.DependencyService.Get<IHud>().Show("Loading...");
            // A null App.Company concatenates as an empty string, giving "ClientCode=" with no
            // value.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.serviceURL + "api/Clients/GetVersionCheck?ClientCode="+App.Company?.ClientCode);
            WebResponse respone = request.GetResponse();
            StreamReader reader = new StreamReader(respone.GetResponseStream());
            string vResult = reader.ReadToEnd();

            // The whole body is read into a Login, but the constructor uses only ApkVersion.
            Login oLogin = JsonConvert.DeserializeObject<Login>(vResult);
            Xamarin.Forms.DependencyService.Get<IHud>().Dismiss();
            return oLogin;
        }
        private async void GetBookingPageConfig()
        {
                           

            // Request fields for the config service. ClientCode is null when no company is cached.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
               { "Type", "GetConfig" },
               { "ClientCode", App.Company?.ClientCode },                               
            };
            Xamarin.Forms.DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var res = await restservice.GetBookingPageConfig(values);
            // A positive Result counts as success. The first string in dataOutPacket is then read
            // as a JSON array of PageConfig.
            if (res.Result > 0)
            {
                var oPageConfigList = JsonConvert.DeserializeObject<List<PageConfig>>(res.dataOutPacket[0]);
                if (oPageConfigList != null)
                {


                    // Only entries whose Control_Name is "BtnTracking" have an effect. If that
                    // name appears more than once, the last entry wins.
                    foreach (var opageconfig in oPageConfigList)
                    {
                        string controlname = opageconfig.Control_Name;
                        switch (controlname)
                        {
                            case "BtnTracking":
                                BtnTracking.IsVisible = opageconfig.Visible;
                                break;
                        }
                    }
                }
                Xamarin.Forms.DependencyService.Get<IHud>().Dismiss();
            }
            else
            {
                await DisplayAlert("Error!", "Fail to load response, contact admin!!", "Okay");
                Xamarin.Forms.DependencyService.Get<IHud>().Dismiss();
            }
           
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sends false on the "SwitchMaster" message, with this page as sender, each time the
            // page appears.
            MessagingCenter.Send<object, bool>(this, "SwitchMaster", false);


        }
        private void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            // Wider than tall counts as landscape, so a square size is treated as portrait.
            if (Width > Height)
            {
                mainlayout.Orientation = StackOrientation.Horizontal;
                mainlayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                mainlayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                
            }
            else
            {
                // Portrait resets only the orientation. Any centering options set in landscape
                // stay in place.
                mainlayout.Orientation = StackOrientation.Vertical;

            }
        }
        void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Handles the web-user remember-me switch, using credentials already bound in the view
            // model.
            var viewModel = this.BindingContext as LoginViewmodel;
            if (viewModel.RememberMe)
            {
                // Replaces App.Login with a new object that holds only the username and password.
                App.Login = new Login();
                App.Login.Username = viewModel.Username;
                App.Login.Password = viewModel.Password;
                Preferences.Set("WebTransUserLogin",WebTransUserLogin.IsChecked);
                Preferences.Set("Username", App.Login.Username);
                // The secure-storage write is not awaited, so the method returns before it
                // finishes.
                SecureStorage.SetAsync("Password", App.Login.Password);
            }
            else
            {
                Preferences.Set("WebTransUserLogin", WebTransUserLogin.IsChecked);
                Preferences.Set("Username","");
                // Clearing stores empty strings rather than removing the keys.
                SecureStorage.SetAsync("Password", "");
            }

        }
        void Switch_Toggled_1(object sender, ToggledEventArgs e)
        {
            var viewModel = this.BindingContext as LoginViewmodel;
            // Handles the driver remember-me switch. It stores the mobile number and password,
            // then reads the mobile number back into the view model.
            if (viewModel.DriverRememberMe)
            {
                App.Login = new Login();
                App.Login.MobileNo = viewModel.MobileNo;
                App.Login.Password = viewModel.Password;
                Preferences.Set("DriverLogin", DriverLogin.IsChecked);
                Preferences.Set("MobileNo", App.Login.MobileNo);
                SecureStorage.SetAsync("Password", App.Login.Password);
                viewModel.MobileNo = Preferences.Get("MobileNo", "");
            }
            else
            {
                // Turning this off clears only the mobile number. The stored password is left as
                // it was.
                Preferences.Set("MobileNo", "");
            }
           
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Chooses the action by the radio button's Value compared as a string. Any other value
        /// leaves the preferences and frames unchanged.
        /// </summary>
        private void Login_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = sender as RadioButton;

            switch (radioButton.Value)
            {
                
                case "WebTransUserLogin":
                    // Only this branch changes App.Company. The driver branch below writes
                    // preferences but leaves App.Company.IsDiverLogin as it is.
                    if (App.Company != null) App.Company.IsDiverLogin = false;
                    Preferences.Set("WebTransUserLogin", true);
                    Preferences.Set("DriverLogin", false);
                    WebtransLoginFrame.IsVisible = true;
                    DriverLoginFrame.IsVisible = false;
                    break;
                case "DriverLogin":
                   
                    Preferences.Set("WebTransUserLogin", false);
                    Preferences.Set("DriverLogin", true);
                    WebtransLoginFrame.IsVisible = false;
                    DriverLoginFrame.IsVisible = true;
                    break;
            }
        }

        private async void BtnTracking_Clicked(object sender, EventArgs e)
        {
            
            // Opens the tracking page with a null argument, with no login required.
            await Navigation.PushAsync(new TrackingPage(null));
        }

        /// <summary>
        /// Single-case version of Login_CheckedChanged that handles only the "WebTransUserLogin"
        /// value.
        /// </summary>
        private void WebTransUserLogin_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            switch (radioButton.Value)
            {
                

                case "WebTransUserLogin":
                    if (App.Company != null) App.Company.IsDiverLogin = false;
                    Preferences.Set("WebTransUserLogin", true);
                    Preferences.Set("DriverLogin", false);
                    WebtransLoginFrame.IsVisible = true;
                    DriverLoginFrame.IsVisible = false;
                    break;
               
            }
        }

        /// <summary>
        /// Single-case version of Login_CheckedChanged that handles only "DriverLogin". Like that
        /// branch, it does not touch App.Company.
        /// </summary>
        private void DriverLogin_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            switch (radioButton.Value)
            {


                case "DriverLogin":

                    Preferences.Set("WebTransUserLogin", false);
                    Preferences.Set("DriverLogin", true);
                    WebtransLoginFrame.IsVisible = false;
                    DriverLoginFrame.IsVisible = true;
                    break;
            }
        }
    }
}
