/*
 * Shows petty-cash vouchers pending approval and opens an approval page for a tapped voucher. The
 * page's own loader and the load-more callback post the same filters to
 * RestService.GetPettyCashData: the view model's dates plus the app's selected department, branch,
 * login and client code. Both deserialize the first dataOutPacket element as CashApprover records.
 * The total count comes from the last record's TotalCount and is stored in MaxRecords, which
 * bounds further paging. The search and cancel buttons pass the reload to the view model's own
 * LoadCashApproverList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PettyCashPage : ContentPage
    { 
        /// <summary>
        /// Bound as the page's BindingContext; its dates feed every request and its
        /// PettyCashApproverList holds the rows shown.
        /// </summary>
        PettyCashApproverViewModel viewModel;

        /// <summary>
        /// Upper bound for infinite scrolling; it starts at 500 and is replaced by the
        /// server-reported total after each load.
        /// </summary>
        int MaxRecords;
        /// <summary>
        /// Rows per server page; the page number sent is the loaded row count divided by this, so
        /// 50 loaded rows request page 2.
        /// </summary>
        const int PageSize = 25;
        public InfiniteScrollCollection<CashApprover> bookingDataList;
        /// <summary>
        /// Reused across loads to hold the latest deserialized records and their total.
        /// </summary>
        PagingResult<CashApprover> bookinglists;
        public PettyCashPage()
        {
            MaxRecords = 500;
            bookingDataList = new InfiniteScrollCollection<CashApprover>();
            bookinglists = new PagingResult<CashApprover>(); 
            InitializeComponent();
            
            BindingContext = viewModel = new PettyCashApproverViewModel(Navigation); 
        }


        private async void CashApproverList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CashApprover olrdata = new CashApprover();
            // Clearing the selection lets the same row be tapped again after returning.
            CashApproverList.SelectedItem = null;
            var voucher = e.Item as CashApprover; 
            await Navigation.PushAsync(new PettyCashApproverPage(voucher));
        }

        
        private void LRSearch_Clicked(object sender, EventArgs e)
        {
            
            // The lambdas below read the bookingDataList field when they run, so the Count used
            // for PageNo is that of this new collection, not the one it replaces.
            bookingDataList = new InfiniteScrollCollection<CashApprover>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    var values = new Dictionary<string, string>();
                    values.Add("TabChoice", "PENDING_FOR_APPROVE");
                    values.Add("OPR", "1");
                    values.Add("FromDate", viewModel.FromDate.ToString());
                    values.Add("ToDate", viewModel.ToDate.ToString());
                    values.Add("Dept_Id", App.SelectedDepartment.Id.ToString());
                    values.Add("BranchId", App.SelectedBranch.Id.ToString());
                    values.Add("LoginId", App.Login.Id.ToString());
                    values.Add("ClientCode", App.Company.ClientCode);
                    values.Add("PageNo", (bookingDataList.Count / PageSize).ToString());
                    var restservice = new RestService();
                    var resp = await restservice.GetPettyCashData(values);
                    bookinglists.LrLists = JsonConvert.DeserializeObject<List<CashApprover>>(resp.dataOutPacket[0].ToString());
                    var count = 0;
                    // Only the last record's TotalCount survives the loop; an empty result leaves
                    // count at 0, which sets MaxRecords to 0.
                    foreach (CashApprover l in bookinglists.LrLists)
                    {
                        count = l.TotalCount;
                    }
                    bookinglists.TotalCount = count;
                    MaxRecords = bookinglists.TotalCount;
                    IsBusy = false;
                    return bookinglists.LrLists;
                },
                OnCanLoadMore = () =>
                {

                    // Paging is allowed only when no search text is entered or both dates are
                    // unset, and then only while fewer than MaxRecords rows are loaded; otherwise
                    // it returns false.
                    if (string.IsNullOrEmpty(viewModel.SearchText) || (viewModel.FromDate == DateTime.MinValue && viewModel.ToDate == DateTime.MinValue))
                    {
                        return viewModel.PettyCashApproverList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                    
                }
            };

            // This calls the view model's loader, not the page method below.
            viewModel.LoadCashApproverList();
        }


        /// <summary>
        /// Requests page 0 only and replaces the view model's list rather than appending to it.
        /// </summary>
        public async void LoadCashApproverList()
        {
           
            var values = new Dictionary<string, string>();
            values.Add("TabChoice", "PENDING_FOR_APPROVE");
            values.Add("OPR", "1");
            values.Add("FromDate", viewModel.FromDate.ToString());
            values.Add("ToDate", viewModel.ToDate.ToString());
            values.Add("Dept_Id", App.SelectedDepartment.Id.ToString());
            values.Add("BranchId", App.SelectedBranch.Id.ToString());
            values.Add("LoginId", App.Login.Id.ToString());
            values.Add("ClientCode", App.Company.ClientCode);
            values.Add("PageNo", "0");
            DependencyService.Get<Interfaces.IHud>().Show("Loading...");
            var restservice = new RestService();
            var resp = await restservice.GetPettyCashData(values);
            // A non-positive Result skips parsing and the alert and leaves the current list
            // unchanged; the HUD is dismissed in both cases.
            if (resp.Result > 0)
            {
                bookinglists.LrLists = JsonConvert.DeserializeObject<List<CashApprover>>(resp.dataOutPacket[0]);
                int totalcount = 0;
                foreach (CashApprover l in bookinglists.LrLists)
                {
                    totalcount = l.TotalCount;
                }
                bookinglists.TotalCount = totalcount;
                // For example, three records whose last TotalCount is 120 give MaxRecords 120 and
                // the label "Count :120".
                if (bookinglists.TotalCount > 0)
                {
                    MaxRecords = bookinglists.TotalCount;
                    viewModel.PettyCashApproverList.Clear();
                    viewModel.PettyCashApproverList.AddRange(bookinglists.LrLists);
                    viewModel.Entriescount = "Count :" + bookinglists.TotalCount.ToString();
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
           DependencyService.Get<Interfaces.IHud>().Dismiss();
        }

        private void cancel_Clicked(object sender, EventArgs e)
        {
            // Only ToDate is reset; FromDate keeps its current value.
            viewModel.ToDate = DateTime.Today;
            viewModel.LoadCashApproverList();
            // Points the list view back at the view model's collection after the reload.
            CashApproverList.ItemsSource = viewModel.PettyCashApproverList;
        }
    }
}
