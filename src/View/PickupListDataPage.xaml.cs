/*
 * Shows a list of LR records for pickup, loaded through a PickupListDataViewModel that the page
 * creates as its binding context and refreshes every time the page appears. The search and cancel
 * handlers either query the REST service for one LR id or reload the full list through the view
 * model. Tapping a row fetches that row's full indent entry and opens it in PickupPage. A loading
 * HUD is shown around each REST call and dismissed on every exit path of the handler.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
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
    public partial class PickupListDataPage : ContentPage
    {
        public PickupListDataPage()
        {
            InitializeComponent();
            // The no-results label starts hidden, and only a search that returns an empty list
            // makes it visible.
            status.IsVisible = false;
            BindingContext = new PickupListDataViewModel(Navigation);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The cast assumes BindingContext is still the view model set in the constructor, and
            // reloading here also refreshes the list when the user navigates back to this page.
            var vm = this.BindingContext as PickupListDataViewModel;
            vm.GetPickupListData();
        }

        private async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            IndentEntryEntity olrEntryEntity = new IndentEntryEntity();

            // Clearing the selection lets the same row be tapped again and raise ItemTapped once
            // more.
            LRList.SelectedItem = null;
            LrEntity _lrdata = (e.Item as LrEntity);
            Dictionary<string, string> values = new Dictionary<string, string>
                                                   {
                                                       {"HeaderRowId",_lrdata.RowId.ToString()},

                                                       {"EntityId",null},
                                                       {"ClientCode",App.Company.ClientCode}
                                                   };


            DependencyService.Get<IHud>().Show("Loading...");

            RestService restservice = new RestService();
            var res = await restservice.GetLrEntityGraph(values);
            // A null response or a Result of zero or less stops without navigating, and the HUD is
            // dismissed first so it does not stay on screen.
            if (res == null || res.Result <= 0)
            {
                DependencyService.Get<IHud>().Dismiss();
                return;
            }
            // Only the first element of dataOutPacket is read, deserialized into the entry handed
            // to PickupPage.
            olrEntryEntity = JsonConvert.DeserializeObject<IndentEntryEntity>(res.dataOutPacket[0]);
            DependencyService.Get<IHud>().Dismiss();
            await Navigation.PushAsync(new PickupPage(olrEntryEntity));
        }

        async private void Search_Clicked(object sender, EventArgs e)
        {
            List<LrEntity> oLrList = new List<LrEntity>();
            var vm = this.BindingContext as PickupListDataViewModel;
            // Blank or whitespace-only text skips the search and reloads the full list instead.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                Dictionary<string, string> values = new Dictionary<string, string>
                    {
                        {"LrId",SearchText.Text},{"LoginUserId",App.Login.Username},{"ClientCode",App.Company.ClientCode}
                    };
                DependencyService.Get<IHud>().Show("Loading...");

                RestService restservice = new RestService();
                var res = await restservice.LrSerchBrowse(values);
                // The null-conditional makes a null response compare false, so it goes to the else
                // branch, which only dismisses the HUD and leaves the current list unchanged.
                if (res?.Result > 0)
                {
                    oLrList = JsonConvert.DeserializeObject<List<LrEntity>>(res.dataOutPacket[0]);

                    LRList.ItemsSource = oLrList;
                    DependencyService.Get<IHud>().Dismiss();
                    // An empty result still replaces the list, so the user sees an empty list
                    // together with the status label.
                    if (oLrList.Count == 0)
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
                vm.GetPickupListData();
                status.IsVisible = false;
            }
        }

        void Cancel_Clicked(System.Object sender, System.EventArgs e)
        {
            var vm = this.BindingContext as PickupListDataViewModel;
            SearchText.Text = null;
                status.Text = null;


            vm.GetPickupListData();
        }
        private void BtnNewLrEntry_Clicked(object sender, EventArgs e)
        {
            // PickupPage receives null here, unlike the row-tap path, which passes a loaded entry.
            Navigation.PushAsync(new PickupPage(null));
        }
    }
}
