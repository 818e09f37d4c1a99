/*
 * Backs a paged list of temposheets for the currently selected branch. The constructor builds an
 * InfiniteScrollCollection whose OnLoadMore callback derives the next page from the loaded count
 * and PageSize. It then calls GetTempoSheetList to load page 0 under a loading overlay. Both paths
 * send the same parameters to RestService.GetTemposheetListData, read the first data packet, and
 * update the shared lrlists and MaxRecords fields that OnCanLoadMore checks. RefreshCommand clears
 * the list and reloads, and GetTempoSheetList ends the refresh indicator itself.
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
    public class TemposheetListViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Ceiling for infinite scrolling. It begins at 100 and is overwritten with the server
        /// total after each response.
        /// </summary>
        private int MaxRecords = 100;
        private const int PageSize = 10;

        public InfiniteScrollCollection<TemposheetEntity> temposheetHeadList = new InfiniteScrollCollection<TemposheetEntity>();
        private PagingResult<TemposheetEntity> lrlists = new PagingResult<TemposheetEntity>();
        private string _entriesCount, _search;
        private bool _isVisibleStatus, _nodataIsVisible;
        public TemposheetListViewModel(INavigation navigation)
        {
            Navigation = navigation;
            TempoSheetHeadList = new InfiniteScrollCollection<TemposheetEntity>
            {

                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    RestService rest = new RestService();
                    // Integer division of loaded rows by PageSize: 30 rows gives page 3, and 34
                    // rows still gives page 3.
                    var page = TempoSheetHeadList.Count / PageSize;

                    Dictionary<string, string> values = new Dictionary<string, string>
                        {
                            { "TemposheetNo", string.Empty },
                            { "LoginBranch", App.SelectedBranch.Id.ToString() },
                            { "LoginId", App.Login.Id.ToString() },
                            { "PageNo", page.ToString() },
                            { "ClientCode", App.Company.ClientCode }
                        };

                    apiDataOutWrap result = await rest.GetTemposheetListData(values);
                    lrlists.LrLists = JsonConvert.DeserializeObject<List<TemposheetEntity>>(result.dataOutPacket[0].ToString());

                    // The total is the last row's TotalCount. An empty page gives 0, after which
                    // MaxRecords is 0 and no further pages are requested.
                    var count = 0;
                    foreach (var l in lrlists.LrLists)
                    {
                        count = l.TotalCount;
                    }
                    lrlists.TotalCount = count;
                    MaxRecords = lrlists.TotalCount;
                    IsBusy = false;
                    return lrlists.LrLists;
                },
                OnCanLoadMore = () =>
                {
                    // Any search text disables paging. Without it, loading continues while fewer
                    // rows are shown than MaxRecords.
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return TempoSheetHeadList.Count < MaxRecords;
                    }
                    else
                    {
                        return false;
                    }
                }
            };
            // Loads page 0 immediately; later pages arrive only through OnLoadMore.
            GetTempoSheetList();
        }

        /// <summary>
        /// Declared async void, so it cannot be awaited. Only a positive Result updates anything,
        /// and then only a positive total replaces the rows and sets the count text.
        /// </summary>
        public async void GetTempoSheetList()
        {
            List<TemposheetEntity> oLrList = new List<TemposheetEntity>();

            Dictionary<string, string> values = new Dictionary<string, string>
             {
                 { "TemposheetNo", string.Empty },
                 { "LoginBranch", App.SelectedBranch.Id.ToString() },
                 { "LoginId", App.Login.Id.ToString() },
                 { "PageNo", "0" },
                 { "ClientCode", App.Company.ClientCode }
             };

            DependencyService.Get<IHud>().Show("Loading...");

            RestService restservice = new RestService();
            apiDataOutWrap result = await restservice.GetTemposheetListData(values);
            if (result.Result > 0)
            {

                lrlists.LrLists = JsonConvert.DeserializeObject<List<TemposheetEntity>>(result.dataOutPacket[0].ToString());

                var count = 0;
                foreach (var l in lrlists.LrLists)
                {
                    count = l.TotalCount;
                }
                lrlists.TotalCount = count;

                // With a zero total, the alert is shown but the existing rows and count text are
                // left as they were.
                if (lrlists.TotalCount > 0)
                {
                    MaxRecords = lrlists.TotalCount;
                    TempoSheetHeadList.Clear();
                    TempoSheetHeadList.AddRange(lrlists.LrLists);
                    Entriescount = "Count :" + lrlists.TotalCount.ToString();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "No Data Found!!", "OK");
                }

            }
            // Runs whether or not the request succeeded, after any alert has been closed. Clearing
            // IsRefreshing here is what stops the pull-to-refresh indicator that RefreshCommand
            // turned on.
            DependencyService.Get<IHud>().Dismiss();
            IsRefreshing = false;
        }
        public string Entriescount
        {
            get
            {
                return _entriesCount;
            }
            set
            {
                _entriesCount = value;
                OnPropertyChanged("Entriescount");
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

        public InfiniteScrollCollection<TemposheetEntity> TempoSheetHeadList
        {
            get
            {
                return temposheetHeadList;
            }
            // Assigning through SetProperty raises change notification, so bindings switch to the
            // new collection.
            private set { SetProperty(ref temposheetHeadList, value); }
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
                       // Clearing first resets the page index, which is derived from the row
                       // count, back to 0.
                       TempoSheetHeadList.Clear();
                       GetTempoSheetList();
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
