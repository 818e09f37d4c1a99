/*
 * Loads a paged delivery report for the logged-in company, user and selected branch into an
 * infinite-scroll list. The constructor builds the collection with an OnLoadMore callback that
 * fetches further pages and an OnCanLoadMore check, then calls LoadPendingList, which fetches page
 * 0, replaces the rows and sets the count text. Both paths build the same ReportData request from
 * App.Company, App.Login, App.SelectedBranch, the FromDate/ToDate range and the report type given
 * to the constructor. Each successful load copies the server's total into MaxRecords, which caps
 * further paging, and a non-empty SearchText stops paging altogether.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    public class DeliveryReportViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Report given to the constructor; only its Type is read, and that value is copied into
        /// every request.
        /// </summary>
        private ReportData Reporttype;
        /// <summary>
        /// Upper bound on rows for OnCanLoadMore; it starts at 200 and is replaced by the server
        /// total after each load that reads a total.
        /// </summary>
        private int MaxRecords = 200;
        /// <summary>
        /// Rows per page; the page number sent is the current row count divided by this, so 20
        /// loaded rows request page 2.
        /// </summary>
        const int PageSize = 10;
        InfiniteScrollCollection<ReportData> _pending;

        public InfiniteScrollCollection<ReportData> pendingDataList = new InfiniteScrollCollection<ReportData>();
        /// <summary>
        /// The setter ignores null, so the collection built in the constructor, with its paging
        /// callbacks, is never replaced by null.
        /// </summary>
        public InfiniteScrollCollection<ReportData> DeliveryReportDataList
        {
            get
            {
                return _pending;
            }
            set
            {
                if (value != null)
                {
                    _pending = value; OnPropertyChanged("DeliveryReportDataList");
                }
            }
        }
        /// <summary>
        /// Shared holder reused by both loaders for the latest page of rows and the total read from
        /// them.
        /// </summary>
        PagingResult<ReportData> pendinglists = new PagingResult<ReportData>();
        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Display text of the form "Count :N", where N is the server total rather than the number
        /// of rows loaded so far.
        /// </summary>
        private string _count;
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
        private bool _isRefreshing = false;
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
        string _search;
        public string SearchText
        {
            get
            {
                return _search;
            }
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    LoadPendingList();
                    IsRefreshing = false;
                });
            }
        }
        /// <summary>
        /// The default range covers the month up to today; both loaders read the current dates at
        /// call time, so a changed date applies from the next refresh or page onward.
        /// </summary>
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                // Equal values return early, so no change notification is raised and bound pickers
                // do not re-render.
                if (_fromDate == value) return;
                _fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        private DateTime _toDate = DateTime.Today;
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
        /// <summary>
        /// Left at default(DateTime) until something sets it.
        /// </summary>
        private DateTime _fromMiminumDate;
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
        private DateTime _toMiminumDate = new DateTime(2021, 01, 01);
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
        public DeliveryReportViewModel(INavigation navigation, ReportData _Reporttype)
        {
            Reporttype = _Reporttype;
            Navigation = navigation;
            DeliveryReportDataList = new InfiniteScrollCollection<ReportData>()
            {
                OnLoadMore = async () =>
                {
                    // Runs when the list asks for more rows; it requests the next page and returns
                    // that page's rows for the collection to append.
                    IsBusy = true;
                    ReportData rep_data = new ReportData();
                    rep_data.ClientCode = (App.Company.ClientCode);
                    rep_data.Created_by = (App.Login.Id.ToString());
                    rep_data.FromDate = FromDate;
                    rep_data.ToDate = ToDate;
                    rep_data.FromBranch = App.SelectedBranch.Id.ToString();
                    rep_data.Type = Reporttype.Type;
                    // Integer division: 10 loaded rows give page 1, and 15 loaded rows also give
                    // page 1.
                    rep_data.PageNo = DeliveryReportDataList.Count / PageSize;
                    var restservice = new RestService();
                    var result = await restservice.GetReportData(rep_data);
                    // A non-positive Result yields an empty page instead of reading dataOutPacket.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
                    int count = 0;
                    // Every row carries the total; the loop keeps the last row's value, and an
                    // empty page leaves 0, which sets MaxRecords to 0 and stops further paging.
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
                    // Paging happens only while no search text is set and fewer rows than
                    // MaxRecords are loaded; with a total of 23, loading continues at 10 and 20
                    // rows and stops at 23.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return DeliveryReportDataList.Count < MaxRecords;
                    }
                    return false;
                }
            };
            // Fills the first page right away; the call is not awaited, so the constructor returns
            // before the data arrives.
            LoadPendingList();
        }
        /// <summary>
        /// Reloads from page 0 and replaces the whole list, which restarts paging; the loading HUD
        /// stays up for the request and is dismissed whether or not data came back.
        /// </summary>
        public async void LoadPendingList()
        {
            ReportData rep_data = new ReportData();
            rep_data.ClientCode = (App.Company.ClientCode);
            rep_data.Created_by = (App.Login.Id.ToString());
            rep_data.FromBranch = App.SelectedBranch.Id.ToString();
            rep_data.Type = Reporttype.Type;
            rep_data.PageNo = 0;
            rep_data.FromDate = FromDate;
            rep_data.ToDate = ToDate;
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetReportData(rep_data);
            // When Result is not positive, the rows, the count text and MaxRecords all keep their
            // previous values.
            if (result.Result > 0)
            {
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString());
                int totalcount = 0;
                foreach (var l in pendinglists.LrLists)
                {
                    totalcount = l.Totalcount;
                }
                pendinglists.TotalCount = totalcount;
                if (pendinglists.TotalCount > 0)
                {
                    MaxRecords = pendinglists.TotalCount;
                    DeliveryReportDataList.Clear();
                    DeliveryReportDataList.AddRange(pendinglists.LrLists);
                    count = "Count :" + pendinglists.TotalCount.ToString();
                }
                else
                {
                    // A zero total clears the rows, shows "Count :0" and alerts the user.
                    DeliveryReportDataList.Clear();
                    count = "Count :0";
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
        }
    }
}
