/*
 * Backs a paged list of LRs fetched from LrSerchBrowse. GetLrData loads page 0 afresh, replaces
 * the list and sets the count label and the no-data flag. The infinite-scroll collection then
 * fetches further pages, taking the page number from the number of rows it already holds. The list
 * type given to the constructor decides whether the query adds a Type filter. Row commands open
 * the LR's document through the POD server URL or push the print page.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    // the list of booked LRs: "Booking" (BookingPage) or only the quick bookings, "InitialBooking" (QuickBookingListPage)
    public class BookingViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// The next page number is the row count divided by this, so 20 rows held gives PageNo 2;
        /// pages are taken to hold exactly ten rows.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Limit for loading more rows until the first response replaces it with the server's
        /// TotalCount.
        /// </summary>
        private int MaxRecords = 200;
        private readonly string listType;
        PagingResult<LrEntity> bookinglists = new PagingResult<LrEntity>();

        string _bookingcount;
        public string BookingEntriescount
        {
            get { return _bookingcount; }
            set { _bookingcount = value; OnPropertyChanged("BookingEntriescount"); }
        }
        bool _nodata;
        public bool NodataIsVisible
        {
            get { return _nodata; }
            set { _nodata = value; OnPropertyChanged("NodataIsVisible"); }
        }
        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }
        string _search;
        public string SearchText
        {
            get { return _search; }
            set { _search = value; OnPropertyChanged("SearchText"); }
        }
        InfiniteScrollCollection<LrEntity> _lrlist;
        public InfiniteScrollCollection<LrEntity> LrHeadList
        {
            get { return _lrlist; }
            set { _lrlist = value; OnPropertyChanged("LrHeadList"); }
        }

        /// <summary>
        /// Each read of this property builds a new Command. IsRefreshing is cleared at the end of
        /// GetLrData, because that method is async void and returns before its request completes.
        /// </summary>
        public ICommand RefreshCommand => new Command(() =>
        {
            IsRefreshing = true;
            GetLrData();
        });

        // the row's download button: the LR's document from the POD server, as the Download page opens it
        public ICommand DownloadBookinglr => new Command(e =>
        {
            // Anything other than an LrEntity is ignored; a null LrId or ClientName is sent as an
            // empty, escaped value.
            if (e is LrEntity lr)
                Device.OpenUri(new Uri(App.Company.PODAPIUrl + "/API/PODImage?Lrid=" + Uri.EscapeDataString(lr.LrId ?? "") + "&ClientName=" + Uri.EscapeDataString(App.Company.ClientName ?? "")));
        });

        // the row's print button: the sticker print page for the LR
        public ICommand PrintBookinglr => new Command(async e =>
        {
            if (e is LrEntity lr)
                await Navigation.PushAsync(new PrintDocPage(lr));
        });

        public BookingViewModel(INavigation navigation, string type)
        {
            Navigation = navigation;
            listType = type;
            LrHeadList = new InfiniteScrollCollection<LrEntity>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    // Example: with 30 rows held, 30 / 10 asks for PageNo 3.
                    var resp = await new RestService().LrSerchBrowse(Query((LrHeadList.Count / PageSize).ToString()));
                    // A Result of zero or less gives an empty page, which adds no rows; otherwise
                    // the first packet string is parsed as a JSON array.
                    var page = resp.Result > 0 ? JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0]) : new List<LrEntity>();
                    if (page.Count > 0)
                        MaxRecords = page[page.Count - 1].TotalCount;
                    IsBusy = false;
                    return page;
                },
                OnCanLoadMore = () => string.IsNullOrEmpty(SearchText) && LrHeadList.Count < MaxRecords
            };
        }

        Dictionary<string, string> Query(string pageNo)
        {
            var values = new Dictionary<string, string>
            {
                {"LrId", "%"},
                {"ClientCode", App.Company.ClientCode},
                {"PageNo", pageNo}
            };
            // Only "InitialBooking" adds the Type filter; any other list type sends the query
            // without it.
            if (listType == "InitialBooking")
                values.Add("Type", listType);
            return values;
        }

        public async void GetLrData()
        {
            DependencyService.Get<IHud>().Show("Loading...");
            var resp = await new RestService().LrSerchBrowse(Query("0"));
            if (resp.Result > 0)
            {
                bookinglists.LrLists = JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0]);
                int totalcount = 0;
                // The loop keeps the last row's TotalCount; an empty result leaves 0, so
                // MaxRecords becomes 0 and no more pages load.
                foreach (var l in bookinglists.LrLists)
                {
                    totalcount = l.TotalCount;
                }
                bookinglists.TotalCount = totalcount;
                MaxRecords = bookinglists.TotalCount;
                // A refresh replaces the rows rather than appending to them.
                LrHeadList.Clear();
                LrHeadList.AddRange(bookinglists.LrLists);
                BookingEntriescount = "Count :" + bookinglists.TotalCount.ToString();
                NodataIsVisible = bookinglists.LrLists.Count == 0;
            }
            // When Result is zero or less, the list and labels keep their previous values, but the
            // HUD and the refresh indicator are still cleared.
            DependencyService.Get<IHud>().Dismiss();
            IsRefreshing = false;
        }
    }
}
