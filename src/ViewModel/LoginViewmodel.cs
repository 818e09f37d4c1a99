/*
 * Drives the two login forms: user name with password, or a driver's mobile number. The
 * constructor prefills the fields from Preferences and SecureStorage and turns each remember flag
 * on when a saved value exists. A successful user login saves the name, the password only when
 * RememberMe is on, the user type and id, then loads roles and opens site selection. A driver
 * login saves the id and type, clears the saved user name, sets a fixed password on the result and
 * goes straight to the main page.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Booking_Delivery_App.ViewModel
{
    public class LoginViewmodel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        public ICommand LoginClicked { get; }
        public ICommand DriverLoginClicked { get; }

        public LoginViewmodel(INavigation navigation)
        {
            Navigation = navigation;
            // Null when no company has been set on App.
            logoimg = App.Company?.LogoImage;
            username = Preferences.Get("Username", "");
            // .Result blocks the constructor until the stored value is read; a key never set gives
            // null, which becomes an empty string.
            password = SecureStorage.GetAsync("Password").Result ?? "";
            // RememberMe starts on only when a non-empty password is stored, since a login without
            // remembering stores an empty one.
            rememberMe = password.Length > 0;
            mobileNo = Preferences.Get("MobileNo", "");
            // The driver flag likewise starts on only when a mobile number is stored.
            driverRememberMe = mobileNo.Length > 0;
            LoginClicked = new Command(WebTransLogin);
            DriverLoginClicked = new Command(DriverLogin);
        }

        public string logoimg { get; }

        private string username;
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        private string mobileNo;
        public string MobileNo
        {
            get { return mobileNo; }
            set { SetProperty(ref mobileNo, value); }
        }

        private bool rememberMe;
        public bool RememberMe
        {
            get { return rememberMe; }
            set { SetProperty(ref rememberMe, value); }
        }

        private bool driverRememberMe;
        public bool DriverRememberMe
        {
            get { return driverRememberMe; }
            set { SetProperty(ref driverRememberMe, value); }
        }

        private async void WebTransLogin()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                await Application.Current.MainPage.DisplayAlert("Alert!", "Please enter Username and Password", "Okay");
                return;
            }
            DependencyService.Get<IHud>().Show("Loading...");
            var login = await new RestService().GetUserPassword(new Login { Username = Username, Password = Password, ApkVersion = VersionTracking.CurrentVersion, ClientCode = App.Company.ClientCode });
            // A null answer and a failed login get the same message, and the HUD is dismissed
            // before the alert.
            if (login == null || !login.isSaved)
            {
                DependencyService.Get<IHud>().Dismiss();
                await Application.Current.MainPage.DisplayAlert("Alert!", "Invalid Username or Password", "Okay");
                return;
            }
            Preferences.Set("Username", login.Username);
            // A password is forgotten by storing an empty string rather than removing the key,
            // because SecureStorage refuses null.
            await SecureStorage.SetAsync("Password", RememberMe ? Password : "");
            Preferences.Set("LoginType", login.UserType);
            Preferences.Set("UserId", login.Id);
            // Roles are loaded and awaited before the page changes.
            await new RestService().GetUserRole(login);
            DependencyService.Get<IHud>().Dismiss();
            // Site selection is wrapped in a NavigationPage and replaces the whole app page.
            Application.Current.MainPage = new NavigationPage(new WebTransPage());
        }

        private async void DriverLogin()
        {
            if (string.IsNullOrEmpty(MobileNo))
            {
                await Application.Current.MainPage.DisplayAlert("Alert!", "Please enter Mobile No", "Okay");
                return;
            }
            DependencyService.Get<IHud>().Show("Loading...");
            var login = await new RestService().ValidateDriverLogin(new Login { MobileNo = MobileNo, ApkVersion = VersionTracking.CurrentVersion, ClientCode = App.Company.ClientCode });
            if (login == null || !login.isSaved)
            {
                DependencyService.Get<IHud>().Dismiss();
                await Application.Current.MainPage.DisplayAlert("Alert!", "Mobile No is not registered", "Okay");
                return;
            }
            // Drivers have no password, so this fixed value is set on the login before it is
            // passed to GetUserRole.
            login.Password = "DriverLogin";
            Preferences.Set("UserId", login.Id);
            Preferences.Set("LoginType", login.UserType);
            // An empty user name means the user form starts blank after a driver login.
            Preferences.Set("Username", "");
            await new RestService().GetUserRole(login);
            DependencyService.Get<IHud>().Dismiss();
            // Drivers skip site selection and go straight to the main page.
            Application.Current.MainPage = new MainPage();
        }
    }
}
