/*
 * Shows a booking report list and lets the user search by one Lr_id, filter by a date range with
 * paging, open a report URL and open tracking for a tapped row. Each query sends a ReportData
 * request through RestService.GetReportData, deserializes the JSON in the first dataOutPacket into
 * ReportData rows and writes them into viewModel.BookingReportDataList, which the ListView is
 * bound to. The filter path swaps that list for an InfiniteScrollCollection whose callbacks share
 * MaxRecords and the pendinglists field across page loads. A loading HUD is shown before each
 * request and dismissed on the response paths that close it.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Microcharts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingReport : ContentPage
    {
        /// <summary>
        /// Set as the BindingContext in the constructor; every handler reads its dates and replaces
        /// the contents of its list and count text.
        /// </summary>
        public ReportViewModel viewModel;
        /// <summary>
        /// Starts at 200, then each load-more overwrites it with the server total, so OnCanLoadMore
        /// stops once the loaded row count reaches that total.
        /// </summary>
        private int MaxRecords;
        /// <summary>
        /// Used with integer division to turn the loaded row count into the next page number.
        /// </summary>
        private const int PageSize = 10;
        public InfiniteScrollCollection<ReportData> pendingDataList;
        /// <summary>
        /// Shared by every OnLoadMore call; its LrLists is replaced on each page fetch.
        /// </summary>
        PagingResult<ReportData> pendinglists;
        public BookingReport()
        {
            MaxRecords = 200;
            pendingDataList = new InfiniteScrollCollection<ReportData>();
            pendinglists = new PagingResult<ReportData>();
            InitializeComponent();
            // The no-data label stays hidden until a search or filter returns zero rows.
            status.IsVisible = false;
            BindingContext = viewModel = new ReportViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.LoadPendingList();
        }

        /// <summary>
        /// Resets the search state and reloads the default list. The binding is then set again by
        /// property name so the ListView follows whatever collection BookingReportDataList holds
        /// now, including one created by Filter_Clicked.
        /// </summary>
        private void cancel_Clicked(object sender, EventArgs e)
        {
            SearchText.Text = null;
            status.Text = null;
            viewModel.LoadPendingList();
            BookingReportList.SetBinding(ListView.ItemsSourceProperty, "BookingReportDataList");
        }

        private async void LrSearch_Clicked(object sender, EventArgs e)
        {
            List<ReportData> oPending = new List<ReportData>();
            // Blank or whitespace-only text falls through to the default list instead of querying.
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {
                // Page 0 with null dates, so only Lr_id narrows the query.
                var pendingData = new ReportData
                {
                    ClientCode = App.Company.ClientCode,
                    Created_by = App.Login.Id.ToString(),
                    FromBranch = App.SelectedBranch.Id.ToString(),
                    Type = "BookingReport",
                    PageNo = 0,
                    FromDate = null,
                    ToDate = null,
                    Lr_id = SearchText.Text
                };
                DependencyService.Get<IHud>().Show("Loading...");
                RestService restservice = new RestService();
                apiDataOutWrap res = await restservice.GetReportData(pendingData);
                // Only a positive Result is taken to mean that dataOutPacket[0] holds a JSON array
                // of rows.
                if (res.Result > 0)
                {
                    oPending = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0]);

                    // Clearing and refilling keeps the same collection instance, so the existing
                    // binding sees the new rows.
                    viewModel.BookingReportDataList.Clear(); viewModel.BookingReportDataList.AddRange(oPending);
                    DependencyService.Get<IHud>().Dismiss();
                    if (oPending.Count == 0)
                    {
                        status.IsVisible = true;
                    }
                    else
                    {
                        // Shows the number of rows returned, not the server's Totalcount.
                        viewModel.count = "Count :" + oPending.Count.ToString();
                        status.IsVisible = false;
                    }

                }
                else
                    DependencyService.Get<IHud>().Dismiss();
            }

            else
            {
                viewModel.LoadPendingList();
                status.IsVisible = false;
            }
        }

        private void Filter_Clicked(object sender, EventArgs e)
        {
            // Replacing the collection means later page fetches run through OnLoadMore, and
            // OnCanLoadMore decides whether they are allowed. LoadFilterData below fills the first
            // page.
            viewModel.BookingReportDataList = new InfiniteScrollCollection<ReportData>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    var reportData = new ReportData
                    {
                        ClientCode = App.Company.ClientCode,
                        Created_by = App.Login.Id.ToString(),
                        FromBranch = App.SelectedBranch.Id.ToString(),
                        Type = "BookingReport",
                        PageNo = viewModel.BookingReportDataList.Count / PageSize,
                        FromDate = viewModel.FromDate,
                        ToDate = viewModel.ToDate,
                        Lr_id = SearchText.Text
                    };
                    RestService restservice = new RestService();
                    apiDataOutWrap result = await restservice.GetReportData(reportData);
                    // A non-positive Result becomes an empty list, so that load adds nothing.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
                    
                   // Keeps the Totalcount of the last row. An empty page leaves it at 0, which
                   // sets MaxRecords to 0 and blocks further loads.
                   int count = 0;
                    foreach (var l in pendinglists.LrLists)
                    {
                        count = l.Totalcount;
                    }
                    pendinglists.TotalCount = count;
                    MaxRecords = pendinglists.TotalCount;
                    IsBusy = false;
                    return pendinglists.LrLists;
                },
                OnCanLoadMore = () =>
                {
                    // No paging while search text is present. Otherwise both dates must be set
                    // (not MinValue) and fewer rows than MaxRecords loaded, for example 30 rows
                    // against a total of 35 allows another load.
                    return (!string.IsNullOrEmpty(SearchText.Text)) ? false : 
                        (viewModel.FromDate != DateTime.MinValue && viewModel.ToDate != DateTime.MinValue) &&
                        viewModel.BookingReportDataList.Count < MaxRecords;
                }
            };
            LoadFilterData();
        }
        private async void LoadFilterData()
        {
            // This local shadows the field, so the paging state used by OnLoadMore is not touched
            // here.
            var pendinglists = new PagingResult<ReportData>();
            var fromdate = txtFromDate.Date.ToString("yyyy/MM/dd");
            var todate = txtToDate.Date.ToString("yyyy/MM/dd");
            List<ReportData> oPending = new List<ReportData>();

            var pendingData = new ReportData
            {
                ClientCode = App.Company.ClientCode,
                Created_by = App.Login.Id.ToString(),
                FromBranch = App.SelectedBranch.Id.ToString(),
                Type = "BookingReport",
                PageNo = 0,
                FromDate = viewModel.FromDate,
                ToDate = viewModel.ToDate,
                Lr_id = SearchText.Text
            };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            apiDataOutWrap res = await restservice.GetReportData(pendingData);
            if (res.Result > 0)
            {
                // Fetches page 0 for the view model's dates and the current search text.
                oPending = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0]);
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0].ToString());
                int count = 0;
                int totalcount = 0;
                // The total is read from the last row's Totalcount, and is 0 when no rows came
                // back.
                foreach (var l in pendinglists.LrLists)
                {
                    totalcount = l.Totalcount;
                }
                pendinglists.TotalCount = totalcount;
                if (pendinglists.LrLists.Any())
                {
                    foreach (var l in pendinglists.LrLists)
                    {
                        count = l.Totalcount;
                    }
                    viewModel.BookingReportDataList.Clear();
                    viewModel.BookingReportDataList.AddRange(pendinglists.LrLists);
                    // Unlike the Lr_id search, the label shows the server total rather than the
                    // rows on screen.
                    viewModel.count = "Count :" + pendinglists.TotalCount.ToString();
                }
                else
                {
                    foreach (var l in pendinglists.LrLists)
                    {
                        count = l.Totalcount;
                    }
                    viewModel.BookingReportDataList.Clear();
                    viewModel.BookingReportDataList.AddRange(pendinglists.LrLists);
                    viewModel.count = "Count :" + pendinglists.TotalCount.ToString();
                }
                pendinglists.TotalCount = count;
                if (pendinglists.TotalCount <0)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
                }
                DependencyService.Get<IHud>().Dismiss();
                if (viewModel.BookingReportDataList.Count == 0)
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
                // A non-positive Result falls back to the default list.
                viewModel.LoadPendingList();
                status.IsVisible = false;
            }
        }

        private void downloaddoc_Clicked(object sender, EventArgs e)
        {
            ReportData pendingData = new ReportData();
            pendingData.ClientCode = App.Company.ClientCode;
            pendingData.Created_by = App.Login.Id.ToString();
            pendingData.FromBranch = App.SelectedBranch.Id.ToString();
            pendingData.Type = "BookingReport";
            pendingData.PageNo = 0;
            // Only the date part of each date is sent.
            pendingData.FromDate = viewModel.FromDate.Date;
            pendingData.ToDate = viewModel.ToDate.Date;
            // OpenReportPdfAsync contains no await, so its task is already complete when it
            // returns, and the pop and message below follow even when it returned false.
            var openTask = OpenReportPdfAsync(pendingData);
            if(openTask.IsCompleted)
            {
                Navigation.PopAsync();
                Application.Current.MainPage.DisplayAlert("Message", "PDF downloaded sucessfully! ", "Ok");
            }
        }
        /// <summary>
        /// Builds the report URL by replacing placeholders in the configured template, then opens
        /// it with the device. Returns false, without opening anything, when either date is
        /// missing.
        /// </summary>
        public async Task<bool> OpenReportPdfAsync(ReportData pendingData)
        {
            var Url = App.seedData.AppVariables.BookingReport_URL;
            if (pendingData.FromDate.HasValue && pendingData.ToDate.HasValue)
            {
                // Dates are written day first as dd/MM/yyyy. Replace is case-sensitive, so the
                // template must use exactly these placeholder spellings, including "[Todate]".
                var printUrl = Url.Replace("[FromDate]", pendingData.FromDate.Value.ToString("dd/MM/yyyy"));
                var printUrl1 = printUrl.Replace("[Todate]", pendingData.ToDate.Value.ToString("dd/MM/yyyy"));
                printUrl1 = printUrl1.Replace("[LoginUserName]", App.Login.Id.ToString());
                // The branch placeholder is optional in the template.
                if (printUrl1.Contains("[FromBranch]"))
                    printUrl1 = printUrl1.Replace("[FromBranch]", App.SelectedBranch.Id.ToString());
                Device.OpenUri(new Uri(printUrl1));
                return true;
            }
            return false;
        }

        private async void BookingReportList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The as-cast yields null for items that are not ReportData, and those taps are
            // ignored.
            ReportData dataItem = e.Item as ReportData;
            if (dataItem != null)
            {
                await Navigation.PushAsync(new TrackingPage(dataItem));
            }
        }
    }
}
