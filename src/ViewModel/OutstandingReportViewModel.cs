/*
 * Loads the outstanding report for the logged-in user's company, branch and a date range, and
 * exposes it as a paged list for binding. LoadPendingList fetches page 0 and replaces the list.
 * The collection's OnLoadMore callback fetches later pages as the view scrolls. Both send a
 * ReportData request with Type "OutstandingReport" through RestService.GetReportData. They share
 * MaxRecords, which each response resets to the server's total count, and OnCanLoadMore compares
 * the list length against it to decide whether scrolling fetches more. FromDate and ToDate are
 * read when each request is built, so a change takes effect on the next load or refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using static Booking_Delivery_App.Model.GridCallList;

namespace Booking_Delivery_App.ViewModel
{
    public class OutstandingReportViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Rows per server page; it is used only to turn the current list length into a page
        /// number.
        /// </summary>
        const int PageSize = 10;
        /// <summary>
        /// Upper bound on rows for infinite scroll; it starts at 200 until the first response
        /// replaces it with the server's total.
        /// </summary>
        int MaxRecords = 200;
        public InfiniteScrollCollection<ReportData> pendingDataList = new InfiniteScrollCollection<ReportData>();
        /// <summary>
        /// Scratch holder reused by both loaders; each response overwrites its LrLists and
        /// TotalCount.
        /// </summary>
        PagingResult<ReportData> pendinglists = new PagingResult<ReportData>();
        bool _isRefreshing = false;
        private InfiniteScrollCollection<ReportData> _outstandingReportDataList;
        private bool _isBusy;
        private string _count;
        /// <summary>
        /// The default range runs from the same day one month earlier up to today.
        /// </summary>
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime _toDate = DateTime.Today;
        private DateTime _fromMiminumDate;
        private DateTime _toMiminumDate;
        public OutstandingReportViewModel(INavigation navigation)
        {
            Navigation = navigation;
            OutstandingReportDataList = new InfiniteScrollCollection<ReportData>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    ReportData reportData = new ReportData();
                    reportData.ClientCode = App.Company.ClientCode;
                    reportData.Created_by = App.Login.Id.ToString();
                    reportData.FromBranch = App.SelectedBranch.Id.ToString();
                    reportData.FromDate = FromDate;
                    reportData.ToDate = ToDate;
                    reportData.Type = "OutstandingReport";
                    // Zero-based page index derived from rows already shown: with 20 rows and
                    // PageSize 10 this asks for page 2.
                    reportData.PageNo = OutstandingReportDataList.Count / PageSize;
                    var restservice = new RestService();
                    var result = await restservice.GetReportData(reportData);
                    // A non-positive Result yields an empty list, so the total below becomes 0 and
                    // OnCanLoadMore stops further loads.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
                    int count = 0;
                    // Each row carries the overall total; the loop keeps the last row's value, and
                    // an empty page leaves 0.
                    foreach (ReportData l in pendinglists.LrLists)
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
                    {
                        // Scrolling fetches more only while fewer rows are shown than the last
                        // reported total, e.g. 30 shown of 42 loads another page.
                        return OutstandingReportDataList.Count < MaxRecords;
                    }
                }
            };
            // The first page is requested as soon as the view model is created, using the default
            // date range.
            LoadPendingList();
        }
        /// <summary>
        /// Reloads from page 0 and replaces the list rather than appending, so it serves both the
        /// first load and refreshes. If the service's Result is not positive, the list and count
        /// text are left untouched and only the loading overlay is dismissed.
        /// </summary>
        public async void LoadPendingList()
        {
            ReportData pendingData = new ReportData();
            pendingData.ClientCode = App.Company.ClientCode;
            pendingData.Created_by = App.Login.Id.ToString();
            pendingData.FromBranch = App.SelectedBranch.Id.ToString();
            pendingData.Type = "OutstandingReport";
            pendingData.PageNo = 0;
            pendingData.FromDate = FromDate;
            pendingData.ToDate = ToDate;
            // The loading overlay stays up across the request and any No Data alert, and is
            // dismissed once the method reaches its end.
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetReportData(pendingData);
            if (result.Result > 0)
            {
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString());
                int totalcount = 0;
                foreach (ReportData l in pendinglists.LrLists)
                {
                    totalcount = l.Totalcount;
                }
                pendinglists.TotalCount = totalcount;
                if (pendinglists.TotalCount > 0)
                {
                    // Resetting MaxRecords here lets infinite scroll continue from this fresh
                    // first page up to the new total.
                    MaxRecords = pendinglists.TotalCount;
                    // Clearing first keeps a refresh from appending the new rows after the old
                    // ones.
                    OutstandingReportDataList.Clear();
                    OutstandingReportDataList.AddRange(pendinglists.LrLists);
                    count = "Count :" + pendinglists.TotalCount;
                }
                else
                {
                    OutstandingReportDataList.Clear();
                    count = "Count :0";
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
        }
        public InfiniteScrollCollection<ReportData> OutstandingReportDataList
        {
            get
            {
                return _outstandingReportDataList;
            }
            set
            {
                // A null assignment is ignored, so the bound list is never replaced by null.
                if (value != null)
                {
                    _outstandingReportDataList = value;
                    OnPropertyChanged("OutstandingReportDataList");
                }
            }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        public string count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                OnPropertyChanged("count");
            }
        }
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {

                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                // LoadPendingList is async void and is not awaited, so IsRefreshing returns to
                // false once the load reaches its first await, not when the data arrives.
                return new Command(async () =>

                {
                    IsRefreshing = true;
                    LoadPendingList();
                    IsRefreshing = false;

                });
            }
        }
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                // Equal values return early so bindings are not notified of a change that did not
                // happen.
                if (_fromDate == value) return;
                _fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                if (_toDate == value) return;
                _toDate = value;
                OnPropertyChanged("ToDate");
            }
        }
        public DateTime FromMiminumDate
        {
            get
            {
                return _fromMiminumDate;
            }
            set
            {
                if (_fromMiminumDate == value) return;
                _fromMiminumDate = value;
                OnPropertyChanged("FromMiminumDate");
            }
        }
        public DateTime ToMiminumDate
        {
            get
            {
                return _toMiminumDate;
            }
            set
            {
                if (_toMiminumDate == value) return;
                _toMiminumDate = value;
                OnPropertyChanged("ToMiminumDate");
            }
        }
    }
}
