/*
 * Backs a paged list of TS settlement rows for the logged-in user. The constructor builds an
 * InfiniteScrollCollection whose OnLoadMore callback fetches the next page, then calls
 * GetTSSettelementList to load page 0 under a loading overlay. Both paths send the same keys to
 * RestService.GetTSListData and deserialize the first data packet. Both also write the shared
 * lrlists and MaxRecords fields, and MaxRecords is the limit OnCanLoadMore checks. RefreshCommand
 * clears the list and repeats the page-0 load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace Booking_Delivery_App.ViewModel
{
    public class TSSettelementListViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Upper bound on rows the scroll collection may request. It starts at 100 and is replaced
        /// by the server's TotalCount after every response, so until the first response arrives
        /// scrolling may ask for up to 100 rows.
        /// </summary>
        private int MaxRecords = 100;
        private const int PageSize = 10;

        public InfiniteScrollCollection<TSSettlement> lrHeadList = new InfiniteScrollCollection<TSSettlement>();
        /// <summary>
        /// Scratch holder shared by the initial load and every OnLoadMore call; each response
        /// overwrites its LrLists and TotalCount.
        /// </summary>
        private PagingResult<TSSettlement> lrlists = new PagingResult<TSSettlement>();
        private string _entriesCount, _search;
        private bool _isVisibleStatus, _nodataIsVisible;
        public TSSettelementListViewModel(INavigation navigation)
        {
            Navigation = navigation;
            LrHeadList = new InfiniteScrollCollection<TSSettlement>
            {

                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    RestService rest = new RestService();
                    // The page index comes from the rows already shown, using integer division:
                    // with 20 rows loaded, 20 / 10 requests page 2, and a partial 25 rows also
                    // gives page 2.
                    var page = LrHeadList.Count / PageSize;

                    Dictionary<string, string> values = new Dictionary<string, string>
                        {
                            { "LrNo", "%" },
                            { "Contactno", App.Login.MobileNo },
                            { "LoginId", App.Login.Id.ToString() },
                            { "pageno", page.ToString() },
                            { "ClientCode", App.Company.ClientCode }
                        };

                    apiDataOutWrap result = await rest.GetTSListData(values);
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<TSSettlement>>(result.dataOutPacket[0].ToString());

                    // The total is taken from the TotalCount of the last row in the page. An empty
                    // page leaves it at 0, so MaxRecords becomes 0 and OnCanLoadMore returns false
                    // from then on.
                    var count = 0;
                    foreach (var l in lrlists.LrLists)
                    {
                        count = l.TotalCount;
                    }
                    lrlists.TotalCount = count;
                    MaxRecords = lrlists.TotalCount;
                    IsBusy = false;
                    // The collection appends these rows itself, so they are returned here rather
                    // than added.
                    return lrlists.LrLists;
                },
                OnCanLoadMore = () =>
                {
                    // Paging is switched off while any search text is entered. Without search
                    // text, rows are requested until the shown count reaches MaxRecords.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return LrHeadList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };
            // Fills page 0 at construction; OnLoadMore only runs when the bound list asks for
            // more.
            GetTSSettelementList();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. It shows the loading overlay, always
        /// requests page 0 and, when the response Result is positive, replaces the list contents
        /// instead of appending. A non-positive Result leaves the list and count text untouched but
        /// still dismisses the overlay.
        /// </summary>
        public async void GetTSSettelementList()
        {
            List<TSSettlement> oLrList = new List<TSSettlement>();

            Dictionary<string, string> values = new Dictionary<string, string>
             {
                 { "LrNo", "%" },
                 { "Contactno",  App.Login.MobileNo },
                 { "LoginId", App.Login.Id.ToString() },
                 { "pageno", "0" },
                 { "ClientCode", App.Company.ClientCode }
             };

            DependencyService.Get<IHud>().Show("Loading...");

            RestService restservice = new RestService();
            apiDataOutWrap result = await restservice.GetTSListData(values);
            if (result.Result > 0)
            {

                lrlists.LrLists = JsonConvert.DeserializeObject<List<TSSettlement>>(result.dataOutPacket[0].ToString());
                var count = 0;
                foreach (var l in lrlists.LrLists)
                {
                    count = l.TotalCount;
                }
                lrlists.TotalCount = count;
                // A zero total clears the list, shows a zero count and raises a No Data alert. The
                // overlay stays up until that alert is closed, because Dismiss runs after the
                // awaited alert.
                if (lrlists.TotalCount > 0)
                {
                    MaxRecords = lrlists.TotalCount;
                    LrHeadList.Clear();
                    LrHeadList.AddRange(lrlists.LrLists);
                    TSEntriescount = "Count :" + lrlists.TotalCount.ToString();
                }
                else
                {
                    LrHeadList.Clear();
                    TSEntriescount = "Count :0";
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }


            }
            DependencyService.Get<IHud>().Dismiss();
        }
        public string TSEntriescount
        {
            get
            {
                return _entriesCount;
            }
            set
            {
                _entriesCount = value;
                OnPropertyChanged("TSEntriescount");
            }
        }
        public string SearchText
        {
            get { return _search; }
            set
            {
                _search = value;
                OnPropertyChanged("SearchText");
            }
        }

        public InfiniteScrollCollection<TSSettlement> LrHeadList
        {
            get
            {
                return lrHeadList;
            }
            // Replacing the collection goes through SetProperty, so bindings are notified and pick
            // up the new instance.
            private set { SetProperty(ref lrHeadList, value); }
        }

        public bool IsVisibleStatus
        {
            get { return _isVisibleStatus; }
            set
            {
                _isVisibleStatus = value;
                OnPropertyChanged("IsVisibleStatus");
            }
        }
        public bool NodataIsVisible
        {
            get { return _nodataIsVisible; }
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
            }
        }

        bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value; OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand RefreshCommand => new Command(
                   async () => {
                       IsRefreshing = true;
                       // Clearing first drops the row count to 0, which resets the page index the
                       // scroll collection derives from it.
                       LrHeadList.Clear();
                       GetTSSettelementList();

                       IsRefreshing = false;
                   });

        bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }
}
