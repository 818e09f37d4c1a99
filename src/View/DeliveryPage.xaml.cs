/*
 * Lists delivery records through a view model bound to the page, lets the user search them by id
 * (typed, or filled in from a barcode scan) and opens a detail page for a tapped record. The view
 * model is created once with the page's navigation, and its list is reloaded each time the page
 * appears or the search is cancelled. A search posts a set of form values to the rest service,
 * deserializes the first output packet into records, filters them on the typed text and replaces
 * the view model's list.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Xamarin.Essentials;
using Essentials = Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;
using Booking_Delivery_App.Interfaces;

namespace Booking_Delivery_App.View
{
   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        public DeliveryPage()
        {
            InitializeComponent();
            // Every handler gets the view model back by casting BindingContext, so any other
            // BindingContext would leave them with null.
            BindingContext = new DeliveryPageViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
           DeliveryPageViewModel vm = BindingContext as DeliveryPageViewModel;
            // Runs again whenever the page comes back into view, including after returning from
            // the detail page or the scanner page.
            vm.GetDeliveryLrList();
        }
        async void LRList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the search text and the selection before navigating means the row is not
            // left highlighted and the same row can be tapped again.
            SearchText.Text = "";
            LRList.SelectedItem = null;
            DeliveryLrData _lrdata = e.Item as DeliveryLrData;
            await Navigation.PushAsync(new DeliveryDetailPage(_lrdata));

        }     

        private void cancel_Clicked(object sender, EventArgs e)
        {
            DeliveryPageViewModel vm = BindingContext as DeliveryPageViewModel;
            SearchText.Text = null;
            status.Text = null;

            vm.GetDeliveryLrList();
        }

        private async void GC_Tapped(object sender, EventArgs e)
        {
            var tappedArgs = e as Xamarin.Forms.TappedEventArgs;
            var lrData = tappedArgs.Parameter as DeliveryLrData;
            await Navigation.PushAsync(new DeliveryDetailPage(lrData));
        }

        private async void LRSearch_Clicked(object sender, EventArgs e)
        {
            DeliveryPageViewModel vm = this.BindingContext as DeliveryPageViewModel;
            PagingResult<DeliveryLrData> lrlists = new PagingResult<DeliveryLrData>();
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                var oLrList = new List<DeliveryLrData>();


                Dictionary<string, string> myValues;
                // A login whose password field equals "DriverLogin" sends the driver variant: Type
                // "DriverLogin", no branch and the user's mobile number as contact. Any other
                // login sends the selected branch id with empty Type and Contactno. Both request
                // page 0.
                if (App.Login.Password != "DriverLogin")
                {
                    myValues = new Dictionary<string, string>
                {
                    {"LrId", SearchText.Text},
                    {"Type",""},
                {"Apk_Version", VersionTracking.CurrentVersion},
                    {"SelectedBranch",App.SelectedBranch.Id.ToString()},
                    {"LoginId",App.Login.Id.ToString()},
                    {"Contactno","" },
                    {"pageno","0"},
                    {"ClientCode",App.Company.ClientCode}
                };

                }
                else
                {
                    myValues = new Dictionary<string, string>
                {
                    {"LrId", SearchText.Text},
                    {"Type","DriverLogin"},
                    {"Apk_Version", VersionTracking.CurrentVersion},
                    {"SelectedBranch","" },
                    {"LoginId",App.Login.Id.ToString()},
                    {"Contactno",App.Login.MobileNo },
                    {"pageno","0"},
                    {"ClientCode",App.Company.ClientCode}
                };
                }
                // The loading indicator is dismissed in both branches of the Result check below.
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                var res = await restservice.GetDeliveryLrData(myValues);

                if (res.Result > 0)
                {


                    // The first element of dataOutPacket is expected to hold a JSON array of
                    // delivery records.
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<DeliveryLrData>>(res.dataOutPacket[0].ToString());




                    // Contains already covers the prefix and suffix cases, so this is a substring
                    // match: "123" matches "LR12345". The query is deferred and is re-run on each
                    // Any, foreach, AddRange and Count.
                    var searchdata = (from oh in lrlists.LrLists
                                      where oh.LrId.Contains(SearchText.Text) || oh.LrId.StartsWith(SearchText.Text) || oh.LrId.EndsWith(SearchText.Text)
                                      select oh);
                    int count = 0;
                    if (searchdata.Any())
                    {
                        foreach (DeliveryLrData l in searchdata)
                        {
                            // After the loop, count holds the TotalCount of the last record.
                            count = l.TotalCount;
                        }
                        vm.LrHeadList.Clear();
                        vm.LrHeadList.AddRange(searchdata);
                        // With matches, the label shows how many matched. With no matches, the
                        // unfiltered list is shown and the label shows the last record's
                        // TotalCount. For example, 2 matches out of 40 shows "Count :2".
                        vm.DeliveryEntriescount = "Count :" + searchdata.Count().ToString();
                    }
                    else
                    {
                        foreach (DeliveryLrData l in lrlists.LrLists)
                        {
                            count = l.TotalCount;
                        }
                        vm.LrHeadList.Clear();
                        vm.LrHeadList.AddRange(lrlists.LrLists);
                        vm.DeliveryEntriescount = "Count :" + count.ToString();
                    }
                    lrlists.TotalCount = count;
                    if (lrlists.TotalCount < 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
                    }
                    DependencyService.Get<IHud>().Dismiss();
                    // The status label is shown only when the list ended up empty.
                    if (vm.LrHeadList.Count == 0)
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
                // A blank search restores the full list and hides the status label.
                vm.GetDeliveryLrList();
                status.IsVisible = false;
            }
        }

        private async void LRScan_Clicked(object sender, EventArgs e)
        {
            var scan = new ZXingScannerPage();

            await Navigation.PushAsync(scan);
            // The handler stops scanning first. Popping the scanner page and writing the text are
            // then queued on the main thread because they touch the UI.
            scan.OnScanResult += (result) =>
            {
            scan.IsScanning = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
                SearchText.Text = result.Text;
            });
            };

        }
       
    }
}
