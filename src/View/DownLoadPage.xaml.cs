/*
 * Checks that an LR number was typed, then gives the device a URL to open: PODAPIUrl plus
 * /API/PODImage, with the number and the client name escaped as query values. A null client name
 * becomes an empty value. The app itself fetches nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    // the customer's documents: the POD of a delivered LR, opened from the POD server
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownLoadPage : ContentPage
    {
        public DownLoadPage()
        {
            InitializeComponent();
        }

        private async void BtnDownload_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtLrNo.Text))
            {
                await DisplayAlert("Alert!", "Please enter LR No", "Okay");
                return;
            }
            Device.OpenUri(new Uri(App.Company.PODAPIUrl + "/API/PODImage?Lrid=" + Uri.EscapeDataString(txtLrNo.Text) + "&ClientName=" + Uri.EscapeDataString(App.Company.ClientName ?? "")));
        }
    }
}
