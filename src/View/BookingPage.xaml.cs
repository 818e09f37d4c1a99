/*
 * Shows a list of LR records, lets the user search them by id, and opens a detail page for a
 * tapped record. The BookingViewModel created in the constructor owns the default list, which
 * OnAppearing and the two clear buttons reload through vm.GetLrData. A search sets the view
 * model's list to a paging collection that fetches pages of all records. It then runs the page's
 * own GetLrData, which queries the service for the typed text and binds the result straight to
 * LRList. Tapping a row or its gesture loads that record's entity graph and pushes LrDetailPage
 * with it, and the new-entry button pushes it with null.
 */
using Booking_Delivery_App.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.ViewModel;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingPage : ContentPage
    {
        /// <summary>
        /// Rows per page used to turn the loaded count into the next page number sent to the
        /// service.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Upper bound for infinite scrolling; starts at 200 and is replaced by the total the
        /// service reports after each page load.
        /// </summary>
        private int MaxRecords = 200;
        public InfiniteScrollCollection<LrEntity> bookingDataList = new InfiniteScrollCollection<LrEntity>();
        /// <summary>
        /// Shared buffer for every page fetched in OnLoadMore; its list and total are overwritten
        /// on each load.
        /// </summary>
        PagingResult<LrEntity> bookinglists = new PagingResult<LrEntity>();
        public BookingPage()
        {
            InitializeComponent();
            // The no-results label stays hidden until a search returns an empty list.
            status.IsVisible = false;

            // Every handler below casts BindingContext back to this view model.
            this.BindingContext = new BookingViewModel(Navigation, "Booking");
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var vm = this.BindingContext as BookingViewModel;
            // Clearing the search box and status text before reloading returns the page to the
            // unfiltered list.
            SearchText.Text = null;
            status.Text = null;
            vm.GetLrData();
            // Rebinds the list because a search may have set ItemsSource to a plain result list.
            LRList.ItemsSource = vm.LrHeadList;
        }

        private async void Searchbtn_Clicked(object sender, EventArgs e)
        {

            BookingViewModel vm = this.BindingContext as BookingViewModel;
            // Replaces the view model's collection with one that pages through all records, using
            // % as LrId.
            vm.LrHeadList = new InfiniteScrollCollection<LrEntity>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    // PageNo is the loaded count divided by PageSize with integer division: 0 rows
                    // gives page 0, 15 rows gives page 1, 20 rows gives page 2.
                    var values = new Dictionary<string, string>
                    {
                        ["LrId"] = "%",
                        ["ClientCode"] = App.Company.ClientCode,
                        ["PageNo"] =(vm.LrHeadList.Count / PageSize).ToString()
                    };

                    RestService restservice = new RestService();
                    var resp = await restservice.LrSerchBrowse(values);
                    bookinglists.LrLists = JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0].ToString());
                    // The loop keeps the TotalCount of the last row; an empty page leaves it 0,
                    // which sets MaxRecords to 0 and stops further loading.
                    int count = 0;
                    foreach (LrEntity l in bookinglists.LrLists)
                    {
                      count = l.TotalCount;
                    }
                    bookinglists.TotalCount = count;
                    MaxRecords = bookinglists.TotalCount;
                    IsBusy = false;
                    return bookinglists.LrLists;
                },

                // Determine whether there are more items that can be loaded.
                OnCanLoadMore = () =>
                {
                    // Paging continues only while no search text is set and fewer rows than
                    // MaxRecords are loaded; with 200 loaded and MaxRecords 200 it stops.
                    if(string.IsNullOrEmpty(vm.SearchText))
                    {
                        return vm.LrHeadList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };
           
            // Calls this page's text search, not the view model's method of the same name.
            GetLrData(SearchText.Text);
        }
        private async void GetLrData(string searchtext)
        {
            List<LrEntity> oLrList = new List<LrEntity>();
            var vm = this.BindingContext as BookingViewModel;
            // Null, empty or blank text makes the method do nothing, leaving the current list
            // shown.
            if (!string.IsNullOrWhiteSpace(searchtext))
            {
                var values = new Dictionary<string, string>
                {
                    ["LrId"] = searchtext,
                    ["ClientCode"] = App.Company.ClientCode,
                    ["PageNo"] = 0.ToString()
                };

                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var res= await restservice.LrSerchBrowse(values);

                // Only a positive Result is read; otherwise the loading indicator is hidden and
                // the list is left as it was.
                if (res.Result > 0)
                {
                    oLrList = JsonConvert.DeserializeObject<List<LrEntity>>(res.dataOutPacket[0]);
                    // Binds the plain result list directly, bypassing the view model's paging
                    // collection.
                    LRList.ItemsSource = oLrList;
                   
                    DependencyService.Get<IHud>().Dismiss();
                     // An empty result shows the status label; otherwise the view model's count
                     // text is updated and the label hidden.
                     if (oLrList.Count == 0)
                     {
                         status.IsVisible = true;
                     }
                     else
                     {
                        vm.BookingEntriescount = "Count :" + oLrList.Count.ToString();
                        status.IsVisible = false;
                     }
                   
                }
                else
                {
                    DependencyService.Get<IHud>().Dismiss();
                }
             
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = this.BindingContext as BookingViewModel;
           
            // Reloads the default list each time the page appears, including on return from
            // LrDetailPage.
            vm.GetLrData();
        }

        private void Cancelimg_Clicked(object sender, EventArgs e)
        {
            var vm = this.BindingContext as BookingViewModel;
            SearchText.Text = null;
            status.Text = null;
            // Unlike the other clear button, this does not rebind LRList.ItemsSource.
            vm.GetLrData();
        }

        private async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection below lets the same row be tapped again.
            LrEntryEntity olrEntryEntity = new LrEntryEntity();
            ((ListView)sender).SelectedItem = null;
            var _lrdata = e.Item as LrEntity;
            // The record's RowId names the header whose full graph is fetched; EntityId is sent as
            // null.
            var values = new Dictionary<string, string>
            {
                ["HeaderRowId"] = _lrdata.RowId.ToString(),
                ["EntityId"] = null,
                ["ClientCode"] = App.Company.ClientCode
            };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetLrEntityGraph(values);
            olrEntryEntity = JsonConvert.DeserializeObject<LrEntryEntity>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new LrDetailPage(olrEntryEntity));
        }

        private void BtnNewLrEntry_Clicked(object sender, EventArgs e)
        {
            // A null entity opens the detail page for a new entry.
            Navigation.PushAsync(new LrDetailPage(null));
        }

        private async void GC_Tapped(object sender, EventArgs e)
        {
            LrEntryEntity olrEntryEntity = new LrEntryEntity();
            var eargs = e as TappedEventArgs;
            // The record comes from the gesture's command parameter rather than from the list
            // selection.
            var _lrdata = eargs.Parameter as LrEntity;

            var values = new Dictionary<string, string>
            {
                ["HeaderRowId"] = _lrdata.RowId.ToString(),
                ["EntityId"] = null,
                ["ClientCode"] = App.Company.ClientCode
            };

            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetLrEntityGraph(values);

            olrEntryEntity = JsonConvert.DeserializeObject<LrEntryEntity>(res.dataOutPacket[0]);
            // Unlike the row tap, this path also stores the loaded graph in App.LrEntryEntity.
            App.LrEntryEntity = olrEntryEntity;
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new LrDetailPage(olrEntryEntity));
        }
    }
}
