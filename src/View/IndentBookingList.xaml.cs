/*
 * Shows a list of indent booking records and lets the user search it by typed id, clear the
 * search, open a record or start a new one. The constructor sets a view model built on this page's
 * navigation, and clearing, cancelling and appearing reload the default list through that view
 * model. Searching and opening a record each send a dictionary of form values, including the
 * company client code, to the REST service, with a loading overlay shown around the call. The
 * first returned packet is then deserialized as JSON, and an opened record is passed to
 * PickupPage.
 */
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndentBookingList : ContentPage
    {
        public IndentBookingList()
        {
            InitializeComponent();
            // The empty-result label starts hidden and is shown only when a search returns zero
            // rows.
            status.IsVisible = false;
            BindingContext = new IndentBookingViewModel(Navigation);
        }

        /// <summary>
        /// Clears the search box and rebinds the list to the view model's default data, doing the
        /// same steps as Cancelimg_Clicked.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as IndentBookingViewModel;
            SearchText.Text = null;
            status.Text = null;
            vm.GetLrData();
            // ItemsSource is reassigned because a search binds the list directly to its own result
            // list, which would otherwise stay on screen.
            LRList.ItemsSource = vm.LrHeadList;
        }

        private async void Searchbtn_Clicked(object sender, EventArgs e)
        {
            List<LrEntity> oLrList = new List<LrEntity>();
            IndentBookingViewModel vm = this.BindingContext as IndentBookingViewModel;

            // Empty or whitespace-only text skips the request and restores the default list in the
            // else branch.
            if (!string.IsNullOrWhiteSpace(this.SearchText.Text))
            {

                Dictionary<string, string> values = new Dictionary<string, string>
                {
               { "IndentData", "1" },
               { "LrId", SearchText.Text }
               ,{"PageNo","0" }
                 , {"ClientCode" , App.Company.ClientCode }
                };

                DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                Services.RestService restservice = new Services.RestService();

                apiDataOutWrap res = await restservice.LrSerchBrowse(values);

                // A null response or a Result of zero or less counts as failure: the overlay is
                // dismissed and the list keeps what it showed before.
                if (res?.Result > 0)
                {
                  

                    // Only the first packet is read; it holds a JSON array of LrEntity rows.
                    oLrList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LrEntity>>(res.dataOutPacket[0]);
                    LRList.ItemsSource = oLrList;
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    // With zero rows only the label is shown and the count text is left as it was;
                    // with, say, 3 rows the count becomes "Count :3".
                    if (oLrList.Count == 0)
                    {
                        status.IsVisible = true;
                    }
                    else
                    {
                        
                        vm.IndentBookingEntriescount = "Count :" + oLrList.Count.ToString();
                        status.IsVisible = false;
                    }
                    
                }
                else
                {
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                }
            }
            else
            {
                vm.GetLrData();
                LRList.ItemsSource = vm.LrHeadList;
                status.IsVisible = false;
            }
        }
        /// <summary>
        /// Reloads the default data each time the page appears, including on return from
        /// PickupPage.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = BindingContext as IndentBookingViewModel;
            vm.GetLrData();
        }

        private void Cancelimg_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as IndentBookingViewModel;
            SearchText.Text = null;
            status.Text = null;
            vm.GetLrData();
            LRList.ItemsSource = vm.LrHeadList;
        }

        private async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            IndentEntryEntity olrEntryEntity = new IndentEntryEntity();
            // Clearing the selection keeps the tapped row from staying highlighted.
            LRList.SelectedItem = null;
            LrEntity _lrdata = e.Item as LrEntity;

            // The record is looked up by the tapped row's RowId, with EntityId sent as null.
            Dictionary<string, string> values = new Dictionary<string, string>
                {
               { "IndentData", "1" },
               { "HeaderRowId", _lrdata.RowId.ToString() }
               , {"EntityId" , null  }
               , {"ClientCode" , App.Company.ClientCode }
                };

            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
            Services.RestService restservice = new Services.RestService();

            apiDataOutWrap res = await restservice.GetLrEntityGraph(values);
            // On a failed load the overlay is dismissed and no page is pushed.
            if (res == null || res.Result <= 0)
            {
                DependencyService.Get<Interfaces.IHud>().Dismiss();
                return;
            }
            // The first packet is deserialized as a single IndentEntryEntity, the object
            // PickupPage receives.
            olrEntryEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<IndentEntryEntity>(res.dataOutPacket[0]);

            DependencyService.Get<Interfaces.IHud>().Dismiss();

            await Navigation.PushAsync(new PickupPage(olrEntryEntity));
        }
        private void BtnNewLrEntry_Clicked(object sender, EventArgs e)
        {
            // Opens PickupPage with null, unlike the tap handlers, which pass a loaded entry.
            Navigation.PushAsync(new PickupPage(null));
        }

        /// <summary>
        /// Does the same load-and-navigate steps as LRList_ItemTapped, but takes the row from the
        /// tap gesture's parameter instead of the list's tapped item.
        /// </summary>
        private async void GC_Tapped(object sender, EventArgs e)
        {
            IndentEntryEntity olrEntryEntity = new IndentEntryEntity();
            TappedEventArgs eargs = e as TappedEventArgs;
            LrEntity _lrdata = eargs.Parameter as LrEntity;
            Dictionary<string, string> values = new Dictionary<string, string>
                {
               { "IndentData", "1" },
               { "HeaderRowId", _lrdata.RowId.ToString()}
               , {"EntityId" , null  }
                 , {"ClientCode" , App.Company.ClientCode }
                };

            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
            Services.RestService restservice = new Services.RestService();

            apiDataOutWrap res = await restservice.GetLrEntityGraph(values);
            if (res == null || res.Result <= 0)
            {
                DependencyService.Get<Interfaces.IHud>().Dismiss();
                return;
            }
            olrEntryEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<IndentEntryEntity>(res.dataOutPacket[0]);
            DependencyService.Get<Interfaces.IHud>().Dismiss();

            await Navigation.PushAsync(new PickupPage(olrEntryEntity));
        }
    }
}
