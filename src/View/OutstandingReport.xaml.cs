/*
 * Shows a paged outstanding report for the signed-in user and selected branch over the view
 * model's date range. A filter tap builds a new paged collection whose load-more callback fetches
 * further pages from the REST service, then loads page 0 itself. MaxRecords is shared by the load
 * and can-load callbacks, so paging stops once the list holds as many rows as the server reports.
 * The download button fills placeholders in a configured URL and opens it. Tapping a row opens its
 * TrackingPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Booking_Delivery_App.Model;
using Newtonsoft.Json;
using Booking_Delivery_App.ViewModel;
using Xamarin.Forms.Extended;
using static Booking_Delivery_App.App;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutstandingReport : ContentPage
    {
        public OutstandingReportViewModel viewModel;
        /// <summary>
        /// Upper bound for scrolling; it starts at 200 and is replaced by the server's total after
        /// each response.
        /// </summary>
        int MaxRecords;
        private const int PageSize = 10;
        public InfiniteScrollCollection<ReportData> pendingDataList;
        /// <summary>
        /// Holds the last response, overwritten by both the initial load and every load-more call.
        /// </summary>
        PagingResult<ReportData> pendinglists = new PagingResult<ReportData>();
        public OutstandingReport()
        {
            MaxRecords = 200;
            pendingDataList = new InfiniteScrollCollection<ReportData>();
            InitializeComponent();
            this.BindingContext = viewModel = new OutstandingReportViewModel(Navigation);
        }

 
        private void Filter_Clicked(object sender, EventArgs e)
        {
            // A new collection drops rows loaded under the previous filter before paging starts
            // again.
            viewModel.OutstandingReportDataList = new InfiniteScrollCollection<ReportData>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    ReportData reportData = new ReportData();
                    reportData.ClientCode = App.Company.ClientCode;
                    reportData.Created_by = App.Login.Id.ToString();
                    reportData.FromBranch = App.SelectedBranch.Id.ToString();
                    reportData.Type = "OutstandingReport";
                    // The page number comes from rows already held: 20 rows gives 20 / 10 = page
                    // 2, while 15 rows also gives page 1 by integer division.
                    reportData.PageNo = viewModel.OutstandingReportDataList.Count / PageSize;
                    reportData.FromDate = viewModel.FromDate;
                    reportData.ToDate = viewModel.ToDate;
                    Services.RestService restservice = new Services.RestService();
                    var result = await restservice.GetReportData(reportData);
                    // A Result of zero or less yields an empty list, so nothing is appended.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
                    int count = 0;
                    // The total is read from the last row's Totalcount; an empty page leaves 0,
                    // which makes OnCanLoadMore false.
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
                    // Paging continues only while held rows are fewer than the reported total,
                    // e.g. 30 rows against a total of 30 stops it.
                    return viewModel.OutstandingReportDataList.Count < MaxRecords;
                }
            };
            // Page 0 is fetched here directly, since the load-more callback computes its page from
            // the current row count.
            LoadOutstandingList();
        }
        private void Btncancel_Clicked(object sender, EventArgs e)
        {
            // Only the end date resets to today; the start date keeps its value before the view
            // model reloads and the list is rebound.
            viewModel.ToDate = DateTime.Today;
            viewModel.LoadPendingList();
            OutstandingReportList.ItemsSource = viewModel.OutstandingReportDataList;
        }

        public async void LoadOutstandingList()
        {
            // Builds the same request as the load-more callback but pinned to page 0.
            ReportData pendingData = new ReportData();
            pendingData.ClientCode = App.Company.ClientCode;
            pendingData.Created_by = App.Login.Id.ToString();
            pendingData.FromBranch = App.SelectedBranch.Id.ToString();
            pendingData.Type = "OutstandingReport";
            pendingData.PageNo = 0;
            pendingData.FromDate = viewModel.FromDate;
            pendingData.ToDate = viewModel.ToDate;
            DependencyService.Get<Interfaces.IHud>().Show("Loading...");

            Services.RestService restservice = new Services.RestService();
            var result = await restservice.GetReportData(pendingData);
            // When Result is zero or less, the list stays as it was and no alert appears.
            if (result.Result > 0)
            {
                pendinglists.LrLists = (JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()));
                int totalcount = 0;
                foreach (var l in pendinglists.LrLists)
                {
                    totalcount = l.Totalcount;
                }
                pendinglists.TotalCount = totalcount;

                if (pendinglists.TotalCount > 0)
                {
                    MaxRecords = pendinglists.TotalCount;
                    // Clearing before adding makes page 0 replace, not extend, the rows.
                    viewModel.OutstandingReportDataList.Clear();
                    viewModel.OutstandingReportDataList.AddRange(pendinglists.LrLists);
                    viewModel.count = "Count :" + pendinglists.TotalCount.ToString();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            // The loading overlay is dismissed after every completed request, whether rows came
            // back or not.
            DependencyService.Get<Interfaces.IHud>().Dismiss();
        }

        private void downloaddoc_Clicked(object sender, EventArgs e)
        {
            ReportData reportData = new ReportData();
            reportData.ClientCode = App.Company.ClientCode;
            reportData.Created_by = App.Login.Id.ToString();
            reportData.FromBranch = App.SelectedBranch.Id.ToString();
            reportData.Type = "OutstandingReport";
            reportData.PageNo = 0;
            reportData.FromDate = viewModel.FromDate.Date;
            reportData.ToDate = viewModel.ToDate.Date;
            // OpenReportPdfAsync contains no await, so its task has already completed here and
            // this branch runs whatever value it returned.
            var isopened = OpenReportPdfAsync(reportData);
            if (isopened.IsCompleted)
            {
                Navigation.PopAsync();
                Application.Current.MainPage.DisplayAlert("Message", "PDF downloaded sucessfully! ", "Ok");
            }
        }
        public async Task<bool> OpenReportPdfAsync(ReportData pendingData)
        {
            string Url = App.seedData.AppVariables.OutstandingReport_URL;
            // Returns false when either date is missing, and no URL is opened.
            if (pendingData.FromDate != null && pendingData.ToDate != null)
            {
                // Dates are written as two-digit day, two-digit month and four-digit year,
                // separated by slashes.
                string printUrl = Url.Replace("[FromDate]", pendingData.FromDate.Value.ToString("dd/MM/yyyy"));

                string printUrl1 = printUrl.Replace("[Todate]", pendingData.ToDate.Value.ToString("dd/MM/yyyy"));
                printUrl1 = printUrl1.Replace("[LoginUserName]", App.Login.Id.ToString());
                // The branch placeholder is optional in the configured URL.
                if (printUrl1.Contains("[FromBranch]"))
                {
                    printUrl1 = printUrl1.Replace("[FromBranch]", App.SelectedBranch.Id.ToString());
                }
                Device.OpenUri(new Uri(printUrl1));
                return true;
            }
            else
                return false;
        }

        private async void OutstandingReportList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Items that are not ReportData are ignored.
            var dataItem = e.Item as ReportData;
            if (dataItem != null)
            {
                await Navigation.PushAsync(new View.TrackingPage(dataItem));
            }
        }
    }
}
