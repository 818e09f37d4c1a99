/*
 * Looks up the tracking events for an Lr_id and lists them; the id can be typed, passed in from a
 * ReportData or read by the barcode scanner. On search, customers go through GetUserData first,
 * which asks the server whether this user may track the id and calls TrackingData only when
 * allowed. Other users, or a missing login, go straight to TrackingData. Each request shows a
 * loading HUD and shows an alert when the server's Result is not positive.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackingPage : ContentPage
    {
        public TrackingPage(ReportData reportData)
        {
            InitializeComponent();
            // A null ReportData is allowed and leaves the search box empty.
            if(reportData != null)
            {
                SearchText.Text = reportData.Lr_id;
            }
        }
        private void MyButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                // With no login, the null-conditional gives null, so the search skips the customer
                // check.
                if (App.Login?.UserType == "CUSTOMER")
                {
                    GetUserData(SearchText.Text);
                }
                else
                {
                    TrackingData(SearchText.Text);
                }
            }
        }
        private async void GetUserData(string lrid)
        {
            var values = new Dictionary<string, string>
            {
                { "Userid" ,App.Login.Id.ToString()},
                { "Lr_id",lrid },
                {"ClientCode",App.Company.ClientCode}
            };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservices = new RestService();
            apiDataOutWrap response = await restservices.GetUserData(values);
            // A positive Result means success, and the first dataOutPacket entry holds the JSON
            // for one Tracking.
            if (response.Result > 0)
            {
                Tracking tracking = JsonConvert.DeserializeObject<Tracking>(response.dataOutPacket[0]);
                // IsTrack decides whether this customer may see the events for the id.
                if (tracking.IsTrack)
                {
                    TrackingData(lrid);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "No record found!", "Ok");
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
            }
            DependencyService.Get<IHud>().Dismiss();
        }
        public async void TrackingData(string lrid)
        {
            List<Tracking> trackingEvents = new List<Tracking>();
            // This checks the search box rather than lrid, so an empty box stops the request even
            // when an id is passed in.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                var values = new Dictionary<string, string>
            {
                { "LrId" ,lrid},
                {"ClientCode",App.Company.ClientCode}
            };
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservices = new RestService();
                apiDataOutWrap response = await restservices.TrackLr(values);
                if (response.Result > 0)
                {
                    DependencyService.Get<IHud>().Dismiss();
                    // Here the packet entry is a JSON array of events, bound directly as the
                    // list's rows.
                    trackingEvents = JsonConvert.DeserializeObject<List<Tracking>>(response.dataOutPacket[0]);
                    TrackListView.ItemsSource = trackingEvents;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "No record found!", "Ok");
                    DependencyService.Get<IHud>().Dismiss();
                }
            }
        }
        private void MyButton_Clicked_1(object sender, EventArgs e)
        {
            SearchText.Text = null;
            TrackListView.ItemsSource = null;
        }
        private async void LRScan_Clicked(object sender, EventArgs e)
        {
            ZXingScannerPage scan = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            await Navigation.PushAsync(scan);
            // The scan does not start a search; it closes the scanner on the main thread and only
            // fills the search box.
            scan.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    SearchText.Text = result.Text;
                });
        }
    }
}
