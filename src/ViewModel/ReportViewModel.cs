/*
 * Shows a booking report for the selected branch and a date range, loaded page by page from
 * RestService.GetReportData into an InfiniteScrollCollection. LoadPendingList fetches page 0,
 * replaces the list, and sets the count text and MaxRecords. The collection's OnLoadMore then
 * requests further pages as the list scrolls, and OnCanLoadMore stops paging once MaxRecords items
 * are held or a search text is present. Both loaders reuse the pendinglists object and read the
 * total count from the returned records themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

using Booking_Delivery_App.Model;
using Xamarin.Forms.Extended;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using Booking_Delivery_App.Interfaces;

namespace Booking_Delivery_App.ViewModel
{
    public class ReportViewModel : BaseViewModel
    {
        /// <summary>
        /// The next page number is derived as Count / PageSize, so this value must match the
        /// server's page size. For example, with 20 items loaded, the next request asks for page 2.
        /// </summary>
        private const int PageSize = 10;

        private InfiniteScrollCollection<ReportData> _pending;
        private bool _isBusy;
        private string _count;
        private string _search;
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime _toDate = DateTime.Today;
        private DateTime _fromMiminumDate;
        private DateTime _toMiminumDate;

        public INavigation Navigation { get; set; }
        /// <summary>
        /// Starts at 200 so paging is allowed before the first response arrives. Each response then
        /// replaces it with the total that the server reports.
        /// </summary>
        private int MaxRecords = 200;
        public InfiniteScrollCollection<ReportData> pendingDataList = new InfiniteScrollCollection<ReportData>();
        /// <summary>
        /// A shared scratch result: LoadPendingList and OnLoadMore both overwrite its LrLists and
        /// TotalCount.
        /// </summary>
        private PagingResult<ReportData> pendinglists = new PagingResult<ReportData>();
        private bool _isRefreshing = false;
     
        public ReportViewModel(INavigation navigation)
        {
            Navigation = navigation;

            BookingReportDataList = new InfiniteScrollCollection<ReportData>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    var pendingData = new ReportData();
                    pendingData.ClientCode = App.Company.ClientCode;
                    pendingData.Created_by = App.Login.Id.ToString();
                    pendingData.FromBranch = App.SelectedBranch.Id.ToString();
                    pendingData.FromDate = FromDate;
                    pendingData.ToDate = ToDate;
                    pendingData.Type = "BookingReport";
                    pendingData.PageNo = BookingReportDataList.Count / PageSize;
                    var restservice = new RestService();
                    var result = await restservice.GetReportData(pendingData);
                    // A non-positive Result yields an empty list, so nothing is appended.
                    pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
                    // The total is copied from each record in turn, so the last record's
                    // Totalcount wins. An empty page leaves it at 0, which sets MaxRecords to 0
                    // and stops paging until the list is reloaded.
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
                    // Any search text disables loading more pages.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return BookingReportDataList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };

            // The first page is requested as soon as the view model is built, using the default
            // one-month range.
            LoadPendingList();

        }

      

        

    

        /// <summary>
        /// Reloads from page 0 with the current dates. When Result is not positive, nothing changes
        /// and no alert appears. A total of zero clears the list, sets "Count :0" and shows an
        /// alert.
        /// </summary>
        public async void LoadPendingList()
        {
            var pendingData = new ReportData();
            pendingData.ClientCode = App.Company.ClientCode;
            pendingData.Created_by = App.Login.Id.ToString();
            pendingData.FromBranch = App.SelectedBranch.Id.ToString();
            pendingData.FromDate = FromDate;
            pendingData.ToDate = ToDate;
            pendingData.Type = "BookingReport";
            pendingData.PageNo = 0;
           
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var result = await restservice.GetReportData(pendingData);
            if (result.Result>0)
            {
                pendinglists.LrLists = JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString());
                int totalcount = 0;
                // As in OnLoadMore, the last record's Totalcount becomes the total.
                foreach (var l in pendinglists.LrLists)
                {
                    totalcount = l.Totalcount;
                }
                pendinglists.TotalCount = totalcount;
                if (pendinglists.TotalCount > 0)
                {
                    MaxRecords = pendinglists.TotalCount;
                    // Clearing first makes the reload replace the old pages instead of appending
                    // to them. MaxRecords is set before this, so OnCanLoadMore already sees the
                    // new limit.
                    BookingReportDataList.Clear();
                    BookingReportDataList.AddRange(pendinglists.LrLists);
                    count = "Count :" + pendinglists.TotalCount.ToString();
                }
                else
                {
                    BookingReportDataList.Clear();
                    count = "Count :0";
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
                
            }
            DependencyService.Get<IHud>().Dismiss();
          
        }

        #region ObservableProperties

        /// <summary>
        /// Null is ignored, so the collection built in the constructor, with its paging callbacks,
        /// cannot be lost.
        /// </summary>
        public InfiniteScrollCollection<ReportData> BookingReportDataList
        {
            get
            {
                return _pending;
            }
            set
            {
                if (value != null)
                {
                    _pending = value;
                    OnPropertyChanged("BookingReportDataList");
                }
            }
        }
    
        public bool IsBusy
        {
            get => _isBusy;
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
        #endregion

        #region Commands


        /// <summary>
        /// LoadPendingList is async void, so IsRefreshing is reset right after the request starts,
        /// not when it finishes.
        /// </summary>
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
        /// Defaults to one month before today. Assigning the same value raises no notification, and
        /// a change does not reload by itself; the next LoadPendingList or page load reads the new
        /// value.
        /// </summary>
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate == value) return;
                _fromDate = value;
                
                OnPropertyChanged("FromDate");
            }
        }
        public DateTime ToDate
        {
            get { return _toDate; }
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
        #endregion


    }
}
