/*
 * Shows a list of LAR entries held by a LARListViewModel, reloads it each time the page appears,
 * and lets the user search by LHS number or open one entry. A search sends the text with the
 * branch, login and client code to RestService.GetLARData, deserializes the first output packet,
 * filters it locally and replaces the view model's list. An empty search or the cancel button
 * calls GetLARList instead. Tapping a row fetches its detail rows through GetLARDetailData and
 * pushes LARUnlodingPage with them, with a loading HUD shown around each server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.Interfaces;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LARUnlodingListPage : ContentPage
    {
        public LARUnlodingListPage()
        {
            InitializeComponent();
            // The view model is given this page's Navigation, and OnAppearing and the handlers
            // below read it back by casting BindingContext.
            BindingContext = new LARListViewModel(Navigation);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LARListViewModel vm = BindingContext as LARListViewModel;
            // This runs on every appearance, including the return from the detail page that the
            // item tap pushes.
            vm.GetLARList();
        }
        private async void LARSearch_Clicked(object sender, EventArgs e)
        {
            var vm = this.BindingContext as LARListViewModel;
            PagingResult<LAREntity> lrlists = new PagingResult<LAREntity>();
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                List<LAREntity> oLrList = new List<LAREntity>();
              
                // The search text is sent as LHSNo, with the page number fixed at 0.
                var values = new Dictionary<string, string>
                {
                    {"LHSNo",SearchText.Text},
                    {"LoginBranch",App.SelectedBranch.Id.ToString()},
                    { "LoginId", App.Login.Id.ToString() },
                    {"PageNo","0"},
                    {"ClientCode",App.Company.ClientCode},
                   
                };
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var res = await restservice.GetLARData(values);
                if (res.Result > 0)
                {
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<LAREntity>>(res.dataOutPacket[0].ToString());              
                    // Contains already covers the StartsWith and EndsWith tests, so a row matches
                    // when its LHSNo holds the text anywhere, compared case-sensitively. For
                    // example, "LH1" matches "ALH12". The query is deferred, so Any, the loop and
                    // Count each run it again.
                    var searchdata = lrlists.LrLists.Where(oh => oh.LHSNo.Contains(SearchText.Text) || oh.LHSNo.StartsWith(SearchText.Text) || oh.LHSNo.EndsWith(SearchText.Text)).Select(oh => oh);           
                    int count = 0;
                    if (searchdata.Any())
                    {
                        // count ends as the TotalCount of the last matching row, but the label
                        // here shows the number of matches instead.
                        foreach (var l in searchdata)
                        {
                            count = l.TotalCount;
                        }
                        vm.LARHeadList.Clear();
                        vm.LARHeadList.AddRange(searchdata);
                        vm.Entriescount = "Count :" + searchdata.Count();
                    }
                    else
                    {
                        // When nothing matches locally, the whole server result is shown and the
                        // label uses the last row's TotalCount, or 0 if the list is empty.
                        foreach (var l in lrlists.LrLists)
                        {
                            count = l.TotalCount;
                        }
                        vm.LARHeadList.Clear();
                        vm.LARHeadList.AddRange(lrlists.LrLists);
                        vm.Entriescount = "Count :" + count;
                    }
                    lrlists.TotalCount = count;  
                    // The alert shows only for a negative TotalCount; an empty result leaves count
                    // at 0, so that case is flagged by the status label below.
                    if (lrlists.TotalCount < 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
                    }
                    DependencyService.Get<IHud>().Dismiss();
                    if (vm.LARHeadList.Count == 0)
                    {
                        status.IsVisible = true;
                    }
                    else
                    {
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
                // Empty or whitespace text reloads the list and hides the status label.
                vm.GetLARList();
                status.IsVisible = false;
            } 
        }
        private void cancel_Clicked(object sender, EventArgs e)
        {
            LARListViewModel vm = BindingContext as LARListViewModel;
            // This clears the label's text but leaves its visibility as it was.
            SearchText.Text = null;
            status.Text = null;
            vm.GetLARList();
        }

        private async void LARList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            List<LAREntity> olarEntity = new List<LAREntity>();
            // Clearing the box and the selection means the list is not filtered when the page
            // reappears, and the tapped row is not left highlighted.
            SearchText.Text = "";
            LARList.SelectedItem = null;
            LAREntity _lrdata = e.Item as LAREntity;
            var values = new Dictionary<string, string>
                    {
                    {"LHSNo",_lrdata.LHSNo},
                    {"LoginBranch",App.SelectedBranch.Id.ToString()},
                    {"PageNo","0"},
                    {"ClientCode",App.Company.ClientCode}
                    };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetLARDetailData(values);
            // On a non-positive result the HUD is dismissed and no page is pushed.
            if (res.Result <= 0) { DependencyService.Get<IHud>().Dismiss(); return; }
            olarEntity = JsonConvert.DeserializeObject<List<LAREntity>>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new LARUnlodingPage(olarEntity));

        }
    }
}
