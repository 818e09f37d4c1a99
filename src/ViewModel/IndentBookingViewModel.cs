/*
 * Lists indent bookings for the company in an infinite-scroll collection fetched page by page
 * through LrSerchBrowse. The constructor wires LrHeadList with OnLoadMore and OnCanLoadMore
 * callbacks and then calls GetLrData, which loads page 0, replaces the list and sets the count
 * text. Both requests send the same IndentData, LrId and ClientCode values and differ only in
 * PageNo. The server's total, read from the returned rows, becomes MaxRecords and limits further
 * paging, and a non-empty SearchText stops paging.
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
    public class IndentBookingViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Paging cap; it starts at 200 and is replaced by the server total after each load.
        /// </summary>
        private int MaxRecords = 200;

        /// <summary>
        /// Rows per page, used to turn the loaded row count into the PageNo sent to the server.
        /// </summary>
        const int PageSize = 10;
        public InfiniteScrollCollection<LrEntity> bookingDataList = new InfiniteScrollCollection<LrEntity>();
        /// <summary>
        /// Reused by both loaders to hold the latest page and the total read from it.
        /// </summary>
        PagingResult<LrEntity> bookinglists = new PagingResult<LrEntity>();

        /// <summary>
        /// Text of the form "Count :N", where N is the server total.
        /// </summary>
        private string _bookingcount;
        public string IndentBookingEntriescount
        {
            get
            {
                return _bookingcount;
            }
            set
            {
                _bookingcount = value;
                OnPropertyChanged("IndentBookingEntriescount");
            }
        }
        private bool _isVisibleStatus = false;
        public bool IsVisibleStatus
        {
            get
            {
                return _isVisibleStatus;
            }
            set
            {
                _isVisibleStatus = value;
                OnPropertyChanged("IsVisibleStatus");
            }
        }
        private bool _nodataIsVisible = false;
        public bool NodataIsVisible
        {
            get
            {
                return _nodataIsVisible;
            }
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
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
        InfiniteScrollCollection<LrEntity> _lrlist;
        public InfiniteScrollCollection<LrEntity> LrHeadList
        {
            get
            {
                return _lrlist;
            }
            set
            {
                _lrlist = value;
                OnPropertyChanged("LrHeadList");
            }
        }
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
        public Command BackClicked
        {
            get
            {
                return new Command(async () =>
                {
                    await Navigation.PopAsync();
                });
            }
        }
        /// <summary>
        /// Sets IsRefreshing and starts a reload; GetLrData sets IsRefreshing back to false when it
        /// finishes, including when the server returns no result.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    GetLrData();
                });
            }
        }
        public IndentBookingViewModel(INavigation navigation)
        {
            Navigation = navigation;
            LrHeadList = new InfiniteScrollCollection<LrEntity>()
            {
                OnLoadMore = async () =>
                {
                    // Called by the collection when more rows are needed; it returns the next page
                    // for the collection to append.
                    IsBusy = true;
                    // PageNo is the loaded row count divided by PageSize, so 30 rows request page
                    // 3 and 35 rows also request page 3.
                    Dictionary<string, string> values = new Dictionary<string, string>()
                    {
                        { "IndentData","1"},
                        {"LrId","%"},
                        {"ClientCode",App.Company.ClientCode},
                        {"PageNo",(LrHeadList.Count / PageSize).ToString()}
                    };
                    var restservice = new RestService();
                    var resp = await restservice.LrSerchBrowse(values);
                    bookinglists.LrLists = JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0].ToString());
                    int count = 0;
                    // Keeps the last row's TotalCount; an empty page gives 0, which sets
                    // MaxRecords to 0 and stops paging.
                    foreach (var l in bookinglists.LrLists)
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
                    // Paging runs only while SearchText is empty and fewer than MaxRecords rows
                    // are loaded.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return LrHeadList.Count < MaxRecords;
                    }
                    return false;
                }
            };
            GetLrData();
        }
        /// <summary>
        /// Reloads from page 0 behind the loading HUD, which is dismissed after the request whether
        /// or not rows came back.
        /// </summary>
        public async void GetLrData()
        {
            Dictionary<string, string> values = new Dictionary<string, string>()
            {
                { "IndentData","1"},
                {"LrId","%"},
                {"ClientCode",App.Company.ClientCode},
                {"PageNo","0"}
            };
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var resp = await restservice.LrSerchBrowse(values);

            if (resp.Result > 0)
            {
                bookinglists.LrLists = JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0]);
                int totalcount = 0;
                foreach (var l in bookinglists.LrLists)
                {
                    totalcount = l.TotalCount;
                }
                bookinglists.TotalCount = totalcount;
                // Rows replace the current list only when the total is positive; a zero total
                // shows the alert but leaves the previous rows and count text as they were.
                if (bookinglists.TotalCount > 0)
                {
                    MaxRecords = bookinglists.TotalCount;
                    LrHeadList.Clear();
                    LrHeadList.AddRange(bookinglists.LrLists);
                    IndentBookingEntriescount = "Count :" + bookinglists.TotalCount.ToString();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }
            }
            DependencyService.Get<IHud>().Dismiss();
            // Ends the pull-to-refresh indicator that RefreshCommand turned on.
            IsRefreshing = false;
        }
    }
}
