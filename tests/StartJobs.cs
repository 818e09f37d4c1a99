// J1-J7: start, registration, sign in, site selection, menu, home tiles.
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Most facts here run from a fresh start: registration, then sign in, with Restart checking
    /// which page the saved data reopens.
    /// </summary>
    public class StartJobs : AppFixture
    {
        [Fact]
        public void J1_start_goes_where_the_saved_data_says()
        {
            // A fresh install opens on registration.
            Assert.Contains("[RegisterUser]", Phone.Screen());
            Do("type txtClientcode DEMO", "tap btnAdd");
            // Each restart resumes one step further along: login after registration, site
            // selection after sign in, and home after Continue.
            Restart();
            Assert.Contains("[LoginPage]", Phone.Screen());
            Do("type txtUsername admin", "type txtPassword admin123", "tap btnsignin");
            Restart();
            Assert.Contains("[WebTransPage]", Phone.Screen());
            Do("tap BtnContinue");
            Restart();
            Assert.Contains("[HomePage]", Phone.Screen());
        }

        [Fact]
        public void J1_a_restart_resumes_only_a_finished_session_of_the_last_user()
        {
            Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername customer", "type txtPassword cust123", "tap btnsignin");
            Restart();
            Assert.Contains("[WebTransPage]", Phone.Screen());
            // The driver signs in without the remember switch, so a restart goes back to the login
            // page.
            Do("tap BtnContinue", "menu Logout", "tap DriverLogin", "type txtdriverMobile 9876500001", "tap btnloginin");
            Restart();
            Assert.Contains("[LoginPage]", Phone.Screen());
        }

        [Fact]
        public void J1_a_remembered_driver_restarts_signed_in_as_the_driver()
        {
            // Switch#1 on the driver login remembers the driver across a restart.
            Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername customer", "type txtPassword cust123", "tap btnsignin", "tap BtnContinue",
                "menu Logout", "tap DriverLogin", "type txtdriverMobile 9876500001", "tap Switch#1", "tap btnloginin");
            Restart();
            Assert.Contains("[HomePage]", Phone.Screen());
            // The driver's home has no customer tracking tile, and the menu has deliveries but no
            // WebTrans entry.
            Assert.DoesNotContain("CustomerTrackLr", Phone.Screen());
            var menu = Do("tap Menu");
            Assert.Contains("Delivery Entries", menu);
            Assert.DoesNotContain("WebTrans", menu);
            // Tapping Switch#1 again turns remembering off, and the restart then lands on login.
            Do("menu Logout", "tap DriverLogin", "tap Switch#1", "tap btnloginin");
            Restart();
            Assert.Contains("[LoginPage]", Phone.Screen());
        }

        [Fact]
        public void J2_registration_checks_the_client_code()
        {
            Assert.Contains("Provide Client Code", Do("tap btnAdd"));
            // An unknown client code is refused, and DEMO leads on to login.
            Assert.Contains("Please check Client Code!!", Do("answer Ok", "type txtClientcode NOPE", "tap btnAdd"));
            Assert.Contains("[LoginPage]", Do("answer Okay", "type txtClientcode DEMO", "tap btnAdd"));
        }

        [Fact]
        public void J3_webtrans_sign_in_checks_the_password_and_remembers_the_name()
        {
            Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername admin", "type txtPassword wrong");
            Assert.Contains("Invalid Username or Password", Do("tap btnsignin"));
            Assert.Contains("[LoginPage]", Do("answer Okay"));
            // Switch#1 on login remembers both the name and the password, which fill the form
            // again after logout.
            Do("type txtPassword admin123", "tap Switch#1");
            Assert.Contains("[WebTransPage]", Do("tap btnsignin"));
            var login = Do("tap BtnContinue", "menu Logout");
            Assert.Contains("txtUsername: \"admin\"", login);
            Assert.Contains("txtPassword: \"admin123\"", login);
        }

        [Fact]
        public void J3_remembered_passwords_stay_out_of_the_preferences()
        {
            var prefs = System.IO.Path.Combine(DataDir, "preferences.json");
            Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername admin", "type txtPassword admin123", "tap Switch#1", "tap btnsignin",
                "tap BtnContinue", "menu Logout");
            // After a restart the remembered password still fills the form, while the text
            // "admin123" never appears in preferences.json, not even after a remembered driver
            // signs in.
            Assert.DoesNotContain("admin123", System.IO.File.ReadAllText(prefs));
            Restart();
            Assert.Contains("txtPassword: \"admin123\"", Do("menu Logout"));
            Do("tap DriverLogin", "type txtdriverMobile 9876500001", "tap Switch#1", "tap btnloginin");
            Assert.DoesNotContain("admin123", System.IO.File.ReadAllText(prefs));
        }

        [Fact]
        public void J4_driver_signs_in_by_mobile_number()
        {
            Do("type txtClientcode DEMO", "tap btnAdd", "tap DriverLogin", "type txtdriverMobile 9999999999");
            Assert.Contains("Mobile No is not registered", Do("tap btnloginin"));
            Do("answer Okay", "type txtdriverMobile 9876500001", "tap Switch#1");
            Assert.Contains("[HomePage]", Do("tap btnloginin"));
            var menu = Do("tap Menu");
            Assert.Contains("Delivery Entries", menu);
            Assert.DoesNotContain("WebTrans", menu);
            Assert.Contains("txtdriverMobile: \"9876500001\"", Do("menu Logout", "tap DriverLogin"));
        }

        [Fact]
        public void J5_site_choice_gives_its_departments_branches_and_years()
        {
            var page = Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername admin", "type txtPassword admin123", "tap btnsignin");
            Assert.Contains("SitePicker: Demo Roadways Pvt Ltd", page);
            // Picking another site reloads its departments.
            page = Do("pick SitePicker Demo Logistics LLP");
            Assert.Contains("DepartmentPicker: (Select Department)  of Operations\n", page);
            page = Do("pick DepartmentPicker Operations", "pick BranchPicker NAGPUR", "pick FinYearPicker 2024-2025");
            Assert.Contains("[HomePage]", Do("tap BtnContinue"));
            // The chosen branch is shown in the menu.
            Assert.Contains("txtBranchName: NAGPUR", Do("tap Menu"));
        }

        [Fact]
        public void J6_menu_shows_the_user_and_opens_pages()
        {
            SignIn("admin", "admin123");
            var menu = Do("tap Menu");
            Assert.Contains("txtUserName: ADMIN", menu);
            Assert.Contains("txtBranchName: MUMBAI", menu);
            Assert.Contains("Booking Entries", menu);
            // The admin menu has no Pickup Request entry.
            Assert.DoesNotContain("Pickup Request", menu);
            Assert.Contains("[WebTransPage]", Do("menu WebTrans"));
            Assert.Contains("[RegisterUser]", Do("menu Change Registration"));
            Assert.Contains("[LoginPage]", Do("menu Logout"));
        }

        [Fact]
        public void J7_home_tiles_follow_features_and_user_type()
        {
            // An agent gets the customer delivery tile and no booking tile.
            var home = SignIn("agent", "agent123");
            Assert.Contains("Tile CustomerDeliveryEntry", home);
            Assert.DoesNotContain("Tile BookingEntry", home);
            Restart();
            Do("menu Logout", "type txtUsername admin", "type txtPassword admin123", "tap btnsignin", "tap BtnContinue");
            var tiles = new[] { ("BookingEntry", "BookingPage"), ("DeliveryEntry", "DeliveryPage"), ("TrackLr", "TrackingPage"),
                ("StickerPrint", "PrintDocPage"), ("Transaction", "TransactionListDataPage"), ("QuickBook", "QuickBookingListPage"),
                ("PettyCashApprover", "PettyCashPage"), ("IndentBookingEntry", "IndentBookingList"), ("LHS", "LHSLoadingListPage"),
                ("LAR", "LARUnlodingListPage"), ("GateKeeper", "GateKeeperPage"), ("Temposheet", "TemposheetListPage"),
                ("TSSettlement", "TSSettelementListPage"), ("Chart Analytics", "ChartPage"), ("Reports", "AllReports"), ("Dispatch", "DispatchPage") };
            // Each tile must open its page with no "  !! " error text. Any prompts it raises are
            // answered until none remain, and "back" returns home for the next tile.
            foreach (var (tile, page) in tiles)
            {
                var screen = Do("tap " + tile);
                Assert.Contains("[" + page + "]", screen);
                Assert.DoesNotContain("  !! ", screen);
                while (Xamarin.Forms.Internals.Prompt.Open.Count > 0) Do("answer OK");
                Do("back");
            }
        }
    }

    public class VersionGate : AppFixture
    {
        /// <summary>
        /// With the seed's ApkVersion set to "6", registration still reaches the login page, but
        /// without its sign-in button.
        /// </summary>
        protected override void EditSeed(JObject seed) => seed["ApkVersion"] = "6";

        [Fact]
        public void J3_an_old_build_is_asked_to_update()
        {
            var login = Do("type txtClientcode DEMO", "tap btnAdd");
            Assert.Contains("[LoginPage]", login);
            Assert.DoesNotContain("btnsignin", login);
        }
    }
}
