/*
 * Lists LHS entries. The view model loads the default list when the page appears and on refresh or
 * cancel. A search by GDMNo calls the REST service directly and binds the deserialized rows to
 * LRList itself. Tapping a row fetches its detail rows and pushes LHSPage with them, while the
 * new-entry button pushes LHSPage with null. A loading HUD is shown before each REST call and
 * dismissed whether Result is positive or not.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LHSLoadingListPage : ContentPage {
    public LHSLoadingListPage() {
        InitializeComponent();
        status.IsVisible = false;
        // The view model receives this page's Navigation, and every handler later casts
        // BindingContext back to it.
        BindingContext = new LHS_LoadingViewModel(Navigation);
    }
    private void ImageButton_Clicked(object sender, EventArgs e) {
        LHS_LoadingViewModel vm = BindingContext as LHS_LoadingViewModel;
        SearchText.Text = null;
        status.Text = null;
        vm.GetLHSList();
        // Rebinding to vm.LHSHeadList restores the view model's list after a search has replaced
        // ItemsSource with a local list.
        LRList.ItemsSource = vm.LHSHeadList;
    }
    private async void Searchbtn_Clicked(object sender, EventArgs e)
    {
        List<LAREntity> oLrList = new List<LAREntity>();
        LHS_LoadingViewModel vm = BindingContext as LHS_LoadingViewModel;
           
            // Blank or whitespace-only text sends no request and reloads the view model's list
            // instead.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {

                // The typed text is sent as GDMNo, together with the selected branch Id and the
                // company ClientCode.
                Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "GDMNo", SearchText.Text},
                    { "PageNo", "0" },
                    { "LoginBranch",App.SelectedBranch.Id.ToString() },
                    {"ClientCode",App.Company.ClientCode }
                };
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                apiDataOutWrap res = await restservice.GetLHSData(values);
                // Only a positive Result counts as success, and the first dataOutPacket string is
                // read as the JSON list.
                if (res.Result > 0)
                {
                    oLrList = JsonConvert.DeserializeObject<List<LAREntity>>(res.dataOutPacket[0]);
                    LRList.ItemsSource = oLrList;
                    DependencyService.Get<IHud>().Dismiss();
                    // An empty result shows the status label; otherwise the count text is set, so
                    // 3 rows gives "Count :3".
                    if (oLrList.Count == 0)
                    {
                        status.IsVisible = true;
                    }

                    else
                    {
                        vm.Entriescount = "Count :" + oLrList.Count.ToString();
                        status.IsVisible = false;
                    }
                }
                else
                {
                    DependencyService.Get<IHud>().Dismiss();
                }
            
        }
            else
            {
                vm.GetLHSList();
                status.IsVisible = false;
            }
    }
    /// <summary>
    /// Reloads the list every time the page appears, including on return from LHSPage.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        LHS_LoadingViewModel vm = BindingContext as LHS_LoadingViewModel;
        vm.GetLHSList();
    }
    private void Cancelimg_Clicked(object sender, EventArgs e)
    {
        LHS_LoadingViewModel vm = BindingContext as LHS_LoadingViewModel;
        SearchText.Text = null;
        status.Text = null;
        vm.GetLHSList();
    }
    private async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        List<LAREntity> olarEntity = new List<LAREntity>();
        // Clearing the selection lets the same row raise ItemTapped again.
        LRList.SelectedItem = null;
        LAREntity _lrdata = e.Item as LAREntity;
        Dictionary<string, string> values = new Dictionary<string, string>
            {
                {"LHSNo",_lrdata.LHSNo },
                {"LoginBranch",App.SelectedBranch.Id.ToString()},
                {"PageNo","0" },
                {"ClientCode",App.Company.ClientCode }
            };
        DependencyService.Get<IHud>().Show("Loading...");
        RestService restservice = new RestService();
        apiDataOutWrap res = await restservice.GetLHSDetailData(values);
        // On a non-positive Result the HUD is hidden and no page is pushed.
        if (res.Result <= 0) { DependencyService.Get<IHud>().Dismiss(); return; }
        olarEntity = JsonConvert.DeserializeObject<List<LAREntity>>(res.dataOutPacket[0]);
        DependencyService.Get<IHud>().Dismiss();
        await Navigation.PushAsync(new LHSPage(olarEntity));
    }
    private void BtnNewLrEntry_Clicked(object sender, EventArgs e)
    {
        // LHSPage receives null here instead of a list of detail rows.
        Navigation.PushAsync(new LHSPage(null));
    }
}
}
