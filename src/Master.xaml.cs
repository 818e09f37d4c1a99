/*
 * Builds the side menu page. On construction it fills the header from shared App state (company
 * logo, user name, branch and department), then assembles the navigation entries. A login whose
 * password equals "DriverLogin" is treated as a driver session: the header is hidden and the
 * non-driver entries are skipped. Other entries depend on the feature list in
 * App.Mob_Feature_User, which is refreshed from the "Mob_page_config" preference when that is
 * stored.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.View;
using Booking_Delivery_App.Model;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Linq;

namespace Booking_Delivery_App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Master : ContentPage
    {
        public string LogoImage { get; set; }
        public Master()
        {
            InitializeComponent();
            LogoImage = App.Company.LogoImage;
            // The name is uppercased only when it is set; a null username leaves the label as the
            // XAML defines it.
            if (App.Login.Username!= null)
            {
                txtUserName.Text = App.Login.Username.ToUpper();
            }
            // Driver sessions are recognised by this fixed password value. Branch and department
            // are read only for other sessions, so both must already be selected before this page
            // is built.
            if (App.Login.Password != "DriverLogin")
            {
                txtBranchName.Text = App.SelectedBranch.Name;
                txtLocName.Text = App.SelectedDepartment.Name;
            }
            else
            {
                Masterheader.IsVisible = false;
            }
            // Runs after InitializeComponent because it assigns to the menuList control created
            // there.
            InitialiseMenus();
        }
        private void InitialiseMenus()
        {
            // Entries appear in the order they are added: Home is always first, and Change
            // Registration and Logout are always last.
            var masterPageItems = new List<MasterPageItem>();

            masterPageItems.Add(new MasterPageItem()
            {
                IconSource = "home.png",
                Title = "Home",
                TargetType = typeof(HomePage)
            });
            if (App.Login.Password != "DriverLogin")
            {
                masterPageItems.Add(new MasterPageItem()
                {
                    IconSource = "settings.png",
                    Title = "WebTrans",
                    TargetType = typeof(WebTransPage)
                });
                // Stored JSON replaces App.Mob_Feature_User. When the key is absent, the sentinel
                // default is returned and the list App already holds is kept.
                var mob_features = Preferences.Get("Mob_page_config", "default_value");
                if (mob_features != "default_value")
                {
                    App.Mob_Feature_User = JsonConvert.DeserializeObject<List<Mob_Feature_User>>(mob_features);

                }
                if (App.Mob_Feature_User != null)
                {

                    if (App.Mob_Feature_User.Any(x => x.Features == "Booking"))
                    {
                        masterPageItems.Add(new MasterPageItem()
                        {
                            IconSource = "settings.png",
                            Title = "Booking Entries",
                            TargetType = typeof(BookingPage)
                        });
                    }
                    
                }
                // Pickup Request is hidden when the WebTrans login flag is set, unless the user
                // type is CUSTOMER. For example, a set flag with CUSTOMER shows it, and a set flag
                // with any other type hides it.
                if (!Preferences.Get("WebTransUserLogin", false) || App.Login.UserType== "CUSTOMER")
                {
                    masterPageItems.Add(new MasterPageItem()
                    {
                        IconSource = "settings.png",
                        Title = "Pickup Request",
                        TargetType = typeof(PickupPage)
                    });
                }
                
                
            }
            // These feature checks run for driver and non-driver sessions alike, and each matches
            // the Features name exactly.
            if (App.Mob_Feature_User.Any(x => x.Features == "Delivery"))
            {
                masterPageItems.Add(new MasterPageItem()
                {
                    IconSource = "settings.png",
                    Title = "Delivery Entries",
                    TargetType = typeof(DeliveryPage)
                });
            }
            var isExpenseActive = App.Mob_Feature_User.Any(x => x.Features == "ExpensesAnalytics");
            if (isExpenseActive)
            {
                masterPageItems.Add(new MasterPageItem()
                {
                    IconSource = "settings.png",
                    Title = "Expenses Analytics",
                    TargetType = typeof(PendingPaymentListPage)
                });
            }
            var isTransactionAvailable = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
            if (isTransactionAvailable)
            {
                masterPageItems.Add(new MasterPageItem()
                {
                    IconSource = "settings.png",
                    Title = "Transaction Entry",
                    TargetType = typeof(TransactionListDataPage)
                });
            }
            masterPageItems.Add(new MasterPageItem()
            {
                IconSource = "registration.png",
                Title = "Change Registration",
                TargetType = typeof(RegisterUser)
            });
            masterPageItems.Add(new MasterPageItem()
            {
                IconSource = "logout.png",
                Title = "Logout",
                TargetType = typeof(LoginPage)
            });
            // Assigning the finished list makes these entries the visible menu.
            menuList.ItemsSource = masterPageItems;
        }
    }
}
