/*
 * Loads per-status counts from a REST service and shows them as a pie chart and a list on this
 * page. The constructor starts an unfiltered load, Filter_Clicked reloads for the picked date
 * range, and cancel_Clicked resets both date pickers and repeats the unfiltered load. Each
 * successful load deserializes a list of ChartData, hands it to the ChartViewModel's
 * Dashboarddata, sizes the Datalist view from the row count and rebuilds the chart with fresh
 * random slice colours.
 */
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Microcharts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartPage : ContentPage
    {
        /// <summary>
        /// Backing field for HeightList, which recomputes it from oListdata's count on each read.
        /// </summary>
        private double _listHeight;
        /// <summary>
        /// Holds the last unfiltered result only, because Filter_Clicked keeps its rows in a local
        /// list.
        /// </summary>
        private List<ChartData> oListdata = new List<ChartData>();
        /// <summary>
        /// Shared by both loaders, so every reload gives the slices new colours.
        /// </summary>
        Random random = new Random();

        public ChartPage()
        {
            InitializeComponent();
            this.GetChartReport();
            // The view model receives this page's Navigation, and both loaders later read it back
            // through BindingContext.
            this.BindingContext = new ChartViewModel(Navigation);
        }

        public async void GetChartReport()
        {
            List<ChartEntry> entries = new List<ChartEntry>();

            // Null dates ask for the report without a date range, unlike Filter_Clicked, which
            // sends the picked dates.
            var values = new Dictionary<string, string>
                {

                    {"@FromDate", null},
                    {"@ToDate", null},
                    {"@LoginUserId",  App.Login.Username},
                    { "ClientCode",  App.Company.ClientCode },

                };


            // All parameters travel as a single JSON string, the only element of dataInPacket.
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

            RestService restservice = new RestService();
            apiDataOutWrap data = await restservice.GetChartdata(oInput);
            // A Result above zero means the first dataOutPacket entry holds a JSON array of
            // ChartData; otherwise oListdata keeps its earlier rows and the chart is rebuilt from
            // them.
            if (data.Result > 0)
            {
                oListdata = JsonConvert.DeserializeObject<List<ChartData>>(data.dataOutPacket[0]);
                ChartViewModel vm = this.BindingContext as ChartViewModel;
                vm.Dashboarddata = oListdata;
                if (oListdata.Count > 0)
                {
                    // Rows get 50 units each, so 4 rows make the list 200 high.
                    Datalist.HeightRequest = oListdata.Count * 50;
                    Datalist.ItemsSource = oListdata;
                    Datalist.IsVisible = true;
                }
                else
                {
                    Datalist.IsVisible = false;
                }

            }
            foreach (var chartData in oListdata)
            {
                // Next(0x1000000) yields 0 to 0xFFFFFF, and X6 pads to six hex digits, so 255
                // becomes "#0000FF".
                string color = string.Format("#{0:X6}", random.Next(0x1000000));
                // The slice size comes from TotalCount through a string round trip, while the
                // printed value is RecordCount.
                entries.Add(new ChartEntry(float.Parse(chartData.TotalCount.ToString()))
                {
                    Label = chartData.Status.ToUpper(), Color = SkiaSharp.SKColor.Parse(color), ValueLabel = chartData.RecordCount.ToString(), TextColor = SkiaSharp.SKColor.Parse("#000000"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse(color)
                });
                Chart.Chart = new PieChart { Entries = entries, Margin=10f, LabelTextSize = 25 };

            }
        }
        async void Filter_Clicked(object sender, System.EventArgs e)
        {

            // Both dates are sent as text in yyyy/MM/dd form, such as 2020/01/31.
            var fromdate = txtFromDate.Date.ToString("yyyy/MM/dd");
            var todate = txtToDate.Date.ToString("yyyy/MM/dd");
            List<ChartEntry> filterchartdata = new List<ChartEntry>();
            List<ChartData> Listdata = new List<ChartData>();
            var values = new Dictionary<string, string>
                {

                    {"@FromDate", fromdate },
                    {"@ToDate", todate},
                    {"@LoginUserId",  App.Login.Username},
                    { "ClientCode",  App.Company.ClientCode },

                };


            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));

            RestService restservice = new RestService();
            apiDataOutWrap data = await restservice.GetChartdata(oInput);
            // If the call fails, Listdata stays empty and the chart is replaced by an empty pie.
            if (data.Result > 0)
            {
                Listdata = JsonConvert.DeserializeObject<List<ChartData>>(data.dataOutPacket[0]);
                ChartViewModel vm = this.BindingContext as ChartViewModel;
                vm.Dashboarddata = Listdata;
                Datalist.ItemsSource = Listdata;
                Datalist.HeightRequest = Listdata.Count * 50;
                Datalist.IsVisible = true;
            }
            foreach (var chartData in Listdata)
            {
                string color = string.Format("#{0:X6}", random.Next(0x1000000));
                filterchartdata.Add(new ChartEntry(float.Parse(chartData.TotalCount.ToString()))
                {
                    Label = chartData.Status.ToUpper(),
                    Color = SkiaSharp.SKColor.Parse(color),
                    ValueLabel = chartData.RecordCount.ToString(),
                    TextColor = SkiaSharp.SKColor.Parse("#000000"),
                    ValueLabelColor = SkiaSharp.SKColor.Parse(color)
                });



            }

            Chart.Chart = new PieChart { Entries = filterchartdata, Margin =10f, LabelTextSize = 25 };
        }


        public double HeightList
        {
            get
            {
                if (this.oListdata == null)
                    return 1;

                // The read allows 80 per row, so 3 rows give 240, and an unset list gives 1.
                this._listHeight = oListdata.Count * 80;

                return this._listHeight;

            }
            set
            {
                this._listHeight = value;
                // The stored height is 30 per row, whatever value was assigned.
                this._listHeight = oListdata.Count * 30;

                this.OnPropertyChanged("HeightList");
            }
        }

        private void cancel_Clicked(object sender, EventArgs e)
        {
         
                var vm = this.BindingContext as ChartViewModel;
            // The pickers are reset to the view model's minimum date and today, but the reload
            // sends null dates rather than these values.
            txtFromDate.Date = vm.FromMiminumDate;
            txtToDate.Date = DateTime.Today;
            this.GetChartReport();

        }
    }
}
