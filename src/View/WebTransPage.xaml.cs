/*
 * Lets the user choose a working site, department, branch and financial year, then stores the
 * choice and opens the main page. On construction it fetches the user's server defaults and the
 * site list. Picking a site loads its departments and financial years, and picking a department
 * loads its branches. Each picker preselects the entry whose Id, as a string, equals the matching
 * default row id. Continue requires all four choices, copies them to App and ClientSessionInfo,
 * saves the lists and choices to Preferences and replaces the app's main page.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    // the user's working site, department, branch and financial year
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebTransPage : ContentPage
    {
        /// <summary>
        /// Filled once in LoadSites; every lookup uses ?. so a null defaults result leaves the
        /// pickers unselected instead of throwing.
        /// </summary>
        WebTransDefaults defaults;

        public WebTransPage()
        {
            InitializeComponent();
            // LoadSites is async void, so the constructor returns before any data arrives and the
            // pickers fill in later.
            LoadSites();
        }

        private async void LoadSites()
        {
            DependencyService.Get<IHud>().Show("Loading...");
            var service = new RestService();
            // Defaults are awaited before the sites are set, so the preselection below, and the
            // cascade it starts, can match against them.
            defaults = await service.GetWebTransDefault(App.Login);
            var sites = await service.GetSite(App.Login);
            DependencyService.Get<IHud>().Dismiss();
            SitePicker.ItemsSource = sites.CompanyList;
            // Setting SelectedItem raises SitePicker_SelectedIndexChanged, which loads departments
            // and financial years. Example: a site with Id 12 is chosen when Company_Rowid is
            // "12"; with no match, SelectedItem is null and the handler returns at once.
            SitePicker.SelectedItem = sites.CompanyList?.FirstOrDefault(x => x.Id.ToString() == defaults?.Company_Rowid);
        }

        private async void SitePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var site = SitePicker.SelectedItem as Site;
            // With no site selected there is nothing to load.
            if (site == null)
                return;
            DependencyService.Get<IHud>().Show("Loading...");
            // The two requests run one after the other, each on its own RestService, and the HUD
            // stays up until both finish.
            var departments = await new RestService().GetDepartment(site.Id, App.Login.Username, App.Company.ClientCode);
            var finYears = await new RestService().GetFinYear(site.Id, App.Company.ClientCode);
            DependencyService.Get<IHud>().Dismiss();
            DepartmentPicker.ItemsSource = departments.DepartmentList;
            // Preselecting a department here raises DepartmentPicker_SelectedIndexChanged, so the
            // branch list loads next without a tap.
            DepartmentPicker.SelectedItem = departments.DepartmentList?.FirstOrDefault(x => x.Id.ToString() == defaults?.Dept_Rowid);
            FinYearPicker.ItemsSource = finYears.FinYearList;
            FinYearPicker.SelectedItem = finYears.FinYearList?.FirstOrDefault(x => x.Id.ToString() == defaults?.Finyear_Rowid);
        }

        private async void DepartmentPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var department = DepartmentPicker.SelectedItem as Department;
            if (department == null)
                return;
            DependencyService.Get<IHud>().Show("Loading...");
            var branches = await new RestService().GetBranch(App.Login, department, App.Company.ClientCode);
            DependencyService.Get<IHud>().Dismiss();
            BranchPicker.ItemsSource = branches.BranchList;
            // A branch is preselected only when its Id matches Branch_Rowid; otherwise the user
            // must pick one.
            BranchPicker.SelectedItem = branches.BranchList?.FirstOrDefault(x => x.Id.ToString() == defaults?.Branch_Rowid);
        }

        private async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            var site = SitePicker.SelectedItem as Site;
            var department = DepartmentPicker.SelectedItem as Department;
            var branch = BranchPicker.SelectedItem as Branch;
            var finYear = FinYearPicker.SelectedItem as FinYear;
            // All four choices are required; a missing one stops here and changes nothing.
            if (site == null || department == null || branch == null || finYear == null)
            {
                await DisplayAlert("Alert!", "Please select Site, Department, Branch and Financial Year", "Okay");
                return;
            }
            App.SelectedCompany = site;
            App.SelectedDepartment = department;
            App.SelectedBranch = branch;
            App.SelectedFinYear = finYear;
            // The session singleton keeps the branch and site ids as strings, alongside the
            // objects set on App.
            ClientSessionInfo.GetInstance().LoginBranchRowId = branch.Id.ToString();
            ClientSessionInfo.GetInstance().LoginBusAccRowId = site.Id.ToString();
            // The full picker lists are saved as JSON next to each chosen name and id, so any
            // reader must use these exact key spellings, including "Departmants".
            Preferences.Set("Sites", JsonConvert.SerializeObject(SitePicker.ItemsSource));
            Preferences.Set("selectedCompanyName", site.Name);
            Preferences.Set("selectedCompanyId", site.Id);
            Preferences.Set("Departmants", JsonConvert.SerializeObject(DepartmentPicker.ItemsSource));
            Preferences.Set("selectedDepartmantName", department.Name);
            Preferences.Set("selectedDepartmantId", department.Id);
            Preferences.Set("Branch", JsonConvert.SerializeObject(BranchPicker.ItemsSource));
            Preferences.Set("selectedBranchName", branch.Name);
            Preferences.Set("selectedBranchId", branch.Id);
            Preferences.Set("FinYears", JsonConvert.SerializeObject(FinYearPicker.ItemsSource));
            Preferences.Set("SelectedFinYearName", finYear.Name);
            Preferences.Set("SelectedFinYearId", finYear.Id);
            Preferences.Set("PartyNameRowId", App.Login.PartyNameRowId);
            Preferences.Set("PartyBranch", App.Login.PartyBranch);
            // Replacing MainPage drops this page and its whole navigation stack.
            Application.Current.MainPage = new MainPage();
        }
    }
}
