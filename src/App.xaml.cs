/*
 * Sets up the application at launch and holds app-wide state in static properties that other pages
 * read and write. The constructor merges a style dictionary sized to the screen and restores the
 * saved login and company settings from device preferences. It also restores the site, department,
 * branch and financial-year lists, then picks the first page from what was saved. Helper methods
 * compare the installed version with one read from the store listing, fetch a version string from
 * the service, and open a single local database file on first use.
 */
using HtmlAgilityPack;
using Jurassic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App
{
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in the constructor only by the start-up branches that find a saved user, so it
        /// is still null at launch on the login and registration paths.
        /// </summary>
        public static Login Login { get; set; }
        /// <summary>
        /// Filled only by the mobile-number start-up branch, from the JSON saved under
        /// Mob_page_config.
        /// </summary>
        public static List<Mob_Feature_User> Mob_Feature_User { get; set; }

        public static CompanyLists Sites { get; set; }
        public static Company Company { get; set; }
        public static DepartmentLists Departments { get; set; }

        public static BranchLists Branchs { get; set; }
        public static FinYearLists FinYears { get; set; }

        /// <summary>
        /// Each is created only when its matching list JSON is found in preferences and stays null
        /// otherwise. The second start-up branch relies on that null check.
        /// </summary>
        public static Branch SelectedBranch { get; set; }
        public static FinYear SelectedFinYear { get; set; }
        public static Department SelectedDepartment { get; set; }
        public static Site SelectedCompany { get; set; }

        public static SeedData seedData { get; set; }

        public static SaveLREntry SaveLREntry { get; set; }
        public static LrEntryEntity LrEntryEntity { get; set; }

        public static Model.IndentEntity.IndentEntryEntity IndentLrEntryEntity { get; set; }
        public static ObjectReference sectedTocity { get; set; }

        /// <summary>
        /// Initialised when the type loads, so these start as empty lists rather than null, unlike
        /// the other shared collections.
        /// </summary>
        public static List<MediaFile> PodImages = new List<MediaFile>();
        public static List<byte[]> PodImagesArrybite = new List<byte[]>();
        public static List<LrDetail> Itemlistdata { get; set; }
        public static List<Model.IndentEntity.IndentDetail> IndentItemlistdata { get; set; }
        public static ObservableCollection<Dispatch> LrScanList { get; set; }
        public static ObservableCollection<ObjectReference> BranchList { get; set; }
        public static ObservableCollection<LHS> ScanLRList { get; set; }

        public static ObservableCollection<LHS> LARScanLRList { get; set; }

        public static bool RememberMe { get; set; }
        public App()
        {
            InitializeComponent();
            // Styles are merged before SetFlags and before any page is built, so the pages created
            // below can resolve them.
            LoadStyles();
            Device.SetFlags(new string[] { "Shapes_Experimental", "Brush_Experimental", "Expander_Experimental", "SwipeView_Experimental", "RadioButton_Experimental" });
            var login = new Login();
            login.Username = Preferences.Get("Username", "");
            // Blocks on the secure-storage read with Result, since a constructor cannot await.
            login.Password = SecureStorage.GetAsync("Password").Result;
            login.MobileNo = Preferences.Get("MobileNo", "");
            login.UserType = Preferences.Get("LoginType", "");
            // The (long) cast picks the Int64 overload of Preferences.Get; without it the literal
            // 0 would read the key as an int.
            login.Id = Preferences.Get("UserId", (long)0);
            login.PartyNameRowId = Preferences.Get("PartyNameRowId", 0);
            login.PartyBranch = Preferences.Get("PartyBranch", 0);

            var company = new Company();
            company.ClientCode = Preferences.Get("ClientCode", "");
            company.ClientName = Preferences.Get("ClientName", "");
            company.URL = Preferences.Get("URL", "");
            company.LogoImage = Preferences.Get("LogoImage", "");
            company.PODAPIUrl = Preferences.Get("PODAPIUrl", "");


            // default_value marks a missing key. Only when a JSON string was saved is the list
            // deserialised and the selected item rebuilt from its saved name and id. The same
            // pattern repeats for departments, branches and financial years.
            var sites = Preferences.Get("Sites", "default_value");
            if (sites != "default_value")
            {
                var companyLists = Sites = new CompanyLists();
                SelectedCompany = new Site();
                companyLists.CompanyList = JsonConvert.DeserializeObject<List<Site>>(sites);
                SelectedCompany.Name = Preferences.Get("selectedCompanyName", "");
                SelectedCompany.Id = Preferences.Get("selectedCompanyId", (long)0);
            }

            var Departmants = Preferences.Get("Departmants", "default_value");
            if (Departmants != "default_value")
            {
                var departmentLists = Departments = new DepartmentLists();
                SelectedDepartment = new Department();
                departmentLists.DepartmentList = JsonConvert.DeserializeObject<List<Department>>(Departmants);
                SelectedDepartment.Name = Preferences.Get("selectedDepartmantName", "");
                SelectedDepartment.Id = Preferences.Get("selectedDepartmantId", 0);
            }

            var branch = Preferences.Get("Branch", "default_value");
            if (branch != "default_value")
            {
                var branchLists = Branchs = new BranchLists();
                SelectedBranch = new Branch();
                branchLists.BranchList = JsonConvert.DeserializeObject<List<Branch>>(branch);
                SelectedBranch.Name = Preferences.Get("selectedBranchName", "");
                SelectedBranch.Id = Preferences.Get("selectedBranchId", 0);
            }

            var finYears = Preferences.Get("FinYears", "default_value");
            if (finYears != "default_value")
            {
                var finYearLists = FinYears = new FinYearLists();
                SelectedFinYear = new FinYear();
                finYearLists.FinYearList = JsonConvert.DeserializeObject<List<FinYear>>(finYears);
                SelectedFinYear.Name = Preferences.Get("SelectedFinYearName", "");
                SelectedFinYear.Id = Preferences.Get("SelectedFinYearId", 0);
            }

            try
            {
                // The branches are tried in order, so each later one only sees cases the earlier
                // ones rejected. This first one also needs the party row id, the party branch id
                // and a user type.
                if (!string.IsNullOrEmpty(login.Username) && Preferences.Get("UserId", (long)0) > 0 && Preferences.Get("PartyNameRowId", 0) > 0 && Preferences.Get("PartyBranch", 0) > 0 && !string.IsNullOrEmpty(company.URL) && !string.IsNullOrEmpty(login.UserType))
                {
                    Login = new Login();
                    Login = login;
                    Company = new Company();
                    Company = company;
                    MainPage = new MainPage();
                }
                else if (!string.IsNullOrEmpty(login.Username) && Preferences.Get("UserId", (long)0) > 0 && !string.IsNullOrEmpty(company.URL) && SelectedCompany != null && SelectedDepartment != null && SelectedBranch != null && SelectedFinYear != null)
                {
                    // Reached when a user is saved but party data is missing. All four selected
                    // items exist only if their lists were stored, so a full saved selection goes
                    // straight to MainPage.
                    Login = new Login();
                    Login = login;
                    Company = new Company();
                    Company = company;
                    MainPage = new MainPage();
                }
                else if (!string.IsNullOrEmpty(login.Username) && Preferences.Get("UserId", (long)0) > 0 && !string.IsNullOrEmpty(company.URL))
                {
                    // A saved user and URL without a complete selection lands here, on
                    // WebTransPage inside a navigation page.
                    Login = new Login();
                    Login = login;
                    Company = new Company();
                    Company = company;
                    MainPage = new NavigationPage(new WebTransPage()); // WebTransPage
                }
                else if (!string.IsNullOrEmpty(company.URL) && (string.IsNullOrEmpty(login.MobileNo) || Preferences.Get("UserId", (long)0) <= 0))
                {
                    // With a URL but either no mobile number or no user id, only the company is
                    // restored and the login page is shown.
                    Company = new Company();
                    Company = company;
                    MainPage = new NavigationPage(new LoginPage());
                }
                else if (!string.IsNullOrEmpty(login.MobileNo) && Preferences.Get("UserId", (long)0) > 0 && !string.IsNullOrEmpty(company.URL))
                {
                    // Only reached when Username is empty, because a saved username with a user id
                    // and URL is caught by the third branch. The password is replaced with a fixed
                    // string, and the page configuration list is read with an empty JSON array as
                    // the default.
                    login.Password = "DriverLogin";
                    Mob_Feature_User = JsonConvert.DeserializeObject<List<Mob_Feature_User>>(Preferences.Get("Mob_page_config", "[]"));
                    Login = new Login();
                    Login = login;
                    Company = new Company();
                    Company = company;
                    MainPage = new MainPage();
                }
                else
                {
                    // Reached only when company.URL is empty, because with a URL either the
                    // previous branch or the one before it always matches. For example, a saved
                    // URL, a MobileNo and a UserId of 5 fall into the mobile-number branch.
                    MainPage = new NavigationPage(new RegisterUser());
                }
            }
            catch (Exception e)
            {
                // Any exception thrown while choosing or building the first page is shown as an
                // alert with its message.
                Current.MainPage.DisplayAlert($"Message", e.Message, "Ok");
            }
        }

        public async System.Threading.Tasks.Task<bool> IsUsingLatestVersion()
        {

            string latestVersion = string.Empty;

            try
            {
                // Any failure while fetching or parsing, such as no matching script tag, lands in
                // the catch and is reported as not latest. The comparison is exact string
                // equality, so 1.2 and 1.2.0 count as different.
                latestVersion = await GetLatestVersionNumber();
                if (latestVersion == VersionTracking.CurrentVersion)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        public async System.Threading.Tasks.Task<string> GetLatestVersionNumber()
        {
            string version = string.Empty;
            string url = "https://play.google.com/store/apps/details?id=com.DALDAZA.WebTransApp&hl=en";
            // The request is synchronous, so despite the async signature the caller's thread waits
            // for the whole download.
            HttpWebRequest requests = (HttpWebRequest)WebRequest.Create(url);
            WebResponse response = requests.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream());
            string responseString = reader.ReadToEnd();

            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(responseString);

            // Keeps only the script blocks whose text contains the callback marker; First throws
            // when none match.
            var scripts = doc.DocumentNode.Descendants().Where(n => n.Name == "script" && n.InnerText.Contains("AF_initDataCallback({key: 'ds:4'")).ToArray();
            string script = scripts.First().InnerText;
            // The payload is the text between the first opening and the last closing parenthesis,
            // which is the argument passed to the callback.
            int start = script.IndexOf('(');
            int end = script.LastIndexOf(')');
            string payload = script.Substring(start + 1, end - start - 1);

            // The version is read from a fixed nested path under data. A null token becomes an
            // empty string, which equals the current version only when that is empty too.
            JToken data = JToken.Parse(payload)["data"];
            JToken result = data[1][2][140][0][0][0];
            version = result == null || result.Type == JTokenType.Null ? string.Empty : result.ToString();

            return version;
        }

        private string GetVersionCheck()
        {
            // Shows the loading overlay around a blocking request. The response body is a
            // JSON-encoded string, so it is deserialised to remove the quotes and escapes.
            DependencyService.Get<IHud>().Show("Loading...");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Constants.serviceURL + "api/Clients/GetVersionCheck");
            WebResponse response = request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream());
            string responseString = reader.ReadToEnd();
            string st = JsonConvert.DeserializeObject<string>(responseString);
            DependencyService.Get<IHud>().Dismiss();
            return st;
        }
        /// <summary>
        /// Pixel limits for IsASmallDevice: a screen counts as small only when both its width and
        /// its height are within them.
        /// </summary>
        private const int smallWightResolution = 768;
        private const int smallHeightResolution = 1280;
        private static Helper.AppDatabase database;

        /// <summary>
        /// Created lazily on first access and then reused, so every caller shares one database
        /// object for the same file in local app data.
        /// </summary>
        public static Helper.AppDatabase Database
        {
            get
            {
                if (database == null)
                {
                    database = new Helper.AppDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppSQLite4.db3"));
                }
                return database;
            }
        }
        private void LoadStyles()
        {
            if (IsASmallDevice())
            {
                this.dictionary.MergedDictionaries.Add(Styles.SmallDevicesStyle.SharedInstance);
            }
            else
            {
                this.dictionary.MergedDictionaries.Add(Styles.GeneralDevicesStyle.SharedInstance);
            }
        }
        public static bool IsASmallDevice()
        {
            // MainDisplayInfo gives pixel sizes in the current orientation. A 720 by 1280 screen
            // is small, while 800 by 1280 is not because its width exceeds 768. The same 720 by
            // 1280 screen turned to landscape reads as 1280 by 720 and is not small.
            DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
            double screenWidth = displayInfo.Width;
            double screenHeight = displayInfo.Height;

            return screenWidth <= smallWightResolution && screenHeight <= smallHeightResolution;
        }
        /// <summary>
        /// The lifecycle overrides do nothing, so all start-up work is done in the constructor.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
