/*
 * Drives a page that lists temposheets through a TemposheetListViewModel, which is built with the
 * page's navigation and reloads the list each time the page appears. The search button either asks
 * the REST service for sheets matching the typed number and replaces the view model's list with
 * the result, or, when the box is empty, reloads the full list. Tapping a row fetches that sheet's
 * detail rows and opens them on a TemposheetDetailPage, and the new-entry button opens the same
 * page with null. The loading HUD is shown before each service call and dismissed on both success
 * and failure results.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemposheetListPage : ContentPage
    {
        public TemposheetListPage()
        {
            InitializeComponent();
            // The view model receives the page's Navigation, and every handler below casts
            // BindingContext back to this type to reach the shared list.
            BindingContext = new TemposheetListViewModel(Navigation);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing also runs when a pushed page is popped, so the list is fetched again
            // after returning from a detail page.
            TemposheetListViewModel vm = BindingContext as TemposheetListViewModel;           
            vm.GetTempoSheetList();
        }
       
        private async void MyButton_Clicked(object sender, EventArgs e)
        {
            TemposheetListViewModel vm = this.BindingContext as TemposheetListViewModel;
            PagingResult<TemposheetEntity> lrlists = new PagingResult<TemposheetEntity>();
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                var oLrList = new List<TemposheetEntity>();
                // The request carries the typed number along with the branch, login and company
                // code; PageNo is fixed at 0.
                Dictionary<string, string> values = new Dictionary<string, string>()
                {
                    {"TemposheetNo",SearchText.Text},
                    {"LoginBranch",App.SelectedBranch.Id.ToString() },
                    {"LoginId",App.Login.Id.ToString()},
                    {"PageNo","0"},
                    {"ClientCode",App.Company.ClientCode}
                };                
                DependencyService.Get<IHud>().Show("Loading...");
                Services.RestService restservice = new Services.RestService();
                apiDataOutWrap res = await restservice.GetTemposheetListData(values);
                // A Result of 0 or less counts as no data: only the HUD is dismissed and the
                // current list stays on screen.
                if (res.Result > 0)
                {
                    // The first packet holds the JSON array of sheets.
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<TemposheetEntity>>(res.dataOutPacket[0].ToString());
                    // Keeps rows whose TemposheetNo contains the typed text; Contains already
                    // covers prefix and suffix matches.
                    var searchdata = (from oh in lrlists.LrLists
                                      where (oh.TemposheetNo.Contains(SearchText.Text) || oh.TemposheetNo.StartsWith(SearchText.Text) || oh.TemposheetNo.EndsWith(SearchText.Text))
                                      select oh).Select(oh => oh);
                    int count = 0;
                    if ((searchdata.Any()))
                    {
                        // After the loop, count holds the TotalCount of the last matching row.
                        foreach (TemposheetEntity l in searchdata)
                        {
                            count = l.TotalCount;
                        }
                        vm.TempoSheetHeadList.Clear();
                        vm.TempoSheetHeadList.AddRange(searchdata);
                        // For example, if the service returns 5 rows and 2 contain the text, the
                        // list shows those 2 and the label reads "Count :2".
                        vm.Entriescount = "Count :" + searchdata.Count().ToString();
                    }
                    else
                    {
                        // When no row matches locally, every returned row is shown and the label
                        // uses the last row's TotalCount instead of a local count.
                        foreach (TemposheetEntity l in lrlists.LrLists)
                        {
                            count = l.TotalCount;
                        }
                        vm.TempoSheetHeadList.Clear();
                        vm.TempoSheetHeadList.AddRange(lrlists.LrLists);
                        vm.Entriescount = "Count :" + count.ToString();
                    }
                    lrlists.TotalCount = count;
                    if (lrlists.TotalCount < 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
                    }
                    DependencyService.Get<IHud>().Dismiss();
                    // The status label is shown only when the list ended up empty.
                    if (vm.TempoSheetHeadList.Count == 0)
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
                // An empty or whitespace search box restores the full list through the view model
                // and hides the status label.
                vm.GetTempoSheetList();
                status.IsVisible = false;
            }


        }

        private void cancel_Clicked(object sender, EventArgs e)
        {
            TemposheetListViewModel vm = this.BindingContext as TemposheetListViewModel;
            // Clears both the search box and the status text before reloading the full list.
            SearchText.Text = null;
            status.Text = null;
            vm.GetTempoSheetList();

        }

        private async void TemposheetList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            List<TemposheetEntity> temposheetEntities = new List<TemposheetEntity>();
            SearchText.Text = "";            
            // Clearing the selection lets the same row be tapped again after returning from the
            // detail page.
            TemposheetList.SelectedItem = null;
            TemposheetEntity temposheet = e.Item as TemposheetEntity;
            Dictionary<string, string> value = new Dictionary<string, string>()
                {
                     {"TemposheetNo",temposheet.TemposheetNo},
                    {"LoginBranch",App.SelectedBranch.Id.ToString() },
                    {"PageNo","0"},
                    {"ClientCode",App.Company.ClientCode}
                };
                DependencyService.Get<IHud>().Show("Loading...");
                Services.RestService restservice = new Services.RestService();
                apiDataOutWrap res = await restservice.GetTemposheetDetailData(value);
                // On a failed result the HUD is dismissed and the page stays where it is.
                if (res.Result <= 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    return;
                }
                // The detail rows are deserialized from the first packet and handed to the detail
                // page.
                temposheetEntities = JsonConvert.DeserializeObject<List<TemposheetEntity>>(res.dataOutPacket[0]);                
                DependencyService.Get<IHud>().Dismiss();
                await Navigation.PushAsync(new TemposheetDetailPage(temposheetEntities));            
        }

        private async void BtnNewTemposheetEntry_Clicked(object sender, EventArgs e)
        {
            // Passes null instead of a list of rows, so the detail page opens without fetched
            // data.
            await Navigation.PushAsync(new TemposheetDetailPage(null));
        }
    }
}
