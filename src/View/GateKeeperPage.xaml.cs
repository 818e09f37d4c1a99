/*
 * Records a vehicle as parked at the selected branch when the park button is tapped. The handler
 * packs the vehicle number, a fixed parked status, branch, user and client code into one JSON
 * string and sends it through RestService. On a positive result it shows the saved vehicle number
 * and returns to the previous page.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GateKeeperPage : ContentPage
    {
        
        public GateKeeperPage()
        {
            InitializeComponent();
            
        }
        async void btnPark_Clicked(object sender, EventArgs e)
        {
            GateKeeperEntity entries = new GateKeeperEntity();

            // App.SelectedBranch, App.Login and App.Company must already be set, or building this
            // dictionary throws.
            Dictionary<string, string> values = new Dictionary<string, string>()
            {

                {"VehicleNo",txtVehicleNo.Text},
                {"Status_Code" , "268435499"}, {"Status_Text", "PARKED"}, 
                {"BranchId",App.SelectedBranch.Id.ToString()},
                {"LoginUserId",App.Login.Username},{"ClientCode", App.Company.ClientCode} };
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new System.Collections.Generic.List<string>();
            // The whole record travels as the single entry of the packet list.
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));
            RestService restservice = new RestService();
            apiDataOutWrap resp = await restservice.SaveGateKeeperdata(oInput);
            // Only a result above zero counts as saved.
            if (resp.Result > 0)
            {
                DependencyService.Get<Interfaces.IHud>().Dismiss();
                // Expects the first output packet to hold the saved entity as JSON.
                GateKeeperEntity data = JsonConvert.DeserializeObject<GateKeeperEntity>(resp.dataOutPacket[0]);
                await Application.Current.MainPage.DisplayAlert("Message", "Vehicle No-" + data.VehicleNo  +" Parked Sucessfully!", "Ok");
                // Runs only after the alert is closed, because the alert is awaited first.
                await Navigation.PopAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Update", "Ok");
                DependencyService.Get<Interfaces.IHud>().Dismiss();
            }
        }
    }
}
