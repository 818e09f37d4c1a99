/*
 * Registers the device with a company: the user enters a client code, which is checked through
 * RestService.ValidateCompany, and on success the company's settings are saved in Preferences
 * before the login page opens. A loading HUD is shown and the button is disabled while the check
 * runs. Separately, the layout switches between horizontal and vertical whenever the page is
 * resized.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterUser : ContentPage
    {
        /// <summary>
        /// Replaced by the result of ValidateCompany on each registration attempt.
        /// </summary>
        Company _company = new Company();

        public RegisterUser()
        {           
            InitializeComponent();
            // Subscribing here re-applies the layout on every rotation or resize.
            SizeChanged += RegisterUser_SizeChanged;          
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sent with false every time the page appears.
            MessagingCenter.Send<object, bool>(this, "SwitchMaster", false);
        }

        void RegisterUser_SizeChanged(object sender, EventArgs e)
        {
            // Wider than tall counts as landscape, e.g. 800x480 goes horizontal; the vertical
            // branch leaves the centring options as they were.
            if (Width > Height)
            {
                mainlayout.Orientation = StackOrientation.Horizontal;
                mainlayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                mainlayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }
            else
                mainlayout.Orientation = StackOrientation.Vertical;
        }

        async void BtnAdd_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<IHud>().Show("Loading...");
            // Stores the raw entry before validation, even when empty; on success it is
            // overwritten with the company's own code.
            Preferences.Set("ClientCode", txtClientcode.Text);
            var btn = (Button)sender;
            btn.IsEnabled = false;
                       
            // Registration runs only while the button's text is exactly "Register".
            if (btnAdd.Text == "Register")
            {
                bool validInputs = true;              
                              
                if (string.IsNullOrEmpty(txtClientcode.Text))
                {
                    await DisplayAlert("Provide Client Code", "Please provide client code", "Ok");
                    validInputs = false;
                    btn.IsEnabled = true;
                    DependencyService.Get<IHud>().Dismiss();
                }

               

                if (validInputs)
                {
                    var restservice = new RestService();
                    _company = await restservice.ValidateCompany(txtClientcode.Text);
                    // A non-null ClientName is the sole test of a valid code.
                    if (_company.ClientName != null)
                    {                       

                        Preferences.Set("ClientCode", _company.ClientCode);
                        Preferences.Set("ClientName", _company.ClientName);
                        Preferences.Set("URL", _company.URL);
                        Preferences.Set("LogoImage", _company.LogoImage);
                        Preferences.Set("PODAPIUrl", _company.PODAPIUrl);
                        DependencyService.Get<IHud>().Dismiss();                        
                        // Re-enabled before navigating so the button works if the user comes back.
                        btn.IsEnabled = true;                        
                        await Navigation.PushAsync(new LoginPage());
                       
                    }
                    else
                    {
                        await DisplayAlert("Error!", "Please check Client Code!!", "Okay");
                        DependencyService.Get<IHud>().Dismiss();
                        btn.IsEnabled = true;
                    }                       
                   
                }
            }
        }
    }
}
