/*
 * Code-behind for a page that lists booking entries, searches them by id and opens one for editing
 * or starts a new one. The constructor binds a BookingViewModel and loads the branch list into
 * App.BranchList, while the list handlers switch LRList.ItemsSource between the view model's
 * LrHeadList and local search results. Each server call goes through a new RestService, sending
 * ClientCode from App.Company, and is wrapped in a loading HUD that is dismissed on both the
 * success and failure paths. Tapping a row fetches its full entity and pushes QuickBookingPage
 * with it.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickBookingListPage : ContentPage
    {
        public QuickBookingListPage()
        {
            InitializeComponent();
            // The status label stays hidden until a search returns zero rows.
            status.IsVisible = false;
           
            // "InitialBooking" is the same Type value that the search request sends.
            BindingContext = new BookingViewModel(Navigation, "InitialBooking");

            LoadBranches();
        }
        private async void LoadBranches()
        {
            var vm = BindingContext as LrDetailViewModel;

            Dictionary<string, string> values = new Dictionary<string, string>
           {
                { "ClientCode", App.Company.ClientCode}
           };
            DependencyService.Get<IHud>().Show("Loading...");

            var restservice = new RestService();
            // Only a positive Result is treated as success; otherwise App.BranchList keeps its
            // previous value.
            apiDataOutWrap resp = await restservice.GetBranchListData(values);
            if (resp.Result > 0)
            {
                List<Booking_Delivery_App.Model.ObjectReference> Branchlist = JsonConvert.DeserializeObject<List<Booking_Delivery_App.Model.ObjectReference>>(resp.dataOutPacket[0]);
                // Replaces the app-wide branch collection wholesale rather than merging into it.
                App.BranchList = new System.Collections.ObjectModel.ObservableCollection<Booking_Delivery_App.Model.ObjectReference>(Branchlist);
            }
            // Dismissed outside the if, so the HUD closes whether or not branches were loaded.
            DependencyService.Get<IHud>().Dismiss();
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            BookingViewModel vm = (BookingViewModel)BindingContext;
            SearchText.Text = null;
            status.Text = null;
            vm.GetLrData();
            // Rebinds to the view model's list, because a search may have pointed ItemsSource at a
            // separate local list.
            LRList.ItemsSource = vm.LrHeadList;
        }

        private async void Searchbtn_Clicked(object sender, EventArgs e)
        {
            List<LrEntity> oLrList = new List<LrEntity>();
            BookingViewModel vm = (BookingViewModel)BindingContext;
            // Whitespace-only text is treated like an empty search and reloads the full list
            // instead.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                Dictionary<string, string> values = new Dictionary<string, string>
              {
                { "Type", "InitialBooking"},
                {"LrId",SearchText.Text },
                {  "ClientCode", App.Company.ClientCode},
                { "PageNo", "0" }
             };
                DependencyService.Get<IHud>().Show("Loading...");
                var restservice = new RestService();
                apiDataOutWrap res = await restservice.LrSerchBrowse(values);
                // The null-conditional makes a null response compare as false and take the else
                // branch, which still dismisses the HUD.
                if (res?.Result > 0)
                {
                    oLrList = JsonConvert.DeserializeObject<List<LrEntity>>(res.dataOutPacket[0]);
                    LRList.ItemsSource = oLrList;
                    DependencyService.Get<IHud>().Dismiss();
                    if (oLrList.Count == 0)
                    {
                        status.IsVisible = true;
                    }
                    else
                    {
                        // For example, three matches set the count text to "Count :3"; the count
                        // is updated only when matches exist.
                        vm.BookingEntriescount = "Count :" + oLrList.Count.ToString();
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
                
                vm.GetLrData();
                LRList.ItemsSource = vm.LrHeadList;
                // Clears any earlier "no results" state once the full list is back.
                status.IsVisible = false;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BookingViewModel vm = (BookingViewModel)BindingContext;
            // Runs every time the page becomes visible, including on return from QuickBookingPage,
            // so the view model's data is reloaded.
            vm.GetLrData();
        }

        private void Cancelimg_Clicked(object sender, EventArgs e)
        {
            BookingViewModel vm = (BookingViewModel)BindingContext;
            SearchText.Text = null;
            status.Text = null;
            vm.GetLrData();
            LRList.ItemsSource = vm.LrHeadList;
        }

        private async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            LrEntryEntity olrEntryEntity = new LrEntryEntity();
            // Clearing the selection removes the row highlight after the tap.
            LRList.SelectedItem = null;
            LrEntity _lrdata = (LrEntity)e.Item;
            Dictionary<string, string> values = new Dictionary<string, string>
              {
                { "HeaderRowId", _lrdata.RowId.ToString()},
                {"EntityId",null },
                {  "ClientCode", App.Company.ClientCode},
              
                 };
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            apiDataOutWrap res = await restservice.GetLrEntityGraph(values);
            // On a null or non-positive response the HUD is closed and the page stays put without
            // navigating.
            if (res == null || res.Result <= 0)
            {
                DependencyService.Get<IHud>().Dismiss();
                return;
            }
            olrEntryEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<LrEntryEntity>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();

            // Passes the fully fetched entity, not the tapped list row, to the booking page.
            await Navigation.PushAsync(new QuickBookingPage(olrEntryEntity));
        }

        private void BtnNewLrEntry_Clicked(object sender, EventArgs e)
        {
            // GetSeedData is async void, so the push below runs while the seed request is still
            // pending.
            GetSeedData();
            // Passes null where the tap handler passes a loaded entity.
            Navigation.PushAsync(new QuickBookingPage(null));
        }
        async void GetSeedData()
        {
            // Unlike the other calls, this request is wrapped in an apiDataInWrap with the Seed
            // component and the session info.
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.context = 0;
            oInput.component = (int)Component.Seed;
            oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            oInput.dataInPacket = new List<string>();
            Dictionary<string, string> values = new Dictionary<string, string>
              {
                { "LrId", null},
                {  "ClientCode", App.Company.ClientCode},
             };
            // The parameters travel as one JSON string in dataInPacket, with LrId sent as null.
            oInput.dataInPacket.Add(Newtonsoft.Json.JsonConvert.SerializeObject(values));

            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            apiDataOutWrap resp = await restservice.GetSeedData(oInput);
           
            DependencyService.Get<IHud>().Dismiss();

        }
    }
}
