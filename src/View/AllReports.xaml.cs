/*
 * Shows the reports menu page and adjusts it from server-side settings. When the page is built, a
 * loading indicator appears and the company's page configuration is requested through RestService.
 * On success, the first returned packet is read as a JSON list of control settings, and these can
 * hide or show the pending-delivery tile. Each tap handler opens a report page, and the delivery
 * and pending-delivery tiles both open DeliveryReport with a different ReportData.Type.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllReports : ContentPage
    {
        public AllReports()
        {
           
            InitializeComponent();
            // Called without awaiting, so the page appears right away while the configuration
            // loads.
            GetBookingPageConfig();

        }

        private async void GetBookingPageConfig()
        {


            var values = new Dictionary<string, string>
                {
{ "Type", "GetConfig" },
{"ClientCode",App.Company.ClientCode }

                };

            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();

            apiDataOutWrap res = await restservice.GetBookingPageConfig(values);
            // A positive Result counts as success; anything else shows an alert and then removes
            // the loading indicator.
            if (res.Result > 0)
            {
                List<PageConfig> oPageConfigList = JsonConvert.DeserializeObject<List<PageConfig>>(res.dataOutPacket[0]);

                if (oPageConfigList != null)
                {
                    foreach (PageConfig objpageconfig in oPageConfigList)
                    {
                        // Only the "DeliveryPendingReport" entry is acted on; any other control
                        // name falls through and is ignored.
                        switch (objpageconfig.Control_Name)
                        {
                            case "DeliveryPendingReport": Deliverypendingreport.IsVisible = objpageconfig.Visible; break;

                        }
                    }
                }
                DependencyService.Get<IHud>().Dismiss();
            }
            else
            {
                await DisplayAlert("Error!", "Fail to load response, contact admin!!", "Okay");
                DependencyService.Get<IHud>().Dismiss();
            }

        }
        private async void bookingreport_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BookingReport());
        }

        private async void deliveryreport_Tapped(object sender, EventArgs e)
        {
            ReportData report = new ReportData();
            report.Type = "DeliveryReport";
            // DeliveryReport is shared with the pending report, and Type tells it which one to
            // show.
            await Navigation.PushAsync(new DeliveryReport(report));
        }

        private async void outstandingreport_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OutstandingReport());
        }
        private async void deliverypendingreport_Tapped(object sender, EventArgs e)
        {
            ReportData report = new ReportData();
            report.Type = "DeliveryPendingReport";
            await Navigation.PushAsync(new DeliveryReport(report));
        }
    }
}
